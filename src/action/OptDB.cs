/*
 * Runs table operations described by an Operate through one TableDao. install creates the DAO, and
 * start begins a transaction. run picks add, del, update, find or get from the URL's OpType and
 * puts the result in OutObj. runEnd clears the per-operation table, key, list and parameters so
 * that the same DAO can serve the next run. end submits the transaction, and excBack rolls it
 * back.
 */
using System;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using SelveZa.db;
using SelveZa.db.util;
using SelveZa.log;

namespace SelveZa.action
{
    public class OptDB : IRunOperate
    {

        private TableDao dao;
        private string[] pas;
        private int pasLength;
        private string type;
        private Operate opt;

        public void install()
        {

            dao = new TableDao();
        }

        public void start()
        {
            dao.Begin();
        }

        private void addDaoParam()
        {
            if (opt.param.Count > 0)
            {
                foreach (string key in opt.param.Keys)
                {
                    dao.addParam(key, opt.param[key]);
                }
            }
        }

        /// <summary>
        /// OpParam holds the table or SQL text, an optional key, and an optional IsAdd flag. An
        /// unsupported OpType throws after the parameters have already been added.
        /// </summary>
        public void run(Operate opt)
        {
            this.opt = opt;

            pas = opt.Url.OpParam;
            pasLength = pas.Length;
            type = opt.Url.OpType;
            addDaoParam();
            if (type.Equals("add"))
            {
                this.add();
            }
            else if (type.Equals("del"))
            {
                this.del();
            }
            else if (type.Equals("update"))
            {
                this.update();
            }
            else if (type.Equals("find"))
            {
                this.find();
            }
            else if (type.Equals("get"))
            {
                this.get();
            }

            else
            {
                throw new Exception( "不支持的方法【" + type + "】!");
            }

        }


        public void runEnd()
        {
            dao.TableName = null;
            dao.Key = null;
            dao.clearList();
            dao.clearParam();
        }

        public void end()
        {
            dao.Submit();
        }

        public void excBack()
        {
            dao.Rollback();
        }

        public void unInstall()
        {

        }

        /// <summary>
        /// For example, OpParam ["users","id","false"] gives table users, key id and IsAdd false.
        /// With two entries IsAdd becomes true. With one entry, Key and IsAdd are left as they
        /// were.
        /// </summary>
        private void initDaoInfo()
        {
            dao.TableName = pas[0];
            if (pasLength > 1)
            {
                dao.Key = pas[1];
                if (pasLength > 2)
                {
                    dao.IsAdd = pas[2].Equals("true");
                }
                else
                {
                    dao.IsAdd = true;
                }
            }

        }

        private void add()
        {
            this.initDaoInfo();

            int a=dao.save();
            // A negative save result counts as failure. Otherwise the returned number goes to
            // OutObj.
            if (a < 0)
                throw new Exception("执行add方法失败！");
            opt.OutObj = a; 
        }

        private void del()
        {
            this.initDaoInfo();

            string s = "";
            // A table value containing "delete " is used as the whole statement. Otherwise the
            // condition becomes "key=@key", or stays empty when there is no key.
            if (dao.TableName.ToLower().IndexOf("delete ") > -1)
            {
                s = dao.TableName;
            }
            else
            {
                if (dao.Key != null && dao.Key.Length > 0)
                {
                    s = dao.Key + "=@"+dao.Key;
                }
            }
            
           bool r= dao.del(s);
            opt.OutObj = r;
           if(!r)
            throw new Exception("执行del方法失败！");

        }

        private void update()
        {
            this.initDaoInfo();
            string s = "";
            // A key containing "where " is used as the condition. Otherwise "key=@key" is used
            // only when a parameter with the key's name exists, so the value can be bound.
            if (dao.Key.ToLower().IndexOf("where ") >-1)
            {
                s = dao.Key;
            }
            else
            {
                if (dao.Key != null && dao.Key.Length > 0)
                {

                    if(opt.param.ContainsKey(dao.Key))
                        s = dao.Key + "=@" + dao.Key;
                    
                }
            }
            
          int r= dao.update(s);
          opt.OutObj = r;
          if(r<0)
            throw new Exception("执行update方法失败！");

        }

        /// <summary>
        /// Builds a "from ..." query text. It then adds a validated filter and order and runs it,
        /// either paged or in full.
        /// </summary>
        private void find()
        {
            this.initDaoInfo();

            string s = "";
            if (dao.TableName.ToLower().IndexOf("from ") > -1)
            {
                s = dao.TableName;
            }
            else
            {

                s = "from " + dao.TableName??"";
            }

            // Any existing order clause is cut off first, because the added condition must come
            // before ORDER BY.
            if (opt.param.ContainsKey("flex_wzSelectSQL")) {
                int oid = s.Trim().ToLower().LastIndexOf("order ");
                if (oid > 0) {
                    s = s.Substring(0,oid);
                }
                string sss = opt.param["flex_wzSelectSQL"];
                // 条件只由字段、比较符、and/or/not、括号和@参数组成，值经@参数传入
                string t = sss;
                while (Regex.IsMatch(t, @"\([^()]*\)")) t = Regex.Replace(t, @"\(([^()]*)\)", " $1 ");
                // Parentheses are peeled one level at a time before the shape is checked. For
                // example, "(a=@a or b like @b) and c>@c" becomes "a=@a or b like @b and c>@c",
                // which matches. A literal value such as "a=1" does not match.
                if (!Regex.IsMatch(t, @"^\s*(not\s+)?[\w.]+\s*(=|<>|!=|<=|>=|<|>|\s(not\s+)?like\s)\s*@\w+(\s+(and|or)\s+(not\s+)?[\w.]+\s*(=|<>|!=|<=|>=|<|>|\s(not\s+)?like\s)\s*@\w+)*\s*$", RegexOptions.IgnoreCase))
                    throw new Exception("无效的查询条件【" + sss + "】！");

                // Appends with "and (...)" when a where clause already exists after position 0,
                // and with " where " otherwise.
                if (s.ToLower().IndexOf("where ") > 0)
                {
                    s = s + " and (" + sss + ")";
                }
                else {
                    s = s + " where " + sss;
                }
            }
            if (opt.param.ContainsKey("flex_OrdField"))
            {
                int oid = s.Trim().ToLower().LastIndexOf("order ");
                if (oid > 0)
                {
                    s = s.Substring(0, oid);
                }
                // 排序只由字段名和asc/desc组成
                if (!Regex.IsMatch(opt.param["flex_OrdField"], @"^\s*order\s+by\s+[\w.]+(\s+(asc|desc))?(\s*,\s*[\w.]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
                    throw new Exception("无效的排序【" + opt.param["flex_OrdField"] + "】！");
                s = s + " "+ opt.param["flex_OrdField"];
            }
            Log.write("SQL===================", s);

            // The page maps to a 1-based inclusive row range. Page 2 with size 10 gives rows 11 to
            // 20.
            if (opt.param.ContainsKey("pageSize"))
            {
                int pagesize = int.Parse(opt.param["pageSize"].ToString());
                int page = int.Parse(opt.param["page"].ToString());
                opt.OutObj = dao.find(s, (page - 1) * pagesize + 1, page * pagesize);
                // When isChangeKey is present, the total row count goes to OutObjTwo. It uses the
                // text from "from " onward with any order clause removed, and the parameters are
                // added again before this second query.
                if (opt.param.ContainsKey("isChangeKey")) {
                    int oid = s.Trim().ToLower().IndexOf("from ");
                    s = "select count(*) " + s.Substring(oid);
                    oid = s.Trim().ToLower().LastIndexOf("order ");
                    if (oid > 0)
                    {
                        s = s.Substring(0, oid);
                    }
                    addDaoParam();
                    opt.OutObjTwo = dao.get(s).ToInt();
                }
            }
            else
            {
                opt.OutObj = dao.find(s);
            }
        }

        /// <summary>
        /// Builds the same "from ..." text as find and returns the DAO's single value as a string.
        /// </summary>
        private void get()
        {
            this.initDaoInfo();

            string s = "";
            if (dao.TableName.ToLower().IndexOf("from ") >-1)
            {
                s =dao.TableName;
            }
            else {

                s = "from " + dao.TableName??"";
            }

            opt.OutObj =dao.get(s).ToString();
            
        }
    }
}
