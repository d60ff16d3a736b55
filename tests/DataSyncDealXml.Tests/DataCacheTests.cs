/*
 * Checks the data cache snapshots. Entries saved with mode 0 read back from the newest snapshot,
 * and at most five snapshot files are kept in rotation. A damaged newest snapshot falls back to
 * the next older one, and the obsolete reader falls back to a binary backup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataSyncCommon;
using DataSyncContracts.DataContracts;
using Xunit;

namespace DataSyncDealXml.Tests
{
    public class DataCacheTests : FileTestBase
    {
        [Fact]
        public void SavedEntriesReadBackFromTheNewestSnapshot()
        {
            bool moved = false;
            DataDealXmlOper.AddDataToXml(Entries("c:1", "c:2"), new object(), 0, ref moved);

            SortedList<string, ClientToServerData> read = DataDealXmlOper.GetCacheDataXmlNew();

            Assert.False(moved);
            Assert.Equal(new[] { "c:1", "c:2" }, read.Keys);
            Assert.Equal("update t set v = 'c:2'", read["c:2"].SqlStringSingle);
        }

        [Fact]
        public void SnapshotsRotateOverFiveSlotsAndADamagedNewestFallsBackToTheNextOlder()
        {
            bool moved = false;
            // Six saves over five slots reuse the oldest slot, so the snapshot holding c:1 is
            // gone.
            for (int i = 1; i <= 6; i++)
            {
                DataDealXmlOper.AddDataToXml(Entries("c:" + i), new object(), 0, ref moved);
                Tick();
            }

            FileInfo[] slots = new DirectoryInfo(Under("DataXml")).GetFiles("*.CacheData.xml")
                .OrderByDescending(f => f.LastWriteTime).ToArray();
            Assert.Equal(5, slots.Length);
            Assert.Equal(new[] { "c:6" }, DataDealXmlOper.GetCacheDataXmlNew().Keys);

            // slots[0] is the newest by write time; damaging it makes the reader fall back to the
            // c:5 snapshot.
            File.WriteAllText(slots[0].FullName, "damaged");
            Assert.Equal(new[] { "c:5" }, DataDealXmlOper.GetCacheDataXmlNew().Keys);
        }

#pragma warning disable 618
        [Fact]
        public void ObsoleteReaderFallsBackToTheBinaryBackupWhenTheXmlIsDamaged()
        {
            Directory.CreateDirectory(Under("DataXml"));
            // The cut-off markup makes CacheData.xml unreadable, which sends the reader to the
            // backup.
            File.WriteAllText(Under("DataXml\\CacheData.xml"), "<Datas><Data id=");
            FileHelper.SaveBinaryFile(Under("DataXml\\Backup.CacheData.xml"), Entries("b:9"));

            Assert.Equal(new[] { "b:9" }, DataDealXmlOper.GetCacheDataXml().Keys);
        }
#pragma warning restore 618
    }
}
