/*
 * Holds only a public static isInitSuc flag, which starts false.
 */
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using SelveZa.util;

namespace SelveZa.valdevel
{
    public class SysInit
    {
        public SysInit()
        {
        }
        public static bool isInitSuc = false;
    }

}
