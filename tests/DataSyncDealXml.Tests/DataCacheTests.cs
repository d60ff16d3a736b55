using System.Collections.Generic;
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
    }
}
