/*
 * Property bag describing one delete for ILogInfo use: table, DelBz, WHERE text, its parameters
 * and a DataTable.
 */
using System.Data;
namespace SelveZa.db
{
  /// <summary>
  /// 删除信息
  /// </summary>
  public class DelInfo : ILogInfo
  {
      public string Table { get; set; }
      public string DelBz { get; set; }
      public object[] DelParam { get; set; }
      public string DelWhere { get; set; }
      public DataTable DelData { get; set; }
  }
}
