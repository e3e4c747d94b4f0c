namespace SelveZa.action
{
    /// <summary>
    /// 操作地址，格式 "类型:参数1|参数2|..."，如 "find:from users where id=@id"、"add:users|id|true"。
    /// 类型为首个 ':' 之前的部分，参数以 '|' 分隔（参数可含 SQL，故不用逗号）。
    /// </summary>
    public class OpUrl
    {
        public string OpType { get; set; }

        public string[] OpParam { get; set; }

        public OpUrl(string url)
        {
            url = url ?? "";
            int i = url.IndexOf(':');
            OpType = (i < 0 ? url : url.Substring(0, i)).Trim();
            OpParam = i < 0 ? new string[0] : url.Substring(i + 1).Split('|');
        }
    }
}
