/*
 * Routes exceptions to the BUG log, either just recording them or recording and then rethrowing
 * them.
 */
using System;
using System.Runtime.ExceptionServices;

using DataSyncInfoLog;

namespace DataSyncCommon
{
    /// <summary>
    /// 异常处理公共方法
    /// </summary>
    public class Util
    {
        /// <summary>
        /// 把异常信息和堆栈写入错误日志后返回
        /// </summary>
        /// <param name="ex">异常</param>
        public static void PrintBug(Exception ex)
        {
            LogHelper.Write(LogType.BUG, ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
        }

        /// <summary>
        /// 把异常写入错误日志，再原样抛给调用者
        /// </summary>
        /// <param name="ex">异常</param>
        public static void ThrowErrorMessag(Exception ex)
        {
            PrintBug(ex);
            // ExceptionDispatchInfo rethrows the same exception with its original stack trace
            // kept, so this method never returns normally.
            ExceptionDispatchInfo.Capture(ex).Throw();
        }
    }
}
