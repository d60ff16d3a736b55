/*
 * Recognises sync file names. A current file is a number, ".SyncData", a client part and ".xml". A
 * history file is "SyncData", any text, a dash and eighteen digits. Both patterns are built once
 * into static fields.
 */
using System.Text.RegularExpressions;

namespace DataSyncCommon
{
    /// <summary>
    /// 同步文件名的匹配：当前文件为"序号.SyncData客户端.xml"，历史文件为"SyncData客户端-18位时间.xml"
    /// </summary>
    public class RegexOperator
    {
        /// <summary>
        /// 当前同步文件名（单独的文件名或路径末尾），client组为客户端（如ip）
        /// </summary>
        private static Regex currentSyncFile = new Regex(@"(^|[\\/])\d+\.SyncData(?<client>[^\\/]+)\.xml$");

        /// <summary>
        /// 历史同步文件名
        /// </summary>
        private static Regex historySyncFile = new Regex(@"^SyncData.+-\d{18}\.xml$");

        /// <summary>
        /// 是否当前同步文件名
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public static bool IsCurrentSyncFile(string fileName)
        {
            return currentSyncFile.IsMatch(fileName);
        }

        /// <summary>
        /// 路径末尾是否当前同步文件，是则取出其中的客户端部分
        /// </summary>
        /// <param name="path">完整路径</param>
        /// <param name="client">客户端（如ip）</param>
        /// <returns></returns>
        public static bool IsCurrentSyncFile(string path, ref string client)
        {
            // The pattern accepts the start of the string, a slash or a backslash before the
            // number, so "DataXml\\a\\12.SyncDataa.xml" matches and the client group captures "a".
            Match match = currentSyncFile.Match(path);
            if (match.Success)
            {
                // client is written only on a match; on failure the caller's value stays as it
                // was.
                client = match.Groups["client"].Value;
            }
            return match.Success;
        }

        /// <summary>
        /// 是否历史同步文件名
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public static bool IsHistorySyncFile(string fileName)
        {
            // This pattern is anchored at ^, so a full path never matches, only a bare file name.
            return historySyncFile.IsMatch(fileName);
        }
    }
}
