/*
 * Drives actions end to end in two ways: through WebFixture HTTP requests, which pick the class
 * and method by ClassName or YtOpt, and through Act.Run and EveAction.Exe with name/value
 * parameters. ProbeAction supplies methods that bind arguments, read the current database, page a
 * query, write a row and throw. With them the tests check binding, connection choice, paging
 * totals, rollback and dry runs. The test class is in the xunit collection "web", so it never runs
 * in parallel with other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SelveZa.action;
using SelveZa.db;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>An action of the kind business code writes, for driving EveAction.</summary>
    public class ProbeAction : BaseAction
    {
        public override bool IsValidRight(string Method) { return false; }
        /// <summary>
        /// Takes an int and two OrmNote objects, so one call shows how a basic type, an object
        /// filled from loose parameters and an object given as JSON are each bound.
        /// </summary>
        public string Bind(int n, OrmNote note, OrmNote other) { return n + "|" + note.Title + note.Qty + "|" + other.Title; }
        public object Db() { return dao.Es("select database()"); }
        /// <summary>
        /// Inserts three rows with the given title, then reads them back as a page.
        /// Exe_PagedListReportsTheTotalForThePage expects this to return 2 of the 3 rows and to
        /// leave 3 in Page_DataCount.
        /// </summary>
        public int Page(string title)
        {
            for (int i = 0; i < 3; i++) ormDao.Add(new OrmNote { Title = title, Qty = i });
            setPageInfo(2, 1);
            return ormDao.Fd<OrmNote>("", "Title=?", title).Count;
        }
        /// <summary>
        /// Static so the test can reach the second connection after the action has thrown and check
        /// that it was closed.
        /// </summary>
        public static OrmDao Extra;
        /// <summary>
        /// Writes on the action's own connection, opens a second OrmDao on VISDB and uses it, then
        /// throws. The test expects the insert to be gone and the extra connection to be closed
        /// afterwards.
        /// </summary>
        public int WriteThenThrow(int id)
        {
            dao.En("insert into T_ACT_ROW (id) values (?)", id);
            Extra = createOrmDao("VISDB", true);
            Extra.getDao().En("select 1");
            throw new Exception("boom");
        }
        public int Write(int id) { return dao.En("insert into T_ACT_ROW (id) values (?)", id); }
    }

    [Collection("web")]
    public class ActionTests : HostTest
    {
        const string Probe = "SelveZa.Tests.ProbeAction";

        [Fact]
        public void Page_RunsTestActionInBothFormsAndDirectOut()
        {
            // The class and method are named together in ClassName, and the JSON answer carries
            // code 0.
            Assert.Contains("\"code\":\"0\"", WebFixture.Get("ClassName=SelveZa.action.TestAction.Test"));
            // The same method is named apart through YtOpt.
            string r = WebFixture.Get("ClassName=SelveZa.action.TestAction&YtOpt=Test");
            Assert.Contains("\"data\":1", r);
            // With yt_directout=1 only the bare return value "1" comes back, with no JSON envelope
            // around it.
            Assert.Equal("1", WebFixture.Get("ClassName=SelveZa.action.TestAction.Test&yt_directout=1"));
        }

        [Fact]
        public void Page_UnknownClassGivesItsMessage()
        {
            // An unknown class gives code -1 and an error text that names the class.
            string r = WebFixture.Get("ClassName=SelveZa.action.Nope.Test");
            Assert.Contains("\"code\":\"-1\"", r);
            Assert.Contains("SelveZa.action.Nope无效", r);
        }

        [Fact]
        public void Page_ImageActionWritesOnlyTheImage()
        {
            byte[] img = WebFixture.GetBytes("ClassName=SelveZa.action.CheckCodeAction.Img");
            // The response must be a bare JPEG, starting with the FF D8 marker and ending with FF
            // D9, with nothing written before or after it.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { img[0], img[1] });
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, new[] { img[img.Length - 2], img[img.Length - 1] });
        }

        [Fact]
        public void Page_FileActionsReachOnlyExcelOrImageFiles()
        {
            string txt = Path.Combine(WebFixture.Root, "web", "i25_keep.txt"), xls = Path.Combine(WebFixture.Root, "web", "i25_imp.xls");
            File.WriteAllText(txt, "k");
            File.WriteAllText(xls, "x");
            try
            {
                // deleteExcelFile is given a .txt file, and the file must still exist afterwards.
                WebFixture.Get("ClassName=SelveZa.action.TestAction.deleteExcelFile&excelfilepath=/i25_keep.txt");
                // deleteFile cannot be reached by name; the answer says that no such method is
                // found.
                Assert.Contains("找不到deleteFile方法", WebFixture.Get("ClassName=SelveZa.action.TestAction.deleteFile&path=/i25_keep.txt"));
                Assert.True(File.Exists(txt));
                // OutImagePath must not output web.config, so no connection-string text such as
                // "Pwd=" appears in the answer.
                Assert.DoesNotContain("Pwd=", WebFixture.Get("ClassName=SelveZa.action.TestAction.OutImagePath&path=/web.config"));
                // An .xls path is the one case in which a file really is deleted.
                WebFixture.Get("ClassName=SelveZa.action.TestAction.deleteExcelFile&excelfilepath=/i25_imp.xls");
                Assert.False(File.Exists(xls));
            }
            finally { File.Delete(txt); File.Delete(xls); }
        }

        [Fact]
        public void Exe_BindsBasicTypeObjectFromParamsAndJson()
        {
            // n binds from "7". Title and Qty fill the first OrmNote, and "other" is parsed from
            // JSON, giving "7|t2|json".
            object r = Act.Run(Probe, "Bind", "n", "7", "Title", "t", "Qty", "2", "other", "{\"Title\":\"json\"}");
            Assert.Equal("7|t2|json", r);
        }

        [Fact]
        public void Exe_ThrowingMethodRollsBackAndDryRunRollsBack()
        {
            // T_ACT_ROW is created if needed and emptied first, so the row counts below start from
            // zero.
            using (Dao d = new Dao("DbDefault"))
            {
                d.En("create table if not exists T_ACT_ROW (id int)");
                d.En("delete from T_ACT_ROW");
                Exception e = Assert.Throws<Exception>(() => Act.Run(Probe, "WriteThenThrow", "id", "1"));
                Assert.Equal("boom", e.Message);
                // The extra VISDB connection opened inside the failing action is closed, even
                // though the action threw.
                Assert.Equal(ConnectionState.Closed, ProbeAction.Extra.getDao().GetConn().State);
                // EPro_Is_Run_Test=1 runs Write as a dry run, which ends with the exception
                // "Run_Test_Sucess".
                e = Assert.Throws<Exception>(() => Act.Run(Probe, "Write", "id", "2", "EPro_Is_Run_Test", "1"));
                Assert.Equal("Run_Test_Sucess", e.Message);
                // Both the thrown insert of id 1 and the dry-run insert of id 2 were rolled back,
                // so the count is 0.
                Assert.Equal(0L, Convert.ToInt64(d.Es("select count(*) from T_ACT_ROW")));
                Act.Run(Probe, "Write", "id", "3");
                // A normal run commits, and the count becomes 1.
                Assert.Equal(1L, Convert.ToInt64(d.Es("select count(*) from T_ACT_ROW")));
            }
        }

        [Fact]
        public void Exe_PagedListReportsTheTotalForThePage()
        {
            EveAction exe = new EveAction();
            // A fresh GUID title keeps this run's rows apart from rows left by earlier runs.
            Dictionary<string, object> p = new Dictionary<string, object> { { "ClassName", Probe }, { "DB_Conn", "DbDefault" }, { "title", Guid.NewGuid().ToString() } };
            string msg;
            // Exe returns the method's result, 2 rows on the page, and hands back any message
            // through msg.
            Assert.Equal(2, exe.Exe(p, null, null, "Page", new object[] { }, out msg));
            Assert.Equal(3, Convert.ToInt32(exe.getAction().Param["Page_DataCount"]));
        }

        [Fact]
        public void Exe_RunsOnTheConnectionNamedByDbConn()
        {
            // Without DB_Conn the action runs on the default connection; DB_Conn=VISDB switches it
            // to the other database.
            Assert.Equal("selveza_base", Act.Run(Probe, "Db"));
            Assert.Equal("selveza_vis", Act.Run(Probe, "Db", "DB_Conn", "VISDB"));
        }
    }
}
