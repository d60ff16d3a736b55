/*
 * Appends timestamped lines to one log file per day. BUG entries go to the BugLog folder and every
 * other type goes to DebugLog. Plain text write and read helpers sit alongside. Write builds the
 * path and the line outside the lock, and only the file append runs under it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DataSyncInfoLog
{
    /// <summary>
    /// 程序目录下的日志与文本文件读写
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// 错误日志文件夹名（程序目录下）
        /// </summary>
        public const string BugLogFolder = "BugLog";

        /// <summary>
        /// 调试日志文件夹名（程序目录下）
        /// </summary>
        private const string DebugLogFolder = "DebugLog";

        /// <summary>
        /// 日志文件写锁
        /// </summary>
        private static object objLog = new object();

        /// <summary>
        /// 追加一行带时间的日志，BUG写入BugLogFolder，其余写入DebugLogFolder，每天一个文件
        /// </summary>
        /// <param name="type">日志类型</param>
        /// <param name="message">内容</param>
        public static void Write(LogType type, string message)
        {
            string folder = type == LogType.BUG ? BugLogFolder : DebugLogFolder;
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\" + folder + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type.ToString() + "] " + message + Environment.NewLine;
            // The lock serializes writers inside this process only; another process writing the
            // same file is not covered.
            lock (objLog)
            {
                WriteContent(path, line, FileMode.Append);
            }
        }

        /// <summary>
        /// 按指定方式写入文本，FileMode.Create时替换原文件；文件夹不存在时先创建
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="content">内容</param>
        /// <param name="mode">打开方式</param>
        public static void WriteContent(string path, string content, FileMode mode)
        {
            string pathDir = Path.GetDirectoryName(path);
            if (!Directory.Exists(pathDir))
            {
                // Creating the folder first lets the first write of a day, or on a fresh install,
                // succeed.
                Directory.CreateDirectory(pathDir);
            }
            // FileMode.Append is accepted only with FileAccess.Write, so access is fixed to Write;
            // FileMode.Create truncates an existing file.
            using (StreamWriter sw = new StreamWriter(new FileStream(path, mode, FileAccess.Write)))
            {
                sw.Write(content);
            }
        }

        /// <summary>
        /// 按行读取文本文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件的每一行</returns>
        public static List<string> Read(string path)
        {
            // ReadAllLines throws if the file is missing, and an empty file gives an empty list.
            return new List<string>(File.ReadAllLines(path));
        }
    }
}
