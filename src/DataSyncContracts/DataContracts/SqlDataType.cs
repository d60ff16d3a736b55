namespace DataSyncContracts.DataContracts
{
    /// <summary>
    /// 读取出的缓存数据中承载的内容类型
    /// </summary>
    public enum SqlDataType
    {
        /// <summary>
        /// 单条sql语句
        /// </summary>
        SingleData,
        /// <summary>
        /// sql语句集合
        /// </summary>
        ArrayData,
        /// <summary>
        /// DataTable数据集
        /// </summary>
        DataTableData
    }
}
