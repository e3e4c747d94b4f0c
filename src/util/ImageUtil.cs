/*
 * Reads file bytes and draws a watermark image onto another image at one of nine grid positions,
 * 10 pixels in from the edges.
 */
using System.Drawing;
using System.IO;

namespace SelveZa.util
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// 读取文件的全部字节
        /// </summary>
        public static byte[] getFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// 给图片加水印图片。watermark 为水印图片的文件路径；position 为九宫格位置：
        /// 1左上 2中上 3右上 4左中 5正中 6右中 7左下 8中下 9右下（其它值按右下），距边10像素。
        /// 返回的图片保留原图格式，由调用方保存并释放。
        /// </summary>
        public static Image AddWatermarkImage(byte[] img, string watermark, int position)
        {
            // The MemoryStream is not disposed, because GDI+ needs the source stream for as long
            // as the image exists.
            Image image = Image.FromStream(new MemoryStream(img));
            using (Image mark = Image.FromFile(watermark))
            using (Graphics g = Graphics.FromImage(image))
            {
                // Out-of-range positions become index 8, bottom right; valid positions map 1–9 to
                // 0–8.
                int p = position < 1 || position > 9 ? 8 : position - 1;
                // The column is p % 3 and the row is p / 3; position 6 gives p 5, column 2 (right
                // edge) and row 1 (vertical middle).
                int x = new[] { 10, (image.Width - mark.Width) / 2, image.Width - mark.Width - 10 }[p % 3];
                int y = new[] { 10, (image.Height - mark.Height) / 2, image.Height - mark.Height - 10 }[p / 3];
                // The mark is drawn at its own size; a mark larger than the image gets negative
                // offsets and is clipped.
                g.DrawImage(mark, x, y, mark.Width, mark.Height);
            }
            return image;
        }
    }
}
