/*
 * Exercises the database layer against SQLite, MySQL/MariaDB and adapters that cannot connect. It
 * covers the Dao's paging and insert ids, ORM table creation, and each adapter's parameter naming,
 * page SQL and failure to open. It also covers TableDao, ObjDao, SaveDao and JsDao round trips,
 * plus the query log, the write counter and the FallDao error text. Most tests rebuild their
 * SQLite table through Lite, so each starts from an empty table. Js builds JSObject rows from
 * alternating names and values for the JsDao tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.JScript;
using SelveZa.db;
using SelveZa.json;
using SelveZa.orm;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>
    /// AutoCreate lets OrmDao create T_LITE_NOTE the first time a LiteNote is added. The "{autodb}"
    /// key is filled by the database, and the tests read it back from Id after Add.
    /// </summary>
    [OTable(TableName = "T_LITE_NOTE", DbConn = "SqliteDb", AutoCreate = true)]
    public class LiteNote
    {
        [OField(IsKey = true, DefValue = "{autodb}")]
        public int Id { get; set; }
        [OField(Length = 50)]
        public string Title { get; set; }
    }

    [ATable("T_LITE_OBJ")]
    public class LiteObj
    {
        public int id { get; set; }
        /// <summary>
        /// IsRepeat=false makes ObjDao reject a second save with the same code, with the message
        /// checked in TableDaoAndObjDao_SaveFindAndDeleteOnSqlite.
        /// </summary>
        [AField(IsRepeat = false)]
        public string code { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Keyed by the text column code; TableDao_TextKeysWhereConditionsAndAnotherConnection uses it
    /// to update, get and delete through a key that contains a quote.
    /// </summary>
    [ATable("T_LITE_TXT", Key = "code", IsAdd = false)]
    public class LiteTxt
    {
        public string code { get; set; }
        public string name { get; set; }
    }

    /// <summary>SQLiteDB naming its parameters with ':', as OraSqlDB does.</summary>
    public class ColonSQLiteDB : SQLiteDB, IDataBase
    {
        /// <summary>
        /// `new` hides SQLiteDB.getTpf. Because the class lists IDataBase again, calls made through
        /// the interface reach this method and get ":".
        /// </summary>
        public new string getTpf() { return ":"; }
    }

    public class AdapterTests : HostTest
    {
        /// <summary>
        /// Creates the table if it is absent and deletes all its rows, so callers get an empty
        /// table. The caller owns the returned Dao and disposes it.
        /// </summary>
        static Dao Lite(string table, string cols)
        {
            Dao dao = new Dao("SqliteDb");
            dao.En("create table if not exists " + table + " (" + cols + ")");
            dao.En("delete from " + table);
            return dao;
        }

        /// <summary>
        /// Takes alternating names and values: Js("a", 1, "b", 2) sets a=1 and then b=2, in that
        /// order. An odd count would index past the end of the array.
        /// </summary>
        static JSObject Js(params object[] kv)
        {
            JSObject o = new JSObject();
            for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1];
            return o;
        }

        [Fact]
        public void Sqlite_RunsDaoPagingInsertIdAndOrmTableCreation()
        {
            using (Dao dao = Lite("T_LITE_ROW", "id integer primary key autoincrement, name text"))
            {
                int id = 0;
                // InsertId returns each new id, so after three inserts id holds the third one.
                for (int i = 1; i <= 3; i++) id = dao.addParam("name", "n" + i).InsertId("T_LITE_ROW", "id");
                Assert.Equal("n3", dao.Es("select name from T_LITE_ROW where id=?", id));
                // With rows n1..n3 in id order and pages of two, the second page begins at n3.
                YSqlStr ys = dao.SqlStr(2, 2).Add("select name from T_LITE_ROW where id>? order by id", 0);
                Assert.Equal("n3", dao.Fd(ys).Rows[0][0]);
                LiteNote n = new LiteNote { Title = "t" };
                // Add creates T_LITE_NOTE through AutoCreate and writes the generated key back
                // into n.Id, which Get then uses.
                new OrmDao(dao).Add(n);
                Assert.Equal("t", new OrmDao(dao).Get<LiteNote>(n.Id).Title);
            }
        }

        [Fact]
        public void Sqlite_AbsolutePathIsCreatedWhereItPoints()
        {
            string f = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // A full file path handed to the adapter name opens the file there; SQLite returns
            // "select 1" as a long.
            using (Dao dao = new Dao("SelveZa.db.SQLiteDB", f)) Assert.Equal(1L, dao.Es("select 1"));
            Assert.True(File.Exists(f));
            File.Delete(f);
        }

        static string Show(object v) { return v == null ? "null" : v == DBNull.Value ? "DBNull" : v.ToString(); }

        [Fact]
        public void Adapters_WriteTheirSqlAndParametersAndFailToOpen()
        {
            // Oracle's page SQL for rows 21 to 40, shared by both Oracle adapters. The trailing
            // "|" separates it from the error text.
            string ora = "SELECT * FROM (SELECT A.*, ROWNUM RN FROM (select x from t) A WHERE ROWNUM <=40)WHERE RN >=21|";
            // One row per adapter, with fields joined by "|": the rewritten "?" markers, the
            // insert-id suffix, five parameter traits, the page SQL for rows 21..40, and the error
            // from running a query.
            Dictionary<IDataBase, string> want = new Dictionary<IDataBase, string> {
                { new MsSqlDB(), "a=@P0 and b=@P1|[Open]select @@identity|DBNull DBNull DBNull Guid 500|select * from ( select row_number()over(order by temp_num_yt) rn_yt,*from (select top 40 0 as temp_num_yt , x from t)yt_tabl)yt_tablyt_tabl where rn_yt>20|SqlException: Snix_Connect (provider: SNI_PN7, error: 40 - SNI_ERROR_40)" },
                { new OraSqlDB(), "a=:P0 and b=:P1|returning  [id]|DBNull DBNull null RefCursor 4000|" + ora + "InvalidOperationException: Oracle.DataAccess stand-in: no Oracle server is available on this machine" },
                { new OracSqlDB(), "a=:P0 and b=:P1|returning  [id]|DBNull DBNull null Raw 4000|" + ora + "InvalidOperationException: Devart.Data.Oracle stand-in: no Oracle server is available on this machine" },
                { new DB2DB(), "a=? and b=?|; values(IDENTITY_VAL_LOCAL())|DBNull DBNull DBNull Guid 0|SELECT * FROM (SELECT AAA.*, rownumber() OVER() AS RN FROM (select x from t) AS AAA ) AS BBB WHERE BBB.RN BETWEEN 21 AND 40|DllNotFoundException: db2 assembly:<unknown assembly> type:<unknown type> member:(null)" } };
            foreach (KeyValuePair<IDataBase, string> w in want)
            {
                IDataBase d = w.Key;
                IDataParameter g = d.CreateParameter("n", DbType.Guid);
                // Shows the values of parameters made with a null typed value, a null object and a
                // bare null, then the Guid parameter's type and the Size of a string parameter.
                // The type is OracleDbType when the parameter has that property and DbType
                // otherwise.
                string ps = string.Join(" ", Show(d.CreateParameter("n", DbType.Int32, null).Value), Show(d.CreateParameter("n", (object)null).Value), Show(d.CreateParameter((object)null).Value),
                    g.GetType().GetProperty("OracleDbType")?.GetValue(g) ?? g.DbType, ((IDbDataParameter)d.CreateParameter((object)"v", YtDbType.String)).Size);
                // SQL Server is pointed at port 1 with a one-second timeout so that it fails fast;
                // the other adapters get a dummy data source.
                Exception e = Record.Exception(() => new Dao(d, d is MsSqlDB ? "Server=127.0.0.1,1;Connect Timeout=1" : "Data Source=x").Fd("select x from t where a=?", 1));
                // Whitespace in the page SQL is collapsed, and only the first line of the message
                // is kept, so the expected strings do not depend on line breaks.
                Assert.Equal(w.Value, string.Join("|", d.sqlAdjust("a=? and b=?"), d.getReturnStr(), ps, Regex.Replace(d.GetPageSql("select x from t", 21, 40), @"\s+", " "), e.GetType().Name + ": " + e.Message.Split('\n')[0]));
            }
            // A quote in the table name is doubled inside the literal.
            Assert.EndsWith("where table_name ='A''B'", new OraSqlDB().GetColumnsSql("A'B"));
            Assert.EndsWith("where table_name ='A''B'", new OracSqlDB().GetColumnsSql("A'B"));
            OleDB ole = new OleDB();
            // OleDB leaves the SQL unchanged and returns it unpaged.
            Assert.Equal("a=? and b=?|[Open]select @@identity|select x from t", string.Join("|", ole.sqlAdjust("a=? and b=?"), ole.getReturnStr(), ole.GetPageSql("select x from t", 21, 40)));
            Assert.Equal("OleDb is not implemented.", Assert.Throws<NotImplementedException>(() => ole.CreateParameter("n", 1).Value).Message);
        }

        [Fact]
        public void TableDaoAndObjDao_SaveFindAndDeleteOnSqlite()
        {
            // Only the table reset is needed here, so the Dao is disposed at once.
            Lite("T_LITE_TD", "id integer primary key autoincrement, name text, qty int").Dispose();
            TableDao td = new TableDao("T_LITE_TD") { Dao = new Dao("SqliteDb") };
            // save returns the new id, which the update and del below then target.
            int id = td.addParam("name", "a").addParam("qty", 1).save();
            td.addParam("name", "b").addParam("qty", 2).save();
            Assert.Equal(1, td.addParam("qty", 5).update("id=" + id));
            Assert.True(td.addParam("name", "a").addParam("qty", 5).isHave());
            // Of the rows a and b, both with qty>0, this call returns the second, b.
            Assert.Equal("b", td.find("qty>0 order by id", 2, 1).Rows[0]["name"]);
            Assert.True(td.del("id=" + id));
            td.Begin();
            td.addParam("name", "c").save();
            // The row c is rolled back, so it is never counted.
            td.Rollback();
            td.Dispose();
            td = new TableDao("T_LITE_TD") { Dao = new Dao("SqliteDb") };
            td.Begin();
            td.addParam("name", "d").save();
            // The row d is committed on a fresh TableDao.
            td.Submit();
            td.Dispose();
            // Trace: a was deleted, b remains, c was rolled back and d was committed, so the count
            // is 2.
            Assert.Equal(2, new TableDao("T_LITE_TD") { Dao = new Dao("SqliteDb") }.get("count(*) from T_LITE_TD").ToInt());

            string code = Guid.NewGuid().ToString();
            ObjDao<LiteObj> od = new ObjDao<LiteObj>(new Dao("SqliteDb"));
            LiteObj o = new LiteObj { code = code, name = "x" };
            od.save(o);
            // A second save with the same code fails because code is marked IsRepeat=false.
            Assert.Equal("[code]不允许重复！", Assert.Throws<Exception>(() => od.save(new LiteObj { code = code })).Message);
            o.name = "y";
            od.update(o);
            // save filled o.id, so Get by that id finds the updated row.
            Assert.Equal("y", od.Get(o.id).name);
            Assert.True(od.Exits("code=?", code));
            // An ObjDao built from the bare class name "LiteObj" gets rows back as LiteObj
            // objects.
            ObjDao plain = new ObjDao("LiteObj") { Dao = new Dao("SqliteDb") };
            Assert.Equal(code, ((LiteObj)plain.Get("name='y' and code='" + code + "'")).code);
            Assert.Single(plain.Find("where code='" + code + "'", 1, 5));
            Assert.True(od.del(o));
            Assert.False(od.Exits("code=?", code));
            // With true, ObjFactory hands back the same adapter instance for the same name.
            Assert.Same(ObjFactory.get<IDataBase>("SelveZa.db.SQLiteDB", true), ObjFactory.get<IDataBase>("SelveZa.db.SQLiteDB", true));
        }

        [Fact]
        public void TableDao_IsHaveNamesParametersWithTheAdaptersPrefix()
        {
            // The insert needs no parameters, so it works on the default SQLiteDB.
            using (Dao dao = Lite("T_LITE_HAVE", "name text")) dao.En("insert into T_LITE_HAVE values ('h')");
            TableDao td = new TableDao("T_LITE_HAVE") { Dao = new Dao(new ColonSQLiteDB(), "selveza_test.db") };
            // isHave must name its parameters with the adapter's ":" prefix for this lookup to
            // match the row.
            Assert.True(td.addParam("name", "h").isHave());
        }

        [Fact]
        public void TableDao_TextKeysWhereConditionsAndAnotherConnection()
        {
            Lite("T_LITE_TXT", "code text primary key, name text").Dispose();
            ObjDao<LiteTxt> od = new ObjDao<LiteTxt>(new Dao("SqliteDb"));
            // A key containing a quote checks that update, get and del handle text keys.
            LiteTxt o = new LiteTxt { code = "O'Neil", name = "a" };
            od.save(o);
            od.save(new LiteTxt { code = "b", name = "b" });
            o.name = "c";
            Assert.Equal(1, od.update(o));
            Assert.Equal("c", od.Get("code=?", new object[] { "O'Neil" }).name);
            Assert.True(od.del(o));
            // del accepts a condition that begins with "where".
            Assert.True(new TableDao("T_LITE_TXT") { Dao = new Dao("SqliteDb") }.del("where code='b'"));
            // Both rows are gone, so Find with an empty condition returns nothing.
            Assert.Empty(od.Find(""));
            Assert.Equal(DabaType.Sqlite, TableDao.getTempDao("SqliteDb").Db.DbType);
        }

        [Fact]
        public void ObjDao_FindWithParametersTakesTheConditionsOtherFindsTake()
        {
            string code = Guid.NewGuid().ToString();
            ObjDao<LiteObj> od = new ObjDao<LiteObj>(new Dao("SqliteDb"));
            od.save(new LiteObj { code = code, name = "p" });
            // An empty condition with an empty argument array returns every row, including this
            // one.
            Assert.Contains(od.Find("", new object[0]), o => o.code == code);
            // A condition with its own "where" and a ? argument matches just the saved row.
            Assert.Single(od.Find("where code=?", new object[] { code }));
        }

        [Fact]
        public void SaveDao_SavesChosenFieldsUnderASequenceId()
        {
            // its own unpooled connection: the Oracle mode set below must not reach the pool
            using (Dao dao = new Dao("SelveZa.db.MySqlDB", System.Configuration.ConfigurationManager.AppSettings["DbDefault_Conn"] + ";Pooling=false"))
            {
                dao.En("create table if not exists T_SAVE_ROW (id bigint primary key, name varchar(20), note varchar(20))");
                dao.En("delete from T_SAVE_ROW");
                dao.En("create sequence if not exists S_SAVE_ROW");
                dao.En("set sql_mode=concat(@@sql_mode,',ORACLE')"); // MariaDB reads seq.nextval in Oracle mode
                // The dictionary holds the values, and SaveDao writes only the fields chosen by
                // Add.
                SaveDao sd = new SaveDao(dao, new Dictionary<string, object> { { "name", "a" }, { "note", "n" } });
                // AddId takes the next value of S_SAVE_ROW for id. Only name is chosen, so note
                // stays null, as the next assert checks.
                string id = sd.AddId("id", "S_SAVE_ROW").Add("name").Save("T_SAVE_ROW");
                Assert.Equal("a", dao.Es("select name from T_SAVE_ROW where note is null and id=?", id));
                // AddParam replaces name with b before name and note are both chosen for the
                // update.
                sd.AddParam("name", "b");
                sd.Add("name", "note").Update("T_SAVE_ROW", "id=?", id);
                Assert.Equal("b|n", dao.Es("select concat(name,'|',note) from T_SAVE_ROW where id=?", id));
            }
            // Text values are converted on read: "12.7" gives 12 as an int, and "-" gives 0 as a
            // decimal.
            Params ps = Params.Create().Add("n", "12.7").Add("d", "-");
            Assert.Equal(12, ps["n"].ToInt());
            Assert.Equal(0m, ps["d"].ToDecimal());
            Dictionary<string, int> dict = new Dictionary<string, int> { { "a", 1 } };
            Assert.Equal(1, dict.Get("a"));
            // Get with a default returns it for a missing key; without a default a missing key
            // throws.
            Assert.Equal(7, dict.Get("b", 7));
            Assert.Equal("给定关键字【b】不在字典中！", Assert.Throws<Exception>(() => dict.Get("b")).Message);
        }

        [Fact]
        public void JsDao_WritesAndReadsJsObjectRows()
        {
            using (Dao dao = Lite("T_LITE_JS", "id integer, pcode text, code text, qty int"))
            {
                // seq("auto") lets inserts get their id from the table; key("id") is used by
                // Update and Get.
                JsDao js = dao.JsDao().tab("T_LITE_JS").key("id").seq("auto");
                // The first code under pcode "0" is "01" and the second is "02".
                JSObject a = Js("pcode", "0", "code", js.GetNext2Code("code", "pcode", Js("pcode", "0")), "qty", 2);
                js.Add(a);
                js.Add(Js("pcode", "0", "code", js.GetNext2Code("code", "pcode", Js("pcode", "0")), "qty", 4));
                // Under "01" the first code is "0101", and under "0" the next is "03", giving
                // "010103".
                Assert.Equal("010103", js.GetNext2Code("code", "pcode", Js("pcode", "01")) + js.GetNext2Code("code", "pcode", Js("pcode", "0")));
                a["qty"] = 3;
                js.Update(a);
                // An empty id makes Save insert a row, which becomes id 3.
                js.Save(Js("id", "", "pcode", "01", "code", "0101", "qty", 5));
                Assert.Equal(3, js.Get(Js("id", 1))["qty"]);
                Assert.True(js.Exits(Js("code", "0101")));
                Assert.Equal(3, js.Count());
                // The qty values are 3, 4 and 5: max 5, min 3, average 4, and the sum over pcode 0
                // or 01 is 12.
                Assert.Equal("5|3|4|12", js.Max("qty") + "|" + js.Min("qty") + "|" + js.Avg("qty") + "|" + js.Sum("qty", "pcode=? or pcode=?", "0", "01"));
                // The row coded 02 gets qty 9, which the JSON and the Get below show.
                js.Update(Js("qty", 9), "where code=?", "02");
                List<JSObject> rows = js.order("id").col("id, code, qty").Fd((JSObject)null);
                Assert.Equal("[{\"id\":1,\"code\":\"01\",\"qty\":3},{\"id\":2,\"code\":\"02\",\"qty\":9},{\"id\":3,\"code\":\"0101\",\"qty\":5}]", JsonTool.ListJSObjectToJson(rows));
                Assert.Equal("[{\"ok\":true}]", JsonTool.ListJSObjectToJson(new List<JSObject> { Js("ok", true) }));
                Assert.Equal("02", js.Get("qty>?", 8)["code"]);
            }
        }

        [Fact]
        public void JsDao_SavesAFieldWhoseNameIsPartOfTheKey()
        {
            using (Dao dao = Lite("T_LITE_JSK", "userid integer, id integer"))
            {
                JsDao js = dao.JsDao().tab("T_LITE_JSK").key("userid");
                // The key userid contains the field name id, and Update must still set id rather
                // than touch the key.
                js.Add(Js("userid", 5, "id", 7));
                js.Update(Js("userid", 5, "id", 8));
                Assert.Equal(8L, dao.Es("select id from T_LITE_JSK where userid=5"));
            }
        }

        [Fact]
        public void JsDao_LinkSelectsFromTheTableAndDelTakesTheKeys()
        {
            using (Dao dao = Lite("T_LITE_JSL", "id integer, name text, ifuse int"))
            {
                dao.En("insert into T_LITE_JSL values (1,'a',1),(2,'b',1)");
                JsDao js = dao.JsDao().tab("T_LITE_JSL");
                // The main table is aliased a. Joining b on b.id=a.id+1 gives row 1 the name of
                // row 2.
                Assert.Equal("b", js.col("a.name, b.name as bn").link("T_LITE_JSL b", "b.id=a.id+1").Get(Js("a.id", 1))["bn"]);
                js.DelIfuse(Js("id", 1));
                js.Del(Js("id", 2));
                // DelIfuse keeps row 1 with ifuse 0, and Del removes row 2: one row with ifuse
                // total 0.
                Assert.Equal("1|0", dao.Es("select count(*) || '|' || sum(ifuse) from T_LITE_JSL"));
            }
        }

        [Fact]
        public void QQueryManager_RecordsAddsAndUpdatesOfARegisteredTable()
        {
            using (OrmDao q = new OrmDao("ZnQueryDb"))
            {
                // Registers T_LITE_NOTE; ReLoad reads it, and IsQuery matches the name in lower
                // case.
                q.Save(new QTable { tabCode = "T_LITE_NOTE" });
                QQueryManager.ReLoad();
                Assert.True(QQueryManager.IsQuery("t_lite_note"));
                LiteNote n = new LiteNote { Title = "q" };
                using (OrmDao orm = new OrmDao("SqliteDb"))
                {
                    orm.Add(n);
                    n.Title = "r";
                    orm.Update(n);
                }
                DataTable dt = q.getDao().Fd("select optstatues, keyfileds from QData where tabName=? and keyvalues=? order by optstatues", "T_LITE_NOTE", n.Id + "");
                // The add logs status 1 and the update logs status 2, each with the key field Id.
                Assert.Equal("1 Id|2 Id", string.Join("|", dt.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))));
            }
        }

        [Fact]
        public void DataVis_CountsWritesToAWatchedTable()
        {
            using (Dao dao = Lite("T_LITE_VIS", "id int"))
            {
                dao.En("create table if not exists Sys_DataTableViS (vt text, v int)");
                dao.En("delete from Sys_DataTableViS where vt=?", "t_lite_vis");
                // The watched table's row starts at v=0, and InitDbConfig loads it before the
                // writes.
                dao.En("insert into Sys_DataTableViS (vt, v) values (?, 0)", "t_lite_vis");
                DataVisContrl.InitDbConfig();
                dao.En("insert into T_LITE_VIS (id) values (?)", 1);
                dao.En("update T_LITE_VIS set id=2");
                dao.En("delete from T_LITE_VIS");
                // One insert, one update and one delete on T_LITE_VIS raise v from 0 to 3.
                Assert.Equal(3, DataVisContrl.GetDataVis().Select("vt='t_lite_vis'")[0]["v"]);
            }
        }

        [Fact]
        public void FallDao_FailsWithTheStandInsMessageForItsConnection()
        {
            FallDao f = new FallDao("hub:idx");
            // find returns null, and ErrMsg ends with the connection string built from "hub:idx".
            Assert.Null(f.find("select * from news where id=?", 1));
            Assert.EndsWith("(Data Source=hub;Initial Catalog=idx)", f.ErrMsg);
            FallDao s = new FallDao("HubbleDb");
            // En returns -1, and ErrMsg names the connection configured as HubbleDb.
            Assert.Equal(-1, s.En("delete from news where id=?", 1));
            Assert.EndsWith("(Data Source=127.0.0.1;Initial Catalog=news)", s.ErrMsg);
        }
    }
}
