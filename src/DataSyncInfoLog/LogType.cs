namespace DataSyncInfoLog
{
    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// 调试信息
        /// </summary>
        DEBUG,
        /// <summary>
        /// 错误信息，写入BugLogFolder
        /// </summary>
        BUG
    }
}
