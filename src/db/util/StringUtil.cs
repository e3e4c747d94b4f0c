namespace SelveZa.db.util
{
    /// <summary>
    /// 数据层用的字符串工具
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// 左补 0 到 len 位，如 Bl("7", 3) = "007"
        /// </summary>
        public static string Bl(string str, int len)
        {
            return SelveZa.util.DUtil.Bl(str, len);
        }
    }
}
