/*
 * Holds a DataTable payload with its database name, sync flag and priority. It is the table form
 * of ClientToServerData and the type read back for rows of kind DataTableData.
 */
using System;
using System.Data;

namespace DataSyncContracts.DataContracts
{
    /// <summary>
    /// 以DataTable承载的同步数据
    /// </summary>
    [Serializable]
    public class DataTableData
    {
        /// <summary>
        /// 同步的数据集
        /// </summary>
        private DataTable _SyncTableData;
        /// <summary>
        /// DataTable is itself serializable, so the whole table, schema and rows, travels with this
        /// object through BinaryFormatter.
        /// </summary>
        public DataTable SyncTableData
        {
            get { return _SyncTableData; }
            set { _SyncTableData = value; }
        }

        /// <summary>
        /// 数据库名称
        /// </summary>
        private string _DataBaseName;
        public string DataBaseName
        {
            get { return _DataBaseName; }
            set { _DataBaseName = value; }
        }

        /// <summary>
        /// 是否同步
        /// </summary>
        private bool _IsSync;
        public bool IsSync
        {
            get { return _IsSync; }
            set { _IsSync = value; }
        }

        /// <summary>
        /// sql优先级
        /// </summary>
        private int _SqlPriority;
        public int SqlPriority
        {
            get { return _SqlPriority; }
            set { _SqlPriority = value; }
        }
    }
}
