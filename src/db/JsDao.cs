/*
 * Builds SQL for one table and runs it through Dao, returning rows as JSObject maps keyed by
 * lowercased column names. Setters such as tab/orm, key, seq, col, order and link fill
 * per-instance state and return the same instance for chaining. Fd(JSObject) reads that state and
 * then clears the column list, order, joins and where text, so they must be set again before each
 * such query; Get(JSObject), Exits and the code and number generators go through it. The
 * string-based Fd overloads, Count and the aggregate helpers build their own SELECT from the table
 * name alone. Add, Update and Save go through save, which uses the comma-separated key list and
 * the seq setting to create keys, chooses between insert and update, and passes column values to
 * Dao as named parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.JScript;
using System.Data;
using System.Reflection;
namespace SelveZa.db
{
  public class JsDao
  {
      private Dao dao;
      //	表名
      private string table;
      //	键名
      private string mykey;
      /// <summary>
      /// Key source for Add and Save. The value "auto" takes the max of the single key column plus
      /// one, and any other value is passed to dao.Seq. In Add, a null or empty value skips key
      /// generation.
      /// </summary>
      private string _seq;
       //	查询语句
      private string querycloumn;
      /// <summary>
      /// ORDER BY text used only by Fd(JSObject), and only while px is true. It is cleared after
      /// each such query.
      /// </summary>
      private string myorder;
      /// <summary>
      /// Appended as-is after the FROM and join part when Fd(JSObject) gets a null object. It is
      /// cleared after each such query.
      /// </summary>
      private string querywhere;
      /// <summary>
      /// 连接表
      /// </summary>
      private List<linkTable> _link = new List<linkTable>();
      //是否排序
      private bool px = true;

      public JsDao(Dao _dao)
      {
              dao = _dao;
      }

      /// <summary>
      /// tab and orm both set the same table name. Chaining works because each setter returns this.
      /// </summary>
      public JsDao tab(string tab)
      {
              table = tab;
              return this;
      }
      public JsDao orm(string tab)
      {
              table = tab;
              return this;
      }
      /// <summary>
      /// Comma-separated key column names. save splits this list, and GetNexNum throws when it
      /// holds more than one name.
      /// </summary>
      public JsDao key(string _key)
      {
              mykey = _key;
              return this;
      }

      public JsDao seq(string _seq)
      {
      this._seq = _seq;
      return this;
      }

      public JsDao col(string c)
      {
        querycloumn = c;
        return this;
      }

      public JsDao order(string c)
      {
        myorder = c;
        return this;
      }

      /// <summary>
      /// Each call adds one LEFT JOIN. Joins accumulate until the next Fd(JSObject) uses and clears
      /// them.
      /// </summary>
      public JsDao link(string tabl, string w)
      {
        _link.Add(new linkTable(tabl, w));
        return this;
      }
     
      /// <summary>
      /// Builds "select list from table". If w already contains "where" in any case, w is appended
      /// as-is; otherwise it follows " where ". For example, list "id,name", w "age&gt;?" and one
      /// argument 18 run select id,name from the table where age&gt;? with [18]. A null param array
      /// runs the text without parameters.
      /// </summary>
      public List<JSObject> Fd(string list, string w, params object[] param)
      {
          dao.ClearParam();
          StringBuilder sb = new StringBuilder();
          if (string.IsNullOrEmpty(list))
          {
            sb.Append("select * from ");
          }
          else
          {
            sb.Append("select " + list + " from ");
          }
          sb.Append(table + "  ");
          if (!string.IsNullOrEmpty(w))
          {
            if (w.ToLower().Contains("where"))
            {
              sb.Append(w);
            }
            else
            {
              sb.Append(" where " + w);
            }
          }
          DataTable dt = null;
          if (param == null)
          {
            dt = dao.Fd(sb.ToString());
          }
          else
          {
            dt = dao.Fd(sb.ToString(), param);
          }
          List<JSObject> list1 = new List<JSObject>();
          if (dt != null)
          {
              // Column names are lowercased, so callers read aliases such as "cc" or "count" in
              // lower case whatever case the SQL used.
              foreach (DataRow dr in dt.Rows)
              {
                  JSObject obj = new JSObject();

                  foreach (DataColumn dc in dt.Columns)
                  {
                      obj[dc.ColumnName.ToLower()] = dr[dc.ColumnName];
                  }
                  list1.Add(obj);


              }
              dt.Dispose();
          }
          return list1;
      }

      /// <summary>
      /// A call with exactly two strings binds to Fd(list, w) in normal form, not here. Because of
      /// that, a lone string argument meant as a parameter is taken as the WHERE text of the other
      /// overload.
      /// </summary>
      public List<JSObject> Fd(string w, params object[] param)
      {
              return Fd(null, w, param);
      }

      public List<JSObject> Fd(string list, string w)
      {
              return Fd(list, w, null);
      }

      /// <summary>
      /// Builds the query from the builder state and requires a table name. Each public field of
      /// obj becomes an equality test joined by and; for example, obj {code:"01", ifuse:1} gives
      /// where code=? and ifuse=? with ["01",1]. A null obj appends querywhere instead.
      /// </summary>
      public List<JSObject> Fd(JSObject obj)
      {

          List<JSObject> list1 = new List<JSObject>();
          if (string.IsNullOrEmpty(table)) throw new Exception("实例名【orm】不能为空！");
          StringBuilder sb = new StringBuilder();
          sb.Append("select ");
          if (string.IsNullOrEmpty(querycloumn))
          {
            querycloumn = "*";
          }
          sb.Append(querycloumn + " from ");
          if (_link.Count == 0)
          {
            sb.Append(table + " ");
          }
          else
          {
            // When joins exist, the main table gets alias "a" for join conditions. A name that
            // already contains " a", such as "orders a", is kept as given.
            if (table.Contains(" a"))
            {
              sb.Append(table + "  ");
            }
            else
            {
              sb.Append(table + "  a ");
            }
            foreach (linkTable l in _link)
            {
              sb.Append(" left join " + l.Table + " on " + l.Where + " ");
            }
          }
          List<object> param = new List<object>();
          if(obj!=null)
          {
            sb.Append("where ");
            FieldInfo[] fileds = obj.GetFields(BindingFlags.Public);
            foreach (FieldInfo f in fileds)
            {
              sb.Append(f.Name + "=? and ");
              param.Add(obj[f.Name]);
            }
            if (param.Count > 0)
            {
              // Drops the trailing "and " (4 characters), leaving the last "=? " test in place.
              sb.Length = sb.Length - 4;
            }
          } 
          else
          {
            if(!string.IsNullOrEmpty(querywhere)) sb.Append(querywhere);
          }
          
          if (!string.IsNullOrEmpty(myorder)&&px)
          {
            sb.Append(" order by " + myorder);
          }
          // Builder state is one-shot: joins, column list, order and where text are cleared here,
          // so chained settings affect only this query. Table, key and seq stay.
          _link.Clear();
          querycloumn = "";
          myorder = "";
          querywhere = "";
          DataTable dt = null;
          if (param.Count > 0) dt = dao.Fd(sb.ToString(), param.ToArray()); else dt = dao.Fd(sb.ToString());
          foreach (DataRow dr in dt.Rows)
          {
              JSObject obj1 = new JSObject();

              foreach (DataColumn dc in dt.Columns)
              {
                  obj1[dc.ColumnName.ToLower()] = dr[dc.ColumnName];
              }
              list1.Add(obj1);


          }
          dt.Dispose();
          return list1;
        
      }

      /// <summary>
      /// Returns the first row of Fd(JSObject), or null when no row matches. An order set before
      /// the call decides which row that is.
      /// </summary>
      public JSObject Get(JSObject obj)
      {
        List<JSObject> objs = Fd(obj);
        if (objs.Count > 0)
        {
          return objs[0];
        }
        return null;
      }
      /// <summary>
      /// Same first-row-or-null rule over the string-based Fd, which ignores col, order and link.
      /// </summary>
      public JSObject Get(string list,string w,params object[] param)
      {
        List<JSObject> objs = Fd(list, w, param);
        if (objs.Count > 0) return objs[0];
        else return null;
      }
      public JSObject Get(string w, params object[] param)
      {
        return Get(null,w, param);
      }
      public JSObject Get(string w)
      {
        return Get(null, w, null);
      }
      /// <summary>
      /// Runs count(1) with the same WHERE that Fd(JSObject) builds from obj. px is turned off so
      /// no ORDER BY is added to the aggregate, and the col setting is used up by that query. The
      /// count is read back under the lowercased alias "cc".
      /// </summary>
      public bool Exits(JSObject obj)
      {
        px = false;
        col("count(1) as cc");
        JSObject o = Get(obj);
        px = true;
        if (o != null)
        {
          string count = o["cc"] + "";
          return int.Parse(count) > 0;
        }
        return false;
      }
      public string GetNext2Code(string code,string supf,JSObject obj)
      {
        return GetNextCode(2, code, supf, obj);
      }
      public string GetNext3Code(string code, string supf, JSObject obj)
      {
        return GetNextCode(3, code, supf, obj);
      }
      public string GetNext4Code(string code, string supf, JSObject obj)
      {
        return GetNextCode(4, code, supf, obj);
      }
      /// <summary>
      /// Computes the next hierarchical code from max(code) among rows matching obj; obj[supf]
      /// holds the parent code, and "0" marks the top level. At top level, an empty result gives
      /// Bl("1",len), and max "05" gives 6 and Bl("6",len). For a child, parent "01" with max
      /// "0103" strips the prefix to "03", adds one, and returns "01" + Bl("4",len).
      /// </summary>
      public string GetNextCode(int len,string code, string supf, JSObject obj)
      {
        // The caller's column list is saved and restored, but Fd(JSObject) still clears order,
        // joins and where text.
        string q = querycloumn;
        px = false;
        querycloumn = "max(" + code + ") as CC";
        JSObject o = Get(obj);
        querycloumn = q;
        px = true;
        // When supf is one of obj's fields, the parent code also filters the max query, so the max
        // comes only from that parent's children.
        string sup = obj[supf] + "";
        if (sup.Equals("0"))
        {
          if (o == null) return util.StringUtil.Bl("1",len);
          else{
            string k = o["cc"] + "";
            if (string.IsNullOrEmpty(k))
            {
              return util.StringUtil.Bl("1", len);
            }
            else
            {
              int w = int.Parse(k) + 1;
              checkmaxcode(w,len);
              return util.StringUtil.Bl(w + "",len);
            }
          }
        }
        else
        {
          if (o == null)
          {
            return sup + util.StringUtil.Bl("1", len);
          }
          else
          {
            string k = o["cc"] + "";
            if (string.IsNullOrEmpty(k))
            {
              return sup + util.StringUtil.Bl("1", len);
            }
            else
            {
              int w = int.Parse(k.Substring(sup.Length)) + 1;
              checkmaxcode(w, len);
              return sup + util.StringUtil.Bl(w + "", len);
            }
          }
        }
      }
      /// <summary>
      /// Returns max(ordf) + 1 among rows matching obj, or 1 when there is no row or the max is
      /// null. Unlike GetNextCode it leaves px on.
      /// </summary>
      private int GetNextNum(string ordf, JSObject obj)
      {
        string q = querycloumn;
        querycloumn = "max(" + ordf + ") as CC";
        JSObject o = Get(obj);
        querycloumn = q;
        if (o == null) return 1;
        else
        {
          string k = o["cc"] + "";
          if (string.IsNullOrEmpty(k)) return 1;
          else return int.Parse(k) + 1;
        }
      }
      /// <summary>
      /// Only a single-column key can be numbered; a key list such as "a,b" throws.
      /// </summary>
      private int GetNexNum()
      {
        string[] keys = mykey.Split(',');
        if (keys.Length == 1)
        {
          return GetNextNum(keys[0], null);
        }
        else throw new Exception("获取下一编号不能是复合主键！");
      }
      /// <summary>
      /// Same single-key rule, but the max is taken only among rows matching obj.
      /// </summary>
      private int GetNexNum(JSObject obj)
      {
        string[] keys = mykey.Split(',');
        if (keys.Length == 1)
        {
          return GetNextNum(keys[0], obj);
        }
        else throw new Exception("获取下一编号不能是复合主键！");
      }
      /// <summary>
      /// Rejects a value wider than len digits for len 1 to 9; for example, len 3 and 1000 throws.
      /// Other len values are not checked.
      /// </summary>
      private void checkmaxcode(int c,int len)
      {
        if (len == 1 && c > 9)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 2 && c > 99)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 3 && c > 999)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 4 && c > 9999)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 5 && c > 99999)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 6 && c > 999999)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 7 && c > 9999999)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 8 && c > 99999999)
        {
          throw new Exception("到达最大编码！");
        }
        if (len == 9 && c > 999999999)
        {
          throw new Exception("到达最大编码！");
        }
      }
      public JSObject Add(JSObject obj)
      {
        return save(obj,SaveType.Add);
      }
      public JSObject Update(JSObject obj)
      {
        return save(obj, SaveType.Update);
      }
      public JSObject Save(JSObject obj)
      {
        return save(obj, SaveType.Save);
      }
      /// <summary>
      /// Deletes rows matching every public field of obj. DelIfuse instead sets the ifuse column to
      /// 0 on those rows.
      /// </summary>
      public void Del(JSObject obj)
      {
        Del(obj, null);
      }
      public void DelIfuse(JSObject obj)
      {
        Del(obj, "ifuse");
      }

      /// <summary>
      /// Each public field of obj becomes an equality test joined by and. A non-empty delBz turns
      /// the delete into "update table set delBz=0" with the same conditions. A dao.En result below
      /// 1 throws, so matching no row counts as failure.
      /// </summary>
      public void Del(JSObject obj, string delBz)
      {
        StringBuilder sb = new StringBuilder();
        FieldInfo[] fileds = obj.GetFields(BindingFlags.Public);
        object[] param = new object[fileds.Length];
        int i = 0;
        foreach (FieldInfo f in fileds)
        {
          sb.Append(f.Name + "=? and ");
          param[i] = obj[f.Name];
          i++;
        }
        sb.Length = sb.Length - 4;
        int d = -1;
        if (string.IsNullOrEmpty(delBz))
        {
          d = dao.En("delete from "+table+" where "+sb.ToString(), param);
        }
        else
        {
          d = dao.En("update "+table+" set "+delBz+"=0 where "+sb.ToString(), param);
        }
        if (d < 1) throw new Exception("删除失败！");
      }
      
      /// <summary>
      /// Chooses between insert and update. Add always inserts, after optionally generating the
      /// first key. Update always updates by all key columns. Save generates a key and inserts when
      /// the first key is null or empty; otherwise it asks dao.Exits whether the key exists.
      /// Returns obj with any generated key written into it.
      /// </summary>
      private JSObject save(JSObject obj, SaveType ty)
      {
        try
        {
          string[] keys = mykey.Split(',');
          object[] param = new object[keys.Length];
          StringBuilder sb = new StringBuilder();
          //是否有此数据
          bool having = false;
          if (ty == SaveType.Add)
          {
            having = false;
            if (!string.IsNullOrEmpty(_seq))
            {
                if ("auto".Equals(_seq))
                {
                    // "auto" numbers by max(key) + 1 over the whole table. This runs Fd(JSObject),
                    // which clears any pending order, joins and where text.
                    obj[keys[0]] = GetNexNum();
                }
                else
                {
                    long i = dao.Seq(_seq);
                    obj[keys[0]] = i;
                }
            }
          }
          else if (ty == SaveType.Update)
          {
            for (int i = 0; i < keys.Length; i++)
            {
              sb.Append(keys[i] + "=? and ");
              param[i] = obj[keys[i]];
            }
            // Drops the final "and " so sb is a complete WHERE body for dao.Update.
            sb.Length = sb.Length - 4;
            having = true;
          }
          else
          {
            for (int i = 0; i < keys.Length; i++)
            {
              sb.Append(keys[i] + "=? and ");
              param[i] = obj[keys[i]];
            }
            // Only the first key is checked. An empty first key means a new row, whatever the
            // other key columns hold.
            if (param[0]==null||string.IsNullOrEmpty(param[0]+""))
            { 
              having = false;
              if ("auto".Equals(_seq))
              {
                
                  obj[keys[0]] = GetNexNum();
              }
              else
              {
                  long i = dao.Seq(_seq);
                  obj[keys[0]] = i;

              }
            }
            else
            {
              sb.Length = sb.Length - 4;
              having = dao.Exits(table, sb.ToString(), param);
              
            }
          }
          // Runs after key generation and the existence check, so the named-parameter list holds
          // only this row's columns.
          dao.ClearParam();
          FieldInfo[] fileds = obj.GetFields(BindingFlags.Public);
          foreach (FieldInfo f in fileds)
          {
            // Key columns are left out of the column list, and the orm and orm_key fields are
            // never written. Every other field is logged at Error level and added as a named
            // parameter.
            if (!(f.Name.Equals("orm") || f.Name.Equals("orm_key") || Array.IndexOf(keys, f.Name) > -1))
            {
              SelveZa.log.Log.WriteLogs(f.Name+"---"+obj[f.Name], "jsdao", SelveZa.log.MsgLevel.Error);
              dao.addParam(f.Name, obj[f.Name]);
            }
          }
          if (having)
          {
            // Updates through the key WHERE built above with its positional values; a negative
            // result throws.
            int i= dao.Update(table, sb.ToString(), param);
            if (i < 0)
            {
                throw new Exception("更新【" + table+ "】失败！");
            }
          }
          else
          {
            // For inserts the key values are added as well, skipping any key that is null.
            for (int i = 0; i < keys.Length; i++)
            {
              if (obj[keys[i]] != null)
              {
                dao.addParam(keys[i], obj[keys[i]]);
              }
            }
            int n = dao.Insert(table);
            if (n < 0)
            {
                throw new Exception("新增【" + table + "】失败！");
            }

          }
          return obj;
        }
        catch (Exception ex)
        {
          // Any failure, including the negative-result exceptions above, is logged with its stack
          // trace and rethrown.
          SelveZa.log.Log.WriteLogs(ex.Message + ex.StackTrace, "jsdao", SelveZa.log.MsgLevel.Error);
          throw ex;
        }

      }
      /// <summary>
      /// Updates every row matching w. Unlike save, all public fields of obj, key fields included,
      /// become named parameters. A null param array calls dao.Update without positional values.
      /// </summary>
      public void Update(JSObject obj,string w,params object[] param)
      {
        dao.ClearParam();
        FieldInfo[] fileds = obj.GetFields(BindingFlags.Public);
        foreach (FieldInfo f in fileds)
        {
          dao.addParam(f.Name,obj[f.Name]) ;
        }
        if (param == null)
        {
          int i = dao.Update(table, w);
          if (i < 0)
          {
            throw new Exception("更新【" + table + "】失败！");
          }
        }
        else
        {
          int i = dao.Update(table, w, param);
          if (i < 0)
          {
              throw new Exception("更新【" + table + "】失败！");
          }
        }
      }
      public void Update(JSObject obj, string w)
      {
        Update(obj, w, null);
      }
      /// <summary>
      /// Uses the string-based Fd, so w follows its where rule and builder state is ignored. The
      /// result is read from the lowercased alias count.
      /// </summary>
      public int Count(string w,params object[] param)
      {
        List<JSObject> os = Fd("count(1) as count", w, param);
        if (os.Count > 0)
        {
          return int.Parse(os[0]["count"].ToString());
        }
        else return 0;
      }
      public int Count(string w)
      {
        return Count(w, null);
      }
      public int Count()
      {
        return Count(null, null);
      }
      /// <summary>
      /// Returns the raw aggregate value under alias maa. When no rows match, SQL yields NULL,
      /// which arrives as DBNull.Value rather than null.
      /// </summary>
      public object Max(string filed,string w, params object[] param)
      {
        List<JSObject> os = Fd("max(" + filed + ") as maa", w, param);
        if (os.Count > 0)
        {
          return os[0]["maa"];
        }
        else return null;
      }
      public object Max(string filed,string w)
      {
        return Max(filed, w, null);
      }
      public object Max(string filed)
      {
        return Max(filed, null, null);
      }
      public object Min(string filed, string w, params object[] param)
      {
        List<JSObject> os = Fd("min(" + filed + ") as maa", w, param);
        if (os.Count > 0)
        {
          return os[0]["maa"];
        }
        else return null;
      }
      public object Min(string filed, string w)
      {
        return Min(filed, w, null);
      }
      public object Min(string filed)
      {
        return Min(filed, null, null);
      }
      public object Avg(string filed, string w, params object[] param)
      {
        List<JSObject> os = Fd("avg(" + filed + ") as maa", w, param);
        if (os.Count > 0)
        {
          return os[0]["maa"];
        }
        else return null;
      }
      public object Avg(string filed, string w)
      {
        return Avg(filed, w, null);
      }
      public object Avg(string filed)
      {
        return Avg(filed, null, null);
      }
      public object Stdev(string filed, string w, params object[] param)
      {
        List<JSObject> os = Fd("stdev(" + filed + ") as maa", w, param);
        if (os.Count > 0)
        {
          return os[0]["maa"];
        }
        else return null;
      }
      public object Stdev(string filed, string w)
      {
        return Stdev(filed, w, null);
      }
      public object Stdev(string filed)
      {
        return Stdev(filed, null, null);
      }
      /// <summary>
      /// Sum, like Min, Avg and Stdev, differs from Max only in the SQL function wrapped around
      /// filed.
      /// </summary>
      public object Sum(string filed, string w, params object[] param)
      {
        List<JSObject> os = Fd("sum(" + filed + ") as maa", w, param);
        if (os.Count > 0)
        {
          return os[0]["maa"];
        }
        else return null;
      }
      public object Sum(string filed, string w)
      {
        return Sum(filed, w, null);
      }
      public object Sum(string filed)
      {
        return Sum(filed, null, null);
      }
  }
}
