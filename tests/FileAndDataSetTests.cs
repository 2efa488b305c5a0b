/*
 * Checks SysUtil's array, folder, stream and serialization helpers, and SystemFunction's file, XML
 * and expression helpers, on data built in memory or in a fresh temp folder. Sample supplies a
 * two-table DataSet that several tests share. Its users table has an int key, a null name and
 * DateTime values in UnspecifiedLocal mode, and its orders table has a computed total. Each test
 * calls Sample anew, so changes made by one test never reach another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    public class FileAndDataSetTests
    {
        private static DataSet Sample()
        {
            DataSet ds = new DataSet("Shop");
            DataTable users = ds.Tables.Add("users");
            users.Columns.Add("id", typeof(int));
            users.Columns.Add("name", typeof(string));
            // UnspecifiedLocal is the mode that ConvertDataSetDateTime is expected to rewrite; the
            // serializer test checks that these values survive a round trip unchanged.
            users.Columns.Add("born", typeof(DateTime)).DateTimeMode = DataSetDateTime.UnspecifiedLocal;
            users.Rows.Add(1, "Ann", new DateTime(1990, 1, 2));
            users.Rows.Add(2, DBNull.Value, new DateTime(1985, 6, 7));
            DataTable orders = ds.Tables.Add("orders");
            orders.Columns.Add("qty", typeof(int));
            // total is computed as qty * 2, so the row below holds 3 and 6.
            orders.Columns.Add("total", typeof(int), "qty * 2");
            orders.Rows.Add(3);
            return ds;
        }

        [Fact]
        public void ArraysGrowShrinkAndLoseElements()
        {
            // ExpandArray treats null as empty and grows it by two. A negative count drops
            // elements from the end, and dropping more elements than exist throws TigerException.
            Assert.Equal(2, SysUtil.ExpandArray<int>(null, 2).Length);
            Assert.Equal(new[] { 1, 2 }, SysUtil.ExpandArray(new[] { 1, 2, 3 }, -1));
            Assert.Throws<TigerException>(() => SysUtil.ExpandArray(new[] { 1 }, -2));
            Assert.Equal(new[] { 1, 2 }, SysUtil.AddElementToArray(new[] { 1 }, 2));
            Assert.Equal(new[] { 1, 2, 3 }, SysUtil.AddElementToArray(new[] { 1 }, new[] { 2, 3 }));
            Assert.Equal(new[] { 1, 3 }, SysUtil.RemoveElementAtArray(new[] { 1, 2, 3 }, 1));
            // Removing index 0 from an empty array gives back an empty array instead of throwing.
            Assert.Empty(SysUtil.RemoveElementAtArray(new int[0], 0));
        }

        [Fact]
        public void FoldersAreMadeAndFilesLoaded()
        {
            // A new random folder under the temp path keeps runs apart and means every directory
            // below it is missing at first.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // AcquireDir creates every missing level and returns the deepest one. AcquireDirOfFile
            // does the same for a file's folder without creating the file.
            Assert.Equal(Path.Combine(root, "a", "b"), SysUtil.AcquireDir(Path.Combine(root, "a", "b")).FullName);
            Assert.True(Directory.Exists(Path.Combine(root, "a", "b")));
            Assert.Equal(Path.Combine(root, "c", "d"), SysUtil.AcquireDirOfFile(Path.Combine(root, "c", "d", "f.xml")).FullName);
            SystemFunction.CreateFolder(Path.Combine(root, "e"));
            // A second CreateFolder on a folder that already exists must not throw.
            SystemFunction.CreateFolder(Path.Combine(root, "e"));
            Assert.True(Directory.Exists(Path.Combine(root, "e")));
            Assert.True(Directory.Exists(Path.Combine(root, "c", "d")));
            string file = Path.Combine(root, "c", "d", "f.xml");
            Assert.False(SystemFunction.DiskFileExists(file));
            Sample().WriteXml(file);
            Assert.True(SystemFunction.DiskFileExists(file));
            Assert.Equal("Ann", SystemFunction.LoadData(file).Tables["users"].Rows[0]["name"]);
            MemoryStream ms = new MemoryStream();
            SysUtil.CloseStream(ms);
            // CloseStream accepts null and closes a real stream, which then reports CanRead as
            // false.
            SysUtil.CloseStream(null);
            Assert.False(ms.CanRead);
        }

        [Fact]
        public void ObjectsAndDataSetsRoundTripThroughEverySerializer()
        {
            List<string> list = SysUtil.DeserializeObject<List<string>>(SysUtil.SerializeObject(new List<string> { "a", "b" }));
            Assert.Equal(new[] { "a", "b" }, list);
            // Each serializer pair must round-trip the same Sample: the int column type, the
            // DBNull, and the DateTime and int values come back equal.
            DataSet[] copies =
            {
                SysUtil.DeserializeDataSet<DataSet>(SysUtil.SerializeDataSet(Sample())),
                SysUtil.DeserializeDataSet<DataSet>(SysUtil.SerializeDataSetBig(Sample())),
                SysUtil.DeserializeDataSet2<DataSet>(SysUtil.SerializeDataSet2(Sample())),
            };
            foreach (DataSet copy in copies)
            {
                DataTable users = copy.Tables["users"];
                Assert.Equal(typeof(int), users.Columns["id"].DataType);
                Assert.Equal("Ann", users.Rows[0]["name"]);
                Assert.Equal(DBNull.Value, users.Rows[1]["name"]);
                Assert.Equal(new DateTime(1985, 6, 7), users.Rows[1]["born"]);
                Assert.Equal(3, copy.Tables["orders"].Rows[0]["qty"]);
            }
        }

        [Fact]
        public void ConvertDataSetDateTimeMakesUnspecifiedLocalUnspecified()
        {
            DataSet ds = Sample();
            DataColumn local = ds.Tables.Add("visits").Columns.Add("at", typeof(DateTime));
            local.DateTimeMode = DataSetDateTime.Local;
            // Only columns in UnspecifiedLocal mode change, and they become Unspecified; the Local
            // column keeps its mode.
            SysUtil.ConvertDataSetDateTime(ref ds);
            Assert.Equal(DataSetDateTime.Unspecified, ds.Tables["users"].Columns["born"].DateTimeMode);
            Assert.Equal(DataSetDateTime.Local, local.DateTimeMode);
        }

        [Fact]
        public void ConvertDStoRSWritesAdoRecordsetXml()
        {
            DataSet ds = Sample();
            // The stylesheet is read from the Xsl folder beside the test binaries.
            string xsl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xsl", "ADORecordset.xsl");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(SystemFunction.ConvertDStoRS(ds, "shopdb", xsl));
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // These are the schema, rowset and row namespaces of ADO's persisted-recordset XML.
            ns.AddNamespace("s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            ns.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");
            ns.AddNamespace("z", "#RowsetSchema");
            XmlNodeList types = doc.SelectNodes("/xml/s:Schema/s:ElementType/s:AttributeType", ns);
            // Three attribute types and two rows match the users table alone, so the orders table
            // is expected to be left out.
            Assert.Equal(3, types.Count);
            Assert.Equal("shopdb", types[0].Attributes["rs:baseCatalog"].Value);
            XmlNodeList rows = doc.SelectNodes("/xml/rs:data/z:row", ns);
            Assert.Equal(2, rows.Count);
            Assert.Equal("Ann", rows[0].Attributes["name"].Value);
            // Row attributes are named after the columns; the second row carries id 2.
            Assert.Equal("2", rows[1].Attributes["id"].Value);
            // A missing stylesheet surfaces as a plain Exception, and Assert.Throws requires that
            // exact type.
            Assert.Throws<Exception>(() => SystemFunction.ConvertDStoRS(ds, "shopdb", "missing.xsl"));
        }

        [Fact]
        public void DataSetExpressionsAreClearedAndAddedBackOutsideExcludedTables()
        {
            DataSet ds = Sample();
            DataTable kept = ds.Tables.Add("kept");
            kept.Columns.Add("n", typeof(int));
            kept.Columns.Add("twice", typeof(int), "n * 2");
            // Expressions come back keyed as the table name, two underscores, then the column
            // name. The kept table is skipped, so only orders appears.
            Hashtable expressions = SystemFunction.ClearDataSetExpression(ds, "kept");
            Assert.Single(expressions);
            Assert.Equal("qty * 2", expressions["orders__total"]);
            Assert.Equal("", ds.Tables["orders"].Columns["total"].Expression);
            Assert.Equal("n * 2", kept.Columns["twice"].Expression);
            // With the expression cleared, the column can be written. Adding the expression back
            // recomputes the total from qty, 3 × 2 = 6, replacing the 99.
            ds.Tables["orders"].Rows[0]["total"] = 99;
            SystemFunction.AddDataSetExpression(ds, expressions, "kept");
            Assert.Equal(6, ds.Tables["orders"].Rows[0]["total"]);
        }
    }
}
