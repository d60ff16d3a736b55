/*
 * Carries one item a client submits: a single statement, a list of statements or a DataTable, plus
 * the target database and flags. [Serializable] lets BinaryFormatter write it, and every type it
 * references must support that too.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DataSyncContracts.DataContracts
{
    /// <summary>
    /// 客户端提交给服务端的一条待执行数据：单条sql、sql集合或DataTable，三者取其一
    /// </summary>
    [Serializable]
    public class ClientToServerData
    {
        /// <summary>
        /// 单条sql语句
        /// </summary>
        private string _SqlStringSingle;
        /// <summary>
        /// The error-row tests expect a record with only this set to be read back as SingleData.
        /// </summary>
        public string SqlStringSingle
        {
            get { return _SqlStringSingle; }
            set { _SqlStringSingle = value; }
        }

        /// <summary>
        /// sql语句集合
        /// </summary>
        private List<SqlSingleData> _ListSqlSingleData;
        /// <summary>
        /// When this list is set, the error-row tests expect the record to be read back as
        /// ArrayData, with IsTransaction carried along.
        /// </summary>
        public List<SqlSingleData> ListSqlSingleData
        {
            get { return _ListSqlSingleData; }
            set { _ListSqlSingleData = value; }
        }

        /// <summary>
        /// sql集合是否按事务执行
        /// </summary>
        private bool _IsTransaction;
        public bool IsTransaction
        {
            get { return _IsTransaction; }
            set { _IsTransaction = value; }
        }

        /// <summary>
        /// 同步的数据集
        /// </summary>
        private DataTable _SyncTableData;
        /// <summary>
        /// When this table is set, the tests expect it to be read back as DataTableData with its
        /// rows intact.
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
