namespace SelveZa.util
{
    /// <summary>
    /// 图片信息
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// 图片内容
        /// </summary>
        public byte[] Image;
        /// <summary>
        /// x点坐标
        /// </summary>
        public int x { get; set; }
        /// <summary>
        /// y点坐标
        /// </summary>
        public int y { get; set; }
        /// <summary>
        /// 图片md5码
        /// </summary>
        public string Md5 { get; set; }
    }
}
