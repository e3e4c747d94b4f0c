/*
 * Builds INSERT and UPDATE statement text and offers small helpers that test how a statement
 * starts and count "?" placeholders. The IList<IDataParameter> overloads take column names and
 * placeholders from the parameter names, using a prefix tag. The Dictionary overloads write
 * positional "?" markers and append the values, in the same order, to a list supplied by the
 * caller, so the SQL and its arguments stay aligned. The table name and the rest of the template
 * go through string.Format, so braces in them would break formatting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace SelveZa.db
{
   public class DaoUtil
    {
      public static string getUpdateStr(IList<IDataParameter> pas, string tableName, string where,string tag)
       {
           if (pas == null) { throw new Exception("无需要更新的字段信息！"); }
           StringBuilder SB = new StringBuilder();
           // The first parameter alone decides the form for all of them. If its name contains tag,
           // every name is taken as prefixed and Remove(0,1) strips exactly one leading character
           // to get the column. With tag "@" and names "@id","@name", the result is "UPDATE t SET
           // id=@id,name=@name ...". With bare names such as "id", the result is "id=@id".
           bool isweima = pas[0].ParameterName.Contains(tag);
           SB.Append("UPDATE {0} SET ");
           if (isweima)
           {
               foreach (IDataParameter par in pas)
               {  
                   //update  test set aa='1',bb='2' where cc='3'
                   SB.Append(par.ParameterName.Remove(0, 1));
                   SB.Append("=");
                   SB.Append(par.ParameterName);
                   SB.Append(",");
               }
           }
           else
           {
               foreach (IDataParameter par in pas)
               {
                   SB.Append(par.ParameterName);
                   SB.Append("=");
                   SB.Append(tag +par.ParameterName);
                   SB.Append(",");
               }              
           }
           // Drops the trailing comma left by the loop.
           SB.Length -= 1;
           // Only a space separates the SET list from {1}, so the where argument must carry its
           // own WHERE keyword.
           SB.Append(" {1}");
           string s = string.Format(SB.ToString(), tableName, where);
           return s;
       }

      public static string getInsertStr(IList<IDataParameter> pas, string tableName,string tag)
       {
           if (pas == null) { throw new Exception("无需要保存的字段信息！"); }
           StringBuilder SB = new StringBuilder();
           //insert into user(id,name,val,row,map) values(@id,@name,@val,@row,@map) 
           StringBuilder SBv = new StringBuilder();
           SB.Append("INSERT INTO  {0}(");
           SBv.Append(") VALUES (");
           bool isweima = pas[0].ParameterName.Contains(tag);
           if (isweima)
           {
               foreach (IDataParameter par in pas)
               {
                   SB.Append(par.ParameterName.Remove(0, 1));
                   SB.Append(",");
                   SBv.Append(par.ParameterName);
                   SBv.Append(",");
               }
           }
           else
           {
               foreach (IDataParameter par in pas)
               {
                   SB.Append(par.ParameterName);
                   SB.Append(",");
                   SBv.Append(tag +par.ParameterName);
                   SBv.Append(",");
               }
           }
           SB.Length -= 1;
           SBv.Length -= 1;
           SBv.Append(")");
           // Only the column part goes through string.Format; the VALUES part is appended
           // afterwards, so braces in parameter names there are not interpreted.
           string sql = string.Format(SB.ToString(), tableName)+ SBv.ToString();
           return sql;
       }
      /// <summary>
      /// Columns follow the dictionary's key enumeration order. Each key yields a "?" and its value
      /// is appended to objs, which is not cleared first. For {a:1,b:2} and table t the result is
      /// "INSERT INTO  t(a,b)values(?,?)", and 1 then 2 are appended to objs.
      /// </summary>
      public static string getInsertStr(Dictionary<string, object> pas, string tableName, List<object> objs)
      {
          if (pas == null||pas.Count==0) { throw new Exception("无需要保存的字段信息！"); }
          StringBuilder SB = new StringBuilder();
          //insert into user(id,name,val,row,map) values(@id,@name,@val,@row,@map) 
          StringBuilder SBv = new StringBuilder();
          SB.Append("INSERT INTO  {0}(");
          foreach (string a in pas.Keys)
          {
              SB.Append(a + ",");
              SBv.Append("?,");
              objs.Add(pas[a]);
          }
          SB.Length-=1;
          SB.Append(")values(");
          SBv.Length -= 1;
          SB.Append(SBv.ToString()+")");
          return string.Format(SB.ToString(), tableName);
         
      }
      /// <summary>
      /// Values go into objs in placeholder order: first one per SET column, then every entry of
      /// objw for the "?" markers inside whe. objw must be non-null because it is enumerated.
      /// </summary>
      public static string getUpdateStr(Dictionary<string, object> pas, string tableName,List<object> objs,string whe,object[] objw)
      {
          if (pas == null||pas.Count==0) { throw new Exception("无需要保存的字段信息！"); }
          StringBuilder SB = new StringBuilder();
          SB.Append("UPDATE  {0} SET ");
          foreach (string a in pas.Keys)
          {
              SB.Append(a+"=?,");             
              objs.Add(pas[a]);
          }
          SB.Length -= 1;
          SB.Append(" " + whe);
          foreach (object a in objw)
          {
              objs.Add(a);
          }
          return string.Format(SB.ToString(), tableName);
      }
      public static bool startContain(string s, string cs)
      {
          // The input is trimmed and lowercased but cs is not, so cs must be given in lowercase to
          // ever match. A null s throws.
          if (s.Trim().ToLower().IndexOf(cs) == 0) return true;
          else return false;
      }
      public static bool startContainSelect(string s)
      {
          return startContain(s, "select");
      }
      public static bool startContainDelete(string s)
      {
          return startContain(s, "delete");
      }
      public static bool startContainWhere(string s)
      {
          return startContain(s, "where");
      }
      public static int getParamNum(string sql)
      {
          string a = sql + "  Dic";
          if (a.IndexOf('?') > -1)
          {
              // Splitting on '?' gives one more piece than there are markers: "a=? and b=?" splits
              // into 3 pieces and returns 2. Question marks inside string literals are counted
              // too.
              return a.Split(new char[] { '?' }).Length - 1;
          }
          else return 0;
      }
    }
}
