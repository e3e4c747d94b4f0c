namespace SelveZa.db
{
  /// <summary>
  /// 表连接对象
  /// </summary>
  public class linkTable
  {
    /// <summary>
    /// 连接表名称
    /// </summary>
    public string Table { get; set; }
    /// <summary>
    /// 连接条件
    /// </summary>
    public string Where { get; set; }
    /// <summary>
    /// Fd(JSObject) emits each link as " left join Table on Where ".
    /// </summary>
    public linkTable(string tb, string w)
    {
      Table = tb;
      Where = w;
    }
  }
}
