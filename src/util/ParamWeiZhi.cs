namespace SelveZa.util
{
    /// <summary>
    /// 参数位置
    /// </summary>
    public enum ParamWeiZhi
    {
        /// <summary>
        /// 前
        /// </summary>
        Before,
        /// <summary>
        /// 后
        /// </summary>
        After
    }
}
