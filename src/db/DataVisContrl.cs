/*
 * Counts data changes per table. SaveDataVis takes a non-select statement, pulls out the first
 * table name, and if that table appears in the lazily loaded UpDateDataConfig list, increments its
 * counter row in Sys_DataTableViS through the "UpDateDataTableDb" connection. Any exception is
 * swallowed, so counting never interrupts the caller.
 */
using System;
using System.Configuration;
using System.Data;

namespace SelveZa.db
{
   public  class DataVisContrl
    {
       /// <summary>
       /// Holds ",t1,t2," in lowercase. Null means not loaded yet; empty means the setting is
       /// absent or no tables are listed. The field is static and shared with no locking.
       /// </summary>
       public static string UpDateDataConfig;

       public static void SaveDataVis(string sql)
       {
           try
           {
               sql = sql.ToLower().Trim();
               // A statement containing "select " anywhere, including an insert ... select, is
               // skipped.
               if (sql.IndexOf("select ")>-1)return;           
               if (UpDateDataConfig == null)
               {
                   InitDbConfig();
               }
               if (UpDateDataConfig != null && UpDateDataConfig.Length > 0)
               {
                   string mTableName = "";
                   // Stripping the keywords and turning "(" into a space leaves the table as the
                   // first token. For example, "insert into orders(id) values(?)" becomes "orders
                   // id) values ?)", giving "orders".
                   sql = sql.Replace("insert ", "").Replace("into ", "").Replace("(", " ")
                           .Replace("delete ", "").Replace("*", "").Replace("from ", "")
                           .Replace("update ", "").Trim();
                   mTableName = sql.Split(new[] { ' ' })[0];
                   // The surrounding commas make the match whole-name only, so "order" does not
                   // match ",orders,".
                   if (UpDateDataConfig.IndexOf("," + mTableName + ",") > -1)
                   {
                       using (Dao data = new Dao("UpDateDataTableDb"))
                       {
                           data.En("update  Sys_DataTableViS set v=v+1 where vt=?", mTableName);
                       }
                   }

               }
           }
           catch
           {
           }
       }
       public static DataTable GetDataVis()
       {
           using (Dao data = new Dao("UpDateDataTableDb"))
           {
               return data.Fd("select * from Sys_DataTableViS");
           }
       }
       public static void InitDbConfig()
       {           
           // The app setting only switches the feature on. When present, the table list comes from
           // the vt column of Sys_DataTableViS, not from the setting's value.
           UpDateDataConfig = ConfigurationSettings.AppSettings["UpDateDataTableDb"];
           if (UpDateDataConfig == null) UpDateDataConfig = "";
           else
           {
               UpDateDataConfig = "";
               DataTable dt = GetDataVis();
               if (dt != null && dt.Rows.Count > 0)
               {
                   foreach(DataRow dr in dt.Rows)
                   {
                       UpDateDataConfig += "," + dr["vt"].ToString();                 
                   } 
                   UpDateDataConfig += ",";
               }
               UpDateDataConfig = UpDateDataConfig.ToLower();
           }
       }

    }
}
