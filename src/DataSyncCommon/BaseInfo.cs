/*
 * Gives the program folder as a path ending in exactly one separator. Trimming first and then
 * appending one keeps joins such as BasePath + "DataXml" correct.
 */
using System;
using System.IO;

namespace DataSyncCommon
{
    /// <summary>
    /// 程序的基础信息
    /// </summary>
    public class BaseInfo
    {
        /// <summary>
        /// 程序目录，以路径分隔符结尾；缓存文件都放在它下面
        /// </summary>
        private static string _BasePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        public static string BasePath
        {
            get { return _BasePath; }
        }
    }
}
