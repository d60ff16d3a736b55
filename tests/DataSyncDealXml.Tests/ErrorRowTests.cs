/*
 * Checks error rows in two forms. One is the CacheError folder files, capped at 100 rows each,
 * with listing, deleting and read-back per payload kind. The other is the numbered ErrorData.xml
 * slots, with counting, retry updates, a binary backup and the slot names. The slot tests run in a
 * fresh AppDomain so that each starts from unset statics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using DataSyncCommon;
using DataSyncContracts.DataContracts;
using Xunit;

namespace DataSyncDealXml.Tests
{
    public class ErrorRowTests : FileTestBase
    {
        private static string[] CacheErrorFiles()
        {
            // Ordinal name order puts the older CacheError file first, which the 101-row test
            // relies on.
            return Directory.GetFiles(Under("DataXml\\CacheError"), "ErrorData*.xml").OrderBy(f => f).ToArray();
        }

        [Fact]
        public void CacheErrorRowsAreListedAndRemovedOneByOne()
        {
            DataDealXmlOper.AddDataToErrorDataXmlFinal(Sql("insert a"), "7");
            DataDealXmlOper.AddDataToErrorDataXmlFinal(Sql("insert b"), "8");

            string file = CacheErrorFiles().Single();
            // The first argument is stamped on every row as DataBaseType, as the check on rows[1]
            // shows.
            List<SqlXMLReadData> rows = DataDealXmlOper.GetErrorSqlListFinal(3, file);
            Assert.Equal(new[] { 7UL, 8UL }, rows.Select(r => r.ServerDataId));
            Assert.Equal("insert b", rows[1].SqlSingleDataInfo.SqlStringSingle);
            Assert.Equal(3, rows[1].DataBaseType);

            // Delete takes the bare file name, not the full path, and removes the row whose id is
            // 7.
            DataDealXmlOper.DeleteErrorDataXmlNew("7", Path.GetFileName(file));
            Assert.Equal(new[] { 8UL }, DataDealXmlOper.GetErrorSqlListFinal(3, file).Select(r => r.ServerDataId));
            // A file that does not exist reads as an empty list, not an exception.
            Assert.Empty(DataDealXmlOper.GetErrorSqlListFinal(3, file + ".missing"));
        }

        [Fact]
        public void HundredthCacheErrorRowStartsANewFile()
        {
            for (int i = 1; i <= 101; i++)
            {
                DataDealXmlOper.AddDataToErrorDataXmlFinal(Sql("insert " + i), i.ToString());
            }

            string[] files = CacheErrorFiles();
            Assert.Equal(2, files.Length);
            Assert.Equal(100, DataDealXmlOper.GetErrorSqlListFinal(1, files[0]).Count);
            // Ids run from 1 to 101, so the second file must hold exactly id 101.
            Assert.Equal(new[] { 101UL }, DataDealXmlOper.GetErrorSqlListFinal(1, files[1]).Select(r => r.ServerDataId));
        }

        [Fact]
        public void EachPayloadKindIsReadBackAsItsOwnType()
        {
            var list = Sql(null);
            list.IsTransaction = true;
            list.ListSqlSingleData = new List<SqlSingleData> { new SqlSingleData { SqlStringSingle = "delete a" } };
            var table = new DataTable("t");
            table.Columns.Add("v");
            table.Rows.Add("row");
            var tableData = Sql(null);
            tableData.SyncTableData = table;
            DataDealXmlOper.AddDataToErrorDataXmlFinal(Sql("insert a"), "1");
            DataDealXmlOper.AddDataToErrorDataXmlFinal(list, "2");
            DataDealXmlOper.AddDataToErrorDataXmlFinal(tableData, "3");

            List<SqlXMLReadData> rows = DataDealXmlOper.GetErrorSqlListFinal(1, CacheErrorFiles().Single());

            // Rows come back in insertion order, each tagged with the kind of payload it carried.
            Assert.Equal(new[] { "SingleData", "ArrayData", "DataTableData" }, rows.Select(r => r.SqlTypeInfo.ToString()));
            Assert.Equal("insert a", rows[0].SqlSingleDataInfo.SqlStringSingle);
            Assert.True(rows[1].SqlArrayDataInfo.IsTransaction);
            Assert.Equal("delete a", rows[1].SqlArrayDataInfo.ListSqlSingleData.Single().SqlStringSingle);
            // The table survives with its column and row values, read back by column name.
            Assert.Equal("row", rows[2].DataTableDataInfo.SyncTableData.Rows[0]["v"]);
        }

        [Fact]
        public void RotatedErrorRowsAreAddedCountedListedAndRetried()
        {
            Directory.CreateDirectory(Under("DataXml"));
            // The test creates DataXml and calls CreateErrorXML before adding rows, the order in
            // which the numbered slots are set up.
            DataDealXmlOper.CreateErrorXML();
            Tick();
            DataDealXmlOper.AddDataToErrorDataXmlNew(Sql("insert a"), "7");
            Tick();
            DataDealXmlOper.AddDataToErrorDataXmlNew(Sql("insert b"), "8");
            Tick();

            Assert.Equal(new[] { 7UL, 8UL }, DataDealXmlOper.GetErrorSqlListNew(1).Select(r => r.ServerDataId));
            Assert.Equal(2UL, DataDealXmlOper.GetErrorDatXmlTotalCount());

            // Retrying row 7 raises its excuteCount, which the newest slot file then shows as 2.
            DataDealXmlOper.UpdateErrorDataXml("7", null);
            string newest = new DirectoryInfo(Under("DataXml")).GetFiles("*.ErrorData.xml")
                .OrderByDescending(f => f.LastWriteTime).First().FullName;
            var doc = new XmlDocument();
            doc.Load(newest);
            Assert.Equal("2", ((XmlElement)doc.GetElementsByTagName("Data")[0]).GetAttribute("excuteCount"));
        }

        [Fact]
        public void ErrorRowIsFoundInTheBinaryBackupWhenErrorDataXmlIsDamaged()
        {
            DataDealXmlOper.AddDataToErrorDataXmlFinal(Sql("insert a"), "7");
            // The CacheError file's xml text becomes the content of the binary backup.
            string rowsXml = File.ReadAllText(CacheErrorFiles().Single());
            new FileHelper().BackUpFileNew(rowsXml, Under("DataXml\\Backup.ErrorData.xml"));
            File.WriteAllText(Under("DataXml\\ErrorData.xml"), "damaged");

            // With ErrorData.xml unreadable, the lookup finds row 7 in Backup.ErrorData.xml
            // instead.
            SqlXMLReadData row = DataDealXmlOper.GetNodeFromErrorSqlXml("7", 1);

            Assert.Equal("insert a", row.SqlSingleDataInfo.SqlStringSingle);
        }

        [Fact]
        public void LastErrorDataXmlNamesTheErrorFileBeforeTheNewest()
        {
            // Each pass reads NewErrorDataXml and then LastErrorDataXml. The last file stays at
            // slot 0 for two reads and moves to slot 1 on the third.
            Assert.Equal("0.ErrorData.xml 0.ErrorData.xml 1.ErrorData.xml", InFreshDomain(ReadThreeErrorSlots, "last"));
        }

        [Fact]
        public void FailedAppendToAMissingSlotKeepsTheRowsOfSlotZero()
        {
            Directory.CreateDirectory(Under("DataXml"));

            // The second append targets slot 1, which was never created, and fails with
            // NullReferenceException.
            Assert.Equal("NullReferenceException", InFreshDomain(AppendToSlotZeroThenToMissingSlotOne, "failure"));

            var doc = new XmlDocument();
            doc.Load(Under("DataXml\\0.ErrorData.xml"));
            // Slot 0 still holds only row 7, so the failed append left it untouched.
            Assert.Equal(new[] { "7" }, doc.GetElementsByTagName("Data").Cast<XmlElement>().Select(e => e.GetAttribute("id")));
        }

        /// <summary>
        /// A fresh domain starts the slot counters as a new program run does.
        /// </summary>
        private static object InFreshDomain(CrossAppDomainDelegate calls, string result)
        {
            // Passing the current setup lets the new domain load the same assemblies from the same
            // folder.
            AppDomain domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(calls);
                // Results cross back as domain data, read by the key the callback stored them
                // under.
                return domain.GetData(result);
            }
            finally
            {
                // Unloading in finally drops the domain even when the callback throws.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Static, so the delegate has no target instance to carry into the other domain.
        /// </summary>
        private static void AppendToSlotZeroThenToMissingSlotOne()
        {
            DataDealXmlOper.CreateErrorXML();
            DataDealXmlOper.AddDataToErrorDataXml(Sql("insert a"), "7");
            try
            {
                DataDealXmlOper.AddDataToErrorDataXml(Sql("insert b"), "8");
            }
            catch (Exception ex)
            {
                // Only the type name is stored, a plain string that crosses domains without the
                // exception object.
                AppDomain.CurrentDomain.SetData("failure", ex.GetType().Name);
            }
        }

        private static void ReadThreeErrorSlots()
        {
            var last = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                // NewErrorDataXml is read before LastErrorDataXml in every pass, and the expected
                // names depend on that order.
                string next = DataDealXmlOper.NewErrorDataXml;
                last.Add(DataDealXmlOper.LastErrorDataXml);
            }
            AppDomain.CurrentDomain.SetData("last", string.Join(" ", last));
        }
    }
}
