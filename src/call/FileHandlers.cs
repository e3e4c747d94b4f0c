namespace SelveZa.call
{
    /// <summary>
    /// 下载进度：percent 0-100，101 完成，-1 出错（msg 为错误信息）
    /// </summary>
    public delegate void DowFileHandler(int percent, string msg);

    /// <summary>
    /// 上传进度：percent 0-100，101 完成（msg 为服务器返回），-1 出错
    /// </summary>
    public delegate void UpFileHandler(int percent, string msg);
}
