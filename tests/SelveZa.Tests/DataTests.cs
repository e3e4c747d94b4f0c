/*
 * Checks positional-parameter SQL through Dao on DbDefault. It also checks an OrmDao round trip
 * for OrmNote, whose table the OTable attribute lets OrmDao create on first use and whose key is
 * filled from a default when the note is added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SelveZa.db;
using Xunit;

namespace SelveZa.Tests
{
    [OTable(TableName = "T_ORM_NOTE", DbConn = "DbDefault", AutoCreate = true)]
    public class OrmNote
    {
        [OField(IsKey = true, DefValue = "{guid}", Length = 50)]
        public string Id { get; set; }
        [OField(Name = "标题", Length = 100)]
        public string Title { get; set; }
        [OField(Name = "数量")]
        public int Qty { get; set; }
    }

    public class DataTests : HostTest
    {
        [Fact]
        public void Dao_RunsParameterisedSqlOnMariaDb()
        {
            using (Dao dao = new Dao("DbDefault"))
            {
                dao.En("drop table if exists T_DAO_ITEM");
                dao.En("create table T_DAO_ITEM (id int primary key, name varchar(50))");
                Assert.Equal(1, dao.En("insert into T_DAO_ITEM (id, name) values (?, ?)", 1, "甲"));
                dao.En("insert into T_DAO_ITEM (id, name) values (?, ?)", 2, "乙");
                DataTable dt = dao.find("select name from $base.T_DAO_ITEM where id=?", 2);
                Assert.Equal("乙", dt.Rows[0][0]);
                Assert.Equal(2L, Convert.ToInt64(dao.Es("select count(*) from T_DAO_ITEM where id>?", 0)));
            }
        }

        [Fact]
        public void OrmDao_SavesAndReadsBackAnAutoCreatedTable()
        {
            using (OrmDao orm = new OrmDao("DbDefault"))
            {
                OrmNote n = new OrmNote { Title = "first", Qty = 3 };
                orm.Add(n);
                // Add filled the empty key from the field's "{guid}" default.
                Assert.False(string.IsNullOrEmpty(n.Id));
                OrmNote back = orm.Get<OrmNote>(n.Id);
                Assert.Equal("first", back.Title);
                Assert.Equal(3, back.Qty);
                back.Qty = 5;
                // Only the named Qty property is written back.
                orm.Update(back, "Qty");
                // The where text uses the property name Id with a positional value.
                List<OrmNote> list = orm.Fd<OrmNote>("", "Id=?", n.Id);
                Assert.Equal(5, Assert.Single(list).Qty);
            }
        }
    }
}
