/*
 * Property bag describing one update for ILogInfo use: table, WHERE text, its parameters and a
 * DataTable.
 */
using System.Data;
namespace SelveZa.db
{
  /// <summary>
  /// 更新信息
  /// </summary>
  public class UpDateInfo:ILogInfo
  {
      public string Table { get; set; }
      public object[] UpdateParam { get; set; }
      public string UpdateWhere { get; set; }
      public DataTable UpdateData { get; set; }
  }
}
