/*
 * Runs the data-access layer against a live SQL Server that is seeded once for the class. The
 * SeededDatabase fixture inserts languages, localized strings and page-control rows. The tests
 * read these back through LangResource, PageControls and PageControl, write through
 * SystemFunction.SaveCacheTable, and exercise SysUtil.RunSql and DBClient on the same connection.
 * LangResource.CurrentLang is static, so a test that changes it sets it back before it ends.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    /// <summary>Rows the database tests read, put in through DBClient before LangResource first loads.</summary>
    public class SeededDatabase
    {
        /// <summary>
        /// xUnit builds this fixture once, before the class's first test. The rows are lnlang (id,
        /// name), lnresource (id, language, text) and pagecontrol (page, control, property,
        /// resource id).
        /// </summary>
        public SeededDatabase()
        {
            DBClient.NonQuery("insert lnlang values (1, N'English') insert lnlang values (2, N'Chinese')"
                + "insert lnresource values (10, 1, N'Save'), (10, 2, N'保存'), (11, 1, N'Cancel'), (11, 2, N'取消'),"
                + " (20, 1, N'Title'), (20, 2, N'标题')"
                + "insert pagecontrol values (N'login.aspx', N'lblTitle', N'Text', 20), (N'login.aspx', N'btnOk', N'Text', 10),"
                + " (N'login.aspx', N'btnOk', N'ToolTip', 11), (N'other.aspx', N'x', N'Text', 10)", DBClient.strConnection);
        }
    }

    public class DatabaseTests : IClassFixture<SeededDatabase>
    {
        [Fact]
        public void LangResourceReadsLanguagesAndStrings()
        {
            // Row 1 of LangType is the second language: its id is held as a string in column 0 and
            // its name in column 1.
            Assert.Equal("2", LangResource.LangType[1, 0]);
            Assert.Equal("Chinese", LangResource.LangType[1, 1]);
            Assert.Equal("保存", LangResource.GetString(2, 10));
            // Without a language argument, GetString reads CurrentLang, so changing it changes the
            // answer for the same id.
            LangResource.CurrentLang = 2;
            Assert.Equal("取消", LangResource.GetString(11));
            LangResource.CurrentLang = 1;
            Assert.Equal("Cancel", LangResource.GetString(11));
            Assert.Equal(new[] { "Title", "标题" }, LangResource.GetStringArray(20));
            // An id with no rows is expected to give the placeholder "??" rather than throw.
            Assert.Equal("??", LangResource.GetString(99));
        }

        [Fact]
        public void LangResourceLoadsIdsAddedAfterStart()
        {
            // This first read makes LangResource load before the new ids exist, so the lookups
            // that follow test loading on demand.
            Assert.Equal("Save", LangResource.GetString(1, 10));
            DBClient.NonQuery("insert lnresource values (30, 1, N'Late'), (30, 2, N'晚'), (31, 2, N'迟')", DBClient.strConnection);
            // Two threads ask for each new id at the same moment, so loading on demand must cope
            // with a concurrent miss.
            System.Threading.Tasks.Parallel.Invoke(() => LangResource.GetString(30), () => LangResource.GetString(30),
                () => LangResource.GetStringArray(31), () => LangResource.GetStringArray(31));
            Assert.Equal("晚", LangResource.GetString(2, 30));
            Assert.Equal("Late", LangResource.GetString(1, 30));
            // Id 31 has only a Chinese row, so the English slot of the array stays null.
            Assert.Equal(new[] { null, "迟" }, LangResource.GetStringArray(31));
        }

        [Fact]
        public void PageControlsGroupsRowsByControlInTheAskedLanguage()
        {
            // Page login.aspx in language 2 has three rows over two controls. They are grouped per
            // control, with btnOk first, and its Text and ToolTip come from resources 10 and 11.
            PageControls controls = new PageControls("login.aspx", 2);
            Assert.Equal(2, controls.Count);
            Assert.Equal("btnOk", controls[0].Id);
            Assert.Equal(2, controls[0].Count);
            Assert.Equal("保存", controls[0]["Text"]);
            Assert.Equal("取消", controls[0]["ToolTip"]);
            Assert.Equal("lblTitle", controls[1].Id);
            Assert.Equal("标题", controls[1]["Text"]);
            // A quote in the page name must reach the query as data: no rows match, and nothing
            // fails.
            Assert.Equal(0, new PageControls("o'ther.aspx", 1).Count);
        }

        [Fact]
        public void PageControlChangesOnlyThePropertiesItHolds()
        {
            PageControl control = new PageControl("btnOk", "Text", "OK");
            control.AddNew("ToolTip", "Save");
            control["Text"] = "Done";
            Assert.Equal("Done", control["Text"]);
            // Setting or removing a property that the control does not hold throws
            // ArgumentNullException instead of adding it.
            Assert.Throws<ArgumentNullException>(() => control["Width"] = 5);
            control.Remove("ToolTip");
            Assert.False(control.Exists("ToolTip"));
            Assert.Throws<ArgumentNullException>(() => control.Remove("ToolTip"));
            Assert.Equal(new object[] { "Text" }, new System.Collections.ArrayList(control.Properties).ToArray());
            PageControls controls = new PageControls("other.aspx", 1);
            controls.AddNew(control);
            Assert.True(controls.ExistsControl(control));
            // other.aspx already loads its control x at index 0, so removing that entry moves the
            // added control down to index 0.
            controls.Remove(0);
            Assert.Same(control, controls[0]);
        }

        [Fact]
        public void SaveCacheTableStoresRowsUnderANewId()
        {
            DataTable dt = SystemFunction.MakeCacheTable(1);
            dt.Columns.Add("dc1", typeof(DateTime));
            // The second column holds a DateTime, and the next row puts a quote and a DBNull
            // through the same save.
            dt.Rows.Add("abc", new DateTime(2026, 3, 5));
            dt.Rows.Add("it's", DBNull.Value);
            int id = SystemFunction.SaveCacheTable(dt);
            Assert.NotEqual(id, SystemFunction.SaveCacheTable(dt));
            using (IDataReader reader = SysUtil.RunSql("select cdfil0, cdfil1 from sycchd where cdiden = @id",
                new IDataParameter[] { new SqlParameter("@id", id) }))
            {
                Assert.True(reader.Read());
                Assert.Equal("abc", reader[0]);
                // Values are stored as text: the date in the same unpadded form that SqlDateFormat
                // gives, and DBNull as an empty string.
                Assert.Equal("2026-3-5", reader[1]);
                Assert.True(reader.Read());
                Assert.Equal("it's", reader[0]);
                Assert.Equal("", reader[1]);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void SaveCacheTableTakesAKeyALiteralOrTheDefaultConnection()
        {
            DataTable dt = SystemFunction.MakeCacheTable(1);
            dt.Rows.Add("x");
            // The key DeadDb is expected to fail with SqlException. A full connection string is
            // used as it stands, and an unknown key still saves, through the default connection.
            Assert.Throws<SqlException>(() => SystemFunction.SaveCacheTable(dt, "DeadDb"));
            Assert.True(SystemFunction.SaveCacheTable(dt, DBClient.strConnection) > 0);
            Assert.True(SystemFunction.SaveCacheTable(dt, "NoSuchKey") > 0);
        }

        [Fact]
        public void RunSqlGivesBackItsConnection()
        {
            // 120 open readers would exceed SqlClient's default pool size of 100, so the loop
            // passes only if disposing each reader returns its connection.
            for (int i = 0; i < 120; i++)
                using (IDataReader reader = SysUtil.RunSql("select 1", new IDataParameter[0]))
                    Assert.True(reader.Read());
        }

        [Fact]
        public void UnknownProcedureRaisesSqlException()
        {
            SqlException e = Assert.Throws<SqlException>(() => DBClient.GetDBData("aspx_NoSuch 1"));
            // 2812 is SQL Server's error number for a stored procedure that cannot be found.
            Assert.Equal(2812, e.Number);
        }
    }
}
