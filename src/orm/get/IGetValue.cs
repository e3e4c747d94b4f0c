namespace SelveZa.orm.@get
{
    /// <summary>
    /// 参数取值源（字典、请求参数等）
    /// </summary>
    public interface IGetValue
    {
        bool Contains(string str);

        object get(string str);

        /// <summary>移到下一行，没有更多行返回 false</summary>
        bool next();
    }
}
