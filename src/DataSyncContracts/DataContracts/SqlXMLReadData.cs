/*
 * Describes one row read from a cache xml file: its id, the database type the reader was given,
 * when it last ran, and its payload. SqlTypeInfo says which of the three payload properties holds
 * data, so readers switch on it before using one.
 */
using System;

namespace DataSyncContracts.DataContracts
{
    /// <summary>
    /// 从缓存xml节点中读出的一条数据，SqlTypeInfo指明三种内容中哪一种有值
    /// </summary>
    [Serializable]
    public class SqlXMLReadData
    {
        /// <summary>
        /// 数据库中Id
        /// </summary>
        private ulong _ServerDataId;
        /// <summary>
        /// A ulong parsed from the row's id; the tests write ids such as "7" and read back 7UL.
        /// </summary>
        public ulong ServerDataId
        {
            get { return _ServerDataId; }
            set { _ServerDataId = value; }
        }

        /// <summary>
        /// 数据库类型
        /// </summary>
        private int _DataBaseType;
        /// <summary>
        /// Not read from the file: the tests expect it to equal the first argument of the list
        /// reader, for example 3 in and 3 out.
        /// </summary>
        public int DataBaseType
        {
            get { return _DataBaseType; }
            set { _DataBaseType = value; }
        }

        /// <summary>
        /// 最近一次执行时间
        /// </summary>
        private DateTime _LastExcuteTime;
        public DateTime LastExcuteTime
        {
            get { return _LastExcuteTime; }
            set { _LastExcuteTime = value; }
        }

        /// <summary>
        /// 数据内容类型
        /// </summary>
        private SqlDataType _SqlTypeInfo;
        /// <summary>
        /// The tests expect the values SingleData, ArrayData and DataTableData, matching which
        /// payload property is set.
        /// </summary>
        public SqlDataType SqlTypeInfo
        {
            get { return _SqlTypeInfo; }
            set { _SqlTypeInfo = value; }
        }

        /// <summary>
        /// 单条sql语句
        /// </summary>
        private SqlSingleData _SqlSingleDataInfo;
        public SqlSingleData SqlSingleDataInfo
        {
            get { return _SqlSingleDataInfo; }
            set { _SqlSingleDataInfo = value; }
        }

        /// <summary>
        /// sql语句集合
        /// </summary>
        private SqlArrayData _SqlArrayDataInfo;
        public SqlArrayData SqlArrayDataInfo
        {
            get { return _SqlArrayDataInfo; }
            set { _SqlArrayDataInfo = value; }
        }

        /// <summary>
        /// DataTable数据集
        /// </summary>
        private DataTableData _DataTableDataInfo;
        public DataTableData DataTableDataInfo
        {
            get { return _DataTableDataInfo; }
            set { _DataTableDataInfo = value; }
        }
    }
}
