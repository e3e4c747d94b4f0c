namespace SelveZa.log
{
    /// <summary>
    /// 日志级别。顺序即过滤阈值：NLog 丢弃低于 CurrentMsgType 的消息（Debug &lt; Infor &lt; Error）；
    /// Dx/DxUP 为短信发送/上行队列项，不经过滤。
    /// </summary>
    public enum MsgLevel
    {
        Debug,
        Infor,
        Error,
        Dx,
        DxUP
    }

    /// <summary>
    /// 日志文件切分方式
    /// </summary>
    public enum LogFileSplit
    {
        /// <summary>按大小（MaxFileSize，MB）</summary>
        Sizely,
        Hour,
        Daily,
        Weekly,
        Monthly,
        Annually
    }
}
