/*
 * Runs SQL against a Hubble server through Hubble.SQLClient, opening a new connection for each
 * call. formatSql rewrites "?" markers into named "@P0", "@P1"… parameters. On failure, find and
 * En store the message in ErrMsg, log it, and return null or -1 instead of throwing. Fd maps the
 * rows of find's result to objects of T through the valdevel member mappings. Dispose does nothing
 * because no connection outlives a call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using SelveZa.valdevel;
using SelveZa.util;

namespace SelveZa.db
{
   public class FallDao:IDisposable
    {
       string connstr;
       /// <summary>
       /// Set from the MinimumCapacity of the last successful find result; a failed call leaves the
       /// previous value.
       /// </summary>
       public int AllCount = 0;
       /// <summary>
       /// Reset at the start of each find and En, so it reflects only the latest call.
       /// </summary>
       public string ErrMsg = null;
        /// <summary>
        /// The connection string is looked up from application settings by appkey. If none is
        /// found, "srv:news" becomes "Data Source=srv;Initial Catalog=news", and a bare name is
        /// used as the catalog on the local machine.
        /// </summary>
        public FallDao(string appkey)
        {
            connstr = StringUtil.AppStr(appkey);
            if (string.IsNullOrEmpty(connstr))
            {
                if (appkey.Contains(":"))
                {
                    var temp = appkey.Split(new []{':'});
                    connstr = "Data Source=" + temp[0] + ";Initial Catalog=" + temp[1];
                }
                else
                    connstr = "Data Source=127.0.0.1;Initial Catalog=" + appkey; 
            }
        }
        

       public DataTable find(string sql,params object[] objs)
       {
           ErrMsg = null;
           using (var con = new Hubble.SQLClient.HubbleAsyncConnection(connstr))
           {
               try
               {
                   System.Diagnostics.Stopwatch timeRun = new System.Diagnostics.Stopwatch();
                   timeRun.Start();            
                   string sqln = null;
                   var d = formatSql(sql, out sqln, objs);
                   var puda = new Hubble.SQLClient.HubbleDataAdapter();
                   puda.SelectCommand = new Hubble.SQLClient.HubbleCommand(sqln, con);
                   if (d != null)
                   {
                       foreach (string s in d.Keys)
                           puda.SelectCommand.Parameters.Add(s, d[s]);
                   }
                   // Only the first table of the returned DataSet is used.
                   DataSet ds=puda.SelectCommand.Query();
                   AllCount = ds.Tables[0].MinimumCapacity;
                   timeRun.Stop();
                   // Logs the SQL as the caller wrote it, before placeholder rewriting, with the
                   // elapsed time in milliseconds; this happens only on success.
                   log.Log.write("FullDao", "SQL:" + sql + " RunTime:" + timeRun.ElapsedMilliseconds);
                   return ds.Tables[0];
               }
               catch (Exception ex)
               {
                   ErrMsg = ex.Message;
                   log.Log.write("FullDao", "Err:" + ex.Message);
               }
           }
          
           return null;
       }
       public int En(string sql, params object[] objs)
       {
           ErrMsg = null;
           using (var con = new Hubble.SQLClient.HubbleAsyncConnection(connstr))
           {
               try
               {
                   System.Diagnostics.Stopwatch timeRun = new System.Diagnostics.Stopwatch();
                   timeRun.Start();
                   string sqln = null;
                   var d = formatSql(sql, out sqln, objs);
                   var com = new Hubble.SQLClient.HubbleCommand(sqln, con);
                   if (d != null)
                   {
                       foreach (string s in d.Keys)
                           com.Parameters.Add(s, d[s]);
                   }              
                   // Returns the affected-row count; -1 means an exception occurred and ErrMsg
                   // holds its message.
                   return com.ExecuteNonQuery();
                   
               }
               catch (Exception ex)
               {
                   ErrMsg = ex.Message;
                   log.Log.write("FullDao", "Err:" + ex.Message);
               }
           }
           
           return -1;
       }
       public List<T> Fd<T>(string sql, params object[] objs)
       {
            YMemberMappingCollection mappings = (YMemberMappingCollection)ObjectManager.GetMemberMappings(typeof(T));

           DataTable tt = find(sql, objs);
            // A null return means find failed, and ErrMsg says why.
            if (tt == null) return null;
            SelveZa.valdevel.IDataReader r = new SelveZa.valdevel.DataTableRead(tt, mappings, null);
            List<T> r1 = SelveZa.valdevel.ObjectManager.CreateObject<List<T>>(r);
            return r1;
       }
       private Dictionary<string, object> formatSql(string sql, out string sqln, object[] obj)
       {
           sqln = sql;
           if (sql.IndexOf('?') > 0)
           {
               var d = new Dictionary<string, object>();
               StringBuilder sb = new StringBuilder();
               var ss = sql.Split('?');
               for (int i = 0; i < ss.Length - 1; i++)
               {
                   object o = null;
                   sb.Append(ss[i] + "@P" + i);
                   if (i < obj.Length) o = obj[i]; else o = obj[obj.Length - 1];
                   // A MySqlDateTime is replaced by its Value before it is sent as a parameter.
                   if (o is MySql.Data.Types.MySqlDateTime)
                   {
                       o = ((MySql.Data.Types.MySqlDateTime)o).Value;
                   }
                   d["@P" + i] = o;
               }
               sb.Append(ss[ss.Length - 1]);
               sqln = sb.ToString();
               return d;
           }
           return null;
       }

       #region IDisposable 成员

       public void Dispose()
       {

       }

       #endregion
   }
}
