/*
 * Checks how PosDBProc.GetInterfaceParam chooses a POS_INTERFACE row by interface ID, store (FDBH)
 * and till (VAL4), and that it answers repeated reads from its cache per store. Also checks that
 * UpateInterfaceParam writes the token and time to VAL1 and VAL2, and that a later read sees the
 * new token. Each test uses its own interface IDs because all tests share one database file and
 * one cache.
 */
using CommonService.Utils.Db;
using VelnoLin.Data;
using VelnoLin.DBProc;
using Xunit;

namespace PosInterface.Tests
{
    public class PosDBProcTests
    {
        [Fact]
        public void GetInterfaceParam_ReadsTheStoresRowOrTheRowForEveryStore()
        {
            TestDb.AddRow(1, 100, "store100", val1: "POS100");
            TestDb.AddRow(2, -1, "everyStore", val1: "POSALL");
            TestDb.AddRow(2, 100, "ownRow");

            Assert.True(PosDBProc.GetInterfaceParam("1", "100", "", out InterfaceParam own, out string msg));
            Assert.Equal("", msg);
            Assert.Equal(1, own.Id);
            Assert.Equal("store100", own.Name);
            Assert.Equal("POS100", own.Val1);
            // M001 is the fixed VAL2 that AddRow writes into every row; the test never passes it.
            Assert.Equal("M001", own.Val2);

            // Store 100's own row comes before the row for every store, and store 200 does not get
            // store 100's cached entry.
            Assert.True(PosDBProc.GetInterfaceParam("2", "100", "", out own, out msg));
            Assert.Equal("ownRow", own.Name);
            // Store 200 has no row of its own for interface 2, so it gets the FDBH -1 row.
            Assert.True(PosDBProc.GetInterfaceParam("2", "200", "", out InterfaceParam shared, out msg));
            Assert.Equal("everyStore", shared.Name);
            // Another store and till, so the cache is not asked.
            Assert.False(PosDBProc.GetInterfaceParam("1", "200", "01", out _, out msg));
        }

        [Fact]
        public void GetInterfaceParam_WithTillNumber_ChoosesThatTillsRow()
        {
            TestDb.AddRow(3, 100, "till01", val4: "01");
            TestDb.AddRow(3, 100, "till02", val4: "02");

            // Two rows share an interface and a store, and the till number picks the one whose
            // VAL4 equals it.
            Assert.True(PosDBProc.GetInterfaceParam("3", "100", "02", out InterfaceParam res, out _));
            Assert.Equal("till02", res.Name);
        }

        [Fact]
        public void GetInterfaceParam_UndefinedInterface_GivesFalseAndMessage()
        {
            Assert.False(PosDBProc.GetInterfaceParam("99", "100", "", out InterfaceParam res, out string msg));
            Assert.Null(res);
            Assert.Equal("此接口参数未定义", msg);
        }

        [Fact]
        public void GetInterfaceParam_SecondCallIsAnsweredFromTheCache()
        {
            TestDb.AddRow(4, 100, "cached");
            Assert.True(PosDBProc.GetInterfaceParam("4", "100", "", out InterfaceParam first, out _));
            // The row is deleted straight from the database. The second read still succeeds and
            // returns the very same instance, so it came from the cache.
            DbHelper.InsertOrUpdateSqlWithTran("delete from POS_INTERFACE where ID = 4", null);

            Assert.True(PosDBProc.GetInterfaceParam("4", "100", "", out InterfaceParam second, out _));
            Assert.Same(first, second);
        }

        [Fact]
        public void UpateInterfaceParam_WritesTokenAndTime()
        {
            TestDb.AddRow(5, 100, "token");
            // This read fills the cache first, so the read after the update checks that a cached
            // entry does not hide the new token.
            Assert.True(PosDBProc.GetInterfaceParam("5", "100", "", out _, out string msg));

            Assert.True(PosDBProc.UpateInterfaceParam(5, "tok-1", "2026-12-13 10:00:00", out msg));
            Assert.True(PosDBProc.GetInterfaceParam("5", "100", "", out InterfaceParam cached, out msg));
            Assert.Equal("tok-1", cached.Val1);
            var row = DbHelper.SelectAll("select VAL1, VAL2 from POS_INTERFACE where ID = :ID", new { ID = 5 }).Rows[0];
            Assert.Equal("tok-1", row["VAL1"]);
            Assert.Equal("2026-12-13 10:00:00", row["VAL2"]);

            // Empty token and time give false, with a message that starts "token更新异常:".
            Assert.False(PosDBProc.UpateInterfaceParam(5, "", "", out msg));
            Assert.StartsWith("token更新异常:", msg);
        }
    }
}
