/*
 * Checks the disconnect cache written by mode 1. Entries are keyed by the part after the colon.
 * Single rows can be listed, replaced, removed and looked up by that id.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace DataSyncDealXml.Tests
{
    public class DisconnectCacheTests : FileTestBase
    {
        [Fact]
        public void DisconnectEntriesAreKeptReadChangedAndRemovedById()
        {
            bool moved = false;
            // "b" has no ':' and is passed over; the entries after it are still kept.
            DataDealXmlOper.AddDataToXml(Entries("a:1", "b", "c:2"), new object(), 1, ref moved);

            // Keys a:1 and c:2 become ids "1" and "2".
            Assert.Equal(new[] { "1", "2" }, DataDealXmlOper.GetCacheDisconnectDataXmlNew().Keys);

            string path = Directory.GetFiles(Under("DataXml"), "*.CacheDisconnect.xml").Single();
            Assert.Equal(new[] { 1UL, 2UL }, DataDealXmlOper.GetDisConnectList(1, path).Select(d => d.ServerDataId));

            DataDealXmlOper.UpdateDisConnectFoldXmlValue("2", Sql("delete from t"), path);
            DataDealXmlOper.DeleteDisConnectFoldXmlValue("1", path);
            var left = DataDealXmlOper.GetDisConnectList(1, path).Single();
            Assert.Equal(2UL, left.ServerDataId);
            Assert.Equal("delete from t", left.SqlSingleDataInfo.SqlStringSingle);

            // The lookup and list readers below open the fixed name CacheDisconnect.xml, so the
            // rotated file is copied there first.
            File.Copy(path, Under("DataXml\\CacheDisconnect.xml"));
            Assert.Equal("delete from t", DataDealXmlOper.GetNodeFromDisConnectXml("2", 1).SqlSingleDataInfo.SqlStringSingle);
            Assert.Equal(new[] { "2" }, DataDealXmlOper.GetDatasFromCacheDisconnectXml().Keys);
        }
    }
}
