/*
 * Groups several SqlSingleData statements under one database name. IsTransaction marks whether
 * they run as one transaction, carried over from the ClientToServerData the row was written from.
 */
using System;
using System.Collections.Generic;

namespace DataSyncContracts.DataContracts
{
    /// <summary>
    /// 一组sql语句，可作为一个事务执行
    /// </summary>
    [Serializable]
    public class SqlArrayData
    {
        /// <summary>
        /// sql语句集合
        /// </summary>
        private List<SqlSingleData> _ListSqlSingleData;
        /// <summary>
        /// Each element is serialized along with this object, so SqlSingleData must stay
        /// [Serializable] too.
        /// </summary>
        public List<SqlSingleData> ListSqlSingleData
        {
            get { return _ListSqlSingleData; }
            set { _ListSqlSingleData = value; }
        }

        /// <summary>
        /// 是否按事务执行
        /// </summary>
        private bool _IsTransaction;
        public bool IsTransaction
        {
            get { return _IsTransaction; }
            set { _IsTransaction = value; }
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
    }
}
