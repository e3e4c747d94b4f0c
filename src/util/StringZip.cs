/*
 * A pair of text-compression helpers around a zlib Deflate stream. JiaMi encodes text as UTF-8,
 * deflates it and returns Base64. DecompressToByte reverses the Base64 and the inflation but
 * returns bytes, so callers decode the text themselves, as UTF-8 to match JiaMi.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace SelveZa.util
{
    /// <summary>
    /// 字符串压缩：Deflate(zlib) + Base64
    /// </summary>
    public static class StringZip
    {
        /// <summary>
        /// 把文本（UTF-8）压缩为Base64字符串
        /// </summary>
        public static string JiaMi(string s)
        {
            // ToArray runs after the using block, once the deflater has written all its output.
            // MemoryStream.ToArray also works after the stream is closed.
            MemoryStream ms = new MemoryStream();
            using (DeflaterOutputStream zs = new DeflaterOutputStream(ms))
            {
                byte[] b = Encoding.UTF8.GetBytes(s);
                zs.Write(b, 0, b.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 把压缩后的Base64字符串还原为字节
        /// </summary>
        public static byte[] DecompressToByte(string s)
        {
            // Invalid Base64 throws FormatException here, before any inflation is tried.
            using (InflaterInputStream zs = new InflaterInputStream(new MemoryStream(Convert.FromBase64String(s))))
            using (MemoryStream ms = new MemoryStream())
            {
                zs.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
