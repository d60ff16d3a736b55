/*
 * Checks the counter files and the name sorter. Reads return the newest value written, or 0 when
 * none was written. GetSortArrayFiles orders the names and then moves the first to the end.
 */
using System.IO;
using Xunit;

namespace DataSyncDealXml.Tests
{
    public class CounterTests : FileTestBase
    {
        [Fact]
        public void CountersReadTheNewestValueAndZeroWhenNoneWasWritten()
        {
            DataDealXmlOper.UpdateTotalCount("5");
            Tick();
            DataDealXmlOper.UpdateTotalCount("9");
            Assert.Equal(9UL, DataDealXmlOper.GetTotalCount());

            Assert.Equal(0UL, DataDealXmlOper.GetSuccessCount());
            DataDealXmlOper.UpdateSuccesCount("3");
            DataDealXmlOper.UpdateErrorCount("2");
            DataDealXmlOper.UpdateNoSuccesCount("4");
            Assert.Equal(3UL, DataDealXmlOper.GetSuccessCount());
            Assert.Equal(2UL, DataDealXmlOper.GetErrorCount());
            // One update leaves exactly one NoSuccessCount file under DataTxt.
            Assert.Single(Directory.GetFiles(Under("DataTxt"), "*.NoSuccessCount.txt"));
        }

        [Fact]
        public void SortedFileNamesHaveTheFirstMovedToTheEnd()
        {
            // Sorted, the input is 3, 5, 8; the first name then moves to the end, giving 5, 8, 3.
            Assert.Equal(new[] { "5.xml", "8.xml", "3.xml" }, DataDealXmlOper.GetSortArrayFiles(new[] { "8.xml", "3.xml", "5.xml" }));
        }
    }
}
