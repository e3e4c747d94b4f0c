/*
 * Runs the Dao data-access class against the MySQL/MariaDB connection "DbDefault" and the SQLite
 * connection "SqliteDb". Most tests start from Rows, which rebuilds a 25-row T_DAO4 table. They
 * then check positional "?" parameters, the $vis and $base schema prefixes, row paging, counting
 * and existence helpers, code and sequence generation, stored procedures with output parameters,
 * queued-column inserts and updates, and transactions. YSqlStr's count rewriting and YDict's
 * query-text parsing are checked without a database.
 */
using System;
using System.Data;
using System.Linq;
using SelveZa.db;
using Xunit;

namespace SelveZa.Tests
{
    public class DaoTests : HostTest
    {
        /// <summary>
        /// Drops and refills T_DAO4 with ids 1..25, code "01" plus the two-digit id
        /// ("0101".."0125") and n = id % 3. That gives 8 rows with n=0 (ids 3, 6, …, 24), 9 with
        /// n=1 and 8 with n=2. The caller owns the returned Dao and disposes it.
        /// </summary>
        static Dao Rows(string conn)
        {
            Dao dao = new Dao(conn);
            dao.En("drop table if exists T_DAO4");
            dao.En("create table T_DAO4 (id int primary key, code varchar(20), n int)");
            for (int i = 1; i <= 25; i++) dao.En("insert into T_DAO4 (id, code, n) values (?, ?, ?)", i, "01" + i.ToString("00"), i % 3);
            return dao;
        }

        [Fact]
        public void Dao_RunsItsCallsOnMariaDb()
        {
            using (Dao dao = Rows("DbDefault"))
            {
                // "if not exists" keeps any earlier $vis table, and a count of 0 shows that $vis
                // names a different table from the 25-row one just filled.
                dao.En("create table if not exists $vis.T_DAO4 (id int)");
                Assert.Equal(0L, Convert.ToInt64(dao.Es("select count(*) from $vis.T_DAO4")));
                // SqlStr(10, 3) means pages of 10, page 3, so rows 21..30 are asked for, and only
                // 5 of the 25 exist.
                Assert.Equal(5, dao.Fd(dao.SqlStr(10, 3).Add("select id from $base.T_DAO4 where n>=? order by id", 0)).Rows.Count);
                // A 1-based row range 11..20 becomes offset 10 and count 10 (20 − 11 + 1).
                Assert.EndsWith("LIMIT 10,10", dao.GetPageSql("select id from T_DAO4", 11, 20));
                Assert.Equal(8, dao.Count("T_DAO4", "n=?", 0));
                // This overload takes a table and a where clause; the one below takes a whole
                // count query.
                Assert.False(dao.Exits("T_DAO4", "where id=?", 99));
                Assert.True(dao.Exits("select count(*) from T_DAO4 where id=?", 1));
                Assert.Equal(new[] { "ID", "CODE", "N" }, dao.GetTableColumns("T_DAO4").Select(c => c.Name));
                // The largest code matching "01%" is "0125", so the next code is "0126".
                Assert.Equal("0126", dao.GetCode("select max(code) from T_DAO4 where code like ?", 2, "01", "01%"));
                dao.En("drop table if exists T_DAO4_SEQ");
                // The sequence table was just dropped, so the sequence starts at 1; the
                // $base-prefixed name reaches the same sequence and gives 2.
                Assert.Equal(1L, dao.Seq("T_DAO4_SEQ"));
                Assert.Equal(2L, dao.Seq("$base.T_DAO4_SEQ"));
                dao.En("drop procedure if exists T_DAO4_P");
                dao.En("create procedure T_DAO4_P(in a int, out b int) begin set b = a * 2; end");
                // The output parameter starts with a null value; after the call its Value holds b
                // = 21 * 2 = 42.
                ProParam o = new ProParam(null, YtDbType.Object, ParameterDirection.Output) { Name = "@b" };
                Assert.Equal(0, dao.ExeProcedure("T_DAO4_P", new ProParam(21) { Name = "@a" }, o));
                Assert.Equal(42, Convert.ToInt32(o.Value));
            }
        }

        [Fact]
        public void Dao_RunsOnAnSqliteFile()
        {
            using (Dao dao = Rows("SqliteDb"))
            {
                Assert.Equal(DabaType.Sqlite, dao.Db.DbType);
                // Pages of 2, page 12, start at row (12 − 1) * 2 + 1 = 23, giving ids 23 and 24.
                Assert.Equal(new object[] { 23, 24 }, dao.Fd(dao.SqlStr(2, 12).Add("select id from T_DAO4 order by id")).Rows.Cast<DataRow>().Select(r => r[0]));
                dao.En("create table T_DAO4_A (id integer primary key autoincrement, name text)");
                // addParam queues a column value for the next InsertId, which returns the new
                // autoincrement id; the table is new, so the id is 1.
                Assert.Equal(1, dao.addParam("name", "甲").InsertId("T_DAO4_A", "id"));
                Assert.Equal("甲", dao.Es("select name from T_DAO4_A where id=?", 1));
                // Dropped so that the next run's plain "create table" succeeds.
                dao.En("drop table T_DAO4_A");
            }
        }

        [Fact]
        public void Dao_NamedParameterSqlRunsOnMySql()
        {
            using (Dao dao = Rows("DbDefault"))
            {
                Assert.Equal(1, dao.addParam("id", 30).addParam("code", "x").addParam("n", 2).Insert("T_DAO4"));
                // The queued code column is set, and the where clause takes its values from the
                // object array.
                Assert.Equal(1, dao.addParam("code", "y").Update("T_DAO4", "id=? and n=?", new object[] { 30, 2 }));
                Assert.Equal("y", dao.Es("select code from T_DAO4 where id=?", 30));
                // This table is kept between runs, so the test reads the first id rather than
                // assuming one.
                dao.En("create table if not exists T_DAO4_A (id int primary key auto_increment, name varchar(20))");
                int id = dao.addParam("name", "a").InsertId("T_DAO4_A", "id");
                Assert.Equal(id + 1, dao.addParam("name", "b").InsertId("T_DAO4_A", "id"));
                using (Dao vis = new Dao("VISDB"))
                {
                    // Clearing the SYS_SEQ row for T_DAO4 on the VISDB connection makes SeqSys
                    // start again at 1.
                    vis.En("delete from SYS_SEQ where code=?", "T_DAO4");
                }
                Assert.Equal(1L, dao.SeqSys("T_DAO4", "7", 0, null));
                Assert.Equal(2L, dao.SeqSys("T_DAO4", "7", 0, null));
            }
        }

        [Fact]
        public void Dao_RowRangesGiveThatPage()
        {
            using (Dao dao = Rows("DbDefault"))
            {
                Assert.Equal(new object[] { 21, 22, 23, 24, 25 }, dao.find("select id from $base.T_DAO4 order by id", 21, 30).Rows.Cast<DataRow>().Select(r => r[0]));
                // The rows with n=1 are ids 1, 4, 7, 10, 13, 16, …; rows 4..6 of that result are
                // 10, 13 and 16.
                Assert.Equal(3, dao.find("select id from $base.T_DAO4 where n=? order by id", 4, 6, new object[] { 1 }).Rows.Count);
                // Fd returns 5 rows for an Oracle-style rownum<=5 filter on this MySQL connection.
                Assert.Equal(5, dao.Fd("select id from T_DAO4 where rownum<=5").Rows.Count);
            }
        }

        [Fact]
        public void Dao_ProcedureTakesTextLongerThan500()
        {
            using (Dao dao = new Dao("DbDefault"))
            {
                string s = new string('x', 600);
                dao.En("drop procedure if exists T_DAO4_L");
                dao.En("create procedure T_DAO4_L(in a text, out b int) begin set b = char_length(a); end");
                ProParam o = new ProParam(null, YtDbType.Object, ParameterDirection.Output) { Name = "@b" };
                Assert.Equal(0, dao.ExeProcedure("T_DAO4_L", new ProParam(s) { Name = "@a" }, o));
                Assert.Equal(600, Convert.ToInt32(o.Value));
                // A string parameter built by MsSqlDB is sized to the string's length, 600, above
                // 500.
                Assert.Equal(600, ((IDbDataParameter)new MsSqlDB().CreateParameter((object)s, YtDbType.String)).Size);
            }
        }

        [Fact]
        public void YSqlStr_CountLeavesOutTheClosingOrder()
        {
            YSqlStr ys = new YSqlStr().Add("select id from T_DAO4 where id in (select id from T_DAO4 order by n) and n>?", 0).Add("order by isnull(code), id");
            // The select list becomes "count(1) as cn" and the trailing "order by" piece is
            // dropped, while the order by inside the subquery stays.
            Assert.Equal("select count(1) as cn  from T_DAO4 where id in (select id from T_DAO4 order by n) and n>? ", ys.CountSql);
        }

        [Fact]
        public void YDict_ReadsQueryTextAndBooleanValues()
        {
            // Of "a=1&b&", only "a" becomes a key; "b" has no value and the trailing piece is
            // empty. GetBool reads the text "1" as true.
            YDict d = new YDict("a=1&b&");
            d["t"] = true;
            Assert.Equal(new object[] { "a", "t" }, d.Keys.ToArray());
            Assert.True(d.GetBool("a") && d.GetBool("t"));
        }

        [Theory, InlineData("DbDefault"), InlineData("SqliteDb")]
        public void Dao_CommandsRunAfterSubmitAndRollback(string conn)
        {
            using (Dao dao = Rows(conn))
            {
                dao.Begin();
                dao.En("delete from T_DAO4 where id=?", 1);
                // The rollback undoes the delete, so all 25 rows remain.
                dao.Rollback();
                Assert.Equal(25L, Convert.ToInt64(dao.Es("select count(*) from T_DAO4")));
                dao.Begin();
                dao.En("delete from T_DAO4 where id=?", 1);
                dao.Submit();
                // After Submit, En runs outside a transaction and returns the affected-row count;
                // 25 − 2 leaves 23 rows.
                Assert.Equal(1, dao.En("delete from T_DAO4 where id=?", 2));
                Assert.Equal(23L, Convert.ToInt64(dao.Es("select count(*) from T_DAO4")));
            }
        }
    }
}
