/*
 * Exercises sync records kept as XML files in a per-client folder under DataXml, named by the
 * client IP. Tests write keyed records, read them back, delete them by key or by file, and save a
 * temporary cache list whose ref flag signals a rollover. The last test checks that a
 * 1048576-character cache payload ends up in a history file whose name sets it apart from current
 * and temp files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataSyncContracts.DataContracts;
using Xunit;

namespace DataSyncDealXml.Tests
{
    public class SyncRecordTests : FileTestBase
    {
        private const string Ip = "192.168.1.20";

        private static string ClientFolder()
        {
            // The IP is the folder name, so every test here reads and writes the same client
            // folder.
            return Under("DataXml\\" + Ip);
        }

        [Fact]
        public void SyncRecordsAreReadAndRemovedWithAllSlotsOnceEmpty()
        {
            DataDealXmlOper.AddDataToSyncDataXmlNew(Sql("insert a"), Ip, "1", 1);
            Tick();
            DataDealXmlOper.AddDataToSyncDataXmlNew(Sql("insert b"), Ip, "2", 2);
            Tick();

            List<FileInfo> current = DataDealXmlOper.GetOrderCurrentSyncDataXmlFile(ClientFolder());
            // Two writes give two current files, yet the first file in the list carries both keys,
            // so the assertions rely on that ordering.
            Assert.Equal(2, current.Count);
            string newest = current[0].FullName;
            Assert.Equal(new[] { "1", "2" }, DataDealXmlOper.GetDataFromSyncDataXml(newest).Keys);

            Assert.True(DataDealXmlOper.DeleteSyncXml("1", newest));
            Assert.Equal(new[] { "2" }, DataDealXmlOper.GetDataFromSyncDataXml(newest).Keys);

            Assert.True(DataDealXmlOper.DeleteSyncXml("2", newest));
            // Removing the last key leaves no current file at all, not an empty one.
            Assert.Empty(DataDealXmlOper.GetOrderCurrentSyncDataXmlFile(ClientFolder()));
        }

        [Fact]
        public void SingleFileSyncRecordIsWrittenReadAndDeleted()
        {
            // The older variant writes into the client folder that the other sync writes make.
            Directory.CreateDirectory(ClientFolder());
            DataDealXmlOper.AddDataToSyncDataXml(Sql("insert c"), Ip, "3", 1);
            string path = Under("DataXml\\" + Ip + "\\SyncData" + Ip + ".xml");

            Assert.Equal(new[] { "3" }, DataDealXmlOper.GetDataFromSyncDataXml(path).Keys);
            DataDealXmlOper.DeleteSyncFile(path);
            // Once the file is deleted the reader returns null rather than an empty result.
            Assert.Null(DataDealXmlOper.GetDataFromSyncDataXml(path));
        }

        [Fact]
        public void TempSyncCacheIsSavedReadAndDeleted()
        {
            bool clear = true;
            DataDealXmlOper.SaveTempSyncDataCacheFile(new List<ClientToServerData> { Sql("insert a"), Sql("insert b") }, Ip, ref clear);

            // The flag came in true and is set false by a save that stays small.
            Assert.False(clear);
            Assert.Equal(new[] { "insert a", "insert b" }, DataDealXmlOper.ReadTempSyncDataCacheFile(Ip).Select(d => d.SqlStringSingle));
            Assert.Equal("TempSyncCacheFile" + Ip + ".xml", DataDealXmlOper.GetTempSyncDataXmlFile(ClientFolder()).Single().Name);

            DataDealXmlOper.DeleteTempSyncDataCacheFile(Ip);
            Assert.Empty(DataDealXmlOper.ReadTempSyncDataCacheFile(Ip));
        }

        [Fact]
        public void TempCacheOverOneMiBBecomesAHistoryFileToldApartFromCurrentAndTempFiles()
        {
            bool clear = false;
            DataDealXmlOper.SaveTempSyncDataCacheFile(new List<ClientToServerData> { Sql(new string('x', 1048576)) }, Ip, ref clear);
            // A single 1048576-character statement sets the flag. By the end that statement sits
            // alone in a history file, while the temp cache holds only the later statement.
            Assert.True(clear);
            DataDealXmlOper.AddDataToSyncDataXmlNew(Sql("insert a"), Ip, "1", 1);
            DataDealXmlOper.SaveTempSyncDataCacheFile(new List<ClientToServerData> { Sql("insert b") }, Ip, ref clear);

            FileInfo history = DataDealXmlOper.GetOrderHistorySyncDataXmlFile(ClientFolder()).Single();
            Assert.StartsWith("SyncData" + Ip + "-", history.Name);
            Assert.Equal(1048576, DataDealXmlOper.GetDataFromSyncDataXmlNew(history.FullName).Single().SqlStringSingle.Length);
            Assert.EndsWith(".SyncData" + Ip + ".xml", DataDealXmlOper.GetOrderCurrentSyncDataXmlFile(ClientFolder()).Single().Name);
            Assert.Equal("insert b", DataDealXmlOper.ReadTempSyncDataCacheFile(Ip).Single().SqlStringSingle);
        }
    }
}
