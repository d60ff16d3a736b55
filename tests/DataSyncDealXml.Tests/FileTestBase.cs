using System.Collections.Generic;
using System.IO;
using System.Threading;
using DataSyncCommon;
using DataSyncContracts.DataContracts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataSyncDealXml.Tests
{
    /// <summary>
    /// Every test starts on a program folder without DataXml\ and DataTxt\.
    /// </summary>
    public abstract class FileTestBase
    {
        protected FileTestBase()
        {
            foreach (string folder in new[] { "DataXml", "DataTxt" })
            {
                string path = BaseInfo.BasePath + folder;
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
        }

        /// <summary>
        /// A path under the program folder.
        /// </summary>
        protected static string Under(string relative)
        {
            return BaseInfo.BasePath + relative;
        }

        /// <summary>
        /// Lets the next write get a later LastWriteTime, which the readers order by.
        /// </summary>
        protected static void Tick()
        {
            Thread.Sleep(30);
        }

        protected static ClientToServerData Sql(string sql)
        {
            return new ClientToServerData { SqlStringSingle = sql, DataBaseName = "db" };
        }

        protected static SortedList<string, ClientToServerData> Entries(params string[] keys)
        {
            var datas = new SortedList<string, ClientToServerData>();
            foreach (string key in keys)
            {
                datas.Add(key, Sql("update t set v = '" + key + "'"));
            }
            return datas;
        }
    }
}
