/*
 * Holds one failed ClientToServerData item with its database id, the number of processing attempts
 * and the time of the latest one. It is a plain mutable carrier with no validation or logic of its
 * own.
 */
using DataSyncContracts.DataContracts;
using System;

namespace DataSyncDealXml
{
    public class ErrorData
    {
        /// <summary>
        /// 数据库中Id
        /// </summary>
        private ulong _Id;
        public ulong Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// 执行处理的累计次数
        /// </summary>
        private int _ExcuteCount;
        /// <summary>
        /// Starts at 0 and nothing in this class increments it.
        /// </summary>
        public int ExcuteCount
        {
            get { return _ExcuteCount; }
            set { _ExcuteCount = value; }
        }

        /// <summary>
        /// 最近一次执行时间
        /// </summary>
        private DateTime _LastExcuteTime;
        /// <summary>
        /// Reads as DateTime.MinValue until assigned.
        /// </summary>
        public DateTime LastExcuteTime
        {
            get { return _LastExcuteTime; }
            set { _LastExcuteTime = value; }
        }

        /// <summary>
        /// 错误数据本身
        /// </summary>
        private ClientToServerData _data;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public ClientToServerData data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
