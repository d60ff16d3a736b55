/*
 * Checks the split cache. Snapshot files in DataXml\CacheSplitXml are handed out one at a time,
 * oldest by name first. An oversized data snapshot is moved there, and an unreadable one is moved
 * to the bug log folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DataSyncContracts.DataContracts;
using DataSyncInfoLog;
using Xunit;

namespace DataSyncDealXml.Tests
{
    public class CacheSplitTests : FileTestBase
    {
        private static string SplitFile(string timestamp)
        {
            // The timestamp part is eighteen digits, and the name order decides which file counts
            // as oldest.
            return Under("DataXml\\CacheSplitXml\\CacheSplit" + timestamp + ".xml");
        }

        [Fact]
        public void SplitFilesAreHandedOutAndDeletedOldestFirst()
        {
            // The newer file is written first, so the order seen later must come from the names,
            // not from the order of writing.
            DataDealXmlOper.SaveDataToSplitXml(SplitFile("201902010000000000"), Entries("s:2"), new object());
            DataDealXmlOper.SaveDataToSplitXml(SplitFile("201801010000000000"), Entries("s:1"), new object());

            string fileName = null;
            Assert.Equal(new[] { "s:1" }, DataDealXmlOper.GetSplitCacheDataXml(ref fileName).Keys);
            // fileName comes back as the path of the file that was read, which DeleteFile uses
            // later.
            Assert.EndsWith("CacheSplit201801010000000000.xml", fileName);

            DataDealXmlOper.DeleteFirstSplitCacheDataFile();
            Assert.Equal(new[] { "s:2" }, DataDealXmlOper.GetSplitCacheDataXml(ref fileName).Keys);

            DataDealXmlOper.DeleteFile(fileName);
            Assert.False(File.Exists(fileName));
            // With no files left, the reader returns an empty list rather than null.
            Assert.Empty(DataDealXmlOper.GetSplitCacheDataXml(ref fileName));
        }

        [Fact]
        public void SnapshotOverTwoMiBMovesToTheSplitFolder()
        {
            string fileName = null;
            // The service's first look creates the split folder and finds nothing.
            Assert.Empty(DataDealXmlOper.GetSplitCacheDataXml(ref fileName));

            var datas = new SortedList<string, ClientToServerData>();
            // Two 1,200,000-character statements make the saved snapshot larger than 2 MiB
            // (2,097,152 bytes).
            datas.Add("big:1", Sql(new string('x', 1200000)));
            datas.Add("big:2", Sql(new string('y', 1200000)));
            bool moved = false;
            DataDealXmlOper.AddDataToXml(datas, new object(), 0, ref moved);

            Assert.True(moved);
            Assert.Empty(Directory.GetFiles(Under("DataXml"), "*.CacheData.xml"));
            Assert.Equal(new[] { "big:1", "big:2" }, DataDealXmlOper.GetSplitCacheDataXml(ref fileName).Keys);
        }

        [Fact]
        public void UnreadableSplitFileMovesToTheBugLogFolder()
        {
            // yyyyMMddHHmmssffff gives the eighteen digits the split file names use.
            string name = "CacheSplit" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".xml";
            Directory.CreateDirectory(Under("DataXml\\CacheSplitXml"));
            File.WriteAllText(Under("DataXml\\CacheSplitXml\\" + name), "not a snapshot");

            string fileName = null;
            SortedList<string, ClientToServerData> read = DataDealXmlOper.GetSplitCacheDataXml(ref fileName);

            Assert.Empty(read);
            // An unreadable file is reported through an empty fileName and moved to BugLog under
            // its own name, which leaves the split folder empty.
            Assert.Equal("", fileName);
            Assert.True(File.Exists(Under(LogHelper.BugLogFolder + "\\" + name)));
            Assert.Empty(Directory.GetFiles(Under("DataXml\\CacheSplitXml")));
        }
    }
}
