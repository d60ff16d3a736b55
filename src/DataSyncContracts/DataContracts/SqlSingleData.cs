/*
 * Holds one statement with its database name, sync flag and priority. It serves both as an element
 * of a statement list and as the type read back for a single-statement row.
 */
using System;

namespace DataSyncContracts.DataContracts
{
    /// <summary>
    /// 单条sql语句及其执行信息
    /// </summary>
    [Serializable]
    public class SqlSingleData
    {
        /// <summary>
        /// sql语句
        /// </summary>
        private string _SqlStringSingle;
        /// <summary>
        /// The tests expect this text to come back unchanged after a round trip through an error or
        /// disconnect file.
        /// </summary>
        public string SqlStringSingle
        {
            get { return _SqlStringSingle; }
            set { _SqlStringSingle = value; }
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
