/*
 * Tests of the attribute-driven ORM. The classes above declare tables through OTable and OField:
 * key and default-value tokens, uniqueness and not-null checks, soft delete, child lists, joined
 * columns and organisation level. Each fact empties or drops its tables first, writes objects
 * through OrmDao and checks what comes back. User builds a logged-in action whose org code feeds
 * the level filter and the {OrgCode} default. OnPlatform makes the request host resolve to
 * platform sid 44 while its delegate runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using SelveZa.action;
using SelveZa.db;
using SelveZa.orm;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using Xunit;

namespace SelveZa.Tests
{
    /// <summary>
    /// DelBz names the flag column that Delete clears instead of removing the row: after
    /// orm.Delete(a), Get still finds row 1 with Ifuse 0. Order = "Id" is why Fd returns items 1
    /// then 2 in the child-list test.
    /// </summary>
    [OTable(TableName = "T_ORM4_ITEM", AutoCreate = true, DelBz = "Ifuse", Order = "Id")]
    public class OrmItem
    {
        /// <summary>
        /// The "auto" key numbers from the rows present: right after the table is emptied, the
        /// first two adds get 1 and 2, and GetNextNum then reports 3.
        /// </summary>
        [OField(IsKey = true, DefValue = "auto")] public int Id { get; set; }
        /// <summary>
        /// Name is the label in both refusal messages: "[名称]已存在，请修改！" for a repeated value and
        /// "[名称]不能为空！" for a missing one.
        /// </summary>
        [OField(Length = 20, IsNull = false, IsRepeat = false, Name = "名称")] public string Name { get; set; }
        [OField] public int Qty { get; set; }
        [OField(DefValue = "1")] public int Ifuse { get; set; }
        /// <summary>
        /// Dao fills the list from the class behind the $vis tag, putting this row's Id into {Id}.
        /// With parts of Pid 1, 1 and 2, items 1 and 2 get 2 and 1 parts.
        /// </summary>
        [OField(Gdt = GetDataType.Dao, DataSource = "$vis.SelveZa.Tests.OrmPart where Pid={Id}")] public List<OrmPart> Parts { get; set; }
    }

    /// <summary>
    /// The parts table lives on the VISDB connection, which is why the DbDefault dao clears it as
    /// $vis.T_ORM4_PART and adds parts through tag("$vis").
    /// </summary>
    [OTable(TableName = "T_ORM4_PART", DbConn = "VISDB", AutoCreate = true)]
    public class OrmPart
    {
        [OField(IsKey = true, DefValue = "{guid}", Length = 40)] public string Id { get; set; }
        [OField] public int Pid { get; set; }
        [OField(Length = 20)] public string Name { get; set; }
    }

    [OTable(TableName = "T_ORM4_LINE", AutoCreate = true)]
    public class OrmLine
    {
        [OField(IsKey = true, DefValue = "{autodb}")] public int Id { get; set; }
        [OField] public int ItemId { get; set; }
        /// <summary>
        /// The text before "=&gt;" is the selected column and the text after it is the join. The
        /// main table is aliased a, so queries on OrmLine must write a.Id, as the second fact does.
        /// </summary>
        [OField(Gdt = GetDataType.Link, DataSource = "b.Name as ItemName=>left join T_ORM4_ITEM b on b.Id=a.ItemId")] public string ItemName { get; set; }
    }

    /// <summary>
    /// At this level rows are scoped to the user's organisation and to the platform sid in the
    /// PtTag column. Name uniqueness is checked only inside that scope.
    /// </summary>
    [OTable(TableName = "T_ORM4_ORG", AutoCreate = true, Level = OrmLevel.PtAndOrg, PtTag = "Sid")]
    public class OrmOrgRow
    {
        [OField(IsKey = true, DefValue = "{guid}", Length = 40)] public string Id { get; set; }
        [OField(DefValue = "{OrgCode}")] public int Orgcode { get; set; }
        [OField(DefValue = "{Sid}")] public int Sid { get; set; }
        [OField(Length = 20, IsNull = false, IsRepeat = false)] public string Name { get; set; }
    }

    /// <summary>
    /// TreeConfig lets Code grow from Pcode. The first child of "0" gets "001", and the first child
    /// of "001" gets "001001".
    /// </summary>
    [OTable(TableName = "T_ORM4_DEF", AutoCreate = true, TreeConfig = "Code,Pcode,Name")]
    public class OrmDef
    {
        [OField(IsKey = true, DefValue = "{autodb}")] public int Id { get; set; }
        [OField(Length = 40, DefValue = "{guid}")] public string Guid { get; set; }
        [OField(DefValue = "{Now}")] public DateTime AddDate { get; set; }
        /// <summary>
        /// The sequence counts in its own table: after both tables are dropped, the two adds get 1
        /// and 2.
        /// </summary>
        [OField(DefValue = "{Seq:T_ORM4_SEQ}")] public long SeqNo { get; set; }
        [OField(DefValue = "{PX}")] public int Px { get; set; }
        [OField(Length = 20, DefValue = "{Code.001}")] public string Code { get; set; }
        [OField(Length = 20)] public string Pcode { get; set; }
        [OField(Length = 20)] public string Name { get; set; }
        [OField(Length = 20, DefValue = "{PY.Name}")] public string Py { get; set; }
        [OField(Length = 20, DefValue = "{WB.Name}")] public string Wb { get; set; }
        [OField(DefValue = "{OrgCode}")] public int Orgcode { get; set; }
        /// <summary>
        /// The lowercase {sid} token takes its value from action.Param["Sid"], which is set to 3
        /// before the adds.
        /// </summary>
        [OField(DefValue = "{sid}")] public int Sid { get; set; }
        /// <summary>
        /// For a row named 中国 this yields the current year, a dash and the name, for example
        /// "2024-中国" in 2024.
        /// </summary>
        [OField(Length = 40, DefValue = "{FORMAT#DF|yyyy#-#Name}")] public string Fmt { get; set; }
    }

    [OTable(TableName = "T_ORM4_PAIR", DbConn = "SqliteDb", AutoCreate = true)]
    public class OrmPair
    {
        /// <summary>
        /// Two IsKey fields make a composite key. Get takes the key values as an array in the order
        /// the fields are declared.
        /// </summary>
        [OField(IsKey = true)] public string A { get; set; }
        [OField(IsKey = true)] public string B { get; set; }
        [OField] public string V { get; set; }
    }

    public class OrmTests : HostTest
    {
        /// <summary>
        /// The user is always 9 and logged in. Only the organisation varies, and it becomes the
        /// scope for Level rows and the value of {OrgCode}. Aw is called before the action is
        /// handed out.
        /// </summary>
        static BaseAction User(int org)
        {
            BaseAction a = new BaseAction { Param = new YDict(), IsLogin = true, User = new LoginSys { UserID = 9, OrgCode = org } };
            a.Aw();
            return a;
        }

        /// <summary>Runs a as a request to host i4.test, whose platform (SYS_EP_SYSCONFIG) is sid 44.</summary>
        static void OnPlatform(Action a)
        {
            using (OrmDao vis = new OrmDao("VISDB"))
            {
                // Maps host i4.test to sid 44 so code that looks up the platform from the current
                // request finds it.
                vis.Add(new ValdevelSysConfig { url = "i4.test", sid = 44, sysname = "i4", initmodel = "i4", usesys = "i4", userole = "i4" });
                // The fake request's URL carries the host that the SYS_EP_SYSCONFIG row was keyed
                // on.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://i4.test/", ""), new HttpResponse(TextWriter.Null));
                try { a(); }
                finally
                {
                    // The finally block clears the context and the config row even when the
                    // delegate throws, so no other test sees the i4.test platform.
                    HttpContext.Current = null;
                    vis.getDao().En("delete from SYS_EP_SYSCONFIG where url=?", "i4.test");
                }
            }
        }

        [Fact]
        public void OrmDao_WritesAndReadsMappedObjects()
        {
            using (OrmDao orm = new OrmDao("DbDefault"))
            {
                // The table is emptied first because the expected keys 1 and 2 depend on starting
                // empty.
                orm.getDao().En("delete from T_ORM4_ITEM");
                OrmItem a = new OrmItem { Name = "a", Qty = 2 };
                orm.Add(a);
                // Save on an object whose key is still 0 inserts it. The later Save on a, which
                // has Id 1, updates Qty instead.
                orm.Save(new OrmItem { Name = "b", Qty = 5 });
                Assert.Equal(new[] { 1, 2 }, new[] { a.Id, orm.Get<OrmItem>("", "Name=?", "b").Id });
                a.Qty = 3;
                orm.Save(a);
                Assert.Equal(3, orm.Get<OrmItem>(1).Qty);
                // Only b is returned because a's Qty is now 3, and the condition is strictly
                // greater than 3.
                Assert.Equal("b", Assert.Single(orm.Fd<OrmItem>("Id,Name", "where Qty>? order by Id desc", 3)).Name);
                Assert.Equal(2, orm.OFd("SelveZa.Tests.OrmItem", "*", null, null).Count);
                Assert.Equal(5, orm.orm<OrmItem>().Max("Qty"));
                // tag plus a table name reaches the same table without the class. The count comes
                // back as a long and counts both rows while Ifuse is still 1.
                Assert.Equal(2L, orm.tag("$base").orm("T_ORM4_ITEM").es("count(*)", "Ifuse=?", new object[] { 1 }));
                // tab sets the table that GetNextNum reads Id from.
                orm.tab("T_ORM4_ITEM");
                Assert.Equal(3L, orm.GetNextNum("Id", null));
                Assert.Equal("a", orm.Es(ObjectManager.GetMemberMappings(typeof(OrmItem)), a, "Name", 1));
                // Delete only sets Ifuse to 0, so row 1 stays readable and Exits finds it by that
                // flag.
                orm.Delete(a);
                Assert.Equal(0, orm.Get<OrmItem>(1).Ifuse);
                Assert.True(orm.orm("SelveZa.Tests.OrmItem").Exits("Ifuse=0"));
                // "b" is still in the table, so the add is refused before any insert.
                Assert.Equal("[名称]已存在，请修改！", Assert.Throws<Exception>(() => orm.Add(new OrmItem { Name = "b" })).Message);
                Assert.Equal("[名称]不能为空！", Assert.Throws<Exception>(() => orm.Add(new OrmItem())).Message);
            }
        }

        [Fact]
        public void OrmDao_FillsChildListsAndJoinedColumns()
        {
            using (OrmDao orm = new OrmDao("DbDefault"))
            {
                orm.getDao().En("delete from T_ORM4_ITEM");
                orm.getDao().En("delete from T_ORM4_LINE");
                orm.getDao().En("delete from $vis.T_ORM4_PART");
                orm.Add(new OrmItem { Name = "p", Qty = 1 });
                orm.Add(new OrmItem { Name = "q", Qty = 1 });
                // Two parts belong to item 1 and one to item 2. They go through the $vis tag
                // because OrmPart uses the VISDB connection.
                foreach (int pid in new[] { 1, 1, 2 }) orm.tag("$vis").Add(new OrmPart { Pid = pid, Name = "x" + pid });
                Assert.Equal(new[] { 2, 1 }, orm.Fd<OrmItem>().Select(i => i.Parts.Count));
                OrmLine l = new OrmLine { ItemId = 2 };
                // Add writes the generated key back into l.Id, and the next line reads it.
                orm.Add(l);
                // The join resolves ItemId 2 to the name of the second item, "q".
                Assert.Equal("q", orm.Get<OrmLine>("", "a.Id=?", l.Id).ItemName);
            }
        }

        [Fact]
        public void OrmDao_LevelAddsTheUsersOrganisationAndPlatform()
        {
            OnPlatform(() =>
            {
                using (OrmDao orm = new OrmDao("DbDefault"))
                {
                    orm.getDao().En("delete from T_ORM4_ORG");
                    // User 1's row gets Orgcode 1 from the user and Sid 44 from the platform of
                    // the current host.
                    new OrmDao(orm.getDao(), User(1)).Add(new OrmOrgRow { Name = "o1" });
                    new OrmDao(orm.getDao(), User(2)).Add(new OrmOrgRow { Name = "o2" });
                    // A dao without an action writes the given Orgcode 1 and Sid 45 as they are,
                    // so this o3 lies outside user 1's platform scope.
                    orm.Add(new OrmOrgRow { Orgcode = 1, Sid = 45, Name = "o3" });
                    OrmDao own = new OrmDao(orm.getDao(), User(1));
                    // User 1 sees only o1: o2 belongs to organisation 2, and o3 belongs to sid 45.
                    OrmOrgRow r = Assert.Single(own.Fd<OrmOrgRow>());
                    Assert.Equal(new object[] { "o1", 1, 44 }, new object[] { r.Name, r.Orgcode, r.Sid });
                    // o1 already exists in user 1's scope, so the add is refused.
                    Assert.Throws<Exception>(() => own.Add(new OrmOrgRow { Name = "o1" }));
                    // This succeeds because the existing o3 has sid 45, which lies outside the
                    // scope where uniqueness is checked.
                    own.Add(new OrmOrgRow { Name = "o3" });
                }
            });
        }

        [Fact]
        public void OrmDao_FillsDefaultValuesOnAdd()
        {
            using (Dao d = new Dao("DbDefault"))
            {
                OrmDao orm = new OrmDao(d, User(7));
                // Both tables are dropped so AutoCreate builds them again and the sequence and
                // {PX} start from 1.
                orm.getDao().En("drop table if exists T_ORM4_DEF");
                orm.getDao().En("drop table if exists T_ORM4_SEQ");
                orm.action.Param["Sid"] = 3;
                OrmDef a = new OrmDef { Pcode = "0", Name = "中国" };
                orm.Add(a);
                OrmDef b = new OrmDef { Pcode = "001", Name = "汉字" };
                orm.Add(b);
                // These values come from the sequence, the order number, Code from Pcode "0", the
                // user's org 7, Param Sid 3 and the year format.
                Assert.Equal(new object[] { 1L, 1, "001", 7, 3, DateTime.Now.Year + "-中国" }, new object[] { a.SeqNo, a.Px, a.Code, a.Orgcode, a.Sid, a.Fmt });
                // For b the expected values are the next key and sequence, Px 2, Code 001001 under
                // 001, and the asserted PY and WB values of its name.
                Assert.Equal(new object[] { a.Id + 1, 2L, 2, "001001", "HANZI", "ICYPBF" }, new object[] { b.Id, b.SeqNo, b.Px, b.Code, b.Py, b.Wb });
                // The guid default is 32 characters long, which fits the Length of 40.
                Assert.Equal(32, a.Guid.Length);
                Assert.True((DateTime.Now - a.AddDate).TotalMinutes < 1);
            }
        }

        [Fact]
        public void OrmDao_SidAndOrgCodeDefaultsReachTheirRows()
        {
            OnPlatform(() =>
            {
                using (Dao d = new Dao("DbDefault"))
                {
                    OrmDao orm = new OrmDao(d, User(1));
                    orm.getDao().En("delete from T_ORM4_ORG");
                    OrmOrgRow r = new OrmOrgRow { Name = "s" };
                    orm.Add(r);
                    // The update object carries only Id and Name. The filtered Fd still finds the
                    // row named "t", so Orgcode and Sid are filled again on update instead of
                    // staying 0.
                    orm.Update(new OrmOrgRow { Id = r.Id, Name = "t" });
                    Assert.Equal("t", Assert.Single(orm.Fd<OrmOrgRow>()).Name);
                }
            });
            using (Dao d = new Dao("DbDefault"))
            {
                // Here there is no login and no request. The organisation comes only from
                // Param["OrgCode"], and the platform sid has to come from the DEPARTMENT row.
                OrmDao orm = new OrmDao(d, new BaseAction { Param = new YDict() });
                orm.getDao().En("delete from DEPARTMENT where Orgcode=?", 4004);
                orm.getDao().En("insert into DEPARTMENT (Orgcode, Orgname, Sid) values (?, ?, ?)", 4004, "i4", 44);
                orm.action.Param["OrgCode"] = 4004;
                OrmOrgRow r = new OrmOrgRow { Orgcode = 4004, Name = "u" };
                orm.Add(r);
                // Department 4004 is linked to sid 44, so {Sid} resolves to 44 through the
                // organisation.
                Assert.Equal(44, r.Sid);
                orm.getDao().En("delete from DEPARTMENT where Orgcode=?", 4004);
            }
        }

        [Fact]
        public void OrmDao_CreatesCompositeKeyTablesOnSqlite()
        {
            using (OrmDao orm = new OrmDao("SqliteDb"))
            {
                // The table is dropped so AutoCreate has to build it on SQLite with a two-column
                // key.
                orm.getDao().En("drop table if exists T_ORM4_PAIR");
                orm.Add(new OrmPair { A = "a", B = "1", V = "x" });
                orm.Add(new OrmPair { A = "a", B = "2", V = "y" });
                Assert.Equal("y", orm.Get<OrmPair>(new object[] { "a", "2" }).V);
            }
        }
    }
}
