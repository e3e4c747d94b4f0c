using ICSharpCode.SharpZipLib.Zip;

namespace SelveZa.util
{
    /// <summary>
    /// Zip 压缩包处理
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// 把压缩包解压到目录（保留包内目录结构，覆盖已有文件）
        /// </summary>
        public static void UnZip(string zipFile, string dir)
        {
            new FastZip().ExtractZip(zipFile, dir, null);
        }
    }
}
