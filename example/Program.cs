/*
 * Runs the library end to end on disk and prints each result in call order. It queues two
 * statements into the data cache and reads them back. It then appends an error row and lists the
 * newest error file. Next it records one statement for a client and lists that client's sync
 * files. Last, it writes the total counter and reads it back.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DataSyncCommon;
using DataSyncContracts.DataContracts;
using DataSyncDealXml;

namespace Example
{
    /// <summary>
    /// Calls the library as the data sync service does and prints what it gets back.
    /// The files land under the program folder, beside Example.exe.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Data cache, error rows, a client's sync record and the total counter, in turn.
        /// </summary>
        public static void Main()
        {
            object cacheLock = new object();
            // SortedList keeps its keys in ordinal order, so the cache is written and printed as
            // sql:1 then sql:2.
            SortedList<string, ClientToServerData> pending = new SortedList<string, ClientToServerData>();
            pending.Add("sql:1", NewSql("update stock set qty = 5 where id = 1"));
            pending.Add("sql:2", NewSql("delete from basket where id = 2"));
            bool moved = false;
            // Mode 0 writes the data cache. moved reports whether the snapshot went to the split
            // folder, which two short statements do not cause.
            DataDealXmlOper.AddDataToXml(pending, cacheLock, 0, ref moved);
            foreach (KeyValuePair<string, ClientToServerData> entry in DataDealXmlOper.GetCacheDataXmlNew())
            {
                Console.WriteLine("cache     {0}: {1}", entry.Key, entry.Value.SqlStringSingle);
            }

            DataDealXmlOper.AddDataToErrorDataXmlFinal(NewSql("insert into audit values (3)"), "3");
            string[] errorFiles = Directory.GetFiles(BaseInfo.BasePath + "DataXml\\CacheError", "ErrorData*.xml");
            Array.Sort(errorFiles);
            // Names sort so that later error files come last, so the last entry is the file just
            // written to.
            string errorFile = errorFiles[errorFiles.Length - 1];
            foreach (SqlXMLReadData row in DataDealXmlOper.GetErrorSqlListFinal(1, errorFile))
            {
                Console.WriteLine("error row {0}: {1}", row.ServerDataId, row.SqlSingleDataInfo.SqlStringSingle);
            }

            string client = "192.168.1.20";
            DataDealXmlOper.AddDataToSyncDataXmlNew(NewSql("update stock set qty = 4 where id = 1"), client, "4", 1);
            foreach (FileInfo file in DataDealXmlOper.GetOrderCurrentSyncDataXmlFile(BaseInfo.BasePath + "DataXml\\" + client))
            {
                Console.WriteLine("sync file {0}", file.Name);
            }

            // GetTotalCount reads the newest value written, so this prints 2.
            DataDealXmlOper.UpdateTotalCount("2");
            Console.WriteLine("total     {0}", DataDealXmlOper.GetTotalCount());
        }

        private static ClientToServerData NewSql(string sql)
        {
            ClientToServerData data = new ClientToServerData();
            data.SqlStringSingle = sql;
            data.DataBaseName = "shop";
            return data;
        }
    }
}
