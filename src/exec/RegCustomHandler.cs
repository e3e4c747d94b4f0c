namespace SelveZa.exec
{
    /// <summary>
    /// 自定义处理回调
    /// </summary>
    public delegate void RegCustomHandler();
}
