/*
 * Tests logging, the cache, JSON helpers and the CDoc text parser against the running host. The
 * log tests change settings on the shared NLog.Instance singleton and put them back in finally
 * blocks. They read results by polling Log.get() through Logged. The cache tests reach the private
 * items dictionary by reflection to force an expiry. The JSON and CDoc tests check exact output
 * strings and parsed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelveZa.cache;
using SelveZa.cdoc;
using SelveZa.db;
using SelveZa.json;
using SelveZa.log;
using SelveZa.util;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>
    /// Turning parallelization off keeps this collection from running at the same time as any other
    /// collection.
    /// </summary>
    [CollectionDefinition("log", DisableParallelization = true)]
    public class LogCollection { }

    /// <summary>Alone, so that no other test's line lands in the log files it reads.</summary>
    [Collection("log")]
    public class LogTests : HostTest
    {
        /// <summary>
        /// Polls up to 100 times, 50 ms apart (about 5 s), until the text shows up. It returns the
        /// latest log content even on timeout, so a missing line shows as a failed assertion rather
        /// than an exception.
        /// </summary>
        static string Logged(string text)
        {
            for (int i = 0; i < 100 && !Log.get().Contains(text); i++) Thread.Sleep(50);
            return Log.get();
        }

        [Fact]
        public void Log_WritesFilesUnderTheLogFolderAboveTheLevel()
        {
            // The settings changed here belong to a shared singleton, so the finally block must
            // restore them or later tests log differently.
            NLog n = NLog.Instance;
            Log.write("I4", "i4-debug");
            CacheManage.Add("i4p", 1, "I4P", 0, null);
            CacheManage.PrintKey();
            // Waiting for the key listing ("I4P", tab, "i4p") proves the log has caught up, so the
            // earlier debug line's absence is meaningful.
            Assert.DoesNotContain("i4-debug", Logged("I4P\ti4p"));
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            // Only files named with the logger's FileNamePrefix in the log folder under the base
            // directory are searched. At least one of them must hold the listing.
            Assert.Contains(Directory.GetFiles(dir, n.FileNamePrefix + "*"), f => File.ReadAllText(f).Contains("I4P\ti4p"));
            n.CurrentMsgType = MsgLevel.Infor;
            n.logFileSplit = LogFileSplit.Sizely;
            // A MaxFileSize of 0 with size splitting makes each write start a new file. The checks
            // below expect Log.get to show only the newest file.
            n.MaxFileSize = 0;
            try
            {
                SysLog.Info("I4", "i4-info");
                Assert.Contains("i4-info", Logged("i4-info"));
                Log.WriteLogs("i4-split", "I4");
                string last = Logged("i4-split");
                Assert.Contains("i4-split", last);
                Assert.DoesNotContain("i4-info", last);
            }
            finally
            {
                // These are the values every other test assumes: Error level, hourly split, size
                // 2.
                n.CurrentMsgType = MsgLevel.Error;
                n.logFileSplit = LogFileSplit.Hour;
                n.MaxFileSize = 2;
            }
        }

        [Fact]
        public void Log_SizeSplitMeasuresTheNewFileAndMsgFormats()
        {
            NLog n = NLog.Instance;
            n.CurrentMsgType = MsgLevel.Infor;
            n.logFileSplit = LogFileSplit.Sizely;
            n.MaxFileSize = 1;
            try
            {
                // The 1,100,000-character line goes over the limit of 1, so the next write has to
                // begin a new file.
                Log.WriteLogs(new string('x', 1100000), "I28");
                Log.WriteLogs("i28-s1", "I28");
                Logged("i28-s1");
                Log.WriteLogs("i28-s2", "I28");
                // The second short line must share a file with the first. This shows the size
                // check measures the fresh, small file and not the old large one.
                Assert.Contains("i28-s1", Logged("i28-s2"));
            }
            finally
            {
                n.CurrentMsgType = MsgLevel.Error;
                n.logFileSplit = LogFileSplit.Hour;
                n.MaxFileSize = 2;
            }
            object m = new Msg(new DateTime(2024, 1, 2, 3, 4, 5), "t", MsgLevel.Error);
            // Traced example: 2 Jan 2024 03:04:05 with text "t" formats as "01/02/2024 03:04:05",
            // a tab, "t", then a newline.
            Assert.Equal("01/02/2024 03:04:05\tt\n", string.Format("{0}", m));
        }

        [Fact]
        public void Log_WorkerOutlivesALostDatabaseAndIdlesAfterDispose()
        {
            NLog n = NLog.Instance;
            OrmDao d = new OrmDao("DbDefault");
            // The connection id is read first so that exact connection can be killed after it is
            // planted in NLog's private dao field.
            object id = d.getDao().Es("select connection_id()");
            typeof(NLog).GetField("dao", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(n, d);
            // Killing the connection from a second Dao leaves NLog holding a dead connection for
            // its next database write.
            using (Dao k = new Dao("DbDefault")) k.En("kill ?", id);
            n.DxUpWrite("13900000028", 1, "p", "SelveZa.Tests.I28", "DbDefault");
            Log.WriteLogs("i28-after", "I28", MsgLevel.Error);
            // The file line still arrives after the failed database write, so the background
            // writer survived the error.
            Assert.Contains("i28-after", Logged("i28-after"));

            n.Dispose();
            try
            {
                // The 200 ms pause lets work in flight finish. A worker still looping after
                // Dispose would then use more than 300 ms of CPU in the measured second.
                Thread.Sleep(200);
                TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
                Thread.Sleep(1000);
                Assert.InRange((Process.GetCurrentProcess().TotalProcessorTime - cpu).TotalMilliseconds, 0, 300);
            }
            finally
            {
                // Setting the private _state back to true keeps the shared singleton usable for
                // later tests.
                typeof(NLog).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(n, true);
            }
        }
    }

    public class CacheLogJsonTests : HostTest
    {
        [Fact]
        public void CacheManage_KeepsItemsUntilExpiryOrDelete()
        {
            CacheManage.Add("i4a", new List<int> { 1, 2 }, "I4", 5, "t1");
            CacheManage.Add("i4b", "b", "I4", 5, "t2");
            CacheManage.Add("i4c", "c", "I4", 5, "t2");
            // The three-argument overload files the item under the "Default" group, as the
            // "Default$i4d" key below shows.
            CacheManage.Add("i4d", 4, 1);
            Assert.Equal(new List<int> { 1, 2 }, CacheManage.Get<List<int>>("i4a", "I4"));
            Assert.Equal(4, CacheManage.Get<int>("i4d"));
            // Keys in the private items dictionary are the group, a "$", then the key. Moving
            // gqDate one second into the past expires the item, so Get returns default(int), which
            // is 0.
            IDictionary items = (IDictionary)typeof(CacheManage).GetField("items", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ((CacheObjct)items["Default$i4d"]).gqDate = DateTime.Now.AddSeconds(-1);
            Assert.Equal(0, CacheManage.Get<int>("i4d"));
            // DeleteAll removes only the "t2"-tagged items of group I4. i4a, tagged "t1", must
            // survive.
            CacheManage.DeleteAll("I4", "t2");
            Assert.Null(CacheManage.Get<string>("i4b", "I4"));
            Assert.NotNull(CacheManage.Get<List<int>>("i4a", "I4"));
            CacheManage.DeleteByKeys(new[] { "i4a" }, "I4");
            Assert.Null(CacheManage.Get<List<int>>("i4a", "I4"));
            CacheFactory.Save("i4", "s1", 1);
            CacheFactory.RemoveAll("s1");
            Assert.Null(CacheFactory.Get("i4", "s1"));
            BigDict d = new BigDict();
            d.Add("k", "v");
            // Adding an existing key replaces its value: Count stays 1 and the value becomes "w".
            d.Add("k", "w");
            Assert.Equal(new object[] { 1, "w" }, new object[] { d.Count(), d.Get("k") });
        }

        [Fact]
        public void Json_WritesAndReadsObjectsListsAndTables()
        {
            OrmNote n = new OrmNote { Id = "x", Title = "t", Qty = 2 };
            Assert.Equal("t", JsonHelper.DeserializeJsonToObject<List<OrmNote>>(JsonHelper.ObjectToJSON(new List<OrmNote> { n }))[0].Title);
            Assert.Equal(2, ((OrmNote)JsonHelper.DeserializeJsonToObject(JsonHelper.ObjectToJSON(n), typeof(OrmNote))).Qty);
            // SerializeObject writes a DateTime as "yyyy-MM-dd HH:mm:ss", with no T and no offset.
            Assert.Equal("{\"d\":\"2024-01-02 03:04:05\"}", JsonHelper.SerializeObject(new { d = new DateTime(2024, 1, 2, 3, 4, 5) }));
            // toJson writes numbers bare, arrays as JSON arrays, true as a literal and a null
            // value as null, in insertion order.
            Assert.Equal("{\"a\":1,\"b\":[\"x\"],\"c\":true,\"d\":null}", JsonTool.toJson(new Dictionary<string, object> { { "a", 1 }, { "b", new[] { "x" } }, { "c", true }, { "d", null } }));
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("s", typeof(string));
            dt.Columns.Add("ok", typeof(bool));
            // The embedded quote checks escaping. Typed columns must come back as JSON numbers and
            // booleans, not strings.
            dt.Rows.Add(1, "a\"b", true);
            JObject r = (JObject)JArray.Parse(JsonTool.DataTableToJson(dt))[0];
            Assert.Equal(new object[] { 1, "a\"b", true }, new object[] { (int)r["id"], (string)r["s"], (bool)r["ok"] });
            // Each array element becomes a row and each property a column, so row 1's "b" is "y".
            DataTable back = JsonTool.JsonToDataTable("[{\"a\":1,\"b\":\"x\"},{\"a\":2,\"b\":\"y\"}]");
            Assert.Equal("y", back.Rows[1]["b"]);
        }

        [Fact]
        public void CDoc_ParsesGroupsListsAndFlags()
        {
            // The asserts below show the format. Comma-separated "是" pairs set keys, and "开启"/"关闭"
            // set a flag true or false. The comment line is skipped. A "组是【…】" block becomes a
            // list of elements under the key without "组". A "列是【…】" list is kept as strings under
            // its full key.
            CElement e = CDoc.parse("类型是表单，名称是用户，开启分页\n<!-- 一行注释 -->\n字段组是【\n类型是文本，名称是姓名\n类型是数字，名称是年龄，关闭排序\n】\n选项列是【甲，乙】");
            Assert.Equal(new object[] { "表单", "用户", true }, new[] { e["类型"], e["名称"], e["分页"] });
            List<CElement> f = (List<CElement>)e["字段"];
            Assert.Equal(new object[] { "文本", "年龄", false }, new[] { f[0]["类型"], f[1]["名称"], f[1]["排序"] });
            Assert.Equal(new List<string> { "甲", "乙" }, e["选项列"]);
            // Pair order inside a group line does not matter, and an empty group gives an empty
            // list. A pair after a closing bracket goes back to the outer element.
            e = CDoc.parse("类型是表单\n字段组是【\n名称是姓名，类型是文本\n】\n空组是【\n】\n名称是用户");
            f = (List<CElement>)e["字段"];
            Assert.Equal(new object[] { "姓名", "文本", 0, "用户" }, new[] { f[0]["名称"], f[0]["类型"], ((List<CElement>)e["空"]).Count, e["名称"] });
        }
    }
}
