/*
 * Keeps the sync client's pending work on disk under BaseInfo.BasePath and reads it back. It holds
 * BinaryFormatter snapshots of a SortedList of ClientToServerData, XML files of Data nodes whose
 * ClientDataObj attribute carries one serialized ClientToServerData (disconnect, error and
 * per-client sync records), and one-number text files for counters. Many writers take their file
 * name from a static slot counter that cycles 0 to 4 and advances on every read of a New…
 * property. The matching readers list the files, take the newest by LastWriteTime and fall back to
 * older ones only when one cannot be read, so several recent copies of the same data exist side by
 * side. Cache snapshots over 2 MiB move into CacheSplitXml under a timestamped name; error records
 * in CacheError roll into a new file after 100 records, and sync records roll into timestamped
 * history files at 1 MiB. Each kind of file has its own static lock, and CreateBin and CreateXml
 * take the file lock before the caller's data object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using DataSyncCommon;
using DataSyncContracts.DataContracts;
using DataSyncInfoLog;

using System.Data;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;

namespace DataSyncDealXml
{
    /// <summary>
    /// 数据缓存、cache等信息的存储
    /// </summary>
    public class DataDealXmlOper
    {
        #region 字段
        /// <summary>
        /// Lock for the disconnect cache. GetCurrentCacheDisconnectXmlIndex holds it while
        /// advancing the disconnect slot, CreateXml holds it while writing when AddDataToXml is
        /// called with type 1, and every disconnect reader holds it while loading. Writer and
        /// reader therefore exclude each other on this one object.
        /// </summary>
        private static object objDisConnect = new object();//数据库未连接上timer锁
        /// <summary>
        /// Lock for the binary data cache. It is held while the cache slot advances, by CreateBin
        /// while writing through GetBinFile, and by GetCacheDataXmlNew and
        /// GetCacheDisconnectDataXmlNew while reading. Because Monitor locks are reentrant, one
        /// thread can take it again inside a call that already holds it.
        /// </summary>
        private static object objCache = new object();//缓存timer锁
        /// <summary>
        /// Lock shared by SaveDataToSplitXml, which writes a split snapshot, and
        /// GetSplitCacheDataXml, which deserializes one, so a split file is never read while it is
        /// being written.
        /// </summary>
        private static object objSplitCache = new object();//切分缓存lxml锁
        /// <summary>
        /// Lock for every error-file operation: appends, node deletes, node updates, list reads and
        /// count reads. GetCurrentErrorDataXmlIndex has no lock of its own. The append methods read
        /// NewErrorDataXml while already holding this object, which keeps the slot advance inside
        /// the same critical section.
        /// </summary>
        private static object objError = new object();//错误xml缓存锁
        /// <summary>
        /// 同步
        /// </summary>
        public static object objSyn = new object();//同步xml锁
        /// <summary>
        /// Guards the per-client temp sync cache file. SaveTempSyncDataCacheFile,
        /// DeleteTempSyncDataCacheFile and ReadTempSyncDataCacheFile take this lock.
        /// </summary>
        public static object objTmpSyn = new object();//临时同步缓存
        /// <summary>
        /// Held by GetCountCommonSafe and UpdateTxtCountCommon around a single read or write of a
        /// total-count text file. It covers only the file access. Choosing the slot name through
        /// NewTotalCountTxt happens before the lock is taken.
        /// </summary>
        private static object objtotalCount = new object();//总计数锁
        /// <summary>
        /// Same role as objtotalCount, for the error-count text files read by GetErrorCount and
        /// written by UpdateErrorCount.
        /// </summary>
        private static object objErrorCount = new object();//his错误计数锁
        /// <summary>
        /// Same role as objtotalCount, for the success-count text files read by GetSuccessCount and
        /// written by UpdateSuccesCount.
        /// </summary>
        private static object objSuccessCount = new object();//his成功计数
        /// <summary>
        /// Taken by UpdateNoSuccesCount around the write of a non-success count file.
        /// </summary>
        private static object objNoSuccessCount = new object();//his非成功计数
        /// <summary>
        /// 数据库未连接上文件夹锁（databasedown）
        /// </summary>
        public static object objDisConFoldDatas = new object();
        #endregion

        #region 生成文件名
        /// <summary>
        /// Separator inside SortedList keys handed to CreateXml. The text after the first ':'
        /// becomes the node id, so a key "x:42" is written with id "42".
        /// </summary>
        public const char keySplite = ':';
        /// <summary>
        /// 路径分隔符
        /// </summary>
        public const string splite1 = "\\";
        /// <summary>
        /// Xml文件名后缀
        /// </summary>
        public const string xmlType = ".xml";
        /// <summary>
        /// 缓存文件备份文件名前缀
        /// </summary>
        public const string backupFilePrefixName = "Backup.";
        /// <summary>
        /// Xml文件夹名
        /// </summary>
        public const string xmlFoldName = "DataXml";

        /// <summary>
        /// 断开缓存文件夹名
        /// </summary>
        public const string xmlDisConnectFoldName = "CacheDisconnect";

        /// <summary>
        /// 错误缓存文件
        /// </summary>
        public const string errorDataXml = "ErrorData.xml";

        /// <summary>
        /// 错误文件缓存文件夹名
        /// </summary>
        public const string errorDataFoldName = "CacheError";

        /// <summary>
        /// 缓存切分时生成的xml文件夹名称
        /// </summary>
        public const string cacheSplitXmlFoldName = "CacheSplitXml";
        /// <summary>
        /// 缓存切分时生成的xml文件名
        /// </summary>
        public const string cacheSplitDataXml = "CacheSplit.xml";
        /// <summary>
        /// 缓存文件最大长度
        /// </summary>
        public const int maxCacheFileLength = 2097152;

        /// <summary>
        /// 循环使用的文件个数
        /// </summary>
        public const byte MaxConfigFileNum = 5;

        /// <summary>
        /// 当前数据缓存文件的下标
        /// </summary>
        private static Byte CurrentCacheDataXmlIndex = 0;

        /// <summary>
        /// 数据库断开时缓存文件名
        /// </summary>
        public const string cacheDisconnectXml = "CacheDisconnect.xml";

        /// <summary>
        /// Next disconnect slot (0 to 4) handed out by NewCacheDisconnectXml. It advances only
        /// under objDisConnect.
        /// </summary>
        private static Byte CurrentCacheDisconnectXmlIndex = 0;

        /// <summary>
        /// 数据缓存文件名
        /// </summary>
        public const string cacheDataXml = "CacheData.xml";

        /// <summary>
        /// Next error slot (0 to 4) handed out by NewErrorDataXml. It wraps to 0 after 4 and is
        /// changed only by GetCurrentErrorDataXmlIndex.
        /// </summary>
        private static Byte CurrentErrorDataXmlIndex = 0;

        /// <summary>
        /// -1 means no error slot has been handed out yet. The first GetCurrentErrorDataXmlIndex
        /// call turns it into 0.
        /// </summary>
        private static int LastErrorDataXmlIndex = -1;



        /// <summary>
        /// 同步
        /// </summary>
        public const string synDataXml = "SyncData";

         /// <summary>
         /// Name prefix of the per-client temp sync file,
         /// DataXml\&lt;ip&gt;\TempSyncCacheFile&lt;ip&gt;.xml. GetTempSyncDataXmlFile matches
         /// "TempSyncCacheFile*.xml" to find all of them.
         /// </summary>
         public const string TempSyncCacheFile = "TempSyncCacheFile";

        /// <summary>
        /// Next sync slot (0 to 4) used for the current sync file name. AddDataToSyncDataXmlNew
        /// advances it while holding objSyn.
        /// </summary>
        private static Byte CurrentSyncDataXmlIndex = 0;

        /// <summary>
        /// -1 until NewSynDataXml is first read. After that it holds the slot just before the one
        /// handed out, wrapping 0 back to 4, and LastSynDataXml turns it into a name.
        /// </summary>
        private static int LastSyncDataXmlIndex = -1;


	
        /// <summary>
        /// Txt文件夹名
        /// </summary>
        public const string txtFoldName = "DataTxt";
        /// <summary>
        /// 当前总数记录的文件下标
        /// </summary>
        private static Byte CurrentTotalCountTxtIndex = 0;

        /// <summary>
        /// 总记录数文件名
        /// </summary>
        public const string totalCountTxt = "TotalCount.txt";

        /// <summary>
        /// 当前错误记录文件下标
        /// </summary>
        private static Byte CurrentErrorCountTxtIndex = 0;

        /// <summary>
        /// 执行错误记录数文件名
        /// </summary>
        public const string errorCountTxt = "ErrorCount.txt";

        /// <summary>
        /// 当前成功记录文件下标
        /// </summary>
        private static Byte CurrentSuccessCountTxtIndex = 0;

        /// <summary>
        /// 执行成功记录数文件名
        /// </summary>
        public const string successCountTxt = "SuccessCount.txt";

        /// <summary>
        /// 备份总记录数文件名
        /// </summary>
        public const string totalCountTxtBack = "Backup.TotalCount.txt";
        /// <summary>
        /// 备份执行错误记录数文件名
        /// </summary>
        public const string errorCountTxtBack = "Backup.ErrorCount.txt";
        /// <summary>
        /// 备份执行成功数文件名
        /// </summary>
        public const string successCountTxtBack = "Backup.SuccessCount.txt";


        /// <summary>
        /// 执行非成功记录数文件名
        /// </summary>
        public const string noSuccessCountTxt = "NoSuccessCount.txt";
        /// <summary>
        /// Backup name that pairs with noSuccessCountTxt, following the same "Backup." prefix as
        /// the other count file names.
        /// </summary>
        public const string noSuccessCountTxtBack = "Backup.NoSuccessCount.txt";

        /// <summary>
        /// Next non-success count slot (0 to 4). It has no lock and advances on every read of
        /// NewNoSuccessCountTxt.
        /// </summary>
        private static Byte CurrentNoSuccessCountTxtIndex = 0;


        /// <summary>
        /// 当前新的错误缓存文件名
        /// </summary>
        public static string NewErrorDataXml
        {
            // Reading this property has a side effect: each read advances the error slot. Two
            // reads in a row give two different names. From startup the reads return
            // 0.ErrorData.xml, 1.ErrorData.xml and so on up to 4.ErrorData.xml, and the sixth read
            // returns 0.ErrorData.xml again.
            get { return GetCurrentErrorDataXmlIndex().ToString() + ".ErrorData.xml"; }
        }

        /// <summary>
        /// Has no side effect. It names the slot recorded as last by GetCurrentErrorDataXmlIndex,
        /// and gives "-1.ErrorData.xml" before NewErrorDataXml has ever been read.
        /// </summary>
        public static string LastErrorDataXml
        {
            get { return LastErrorDataXmlIndex.ToString() + ".ErrorData.xml"; }
        }

        /// <summary>
        /// 数据库断开缓存错误文件名
        /// </summary>
        public static string NewCacheDisconnectXml
        {
            // Advances the disconnect slot on every read, yielding "0.CacheDisconnect.xml" through
            // "4.CacheDisconnect.xml" in turn.
            get { return GetCurrentCacheDisconnectXmlIndex().ToString() + "." + cacheDisconnectXml; }
        }

        /// <summary>
        /// 当前新的 数据缓存文件名
        /// </summary>
        public static string NewCacheDataXml
        {
            // Advances the data cache slot on every read, yielding "0.CacheData.xml" through
            // "4.CacheData.xml" in turn. AddDataToXml reads it once per save, so consecutive saves
            // land in consecutive slots.
            get { return GetCurrentCacheDataXmlIndex().ToString() + "." + cacheDataXml; }
        }

        /// <summary>
        /// Advances the sync slot on every read. The result carries no ip and no extension: slot 2
        /// gives "2.SyncData", and callers append the ip and ".xml" to get
        /// "2.SyncData&lt;ip&gt;.xml".
        /// </summary>
        public static string NewSynDataXml
        {
            get { return GetCurrentSyncDataXmlIndex().ToString() + "." + synDataXml; }
        }
        /// <summary>
        /// Has no side effect; gives "-1.SyncData" until the first read of NewSynDataXml.
        /// </summary>
        public static string LastSynDataXml
        {
            get { return LastSyncDataXmlIndex.ToString() + "." + synDataXml; }
        }

        /// <summary>
        /// 当前新的总记录数文件名
        /// </summary>
        public static string NewTotalCountTxt
        {
            // Advances the total-count slot on every read. UpdateTotalCount writes each new value
            // into the next of "0.TotalCount.txt" through "4.TotalCount.txt".
            get { return GetCurrentTotalCountTxtIndex().ToString() + ".TotalCount.txt"; }
        }

        /// <summary>
        /// 当前新的错误执行文件
        /// </summary>
        public static string NewErrorCountTxt
        {
            // Advances the error-count slot on every read, cycling through "0.ErrorCount.txt" to
            // "4.ErrorCount.txt".
            get { return GetCurrentErrorCountTxtIndex().ToString() + ".ErrorCount.txt"; }
        }

        /// <summary>
        /// 当前新的执行成功文件名
        /// </summary>
        public static string NewSuccessCountTxt
        {
            // Advances the success-count slot on every read, cycling through "0.SuccessCount.txt"
            // to "4.SuccessCount.txt".
            get { return GetCurrentSuccessCountTxtIndex().ToString() + ".SuccessCount.txt"; }
        }

        /// <summary>
        /// 当前新的none文件名
        /// </summary>
        public static string NewNoSuccessCountTxt
        {
            // Advances the non-success slot on every read, cycling through "0.NoSuccessCount.txt"
            // to "4.NoSuccessCount.txt".
            get { return GetCurrentNoSuccessCountTxtIndex().ToString() + ".NoSuccessCount.txt"; }
        }
        
        /// <summary>
        /// 获取新的错误none数文件名序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentNoSuccessCountTxtIndex()
        {
            // Post-increment with wrap. The current value is returned and the counter moves on.
            // Starting at 4, the method returns 4, the counter becomes 5, equals MaxConfigFileNum
            // and resets to 0.
            byte index = CurrentNoSuccessCountTxtIndex;
            CurrentNoSuccessCountTxtIndex = (byte)(CurrentNoSuccessCountTxtIndex + 1);
            // The counter starts at 0 and only ever grows by one, so an equality test is enough to
            // keep it within 0 to 4.
            if (CurrentNoSuccessCountTxtIndex == MaxConfigFileNum)
            {
                CurrentNoSuccessCountTxtIndex = 0;
            }

            return index;
        }

        /// <summary>
        /// 获取新的执行成功数文件名序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentSuccessCountTxtIndex()
        {
            // Same post-increment with wrap as the non-success index, for the success-count slots.
            // It has no lock.
            byte index = CurrentSuccessCountTxtIndex;
            CurrentSuccessCountTxtIndex = (byte)(CurrentSuccessCountTxtIndex + 1);
            if (CurrentSuccessCountTxtIndex == MaxConfigFileNum)
            {
                CurrentSuccessCountTxtIndex = 0;
            }

            return index;
        }

        /// <summary>
        /// 获取新的错误数文件名序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentErrorCountTxtIndex()
        {
            // Same post-increment with wrap, for the error-count slots. It has no lock.
            byte index = CurrentErrorCountTxtIndex;
            CurrentErrorCountTxtIndex = (byte)(CurrentErrorCountTxtIndex + 1);
            if (CurrentErrorCountTxtIndex == MaxConfigFileNum)
            {
                CurrentErrorCountTxtIndex = 0;
            }

            return index;
        }
        
        /// <summary>
        /// 获取新的总数文件序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentTotalCountTxtIndex()
        {
            // Same post-increment with wrap, for the total-count slots. It has no lock.
            byte index = CurrentTotalCountTxtIndex;
            CurrentTotalCountTxtIndex = (byte)(CurrentTotalCountTxtIndex + 1);
            if (CurrentTotalCountTxtIndex == MaxConfigFileNum)
            {
                CurrentTotalCountTxtIndex = 0;
            }

            return index;
        }

        /// <summary>
        /// 获取新的数据缓存文件序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentCacheDataXmlIndex()
        {
            // Taken on objCache, the same object CreateBin holds while writing a cache slot, so a
            // slot number is not handed out while a cache snapshot is being written on another
            // thread.
            lock (objCache)
            {
                byte index = CurrentCacheDataXmlIndex;
                CurrentCacheDataXmlIndex = (byte)(CurrentCacheDataXmlIndex + 1);
                if (CurrentCacheDataXmlIndex == MaxConfigFileNum)
                {
                    CurrentCacheDataXmlIndex = 0;
                }
                return index;
            }
        }

        /// <summary>
        /// 获取数据库断开缓存文件序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentCacheDisconnectXmlIndex()
        {
            // Taken on objDisConnect, the same object CreateXml holds during a disconnect write,
            // so advancing the slot and writing the disconnect file are serialized against each
            // other.
            lock (objDisConnect)
            {
                byte index = CurrentCacheDisconnectXmlIndex;
                CurrentCacheDisconnectXmlIndex = (byte)(CurrentCacheDisconnectXmlIndex + 1);
                if (CurrentCacheDisconnectXmlIndex == MaxConfigFileNum)
                {
                    CurrentCacheDisconnectXmlIndex = 0;
                }
                return index;
            }
        }



        /// <summary>
        /// 获取新的错误数据缓存文件序号
        /// </summary>
        /// <returns></returns>
        private static byte GetCurrentErrorDataXmlIndex()
        {
            // Returns the current error slot and advances the counter with the same wrap at
            // MaxConfigFileNum. It also records which slot counts as "last" for LastErrorDataXml.
            byte index = CurrentErrorDataXmlIndex;
            CurrentErrorDataXmlIndex = (byte)(CurrentErrorDataXmlIndex + 1);
            if (CurrentErrorDataXmlIndex == MaxConfigFileNum)
            {
                CurrentErrorDataXmlIndex = 0;
            }
            // On the first call the "last" slot is set to 0, the same as the slot being returned.
            if (LastErrorDataXmlIndex == -1)
            {
                LastErrorDataXmlIndex = 0;
            }
            else
            {
                // Steps one slot back from the returned index, modulo 5. Index 3 gives (3 + 5 - 1)
                // % 5 = 2, and index 0 gives 4 % 5 = 4. Adding MaxConfigFileNum first keeps the
                // sum from going negative at index 0.
                LastErrorDataXmlIndex = (index + MaxConfigFileNum - 1) % MaxConfigFileNum;
            }
            return index;
        }

        /// <summary>
        /// Same scheme as GetCurrentErrorDataXmlIndex, applied to the sync slots. It has no lock,
        /// and its caller AddDataToSyncDataXmlNew reaches it through NewSynDataXml while holding
        /// objSyn.
        /// </summary>
        private static byte GetCurrentSyncDataXmlIndex()
        {
            byte index = CurrentSyncDataXmlIndex;
            CurrentSyncDataXmlIndex = (byte)(CurrentSyncDataXmlIndex + 1);
            if (CurrentSyncDataXmlIndex == MaxConfigFileNum)
            {
                CurrentSyncDataXmlIndex = 0;
            }
            if (LastSyncDataXmlIndex == -1)
            {
                LastSyncDataXmlIndex = 0;
            }
            else
            {
                // Same backward step as the error index: after the first call, returning slot 1
                // sets the last slot to 0, and returning slot 0 sets it to 4.
                LastSyncDataXmlIndex = (index + MaxConfigFileNum - 1) % MaxConfigFileNum;
            }
            return index;
        }
        #endregion
        #region 节点name常量
        //xml根节点
        public const string xmlRootNode = "Datas";
        //每一条数据节点
        public const string xmlNode = "Data";
        //数据节点唯一id属性
        public const string xmlNodeAtrrID = "id";
        //数据节点执行对象
        public const string xmlNodeAttrDataObj = "ClientDataObj";
        //根节点数据条数属性
        public const string xmlNodeAtrrCount = "count";
        //根接电上次执行时间属性
        public const string xmlNodeAtrrLastTime = "lastExcuteTime";
        //根节点执行次数属性
        public const string xmlNodeAtrrExcuteCount = "excuteCount";
        //数据节点db名称属性
        public const string disConnectDataBaseName = "DataBaseName";
        #endregion
        #region 操作sql缓存方法

        /// <summary>
        /// Despite the name, the file holds BinaryFormatter output, not XML. CreateBin writes the
        /// whole list to xmlPath while holding objSplitCache and then objData.
        /// </summary>
        public static void SaveDataToSplitXml(string xmlPath, SortedList<string, ClientToServerData> datas, object objData)
        {
            CreateBin(datas, xmlPath, objData, objSplitCache);
        }



        /// <summary>
        /// Type 0 writes a binary snapshot into the next CacheData slot and may move it into
        /// CacheSplitXml. Type 1 writes an XML snapshot into the next CacheDisconnect slot. Any
        /// other type writes nothing. cacheFileHasMove is only ever set to true here, never back to
        /// false, so the caller has to reset it.
        /// </summary>
        public static void AddDataToXml(SortedList<string, ClientToServerData> datas, object objData, int type,ref bool cacheFileHasMove)
        {
            try
            {
                if (type == 0)
                {
                    // NewCacheDataXml is evaluated first: it takes objCache, advances the slot and
                    // releases the lock. GetBinFile then takes objCache again for the write, so
                    // the slot choice and the write are two separate critical sections.
                    GetBinFile(NewCacheDataXml, datas, objCache, objData, ref cacheFileHasMove);
                }
                else if (type == 1)
                {
                    // The disconnect write is locked on objDisConnect plus objData, the same pair
                    // the disconnect readers depend on through objDisConnect.
                    GetXmlFile(NewCacheDisconnectXml, datas, objDisConnect, objData);
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
        }

        /// <summary>
        /// 对应二进制序列化
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="path"></param>
        /// <param name="objData"></param>
        /// <param name="xmlObjData"></param>
        public static void CreateBin(SortedList<string, ClientToServerData> datas, string path, object objData, object xmlObjData)
        {
            // Lock order is the file lock first, then the caller's data object. CreateXml uses the
            // same order, so two threads that use the same pair of objects in these methods cannot
            // deadlock against each other.
            lock (xmlObjData)
            {
                lock (objData)
                {
                    #region 创建文件夹
                    // Path.GetDirectoryName of the full path gives the folder the snapshot goes
                    // into. That folder is created on demand, so the first save works on a fresh
                    // install.
                    string pathDir = Path.GetDirectoryName(path);
                    if (!Directory.Exists(pathDir))
                    {
                        Directory.CreateDirectory(pathDir);
                    }
                    #endregion
                   
                    //二进制序列化
                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        // new StreamWriter(path) creates the file or truncates an existing one, so
                        // the slot's previous snapshot is replaced in full. Only BaseStream is
                        // used: the formatter writes raw bytes, and the writer's text encoding
                        // plays no part. Everything in the list, including each
                        // ClientToServerData, must be marked serializable.
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Serialize(sw.BaseStream, datas);
                        sw.Close();
                    }
                }
            }
        }



        /// <summary>
        /// 对应二进制序列化
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="datas"></param>
        /// <param name="objData"></param>
        public static void GetBinFile(string filename, SortedList<string, ClientToServerData> datas, object objXml, object objData, ref bool hasMove)
        {
            try
            {
                // BaseInfo.BasePath is joined by plain concatenation, so it has to end with a path
                // separator for the result to land inside DataXml.
                string path = BaseInfo.BasePath + "DataXml\\" + filename;
                CreateBin(datas, path, objData, objXml);

                //判断缓存文件的大小，是否大于2M，如果大于移动到CacheSplitXml文件夹中，并改名用于切分
                FileInfo fileInfo = new FileInfo(path);
                // The size is checked after the snapshot is written. maxCacheFileLength is 2097152
                // bytes, 2 MiB, so a 2,100,000-byte snapshot is moved and a 2,000,000-byte one
                // stays in its slot.
                if (fileInfo.Length > DataDealXmlOper.maxCacheFileLength)
                {
                    string folderPath = BaseInfo.BasePath + "DataXml\\";
                    // The move frees the slot name, so the next save to this slot starts a new
                    // file. The destination name is CacheSplit followed by 18 digits of the
                    // current time down to ten-thousandths of a second; GetSplitCacheDataXml sorts
                    // on those digits. FileInfo.MoveTo needs the CacheSplitXml folder to exist
                    // already, and GetSplitCacheDataXml creates it on its first call.
                    fileInfo.MoveTo(folderPath + "CacheSplitXml\\CacheSplit" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + DataDealXmlOper.xmlType);
                    // Tells the caller that this snapshot has left the rotating slots and is now
                    // waiting in the split folder.
                    hasMove = true;
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
        }


        /// <summary>
        /// Writes the list as XML to DataXml\&lt;filename&gt;. CreateXml holds objXml and then
        /// objData while building and saving the file.
        /// </summary>
        public static void GetXmlFile(string filename, SortedList<string, ClientToServerData> datas, object objXml, object objData)
        {
            try
            {
                string path = BaseInfo.BasePath + "DataXml\\" + filename;
                CreateXml(datas, path, objData, objXml);
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
        }


        /// <summary>
        ///  根据path创建xml文档
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="path"></param>
        /// <param name="objData"></param>
        public static void CreateXml(SortedList<string, ClientToServerData> datas, string path, object objData, object xmlObjData)
        {
            lock (xmlObjData)
            {
                lock (objData)
                {
                    //创建一个空的xml
                    XmlDocument xmlDoc = new XmlDocument();

                    // The root element gets no count attribute here, unlike the error and sync
                    // files. Readers of disconnect files only look at the Data nodes.
                    XmlElement rootNode = xmlDoc.CreateElement(xmlRootNode);
                    xmlDoc.AppendChild(rootNode);

                    //SortedList缓存数据按节点存储
                    // The loop walks the SortedList in key order by index, so nodes are written
                    // sorted by key.
                    int count = datas.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Keys are expected as "<prefix>:<id>". A key without a ':' is passed over,
                        // and the later entries are still written.
                        string[] keys = datas.Keys[i].Split(keySplite);
                        if (keys.Length < 2)
                            continue;
                        string id = keys[1];
                        ClientToServerData data = datas.Values[i];
                        XmlElement xmlNode = xmlDoc.CreateElement(DataDealXmlOper.xmlNode);
                        XmlAttribute attrId = xmlDoc.CreateAttribute(DataDealXmlOper.xmlNodeAtrrID);
                        // Round-tripping the id through ulong drops leading zeros: "007" is
                        // written as "7". A non-numeric id throws FormatException. Because
                        // xmlDoc.Save comes after the loop, a throw at any entry leaves the file
                        // on disk unchanged.
                        attrId.Value = ulong.Parse(id).ToString();
                        xmlNode.Attributes.Append(attrId);
                        XmlAttribute attrDataObj = xmlDoc.CreateAttribute(DataDealXmlOper.xmlNodeAttrDataObj);
                        // The whole ClientToServerData is stored as one serialized string
                        // attribute. GetDatasFromXml and GetSqlXMLReadData turn it back into an
                        // object with SerializableOperate.DeserializeBinary.
                        attrDataObj.Value = SerializableOperate.SerializeBinary(data);
                        xmlNode.Attributes.Append(attrDataObj);
                        rootNode.AppendChild(xmlNode);
                    }

                    #region 创建文件夹
                    // The folder is created only after the document has been built in memory, just
                    // before the save that needs it.
                    string pathDir = Path.GetDirectoryName(path);
                    if (!Directory.Exists(pathDir))
                    {
                        Directory.CreateDirectory(pathDir);
                    }
                    #endregion

                    //以文件方式保存得出的xml文件
                    xmlDoc.Save(path);
                }
            }
        }





        /// <summary>
        /// 对某条数据执行失败，添加至错误文件中
        /// </summary>
        /// <param name="data"></param>
        public static void AddDataToErrorDataXml(ClientToServerData data, string id)
        {
            // Appends one error record to the next error slot file and increments that file's root
            // count. Since NewErrorDataXml advances on every call, successive records go to
            // 0.ErrorData.xml, 1.ErrorData.xml and so on in turn, not all to one file.
            XMLHelper xmlHelper;
            Dictionary<string, string> dicNode;
            string strData;

            //每次增减error节点需要修改的nodes
            Dictionary<string, string> dicRootNodeAttrUpdate;
            string strCount;
            int totalCount;

            try
            {
                lock (objError)
                {
                    // NewErrorDataXml is read inside objError, so two concurrent appends cannot
                    // get the same slot.
                    xmlHelper = new XMLHelper(NewErrorDataXml, xmlFoldName);

                    //插入数据节点
                    dicNode = new Dictionary<string, string>();
                    // Each record carries its id, the serialized data, an execution count starting
                    // at "1" and the current time. The time is written in the current culture's
                    // format, and GetSqlXMLReadData parses it back with DateTime.Parse, so both
                    // steps must run under the same culture.
                    strData = SerializableOperate.SerializeBinary(data);
                    dicNode.Add(xmlNodeAtrrID, id);
                    dicNode.Add(xmlNodeAttrDataObj, strData);
                    dicNode.Add(xmlNodeAtrrExcuteCount, "1");
                    dicNode.Add(xmlNodeAtrrLastTime, DateTime.Now.ToString());
                    xmlHelper.AddNode(xmlRootNode, xmlNode, dicNode);

                    //更新顶点属性节点
                    var rootNodes = xmlHelper.GetFirstXmlNodeAttrList(xmlRootNode);
                    // If the root has no count attribute, or it is empty, the count is left alone,
                    // but the node is still added and the file is still saved.
                    strCount = rootNodes[xmlNodeAtrrCount];
                    if (strCount != null && strCount != "")
                    {
                        totalCount = int.Parse(strCount);
                        dicRootNodeAttrUpdate = new Dictionary<string, string>();
                        // Pre-increment: a stored count of "5" is written back as "6".
                        dicRootNodeAttrUpdate.Add(xmlNodeAtrrCount, (++totalCount).ToString());
                        xmlHelper.UpdateNode(xmlRootNode, dicRootNodeAttrUpdate);
                    }

                    xmlHelper.Save();
                }
            }
            catch (Exception ex)
            {
                // On any failure, 0.ErrorData.xml is created empty with count 0 when it is
                // missing. A file that is already there keeps its rows.
                if (!File.Exists(XMLHelper.GetPath(xmlFoldName, "0." + errorDataXml)))
                {
                    // CreateErrorXML writes under the application's base directory, while the
                    // existence check above goes through XMLHelper.GetPath. After the new file is
                    // written, the exception is handed to Util.ThrowErrorMessag as usual.
                    CreateErrorXML();
                }
                Util.ThrowErrorMessag(ex);
            }
        }

        /// <summary>
        /// 创建一个空的错误xml
        /// </summary>
        public static void CreateErrorXML()
        {
            // Builds a fresh error file: a UTF-8 declaration, then a Datas root with count="0"
            // that contains only a line break. It always writes DataXml\0.ErrorData.xml under the
            // application base directory, and XmlDocument.Save needs that DataXml folder to exist.
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
            xmlDoc.AppendChild(xmldecl);

            XmlElement rootNode = xmlDoc.CreateElement(xmlRootNode);
            XmlAttribute attrCount = xmlDoc.CreateAttribute(xmlNodeAtrrCount);
            attrCount.Value = "0";
            rootNode.Attributes.Append(attrCount);

            //添加一个空行

            rootNode.AppendChild(xmlDoc.CreateTextNode(Environment.NewLine));

            xmlDoc.AppendChild(rootNode);

            // Uses AppDomain.CurrentDomain.BaseDirectory, not BaseInfo.BasePath, so the two roots
            // only agree when BasePath points at the application folder.
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            string xmlPath = appPath + @"\DataXml\0.ErrorData.xml";
            xmlDoc.Save(xmlPath);
        }

        #endregion

        /// <summary>
        /// 通过更改磁盘文件优化后的代码
        /// 此接口控制切分点 
        /// 添加数据到错误缓存文件 根据命名规则
        /// </summary>
        /// <param name="data"></param>
        /// <param name="id"></param>
        public static void AddDataToErrorDataXmlFinal(ClientToServerData data, string id)
        {
            // Appends one error record to the newest timestamped file in DataXml\CacheError and
            // starts a new file once that file holds 100 records. The whole method runs under
            // objError. Failures go to Util.PrintBug, not to the Util.ThrowErrorMessag used by
            // most other writers here.
            try
            {
                lock (objError)
                {
                    #region 确认小文件 获取
                    // The CacheError folder is created on demand, so a first run starts with an
                    // empty folder and takes the files.Length == 0 branch below.
                    string folderPath = BaseInfo.BasePath + xmlFoldName + "\\" + errorDataFoldName;
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    DirectoryInfo dirs = new DirectoryInfo(folderPath);

                    FileInfo[] files = dirs.GetFiles("*.xml");
                    // Sorts newest first by the 18 timestamp digits between the "ErrorData" prefix
                    // and ".xml". For a 31-character name, length = 31 - 9 - 4 = 18, and the
                    // digits are taken from index 9. A name whose digits do not parse gets
                    // DateTime.MaxValue and therefore sorts ahead of every dated file.
                    files = files.OrderByDescending(t =>
                    {
                        // Names shorter than 13 characters give a negative length, and Substring
                        // then throws. The exception reaches the outer catch, and that record is
                        // not written.
                        int length = t.Name.Length - errorDataXml.Substring(0, errorDataXml.Length - xmlType.Length).Length - xmlType.Length;
                        string time = t.Name.Substring(errorDataXml.Substring(0, errorDataXml.Length - xmlType.Length).Length, length);
                        DateTime dtTime = DateTime.MaxValue;
                        CultureInfo culture = new CultureInfo("en-US");
                        if (DateTime.TryParseExact(time, "yyyyMMddHHmmssffff", culture, DateTimeStyles.None, out dtTime))
                        {
                            return dtTime;
                        }
                        return DateTime.MaxValue;
                    }).ToArray();

                    // With no files at all, one empty file with count 0 is created and the folder
                    // is listed again, so the loop below always has at least one candidate.
                    if (files.Length == 0) // 一个文件都没有 不是没有  是新创建进程 程序刚启动
                    {
                        #region 创建新的缓存xml文件 并且获取这个文件
                        string fileName = "ErrorData" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + xmlType;
                        string theFolder = xmlFoldName + "\\" + errorDataFoldName;
                        CreateNewErrorXml(fileName, theFolder);
                        files = dirs.GetFiles("*.xml");
                        files = files.OrderByDescending(t =>
                        {
                            int length = t.Name.Length - errorDataXml.Substring(0, errorDataXml.Length - xmlType.Length).Length - xmlType.Length;
                            string time = t.Name.Substring(errorDataXml.Substring(0, errorDataXml.Length - xmlType.Length).Length, length);
                            DateTime dtTime = DateTime.MaxValue;
                            CultureInfo culture = new CultureInfo("en-US");
                            if (DateTime.TryParseExact(time, "yyyyMMddHHmmssffff", culture, DateTimeStyles.None, out dtTime))
                            {
                                return dtTime;
                            }
                            return DateTime.MaxValue;
                        }).ToArray();
                        #endregion
                    }
                    #endregion
                    bool IsSuccess = false;
                    foreach(FileInfo file1 in files)
                    {
                        string fileName = file1.Name;
                        string theFolder = xmlFoldName + "\\" + errorDataFoldName;
                        // One XMLHelper per candidate file. Files are tried newest first, so a
                        // record goes into the most recent file that has a count attribute.
                        XMLHelper xmlHelper = new XMLHelper(fileName, theFolder);

                        //反射出 ClientToServerData对象并序列化
                        #region 插入数据节点
                        Dictionary<string, string> dicNode = new Dictionary<string, string>();
                        string strData = SerializableOperate.SerializeBinary(data);
                        dicNode.Add(xmlNodeAtrrID, id);
                        dicNode.Add(xmlNodeAttrDataObj, strData);
                        dicNode.Add(xmlNodeAtrrExcuteCount, "1");
                        dicNode.Add(xmlNodeAtrrLastTime, DateTime.Now.ToString());
                        // The node is added to this file's document before the count is checked.
                        // xmlHelper.Save is only called inside the count branch below, so a file
                        // without a count is never saved here and the loop moves on to the next
                        // older file.
                        xmlHelper.AddNode(xmlRootNode, xmlNode, dicNode);
                        #endregion

                        #region 更新节点条数
                        //更新顶点属性节点
                        var rootNodes = xmlHelper.GetFirstXmlNodeAttrList(xmlRootNode);
                        string strCount = rootNodes[xmlNodeAtrrCount];
                        // The count attribute decides whether a file can take records. A file
                        // whose root has none, or has an empty one, is passed over.
                        if (strCount != null && strCount != "")
                        {
                            int totalCount = int.Parse(strCount);
                            Dictionary<string, string> dicRootNodeAttrUpdate = new Dictionary<string, string>();
                            dicRootNodeAttrUpdate.Add(xmlNodeAtrrCount, (++totalCount).ToString());
                            xmlHelper.UpdateNode(xmlRootNode, dicRootNodeAttrUpdate);
                            // Saved before the rollover test, so the 100th record still lands in
                            // this file.
                            xmlHelper.Save();

                            //条数达到上限时创建新的错误缓存文件
                            if (totalCount >= 100)
                            {
                                // Reached once the stored count hits 100: a stored "99" becomes
                                // 100, the record is saved, then a new empty file is created. Its
                                // timestamp is newer, so the next call sorts it first and writes
                                // there.
                                string newFileName = "ErrorData" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + xmlType;
                                CreateNewErrorXml(newFileName, theFolder);
                                LogHelper.Write(LogType.DEBUG, string.Format("创建新的错误缓存文件-{0}", newFileName));
                            }
                            // Set only after a save, which means a record was written to exactly
                            // one file.
                            IsSuccess = true;
                            break;
                        }
                        #endregion
                    }

                    // All candidates lacked a count, so the record was not stored anywhere. Only a
                    // debug line is written and no exception is raised.
                    if (!IsSuccess)
                    {
                        LogHelper.Write(LogType.DEBUG, "未能正确创建错误缓存文件");
                    }   
                }

            }
            catch (Exception ex)
            {
                Util.PrintBug(ex);
            }
        }

        /// <summary>
        /// 创建新的错误缓存文件
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <param name="folderName">文件夹名称</param>
        private static void CreateNewErrorXml(string fileName, string folderName)
        {
            // Creates <folderName>\<fileName> through XMLHelper, with a Datas root whose count is
            // "0". AddDataToErrorDataXmlFinal uses this both for the first file and for every
            // rollover file.
            XMLHelper xmlHelper = new XMLHelper(fileName, folderName);

            //插入顶级节点属性
            Dictionary<string, string> dicRootNodeAttr = new Dictionary<string, string>();
            dicRootNodeAttr.Add(xmlNodeAtrrCount, "0");

            xmlHelper.AddRootNode(xmlRootNode, dicRootNodeAttr);
            xmlHelper.Save();
        }


        /// <summary>
        /// Loads the newest numbered error slot, appends one record, raises its count, and saves
        /// the result under the next slot name. The file it read is left untouched, so the newest
        /// slot always carries every earlier record plus the new one, and older slots keep earlier
        /// states.
        /// </summary>
        public static void AddDataToErrorDataXmlNew(ClientToServerData data, string id)
        {
            bool IsSuccess = false;
            try
            {
                lock (objError)
                {
                    string folderPath = BaseInfo.BasePath + xmlFoldName;
                    DirectoryInfo dirs = new DirectoryInfo(folderPath);

                    // "*.ErrorData.xml" matches only the numbered slot names such as
                    // 0.ErrorData.xml, not the unnumbered ErrorData.xml. GetFiles throws if
                    // DataXml itself does not exist, and that lands in the outer catch.
                    FileInfo[] files = dirs.GetFiles("*.ErrorData.xml");
                    // Newest LastWriteTime first. That is the slot written by the previous call,
                    // so the chain of copies continues from the latest state.
                    files = files.OrderByDescending(GetLastWriteTime).ToArray();
                    foreach (FileInfo file in files)
                    {
                        try
                        {
                            XMLHelper xmlHelper = new XMLHelper(file.Name, xmlFoldName);

                            //反射出 ClientToServerData对象并序列化
                            #region 插入数据节点
                            Dictionary<string, string> dicNode = new Dictionary<string, string>();
                            string strData = SerializableOperate.SerializeBinary(data);
                            dicNode.Add(xmlNodeAtrrID, id);
                            dicNode.Add(xmlNodeAttrDataObj, strData);
                            dicNode.Add(xmlNodeAtrrExcuteCount, "1");
                            dicNode.Add(xmlNodeAtrrLastTime, DateTime.Now.ToString());
                            xmlHelper.AddNode(xmlRootNode, xmlNode, dicNode);
                            #endregion

                            #region 更新节点条数
                            //更新顶点属性节点
                            var rootNodes = xmlHelper.GetFirstXmlNodeAttrList(xmlRootNode);
                            string strCount = rootNodes[xmlNodeAtrrCount];
                            // Without a count attribute the node is still added and saved, but the
                            // count stays absent.
                            if (strCount != null && strCount != "")
                            {
                                int totalCount = int.Parse(strCount);
                                Dictionary<string, string> dicRootNodeAttrUpdate = new Dictionary<string, string>();
                                dicRootNodeAttrUpdate.Add(xmlNodeAtrrCount, (++totalCount).ToString());
                                xmlHelper.UpdateNode(xmlRootNode, dicRootNodeAttrUpdate);
                            }
                            #endregion
                            // Reading NewErrorDataXml here advances the slot. When 2.ErrorData.xml
                            // was the newest, the result goes to 3.ErrorData.xml, and whatever
                            // 3.ErrorData.xml held before is overwritten.
                            var fileInfoPath = folderPath + "\\" + NewErrorDataXml;
                            
                            xmlHelper.Doc.Save(fileInfoPath);
                            IsSuccess = true;

                            // Stops after the first file that saves. An exception on one file is
                            // printed and the next older file is tried.
                            break;
                        }
                        catch (Exception ex)
                        {
                            Util.PrintBug(ex);
                        }
                    }
                    // Reached when every file failed or none matched. With no files, the message
                    // reports 0 attempts.
                    if (!IsSuccess)
                    {
                        Util.ThrowErrorMessag(new Exception("在尝试了"+files.Length.ToString()+"次添加错误sql文件后任然失败！"));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
        }

        #region 数据库连接时同步数据方法

        #region 删除缓存数据
        /// <summary>
        /// fileName is a full path. The first log line is written even when the file does not
        /// exist, and the second only after a delete that succeeded.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            try
            {
                LogHelper.Write(LogType.DEBUG, "DeleteFile1-"+fileName);
                if(File.Exists(fileName))
                {
                    File.Delete(fileName);
                    LogHelper.Write(LogType.DEBUG, "DeleteFile2-" + fileName);
                }
            }
            catch(Exception ex)
            {
                Util.PrintBug(ex);
            }
        }

        /// <summary>
        /// Deletes the split file with the earliest timestamp in its name, the one
        /// GetSplitCacheDataXml reads.
        /// </summary>
        public static void DeleteFirstSplitCacheDataFile()
        {
            // Sorts split files oldest first and deletes the first one. The key is the text after
            // the 10-character "CacheSplit" prefix. ParseExact throws on a name that is not
            // CacheSplit plus 18 digits plus .xml, and because the sort sits outside the try, that
            // exception reaches the caller.
            string folderPath = BaseInfo.BasePath + "DataXml\\" + cacheSplitXmlFoldName;
            DirectoryInfo dirs = new DirectoryInfo(folderPath);

            FileInfo[] files = dirs.GetFiles("*" + xmlType);
            // An empty folder returns without deleting anything. A folder that does not exist
            // makes GetFiles throw before this test.
            if (files.Length == 0)
            {
                return;
            }
            files = files.OrderBy(t =>
            {
                int prefixLength = cacheSplitDataXml.Substring(0, cacheSplitDataXml.Length - xmlType.Length).Length;
                string time = t.Name.Substring(prefixLength, t.Name.Length - prefixLength - xmlType.Length);
                DateTime dtTime = DateTime.ParseExact(time, "yyyyMMddHHmmssffff", CultureInfo.InvariantCulture);
                return dtTime;
            }).ToArray();

            // Element 0 is the earliest timestamp, the same file that GetSplitCacheDataXml picks
            // when every name parses.
            FileInfo item = files[0];
            try
            {
                if(File.Exists(item.FullName))
                {
                    File.Delete(item.FullName);
                }
            }
            catch(Exception ex)
            {
                Util.PrintBug(ex);
            }
        }

        #region 临时同步缓存文件
        /// <summary>
        /// 读取临时的同步缓存
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static List<ClientToServerData> ReadTempSyncDataCacheFile(string ip)
        {
            // Reads BasePath\DataXml\<ip>\TempSyncCacheFile<ip>.xml under objTmpSyn. A missing
            // file or a load failure both give an empty list; a load failure is also printed.
            lock (objTmpSyn)
            {
                try
                {
                    string path = "DataXml\\" + ip;
                    string file = TempSyncCacheFile + ip + xmlType;
                    string fileName = BaseInfo.BasePath + path + "\\" + file;
                    if (File.Exists(fileName))
                    {
                        return FileHelper.LoadBinaryFile<List<ClientToServerData>>(fileName);
                    }
                }
                catch (Exception ex)
                {
                    Util.PrintBug(ex);
                    return new List<ClientToServerData>();
                }
                return new List<ClientToServerData>();
            }
        }

        /// <summary>
        /// Removes the same temp file that ReadTempSyncDataCacheFile reads, under the same lock. A
        /// missing file is skipped and an error is only printed.
        /// </summary>
        public static void DeleteTempSyncDataCacheFile(string ip)
        {
            lock (objTmpSyn)
            {
                try
                {
                    string path = "DataXml\\" + ip;
                    string file = TempSyncCacheFile + ip + xmlType;
                    string fileName = BaseInfo.BasePath + path + "\\" + file;
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch (Exception ex)
                {
                    Util.PrintBug(ex);
                }
            }
        }

        /// <summary>
        /// 保存临时的缓存 采用二进制序列化
        /// </summary>
        /// <param name="tempCache"></param>
        /// <param name="ip"></param>
        /// <param name="clearCache">是否清除tempCache</param>
        public static void SaveTempSyncDataCacheFile(List<ClientToServerData> tempCache, string ip, ref bool clearCache)
        {
            // Writes the caller's whole in-memory list to the temp file on every call. Once that
            // file reaches 1 MiB, it is renamed to a timestamped SyncData history file and
            // clearCache is set, so the caller can empty its list and the next save starts a fresh
            // temp file.
            lock (objTmpSyn)
            {
                try
                {
                    // Reset first, so clearCache is true only when this very call rotated the
                    // file. An exception later on leaves it false.
                    clearCache = false;
                    string path = "DataXml\\" + ip;
                    string tempFile = TempSyncCacheFile + ip + xmlType;
                    // History name SyncData<ip>-<18 digits>.xml. GetOrderHistorySyncDataXmlFile
                    // reads the digits after the '-', which works as long as the ip contains no
                    // '-'.
                    string file = synDataXml + ip + "-" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + xmlType;
                    string fileTemp = BaseInfo.BasePath + path + "\\" + tempFile;      //临时的缓存文件
                    string fileName = BaseInfo.BasePath + path + "\\" + file;       //历史的缓存文件
                    string backupFolderName = BaseInfo.BasePath + path; //创建路径
                    if (!Directory.Exists(backupFolderName))
                    {
                        Directory.CreateDirectory(backupFolderName);
                    }

                    #region 将内存中的缓存保存到临时文件
                    try  /** 采用BinaryFormatter 序列化*/
                    {
                        // If serialization fails, the error is printed and the method carries on.
                        // The size check below then looks at whatever temp file was already on
                        // disk.
                        FileHelper.SaveBinaryFile(fileTemp, tempCache);  
                    }
                    catch (Exception ex) /** 发生异常之后丢失一条同步控制 简单的try-catch 异常后处理 */                        
                    {
                        Exception exp = new Exception("由于序列化临时同步缓存失败，丢失一条同步数据！", ex);
                        Util.PrintBug(exp);     //打印处理                 
                    }
                    #endregion

                    #region 当同步临时缓存文件大于1M的时候 保存到历史缓存文件

                    // 1048576 bytes is 1 MiB. A temp file of 1,048,576 bytes or more is rotated;
                    // one byte less stays in place.
                    FileHelper fileHelper = new FileHelper();
                    //文件大于1M的时候同步完成
                    if (File.Exists(fileTemp) &&
                        fileHelper.GetFileSize(fileTemp) >= 1048576)
                    {
                        #region 重命名文件 创建历史同步缓存文件
                        if (File.Exists(fileTemp))
                        {
                            // The rename moves the temp file's content into history. The temp name
                            // no longer exists afterwards, so the next save creates it again.
                            fileHelper.RenameFile(fileTemp, fileName);
                            clearCache = true;
                        }
                        #endregion
                    }
                    #endregion
                }
                catch (Exception ex)        //简单的try-catch 异常后处理
                {
                    Util.PrintBug(ex);
                }
            }
        }



        /// <summary>
        /// 把当前记录同步的完整sql记录到文件 采用二进制序列化
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ip"></param>
        /// <param name="id"></param>
        /// <param name="count"></param>
        public static void AddDataToSyncDataXmlNew(ClientToServerData data, string ip, string id, int count)
        {
            // Appends one sync record for a client to DataXml\<ip>. The result is saved under a
            // freshly rotated slot name N.SyncData<ip>.xml, and the root count is set to the
            // caller's count. Everything runs under objSyn, which also covers the slot advance
            // inside NewSynDataXml.
            lock (objSyn)
            {
                try
                {
                    string path = "DataXml\\" + ip;
                    // Advances the sync slot. Slot 3 gives 3.SyncData<ip>.xml. The slot counter is
                    // shared by all clients, so slot numbers for one ip can skip values.
                    string currentFile = NewSynDataXml + ip + xmlType;                              //当前的文件
                    string file = synDataXml + ip + "-" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + xmlType;    //历史的同步文件
                    string currentFileName = BaseInfo.BasePath + path + "\\" + currentFile;         //当前的文件的绝对路径
                    string fileName = BaseInfo.BasePath + path + "\\" + file;                       //历史的文件的绝对路径
                    string backupFolderName = BaseInfo.BasePath + path;                             //创建路径

                    if (!Directory.Exists(backupFolderName))
                    {
                        Directory.CreateDirectory(backupFolderName);
                    }

                    #region 节约代码块 同之前

                    DirectoryInfo dirs = new DirectoryInfo(backupFolderName);
                    // Matches only this client's numbered current files, such as
                    // 0.SyncData<ip>.xml. History files have no dot before SyncData and are not
                    // included.
                    FileInfo[] currentFiles = dirs.GetFiles("*." + synDataXml + ip + xmlType);

                    #region 如果为空，则新建目标xml
                    // First record for this client: the method creates the file, adds the root and
                    // one node, and sets the count. It writes to the new slot name, because no
                    // earlier file exists to copy from.
                    if (currentFiles.Length == 0)
                    {
                        XMLHelper xmlHelper = new XMLHelper(currentFile, path);
                        if (!File.Exists(xmlHelper.XmlPath))
                        {
                            Dictionary<string, string> dicRootAttr = new Dictionary<string, string>();
                            dicRootAttr.Add(xmlNodeAtrrCount, "0");

                            // File.Create(...).Close() leaves an empty file so that XmlPath exists
                            // before AddRootNode runs. The XML content is only written by the Save
                            // below.
                            File.Create(xmlHelper.XmlPath).Close();
                            xmlHelper.AddRootNode(xmlRootNode, dicRootAttr);
                            //插入数据节点
                            Dictionary<string, string> dicNode = new Dictionary<string, string>();
                            string strData = SerializableOperate.SerializeBinary(data);
                            dicNode.Add(xmlNodeAtrrID, id);
                            dicNode.Add(xmlNodeAttrDataObj, strData);
                            xmlHelper.AddNode(xmlRootNode, xmlNode, dicNode);

                            //更新record
                            Dictionary<string, string> dicRootAttrVal = new Dictionary<string, string>();
                            // count is stored exactly as passed, not incremented, so the root
                            // count reflects the caller's own total rather than the number of
                            // nodes in the file.
                            dicRootAttrVal.Add(xmlNodeAtrrCount, count.ToString());
                            xmlHelper.UpdateNode(xmlRootNode, dicRootAttrVal);
                            xmlHelper.Save();
                        }
                    }
                    #endregion

                    #region 如果不为空
                    else
                    {
                        // The newest current file is taken as the base, so each new slot file
                        // continues from the latest state.
                        currentFiles = currentFiles.OrderByDescending(GetLastWriteTime).ToArray();
                        foreach (FileInfo currentFileInfo in currentFiles)
                        {
                            try
                            {
                                #region 存储历史缓存
                                FileHelper fileHelper = new FileHelper();
                                // A base file of 1 MiB or more is renamed into a timestamped
                                // history file. The XMLHelper below then finds no file under that
                                // name and starts over with an empty root, so the new slot file
                                // holds only the new record.
                                if (File.Exists(currentFileInfo.FullName) &&
                                    fileHelper.GetFileSize(currentFileInfo.FullName) >= 1048576) //文件大于1M的时候同步完成
                                {
                                    #region 重命名文件 创建备份
                                    if (File.Exists(currentFileInfo.FullName))
                                    {
                                        fileHelper.RenameFile(currentFileInfo.FullName, fileName);
                                    }
                                    #endregion
                                }
                                #endregion

                                XMLHelper xmlHelper = new XMLHelper(currentFileInfo.Name, path);
                                #region 历史缓存存储
                                // True only after the rename above. In that case the base starts
                                // as an empty Datas root with count 0 before the node is added.
                                if (!File.Exists(xmlHelper.XmlPath))
                                {
                                    Dictionary<string, string> dicRootAttr = new Dictionary<string, string>();
                                    dicRootAttr.Add(xmlNodeAtrrCount, "0");

                                    File.Create(xmlHelper.XmlPath).Close();
                                    xmlHelper.AddRootNode(xmlRootNode, dicRootAttr);
                                }

                                //插入数据节点
                                Dictionary<string, string> dicNode = new Dictionary<string, string>();
                                string strData = SerializableOperate.SerializeBinary(data);
                                dicNode.Add(xmlNodeAtrrID, id);
                                dicNode.Add(xmlNodeAttrDataObj, strData);
                                xmlHelper.AddNode(xmlRootNode, xmlNode, dicNode);

                                //更新record
                                Dictionary<string, string> dicRootAttrVal = new Dictionary<string, string>();
                                dicRootAttrVal.Add(xmlNodeAtrrCount, count.ToString());

                                xmlHelper.UpdateNode(xmlRootNode, dicRootAttrVal);
                                // The result is saved to the newly rotated slot name, not to the file read.
                                // Every append therefore writes a new numbered file that carries
                                // all earlier nodes.
                                xmlHelper.Doc.Save(currentFileName);
                                #endregion
                                // Stops after the first base file that saved. An exception on one
                                // base is printed and the next older current file is tried.
                                break;
                            }
                            catch (Exception ex)
                            {
                                Util.PrintBug(ex);
                            }
                        }
                    }
                    #endregion
                    #endregion
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
        }


        /// <summary>
        /// 把当前记录同步的完整sql记录到文件
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ip"></param>
        /// <param name="id"></param>
        /// <param name="count"></param>
        public static void AddDataToSyncDataXml(ClientToServerData data, string ip, string id, int count)
        {
            // Writes to a single unnumbered file, SyncData<ip>.xml. At 1 MiB or more, that file is
            // renamed to a timestamped history file and a Backup. copy of the history file is
            // written. After each append, the main file's XML is also copied to
            // Backup.SyncData<ip>.xml.
            lock (objSyn)
            {
                string path = "DataXml\\" + ip;
                string file = synDataXml + ip + xmlType;
                string theFile = synDataXml + ip + "-" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + xmlType;
                string backupFile = BaseInfo.BasePath + path + "\\" + file;
                string backupFileBack = BaseInfo.BasePath + path + "\\" + theFile;
                try
                {
                    //存储历史同步数据文件
                    FileHelper fileHelper = new FileHelper();
                    if (File.Exists(backupFile) &&
                        fileHelper.GetFileSize(backupFile) >= 1048576) //文件大于1M的时候同步完成
                    {
                        #region 重命名文件创建备份
                        if (File.Exists(backupFile))
                        {
                            // After the rename, the main name is free, so the XMLHelper below
                            // recreates SyncData<ip>.xml with a fresh root.
                            fileHelper.RenameFile(backupFile, backupFileBack);

                            string backupFile1 = BaseInfo.BasePath + path + "\\Backup." + theFile;

                            //缓存主文件

                            XmlDocument doc1 = new XmlDocument();
                            // The renamed history file is loaded only to get its text for
                            // BackUpFileNew, which writes it to
                            // Backup.SyncData<ip>-<timestamp>.xml.
                            doc1.Load(@backupFileBack);

                            fileHelper.BackUpFileNew(doc1.OuterXml, backupFile1);

                        }
                        #endregion
                    }

                    XMLHelper xmlHelper = new XMLHelper(file, path);

                    //创建一个空的xml
                    if (!File.Exists(xmlHelper.XmlPath))
                    {
                        Dictionary<string, string> dicRootAttr = new Dictionary<string, string>();
                        dicRootAttr.Add(xmlNodeAtrrCount, "0");

                        // Same empty-file-then-root sequence as AddDataToSyncDataXmlNew, for the
                        // first record or the first one after a rotation.
                        File.Create(xmlHelper.XmlPath).Close();
                        xmlHelper.AddRootNode(xmlRootNode, dicRootAttr);
                    }
                    //插入数据节点
                    Dictionary<string, string> dicNode = new Dictionary<string, string>();
                    string strData = SerializableOperate.SerializeBinary(data);
                    dicNode.Add(xmlNodeAtrrID, id);
                    dicNode.Add(xmlNodeAttrDataObj, strData);
                    xmlHelper.AddNode(xmlRootNode, xmlNode, dicNode);

                    //更新record
                    Dictionary<string, string> dicRootAttrVal = new Dictionary<string, string>();
                    dicRootAttrVal.Add(xmlNodeAtrrCount, count.ToString());
                    // count overwrites the root count as given, the same as in
                    // AddDataToSyncDataXmlNew.
                    xmlHelper.UpdateNode(xmlRootNode, dicRootAttrVal);
                    xmlHelper.Save();

                    //缓存主文件
                    if (File.Exists(backupFile))
                    {
                        // The backup name begins with "Backup.", so
                        // GetOrderHistorySyncDataXmlFile, which matches names starting with
                        // SyncData, never returns it.
                        string backupFile1 = BaseInfo.BasePath + path + "\\Backup." + file;
                        fileHelper.BackUpFileNew(xmlHelper.Doc.OuterXml, backupFile1);

                    }

                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
        }
        #endregion
        #endregion

        #region 数据库连接成功之后删除错误
        /// <summary>
        /// Deletes the node with this id from DataXml\CacheError\&lt;fileName&gt; under objError.
        /// fileName is a bare name, not a path.
        /// </summary>
        public static void DeleteErrorDataXmlNew(string id, string fileName)
        {
            lock (objError)
            {
                DeleteXml(id, fileName);
            }
        }


        /// <summary>
        /// Marked obsolete. It deletes from the unnumbered ErrorData.xml inside CacheError, through
        /// the same DeleteXml.
        /// </summary>
        [Obsolete]
        public static void DeleteErrorDataXml(string id)
        {
            lock (objError)
            {
                DeleteXml(id, errorDataXml);
            }
        }
        #endregion

        #region 连接同步数据库成功之后删除同步记录
        /// <summary>
        /// xml is a full path. File.Delete does not throw when the file is already gone, and other
        /// errors are printed.
        /// </summary>
        public static void DeleteSyncFile(string xml)
        {
            try
            {
                File.Delete(xml);
            }
            catch (Exception ex)
            {
                Util.PrintBug(ex);
            }
        }
        /// <summary>
        /// Removes one sync record by id and lowers the root count, clamped at 0, then saves. When
        /// no Data node is left, the file is deleted, and for a current sync file all five slot
        /// files for that client are deleted too. Returns false only when an exception was caught
        /// and Util.ThrowErrorMessag returned.
        /// </summary>
        public static bool DeleteSyncXml(string id, string xml)
        {
            bool result = true;
            try
            {
                lock (objSyn)
                {
                    XMLHelper xmlHelper = new XMLHelper();
                    // Setting XmlPath directly means xml must be a full path, unlike the name plus
                    // folder form used by the other XMLHelper calls here.
                    xmlHelper.XmlPath = xml;

                    //删除节点
                    xmlHelper.DeleteNode(xmlNode, xmlNodeAtrrID, id);

                    //更新当前数量
                    var rootNodes = xmlHelper.GetFirstXmlNodeAttrList(xmlRootNode);
                    // A stored "3" becomes 2 and "0" stays 0. A missing count attribute makes
                    // int.Parse throw, so the method ends up returning false.
                    int intCount = (int.Parse(rootNodes[xmlNodeAtrrCount]) - 1) < 0 ? 0 : (int.Parse(rootNodes[xmlNodeAtrrCount]) - 1);
                    Dictionary<string, string> dicRootNodeAttrVal = new Dictionary<string, string>();
                    dicRootNodeAttrVal.Add(xmlNodeAtrrCount, intCount.ToString());
                    xmlHelper.UpdateNode(xmlRootNode, dicRootNodeAttrVal);
                    // Saved before the emptiness test, so the count update is on disk even if the
                    // file is deleted straight after.
                    xmlHelper.Save();

                    //如果同步成功的文件为空，则删除xml
                    if (xmlHelper.GetXmlNode(DataDealXmlOper.xmlRootNode + "/" + DataDealXmlOper.xmlNode) == null)
                    {
                        // Runs only when the saved document has no Datas/Data node left.
                        File.Delete(xml);
                        //如果是缓存文件，则删除历史记录

                        string path = "";
                        // IsCurrentSyncFile also returns a value through path. That value is used
                        // both as the subfolder under DataXml and inside the slot file names
                        // deleted below.
                        if (RegexOperator.IsCurrentSyncFile(xml, ref path))
                        {
                            // Deletes i.SyncData<path>.xml for i = 0 to 4, one per slot. Slots
                            // that were never written do not exist, and File.Delete skips them
                            // without an error.
                            for (int i = 0; i < DataDealXmlOper.MaxConfigFileNum; i++)
                            {
                                string folderPath = BaseInfo.BasePath + "DataXml\\" + path + "\\";
                                string history = i.ToString() + "." + synDataXml + path + xmlType;

                                File.Delete(folderPath + history);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                Util.ThrowErrorMessag(ex);
            }
            return result;
        }
        #endregion

        #region 连接数据库断开时缓存数据清除
        /// <summary>
        /// path is a full path. The node is removed and the file saved under objDisConFoldDatas. No
        /// count is adjusted, because disconnect files written by CreateXml carry none.
        /// </summary>
        public static void DeleteDisConnectFoldXmlValue(string id, string path)
        {
            lock (objDisConFoldDatas)
            {
                try
                {
                    XMLHelper xmlHelper = new XMLHelper();
                    xmlHelper.XmlPath = path;

                    //删除节点
                    xmlHelper.DeleteNode(xmlNode, xmlNodeAtrrID, id);
                    //保存
                    xmlHelper.Save();
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
        }
        #endregion

        #region CommonDelete
        /// <summary>
        /// 通过相应的文件名，删除节点和相应属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="xml"></param>
        private static void DeleteXml(string id, string xml)
        {
            // Works on DataXml\CacheError\<xml>. The root count is left as it was, so it keeps
            // counting every record ever appended to the file. That is the number
            // AddDataToErrorDataXmlFinal compares with 100, so a file rolls over after 100 appends
            // no matter how many have been deleted.
            try
            {
                XMLHelper xmlHelper = new XMLHelper(xml, xmlFoldName + "\\" + errorDataFoldName);

                //删除节点
                xmlHelper.DeleteNode(xmlNode, xmlNodeAtrrID, id);

                //空白错误缓存文件不作减1处理

                //保存
                xmlHelper.Save();
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
        }
        #endregion

        #endregion

        #region 更新总记录数txt和
        /// <summary>
        /// 获取Txt文件的总记录数
        /// </summary>
        /// <returns>总记录数</returns>
        public static ulong GetTotalCount()
        {
            // Reads the newest of the numbered total-count files written by UpdateTotalCount.
            return GetCountCommonSafe(objtotalCount, totalCountTxt);
        }
        /// <summary>
        /// 获取Txt文件的错误记录数
        /// </summary>
        /// <returns>错误记录数</returns>
        public static ulong GetErrorCount()
        {
            return GetCountCommonSafe(objErrorCount,errorCountTxt);
        }

        public static ulong GetSuccessCount()
        {
            return GetCountCommonSafe(objSuccessCount, successCountTxt);
        }

        /// <summary>
        /// Lists DataTxt\*.&lt;name&gt;, which gives the numbered slot files, and tries them newest
        /// first. It returns the first line of the first file that parses as a ulong. An empty or
        /// unparsable file falls through to the next older one, and if none yields a number the
        /// failure is printed and 0 is returned.
        /// </summary>
        private static ulong GetCountCommonSafe(object lockobj, params string[] getTxt)
        {
            ulong result = 0;
            bool hasGetValue = false;



            string folderName = BaseInfo.BasePath + DataDealXmlOper.txtFoldName;
            DirectoryInfo dirs = new DirectoryInfo(folderName);
            // Only the first name in the params array is used, and callers pass exactly one. A
            // missing DataTxt folder makes GetFiles throw, and that exception is not caught here.
            FileInfo[] files = dirs.GetFiles("*." + getTxt[0]);
            files = files.OrderByDescending(GetLastWriteTime).ToArray();

            foreach (FileInfo item in files)
            {

                try
                {
                    List<string> strNumList = new List<string>();
                    // The lock covers only the read, not the directory listing, so a slot written
                    // in the meantime is simply not seen until the next call.
                    lock (lockobj)
                    {
                        strNumList = LogHelper.Read(item.FullName);
                    }
                    if (strNumList.Count > 0)
                    {
                        // A first line of "1234" gives 1234. A line of "-1" or "abc" throws, the
                        // failure is logged, and the loop tries the next older slot.
                        result = ulong.Parse(strNumList[0]);
                        hasGetValue = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Write(LogType.BUG, "获取数量公共方法失败！失败原因：" + ex.Message + "-" + ex.StackTrace.ToString());
                }
            }
            if (!hasGetValue)
            {
                Util.PrintBug(new Exception("获取数量公共方法失败！失败原因：在尝试了" + files.Length.ToString() + "次后仍然无法解析数字！"));
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Reads the single fixed file DataTxt\&lt;getTxt&gt;, with no slot rotation and no
        /// fallback to older files. An empty file gives 0.
        /// </summary>
        private static ulong GetCountCommon(object lockobj, string getTxt)
        {
            ulong result = 0;

            try
            {
                List<string> strNumList = new List<string>();
                string fileInfoTxt = BaseInfo.BasePath + "DataTxt\\" + getTxt;
                lock (lockobj)
                {
                    strNumList = LogHelper.Read(fileInfoTxt);
                }
                if (strNumList.Count > 0)
                {
                    result = ulong.Parse(strNumList[0]);
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return result;
        }
        /// <summary>
        /// 通过执行相应文件来获取Txt文件的总记录数,
        /// 空白错误缓存文件 相应节点属性数量不作减1处理
        /// </summary>
        /// <returns></returns>
        private  static ulong GetTotalCountNew(string xml, object obj)
        {
            // Reads the root count of DataXml\<xml> under the given lock, with a fallback for
            // files that hold a binary-serialized string instead of plain XML.
            ulong result = 0;
            try
            {
                lock (obj)
                {
                    XMLHelper xmlHelper = new XMLHelper(xml, xmlFoldName);

                    //加载xml的document
					if(xmlHelper.Doc==null)
					{
						// When XMLHelper leaves Doc null, the file is read as a
						// BinaryFormatter-serialized string and that string is parsed as XML.
						xmlHelper.Doc = new XmlDocument();
						xmlHelper.Doc.LoadXml(FileHelper.LoadBinaryFile<string>(xmlHelper.XmlPath));
					}
					
                    var rootNodes = xmlHelper.GetFirstXmlNodeAttrList(xmlRootNode);
                    // A missing count attribute makes ulong.Parse throw, and the exception goes to
                    // Util.ThrowErrorMessag.
                    result = ulong.Parse(rootNodes[xmlNodeAtrrCount]);
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return result;
        }

        /// <summary>
        /// 通过执行相应文件来获取Txt文件的总记录数,
        /// </summary>
        /// <returns></returns>
        private static ulong GetTotalCount(string xml, object obj)
        {
            // Reads the root count of DataXml\<xml> while holding obj, without the binary-string
            // fallback that GetTotalCountNew has.
            ulong result = 0;
            try
            {
                lock (obj)
                {
                    XMLHelper xmlHelper = new XMLHelper(xml, xmlFoldName);
                    var rootNodes = xmlHelper.GetFirstXmlNodeAttrList(xmlRootNode);
                    result = ulong.Parse(rootNodes[xmlNodeAtrrCount]);
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return result;
        }

        #region 新修改的方法
        /// <summary>
        /// 通过执行相应文件来获取Txt文件的总记录数
        /// </summary>
        /// <returns></returns>
        public static ulong GetErrorDatXmlTotalCount()
        {
            //错误sql文件夹
            string folderPath = BaseInfo.BasePath + xmlFoldName;

            // Returns the root count of the newest file matching *ErrorData.xml in DataXml. That
            // pattern also matches the unnumbered ErrorData.xml and Backup.ErrorData.xml. With no
            // matching file the result is 0.
            DirectoryInfo dirs = new DirectoryInfo(folderPath);


            FileInfo[] files = dirs.GetFiles("*" + errorDataXml);
            files = files.OrderByDescending(GetLastWriteTime).ToArray();

            foreach (FileInfo item in files)
            {
                try
                {
                    // An older file is tried only if GetTotalCount lets an exception out.
                    // Otherwise the newest file's count, even 0, is the result.
                    return GetTotalCount(item.Name, objError);
                    
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                    continue;
                }
            }
            return 0;
        }
        #endregion
        #endregion

        #region 查询稳定
        //获取切分后的sqlxml数据集合
        public static SortedList<string, ClientToServerData> GetSplitCacheDataXml(ref string fileName)
        {
            // Returns the contents of the oldest split snapshot and sets fileName to its full
            // path, so the caller can delete it once processed. A missing or empty folder gives an
            // empty list and leaves fileName as it was.
            SortedList<string, ClientToServerData> splitcache = new SortedList<string, ClientToServerData>();

            //创建一个文件夹用于存储被切分的sqlxml文件
            string folderPath = BaseInfo.BasePath + "DataXml\\" + cacheSplitXmlFoldName;
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
                // The folder is created on the first call. GetBinFile moves oversized snapshots
                // into it, and MoveTo needs it to exist.
                return new SortedList<string, ClientToServerData>();
            }

            DirectoryInfo dirs = new DirectoryInfo(folderPath);
            FileInfo[] files = dirs.GetFiles("*.xml");
            if (files.Length == 0)
            {
                return new SortedList<string, ClientToServerData>();
            }
            // Oldest first, by the 18 digits after the 10-character "CacheSplit" prefix. For a
            // 32-character name, length = 32 - 10 - 4 = 18. Names that do not parse get
            // DateTime.MaxValue and are read last.
            files = files.OrderBy(t =>
            {
                int length = t.Name.Length - cacheSplitDataXml.Substring(0, cacheSplitDataXml.Length - xmlType.Length).Length - xmlType.Length;
                string time = t.Name.Substring(cacheSplitDataXml.Substring(0, cacheSplitDataXml.Length - xmlType.Length).Length, length);
                DateTime dtTime = DateTime.MaxValue;
                CultureInfo culture = new CultureInfo("en-US");
                if (DateTime.TryParseExact(time, "yyyyMMddHHmmssffff", culture, DateTimeStyles.None, out dtTime))
                {
                    return dtTime;
                }
                return DateTime.MaxValue;
            }).ToArray();
            FileInfo firstFile = files[0];

            SortedList<string, ClientToServerData> item = new SortedList<string, ClientToServerData>();
            try
            {
                lock (objSplitCache)
                {
                    // Deserialized under objSplitCache, so a snapshot is never read while
                    // SaveDataToSplitXml is writing it.
                    item = GetDatasFromBin(firstFile.FullName);//获取每一文件中的切分的sql
                    fileName = firstFile.FullName;
                    return item;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    string FilefullName = BaseInfo.BasePath + LogHelper.BugLogFolder + "\\" + firstFile.Name;

                    // A file that failed to load is moved to BasePath\<LogHelper.BugLogFolder>,
                    // and fileName is set to "", so the next call moves on to the next file and
                    // the caller has no path to delete.
                    firstFile.MoveTo(FilefullName);//将出现错误的文件移动到对应的目录中
                    fileName = "";
                }
                catch (Exception ex1)
                {
                    try
                    {
                        // If even the move fails, the file is deleted outright, so one unreadable
                        // snapshot cannot block the queue, and the move error is printed.
                        if (File.Exists(firstFile.FullName))
                        {
                            File.Delete(firstFile.FullName);
                        }
                    }
                    finally
                    {
                        Util.PrintBug(ex1);
                    }
                }
                Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                Util.PrintBug(ex);
            }
            // Reached only after a failure, so this is the empty list created above.
            return item;
        }



        /// <summary>
        /// 获取数据缓存放在文件中
        /// </summary>
        /// <returns></returns>
        public static SortedList<string, ClientToServerData> GetCacheDataXmlNew()
        {
            #region 节约代码块 同之前

            // Loads the newest binary cache snapshot matching *CacheData.xml in DataXml under
            // objCache. An older one is tried only when a load throws. With no file, or all
            // failing, an empty list is returned.
            string folderPath = BaseInfo.BasePath + xmlFoldName;
            DirectoryInfo dirs = new DirectoryInfo(folderPath);
            FileInfo[] files = dirs.GetFiles("*" + cacheDataXml);
            files = files.OrderByDescending(GetLastWriteTime).ToArray();
            SortedList<string, ClientToServerData> datas = new SortedList<string, ClientToServerData>();
            foreach (FileInfo item in files)
            {
                try
                {
                    lock (objCache)
                    {
                        datas = GetDatasFromBin(item.FullName);
                        return datas;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                    Util.PrintBug(ex);
                    continue;
                }
            }
            #endregion
            return datas;
        }

        /// <summary>
        /// 按最后存储时间排序
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        private static DateTime GetLastWriteTime(FileInfo fi)
        {
            // Shared sort key for every newest-first listing in this class. It uses local
            // LastWriteTime, so a rename that keeps the write time also keeps the file's place in
            // the order.
            return fi.LastWriteTime;
        }


        /// <summary>
        /// 获取数据缓存放在文件中 （该方法已过期，请更换为GetCacheDataXmlNew()）
        /// </summary>
        /// <returns></returns>
        [Obsolete("该方法已过时，请使用GetCacheDataXmlNew方法替代！")]
        public static SortedList<string, ClientToServerData> GetCacheDataXml()
        {
            // Marked obsolete. It tries the unnumbered CacheData.xml in XML form first, then
            // Backup.CacheData.xml in binary form. If both fail, it returns an empty list.
            string xml = XMLHelper.GetPath(xmlFoldName, cacheDataXml);
            SortedList<string, ClientToServerData> datas = new SortedList<string, ClientToServerData>();
            if (File.Exists(xml))
            {
                try
                {
                    lock (objCache)
                    {
                        datas = GetDatasFromXml(xml);
                        return datas;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                }
            }

            #region 增加对备份的支持
            {
                string backxml = XMLHelper.GetPath(xmlFoldName, backupFilePrefixName + cacheDataXml);
                if (File.Exists(backxml))
                {
                    try
                    {
                        lock (objCache)
                        {
                            datas = GetDatasFromXmlNew(backxml);
                        }                        
                    }
                    catch (Exception ex)
                    {
                        Exception exp = new Exception("读取缓存备份文件失败，通常是正常文件和备份文件都失败了才会出现该错误！原始错误信息：" + ex.Message);
                        Util.PrintBug(exp);
                    }
                }
            }
            #endregion
            return datas;
        }


        /// <summary>
        /// xmlPath 拆分后的文件名数组 应该排序
        /// 数组按照降序处理
        /// </summary>
        /// <param name="FileNameArray"></param>
        /// <returns></returns>
        public static string[] GetSortArrayFiles(string[] FileNameArray)
        {
            // Array.Sort compares names as strings, so "10.xml" sorts before "3.xml". The loop
            // then shifts every element one place to the left and puts the first sorted element
            // last. Sorted ["10.xml","3.xml","5.xml"] becomes ["3.xml","5.xml","10.xml"].
            Array.Sort(FileNameArray);
            //先把第一个放到一个String里，比如第一个是3.xml(我那个文件名是3.xml)
            string str = "";
            // The array is changed in place and also returned. With zero or one element the loop
            // leaves it exactly as sorted.
            for (long i = 0; i < FileNameArray.LongLength; i++)
            {
                if (i == 0)
                {
                    str = FileNameArray[i];
                }
                else
                {
                    //第一个语句是把后面一个的数字放到前面，覆盖之前的数字，比如第一次出现是： 5.xml会覆盖掉3.xml
                    FileNameArray[i - 1] = FileNameArray[i];

                    //这个语句是把第一个str里的数放到后面，比如改变第一个语句后，数组里面有： 5.xml、5.xml、8.xml、9.xml、10.xml
                    //  接下来会改为：5.xml、8.xml、9.xml、10.xml、5.xml完成排序，
                    if (i == FileNameArray.LongLength - 1)
                    {
                        FileNameArray[i] = str;
                    }
                }
            }
            return FileNameArray;
        }
        /// <summary>
        /// 暂时的同步信息，用于同步日志
        /// </summary>
        /// <param name="path"></param>
        public static List<FileInfo> GetTempSyncDataXmlFile(string path)
        {
            // path is a directory. The method returns every TempSyncCacheFile*.xml file in it,
            // newest LastWriteTime first.
            List<FileInfo> result = new List<FileInfo>();

            DirectoryInfo dirs = new DirectoryInfo(path);
            FileInfo[] files = dirs.GetFiles(TempSyncCacheFile + "*" + xmlType);

            foreach (FileInfo item in files)
            {
                result.Add(item);
            }
            result = result.OrderByDescending(GetLastWriteTime).ToList();

            return result;
        }

        /// <summary>
        /// 获取当前同步缓存
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<FileInfo> GetOrderCurrentSyncDataXmlFile(string path)
        {
            List<FileInfo> result = new List<FileInfo>();

            DirectoryInfo dirs = new DirectoryInfo(path);
            // The wildcard also matches history and backup names. RegexOperator.IsCurrentSyncFile
            // decides which ones are kept, and the result is then sorted newest LastWriteTime
            // first.
            FileInfo[] files = dirs.GetFiles("*" + synDataXml + "*" + xmlType);

            foreach (FileInfo item in files)
            {
                if (RegexOperator.IsCurrentSyncFile(item.Name))
                {
                    result.Add(item);
                }
            }
            result = result.OrderByDescending(GetLastWriteTime).ToList();

            return result;
        }
        /// <summary>
        /// 获取当前历史缓存
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<FileInfo> GetOrderHistorySyncDataXmlFile(string path)
        {
            List<FileInfo> result = new List<FileInfo>();

            DirectoryInfo dirs = new DirectoryInfo(path);
            // Only names that start with SyncData, which excludes numbered current files and
            // Backup. copies, and RegexOperator.IsHistorySyncFile then filters further.
            FileInfo[] files = dirs.GetFiles(synDataXml + "*" + xmlType);

            foreach (FileInfo item in files)
            {
                if (RegexOperator.IsHistorySyncFile(item.Name))
                {
                    result.Add(item);
                }
            }
            // History names are "SyncData<ip>-<timestamp>.xml". The 18-digit timestamp after '-'
            // is parsed as a ulong, which holds all 18 digits, and sorted newest first.
            result = result.OrderByDescending(t => ulong.Parse(t.Name.Remove(t.Name.Length - DataDealXmlOper.xmlType.Length).Split('-')[1])).ToList();

            // A history name without a '-' segment or with non-digits there makes ulong.Parse
            // throw, and this method does not catch it.
            return result;
        }
        /// <summary>
        /// Returns null when the file does not exist or the read fails, and otherwise the
        /// deserialized list, read under objSyn. Callers have to tell null apart from an empty
        /// list.
        /// </summary>
        public static List<ClientToServerData> GetDataFromSyncDataXmlNew(string path)
        {
            List<ClientToServerData> cache = new List<ClientToServerData>();
            try
            {
                if (!File.Exists(path)) return null;

                lock (objSyn)
                {
                    cache = GetDatasFromSyncFile(path);
                }
            }
            catch (Exception ex)
            {
                cache = null;
                Util.ThrowErrorMessag(ex);
            }
            return cache;
        }

        /// <summary>
        /// 每一次同步文件记录暂时都不要了
        /// </summary>
        /// <param name="path"></param>
        public static SortedList<string, ClientToServerData> GetDataFromSyncDataXml(string path)
        {
            // Same null-or-data contract as GetDataFromSyncDataXmlNew, but it reads the XML format
            // through GetDatasFromXml.
            SortedList<string, ClientToServerData> cache = new SortedList<string, ClientToServerData>();
            try
            {
                if (!File.Exists(path)) return null;

                lock (objSyn)
                {
                    cache = GetDatasFromXml(path);
                }
            }
            catch (Exception ex)
            {
                cache = null;
                Util.ThrowErrorMessag(ex);
            }
            return cache;
        }

        /// <summary>
        /// datetime 20140418
        /// description 采用二进制序列化
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static SortedList<string, ClientToServerData> GetDatasFromXmlNew(string path)
        {
            // Reads a SortedList that FileHelper serialized in binary form. If loading fails, the
            // exception goes to Util.ThrowErrorMessag and the empty list created above is returned
            // should that call return.
            SortedList<string, ClientToServerData> sqlData = new SortedList<string, ClientToServerData>();
            try
            {
                sqlData = FileHelper.LoadBinaryFile<SortedList<string, ClientToServerData>>(path);
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return sqlData;
        }
        /// <summary>
        /// 从同步缓存文件中反序列化数据
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static List<ClientToServerData> GetDatasFromSyncFile(string path)
        {
            // BinaryFormatter read of a List<ClientToServerData>. A file holding any other type
            // fails the cast, and that exception is caught like a read error.
            List<ClientToServerData> sqlData = new List<ClientToServerData>();
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    sqlData = (List<ClientToServerData>)(binaryFormatter.Deserialize(sr.BaseStream));
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return sqlData;
        }

        /// <summary>
        /// FileMode.Open requires the file to exist, so a missing snapshot throws into the catch.
        /// </summary>
        private static SortedList<string, ClientToServerData> GetDatasFromBin(string path)
        {
            SortedList<string, ClientToServerData> sqlData = new SortedList<string, ClientToServerData>();
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    fs.Position = 0;
                    BinaryFormatter bf = new BinaryFormatter();
                    sqlData = (SortedList<string, ClientToServerData>)bf.Deserialize(fs);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return sqlData;
        }

        /// <summary>
        /// 缓存xml文件中读取并转化为sqlstring
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static SortedList<string, ClientToServerData> GetDatasFromXml(string path)
        {
            // Each Data node becomes one entry keyed by its id attribute. A key "x:007" written by
            // CreateXml therefore comes back under "7", not under its original key. Nodes without
            // ClientDataObj, or whose payload is not a ClientToServerData, are skipped.
            SortedList<string, ClientToServerData> sqlData = new SortedList<string, ClientToServerData>();
            try
            {
                //创建一个空的xml
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(path);

                XmlNodeList nodeList = xmlDoc.GetElementsByTagName(xmlNode);
                foreach (XmlNode node in nodeList)
                {
                    // A node that has data but no id attribute leaves keyAtri null, and reading
                    // keyAtri.Value then throws. That sends the whole read to the catch, and no
                    // entries from the file are returned.
                    XmlAttribute keyAtri = node.Attributes[xmlNodeAtrrID];

                    XmlAttribute valueAtri = node.Attributes[xmlNodeAttrDataObj];
                    if (valueAtri != null)
                    {
                        object unserValue = SerializableOperate.DeserializeBinary(node.Attributes[xmlNodeAttrDataObj].Value);
                        if (unserValue is ClientToServerData)
                        {
                            // If two nodes share an id, the first one in document order wins and
                            // later ones are ignored.
                            if (!sqlData.ContainsKey(keyAtri.Value))
                            {
                                ClientToServerData value = unserValue as ClientToServerData;
                                sqlData.Add(keyAtri.Value, value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return sqlData;
        }
        #endregion
        #region 访问数据库断开连接接口
        /// <summary>
        /// 获取数据库断开连接时，缓存在文件中的sql语句
        /// </summary>
        /// <returns></returns>
        public static SortedList<string, ClientToServerData> GetCacheDisconnectDataXmlNew()
        {

            #region 节约代码块 同之前

            // Loads the newest *CacheDisconnect.xml in DataXml. It takes objCache here and
            // objDisConnect inside GetDatasFromCacheDisconnectXml, and falls back to older files
            // only when one throws.
            string folderPath = BaseInfo.BasePath + xmlFoldName;
            DirectoryInfo dirs = new DirectoryInfo(folderPath);
            FileInfo[] files = dirs.GetFiles("*" + cacheDisconnectXml);
            files = files.OrderByDescending(GetLastWriteTime).ToArray();
            SortedList<string, ClientToServerData> datas = new SortedList<string, ClientToServerData>();
            foreach (FileInfo item in files)
            {
                try
                {
                    lock (objCache)
                    {
                        datas = GetDatasFromCacheDisconnectXml(item.FullName);
                        return datas;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                    Util.PrintBug(ex);
                    continue;
                }
            }
            #endregion
            return datas;
        }


        /// <summary>
        /// 获取数据库断开连接时，缓存在文件中的sql语句（该方法已过期！）
        /// </summary>
        /// <returns></returns>
        [Obsolete("该方法已过时，禁止使用！", true)]
        public static SortedList<string, ClientToServerData> GetCacheDisconnectDataXml()
        {
            // Marked obsolete with error set to true, so any call to it fails to compile.
            string xml = XMLHelper.GetPath(xmlFoldName, cacheDisconnectXml);
            SortedList<string, ClientToServerData> datas = new SortedList<string, ClientToServerData>();
            if (File.Exists(xml))
            {
                try
                {
                    lock (objDisConnect)
                    {
                        datas = GetDatasFromCacheDisconnectXml(xml);
                        return datas;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                }
            }

            #region 备份机制
            string backxml = XMLHelper.GetPath(xmlFoldName, backupFilePrefixName + cacheDisconnectXml);
            if (File.Exists(backxml))
            {
                try
                {
                    lock (objDisConnect)
                    {
                        datas = GetDatasFromCacheDisconnectXmlNew(backxml);
                    }
                }
                catch (Exception ex)
                {
                    Exception exp = new Exception("读取数据库断开缓存备份文件失败，通常是正常文件和备份文件都失败了才会出现该错误！" + ex.Message + "-" + ex.StackTrace.ToString(),ex.InnerException);
                    Util.PrintBug(exp);
                }
            }
            #endregion
            return datas;
        }

        /// <summary>
        /// Binary form of a disconnect snapshot, loaded through FileHelper under objDisConnect.
        /// </summary>
        private static SortedList<string, ClientToServerData> GetDatasFromCacheDisconnectXmlNew(string path)
        {
            SortedList<string, ClientToServerData> datas = new SortedList<string, ClientToServerData>();
            lock (objDisConnect)
            {
                try
                {
                    datas = FileHelper.LoadBinaryFile<SortedList<string, ClientToServerData>>(path);
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
            return datas;
        }

        /// <summary>
        /// Same parsing as GetDatasFromXml, but without the duplicate check. A repeated id makes
        /// SortedList.Add throw ArgumentException, which aborts the whole file.
        /// </summary>
        private static SortedList<string, ClientToServerData> GetDatasFromCacheDisconnectXml(string path)
        {
            SortedList<string, ClientToServerData> sqlData = new SortedList<string, ClientToServerData>();
            lock (objDisConnect)
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(path);

                    XmlNodeList nodeList = xmlDoc.GetElementsByTagName(xmlNode);
                    foreach (XmlNode node in nodeList)
                    {
                        XmlAttribute keyAtri = node.Attributes[xmlNodeAtrrID];

                        XmlAttribute valueAtri = node.Attributes[xmlNodeAttrDataObj];
                        // The database-name attribute is read into a local but takes no part in
                        // the result.
                        XmlAttribute dbNameAtri = node.Attributes[disConnectDataBaseName];
                        if (valueAtri != null)
                        {
                            object unserValue = SerializableOperate.DeserializeBinary(node.Attributes[xmlNodeAttrDataObj].Value);
                            if (unserValue is ClientToServerData)
                            {
                                ClientToServerData value = unserValue as ClientToServerData;
                                sqlData.Add(keyAtri.Value, value);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
            return sqlData;
        }
        /// <summary>
        /// 从数据库断开缓存文件中获取数据
        /// </summary>
        /// <returns></returns>
        public static SortedList<string, ClientToServerData> GetDatasFromCacheDisconnectXml()
        {
            // Reads the fixed file DataXml\CacheDisconnect.xml under objDisConnect, without any
            // try. A missing file, bad XML or a duplicate id throws straight to the caller.
            SortedList<string, ClientToServerData> sqlData = new SortedList<string, ClientToServerData>();
            lock (objDisConnect)
            {
                XmlDocument xmlDoc = new XmlDocument();

                string path = BaseInfo.BasePath + "DataXml\\" + cacheDisconnectXml;
                xmlDoc.Load(path);

                XmlNodeList nodeList = xmlDoc.GetElementsByTagName(xmlNode);
                foreach (XmlNode node in nodeList)
                {
                    XmlAttribute keyAtri = node.Attributes[xmlNodeAtrrID];

                    XmlAttribute valueAtri = node.Attributes[xmlNodeAttrDataObj];
                    XmlAttribute dbNameAtri = node.Attributes[disConnectDataBaseName];
                    if (valueAtri != null)
                    {
                        object unserValue = SerializableOperate.DeserializeBinary(node.Attributes[xmlNodeAttrDataObj].Value);
                        if (unserValue is ClientToServerData)
                        {
                            ClientToServerData value = unserValue as ClientToServerData;
                            sqlData.Add(keyAtri.Value, value);
                        }
                    }
                }
            }
            return sqlData;
        }

        #endregion

        #region 错误xml稳定中方法
        #region temp
        /// <summary>
        /// 通过ID和类型获取error节点中的Node
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dataBaseType"></param>
        /// <returns></returns>
        public static SqlXMLReadData GetNodeFromErrorSqlXml(string id, int dataBaseType)
        {
            // Looks up one record by id in DataXml\ErrorData.xml. If that throws, it retries in
            // Backup.ErrorData.xml, which is read as a binary-serialized XML string. A record that
            // is not found gives an empty SqlXMLReadData, not null.
            SqlXMLReadData sqlXmlData = null;
            try
            {
                lock (objError)
                {
                    XmlNode node = GetNodeFromXML(id, errorDataXml);
                    sqlXmlData = GetSqlXMLReadData(node, dataBaseType, false);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());
                lock (objError)
                {
                    XmlNode node = GetNodeFromXMLNew(id, backupFilePrefixName + errorDataXml);
                    sqlXmlData = GetSqlXMLReadData(node, dataBaseType, false);
                }
            }
            return sqlXmlData;
        }
        #endregion
        #region 稳定
        /// <summary>
        /// 按文件名称获取每一条错误sql语句记录
        /// 此接口通过调整极小写磁盘IO 优化程序性能 
        /// </summary>
        /// <param name="dataBaseType"></param>
        /// <returns></returns>
        public static List<SqlXMLReadData> GetErrorSqlListFinal(int dataBaseType,string fileName)
        {
            // fileName is a full path and is only used for the existence check. The nodes are read
            // from DataXml\CacheError\<bare name>, whatever folder fileName points at. A missing
            // file or a read failure gives an empty list.
            List<SqlXMLReadData> dbList = new List<SqlXMLReadData>();

            string folderPath = BaseInfo.BasePath + "DataXml\\"+errorDataFoldName ;

                if (File.Exists(fileName))
                {
                    try
                    {
                        // Every Data node becomes one SqlXMLReadData. Error nodes carry
                        // lastExcuteTime, so isDisConn is false here.
                        XmlNodeList nodeList = GetErrorSqlXmlList(Path.GetFileName(fileName), "DataXml\\" + errorDataFoldName);
                        foreach (XmlNode node in nodeList)
                        {
                            SqlXMLReadData sqlXmlData = GetSqlXMLReadData(node, dataBaseType, false);
                            dbList.Add(sqlXmlData);
                        }
                        return dbList;
                    }
                    catch (Exception ex)
                    {
                        Util.PrintBug(ex);
                    }
                }

            return new List<SqlXMLReadData>();
        }
        /// <summary>
        /// 按文件名称获取每一条错误sql语句记录
        /// </summary>
        /// <param name="dataBaseType"></param>
        /// <returns></returns>
        public static List<SqlXMLReadData> GetErrorSqlListNew(int dataBaseType)
        {
            // Returns the records of only one file: the newest *ErrorData.xml that reads without
            // an exception. A failing file is printed and the next older one is tried.
            List<SqlXMLReadData> dbList = new List<SqlXMLReadData>();

            string folderPath = BaseInfo.BasePath + xmlFoldName;
            DirectoryInfo dirs = new DirectoryInfo(folderPath);

            FileInfo[] fileInfos = dirs.GetFiles("*" + errorDataXml);
            fileInfos = fileInfos.OrderByDescending(GetLastWriteTime).ToArray();
            foreach (FileInfo fileInfo in fileInfos)
            {
                try
                {
                    XmlNodeList nodeList = GetErrorSqlXmlList(fileInfo.Name, xmlFoldName);
                    foreach (XmlNode node in nodeList)
                    {
                        SqlXMLReadData sqlXmlData = GetSqlXMLReadData(node, dataBaseType, false);
                        dbList.Add(sqlXmlData);
                    }
                }
                catch (Exception ex)
                {
                    Util.PrintBug(ex);
                    continue;
                }
                // Stops after the first file that read without an exception, even if that file had
                // no records.
                break;
            }

            return dbList;
        }


        /// <summary>
        /// 从error节点中获取每一种类型数据集合
        /// </summary>
        /// <param name="dataBaseType"></param>
        /// <returns></returns>
        [Obsolete("该方法已过时，禁止使用！",true)]
        public static List<SqlXMLReadData> GetErrorSqlList(int dataBaseType)
        {
            List<SqlXMLReadData> dbList = new List<SqlXMLReadData>();
            XmlNodeList nodeList = GetErrorSqlXmlList(errorDataXml, xmlFoldName);
            foreach (XmlNode node in nodeList)
            {
                SqlXMLReadData sqlXmlData = GetSqlXMLReadData(node, dataBaseType, false);
                dbList.Add(sqlXmlData);
            }
            return dbList;
        }
        #endregion
        #endregion
        #region 数据库断开xml稳定方法
        /// <summary>
        /// 从数据库断开的xml中通过ID和类型获取node中数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dataBaseType"></param>
        /// <returns></returns>
        public static SqlXMLReadData GetNodeFromDisConnectXml(string id, int dataBaseType)
        {
            // Looks up one id in DataXml\CacheDisconnect.xml under objDisConFoldDatas. If that
            // throws, it retries the same name as a binary-serialized XML string, and an exception
            // from the retry is not caught here.
            SqlXMLReadData sqlXmlData = null;
            lock (objDisConFoldDatas)
            {
                try
                {
                    //xml节点              
                    XmlNode node = GetNodeFromXML(id, cacheDisconnectXml);
                    sqlXmlData = GetSqlXMLReadData(node, dataBaseType, true);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message + ex.StackTrace);
                    XmlNode node = GetNodeFromXMLNew(id, cacheDisconnectXml);
                    sqlXmlData = GetSqlXMLReadData(node, dataBaseType, true);
                }
            }
            return sqlXmlData;
        }
        /// <summary>
        /// 从数据库断开的xml文件中的所有数据对象
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static List<SqlXMLReadData> GetDisConnectList(int dbType,string path)
        {
            // path is a full path. All Data nodes are converted with isDisConn set to true, so
            // each LastExcuteTime is the current time.
            List<SqlXMLReadData> dbList = new List<SqlXMLReadData>();
            lock (objDisConFoldDatas)
            {
                try
                {
                    XMLHelper xmlHelper = new XMLHelper();
                    xmlHelper.XmlPath = path;
                    //xml节点
                    XmlNodeList nodeList = xmlHelper.GetXmlNodes(xmlNode);
                    foreach (XmlNode node in nodeList)
                    {
                        SqlXMLReadData sqlXmlData = GetSqlXMLReadData(node, dbType, true);
                        dbList.Add(sqlXmlData);
                    }
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
            return dbList;
        }
        #endregion

        #region 公共获取方法
        /// <summary>
        /// 通过解码序列化对象，重新赋值对象属性，构成需要返回的对象
        /// </summary>
        /// <param name="node">xml节点</param>
        /// <param name="dataBaseType">数据库类型</param>
        /// <param name="isDisConn">从断开xml文件获取数据</param>
        /// <returns></returns>
        private static SqlXMLReadData GetSqlXMLReadData(XmlNode node, int dataBaseType, bool isDisConn)
        {
            // A null node gives a default SqlXMLReadData with nothing filled in. Otherwise the
            // payload is classified in a fixed order: a non-empty single SQL string first, then a
            // non-empty list of statements, then a DataTable. A payload that fits none of these
            // keeps only time, id and database type.
            SqlXMLReadData sqlXmlData = new SqlXMLReadData();
            if (node != null)
            {
                // Disconnect nodes have no lastExcuteTime attribute, so they get the current time.
                // Other nodes must have one, or reading Value on the null attribute throws.
                string hisExcuteDBTime = DateTime.Now.ToString();
                if (!isDisConn)
                    hisExcuteDBTime = node.Attributes[xmlNodeAtrrLastTime].Value;

                string keyid = node.Attributes[xmlNodeAtrrID].Value;

                // The payload must deserialize to a ClientToServerData. Any other type leaves the
                // object with defaults, and the id attribute is not even parsed.
                object unserValue = SerializableOperate.DeserializeBinary(node.Attributes[xmlNodeAttrDataObj].Value);
                if (unserValue is ClientToServerData)
                {
                    sqlXmlData.LastExcuteTime = DateTime.Parse(hisExcuteDBTime);
                    // The id attribute must be a decimal ulong, for example "7". Text fails to
                    // parse and throws to the caller.
                    sqlXmlData.ServerDataId = ulong.Parse(keyid);
                    sqlXmlData.DataBaseType = dataBaseType;

                    ClientToServerData value = unserValue as ClientToServerData;
                    // A record with a single SQL string is treated as single even if it also
                    // carries a list or a table.
                    if (!string.IsNullOrEmpty(value.SqlStringSingle))//单条sql语句
                    {
                        sqlXmlData.SqlSingleDataInfo = new SqlSingleData();
                        sqlXmlData.SqlSingleDataInfo.DataBaseName = value.DataBaseName;
                        sqlXmlData.SqlSingleDataInfo.IsSync = value.IsSync;
                        sqlXmlData.SqlSingleDataInfo.SqlPriority = value.SqlPriority;
                        sqlXmlData.SqlSingleDataInfo.SqlStringSingle = value.SqlStringSingle;
                        sqlXmlData.SqlTypeInfo = SqlDataType.SingleData;
                    }
                    else if (value.ListSqlSingleData != null && value.ListSqlSingleData.Count > 0)//whe和ht处理的语句，事务 包括批量和套用
                    {
                        sqlXmlData.SqlArrayDataInfo = new SqlArrayData();
                        sqlXmlData.SqlArrayDataInfo.IsTransaction = value.IsTransaction;
                        sqlXmlData.SqlTypeInfo = SqlDataType.ArrayData;

                        List<SqlSingleData> tempList = new List<SqlSingleData>();
                        // Each statement is copied field by field (SQL, database name, sync flag,
                        // priority) into a new SqlSingleData, so the result does not share list
                        // items with the deserialized payload.
                        for (int i = 0; i < value.ListSqlSingleData.Count; i++)
                        {
                            SqlSingleData singleData = new SqlSingleData();
                            singleData.SqlStringSingle = value.ListSqlSingleData[i].SqlStringSingle;
                            singleData.DataBaseName = value.ListSqlSingleData[i].DataBaseName;
                            singleData.IsSync = value.ListSqlSingleData[i].IsSync;
                            singleData.SqlPriority = value.ListSqlSingleData[i].SqlPriority;
                            tempList.Add(singleData);
                        }

                        sqlXmlData.SqlArrayDataInfo.ListSqlSingleData = tempList;//ht,whe批量数据
                        sqlXmlData.SqlArrayDataInfo.DataBaseName = value.DataBaseName;
                    }
                    else if (value.SyncTableData != null)//针对state操作生成的dataTable数据集
                    {
                        // The table object is assigned by reference, not copied.
                        sqlXmlData.DataTableDataInfo = new DataTableData();
                        sqlXmlData.DataTableDataInfo.DataBaseName = value.DataBaseName;
                        sqlXmlData.DataTableDataInfo.IsSync = value.IsSync;
                        sqlXmlData.DataTableDataInfo.SqlPriority = value.SqlPriority;
                        sqlXmlData.DataTableDataInfo.SyncTableData = value.SyncTableData;
                        sqlXmlData.SqlTypeInfo = SqlDataType.DataTableData;

                    }
                }
            }
            return sqlXmlData;
        }
        #endregion
        #region 历史xml稳定方法
        /// <summary>
        /// 通过文件名通过id转化为相关序列化对象
        /// </summary>
        /// <param name="idValue">id</param>
        /// <param name="xmlName">文件名</param>
        /// <returns></returns>
        private static XmlNode GetNodeFromXMLNew(string idValue, string xmlName)
        {
            // Like GetNodeFromXML, but when XMLHelper leaves Doc null it reads the file as a
            // binary-serialized string and parses that as XML. A missing id gives null.
            XmlNode nodeXml = null;
            try
            {
                XMLHelper xmlHelper = new XMLHelper(xmlName, xmlFoldName);
                //加载xml的document
				if(xmlHelper.Doc==null)
				{
					xmlHelper.Doc = new XmlDocument();
					xmlHelper.Doc.LoadXml(FileHelper.LoadBinaryFile<string>(xmlHelper.XmlPath));
				}
                 
                // Returns the first Data node whose id attribute equals idValue exactly, so "007"
                // does not match a stored "7".
                nodeXml = xmlHelper.GetXmlNode(xmlNode, xmlNodeAtrrID, idValue);
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return nodeXml;
        }

        /// <summary>
        /// 通过文件名通过id转化为相关序列化对象(旧接口)
        /// </summary>
        /// <param name="idValue">id</param>
        /// <param name="xmlName">文件名</param>
        /// <returns></returns>
        private static XmlNode GetNodeFromXML(string idValue, string xmlName)
        {
            // Looks in DataXml\<xmlName> and returns the Data node with this id, or null when none
            // matches.
            XmlNode nodeXml = null;
            try
            {
                XMLHelper xmlHelper = new XMLHelper(xmlName, xmlFoldName);
                nodeXml = xmlHelper.GetXmlNode(xmlNode, xmlNodeAtrrID, idValue);
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
            return nodeXml;
        }
        /// <summary>
        /// 错误历史xml中找到每一条错误sql的节点
        /// </summary>
        /// <returns></returns>
        private static XmlNodeList GetErrorSqlXmlList(string xmlName,string xmlFoldName)
        {
            // Returns all Data nodes of <xmlFoldName>\<xmlName> under objError. A null result is
            // turned into an exception, so it goes through the same catch and
            // Util.ThrowErrorMessag path as a read error.
            XmlNodeList nodeList = null;
            try
            {
                lock (objError)
                {
                    XMLHelper xmlHelper = new XMLHelper(xmlName, xmlFoldName);

                    nodeList = xmlHelper.GetXmlNodes(xmlNode);

                    if (nodeList == null)
                    {
                        throw new Exception();
                    }
                    return nodeList;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message + "-" + ex.StackTrace.ToString());

                Util.ThrowErrorMessag(ex);
            }
            return nodeList;
        }
        #endregion
        #region 数据库断开xml 暂时弃用
        #region 数据库断开xml接口方法

        /// <summary>
        /// 更改cache.xml文件中的具体节点属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="clientData"></param>
        public static void UpdateErrorDataXml(string id, ClientToServerData clientData)
        {
            // NewErrorDataXml advances the error slot, so the updated document is saved into the
            // next slot file rather than back into the file it was read from.
            string path = XMLHelper.GetPath(xmlFoldName, NewErrorDataXml);
            UpdateNode(xmlNode, xmlNodeAtrrID, id, path, clientData);
        }

        /// <summary>
        /// 更新错误缓存文件中某个节点的执行次数、时间和value
        /// </summary>
        /// <param name="currentNodeName"></param>
        /// <param name="atrributeName"></param>
        /// <param name="atrributeValue"></param>
        /// <param name="path"></param>
        /// <param name="clientData"></param>
        /// <returns></returns>
        private static bool UpdateNode(string currentNodeName, string atrributeName, string atrributeValue, string path, ClientToServerData clientData)
        {
            // Takes the newest *ErrorData.xml file that loads, finds the first node whose
            // upper-cased attribute equals atrributeValue, and updates it in memory. The document
            // is then saved to path even when no node matched. Both return statements give true.
            string sqlStr = "";
            lock (objError)
            {
                try
                {
                    string folderPath = BaseInfo.BasePath + xmlFoldName;
                    DirectoryInfo dirs = new DirectoryInfo(folderPath);
                    FileInfo[] files = dirs.GetFiles("*" + errorDataXml);
                    files = files.OrderByDescending(GetLastWriteTime).ToArray();
                    foreach (FileInfo file in files)
                    {
                        try
                        {
                            XMLHelper xmlHelper = new XMLHelper(file.Name, xmlFoldName);
                            XmlNodeList nodes = xmlHelper.GetXmlNodes(currentNodeName);
                            foreach (XmlNode fnode in nodes)
                            {
                                XmlElement node = (XmlElement)fnode;
                                // Only the attribute side is upper-cased. Numeric ids are
                                // unchanged by that, so matching is an exact comparison in
                                // practice.
                                if (node.GetAttribute(atrributeName).ToUpper() == atrributeValue)
                                {
                                    // A stored excuteCount of "1" becomes "2". The execution time
                                    // is reset to now, and the payload is replaced only when new
                                    // data is given.
                                    ulong temp = ulong.Parse(node.GetAttribute(xmlNodeAtrrExcuteCount));
                                    node.Attributes[xmlNodeAtrrExcuteCount].Value = (++temp).ToString();
                                    node.Attributes[xmlNodeAtrrLastTime].Value = DateTime.Now.ToString();

                                    if (clientData != null)
                                    {
                                        sqlStr = SerializableOperate.SerializeBinary(clientData);//序列化
                                        node.Attributes[xmlNodeAttrDataObj].Value = sqlStr;
                                    }
                                    break;
                                }
                            }
                            // The save target is path, not the file that was loaded, so the loaded
                            // file keeps its earlier state.
                            xmlHelper.Doc.Save(path);
                            break;
                        }
                        catch (Exception ex)
                        {
                            Util.PrintBug(ex);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                }
            }
            return true;
        }

        /// <summary>
        /// 对数据库断开xml文件的具体value更新
        /// </summary>
        /// <param name="id"></param>
        /// <param name="clientData"></param>
        public static void UpdateDisConnectFoldXmlValue(string id, ClientToServerData clientData,string path)
        {
            // Replaces the payload of the node with this id in the disconnect file at the full
            // path and saves it back to the same path.
            UpdateNodeValue(xmlNode, xmlNodeAtrrID, id, path, clientData);
        }

        /// <summary>
        /// 更新某个节点value
        /// </summary>
        /// <param name="currentNodeName"></param>
        /// <param name="atrributeName"></param>
        /// <param name="atrributeValue"></param>
        /// <param name="path"></param>
        /// <param name="clientData"></param>
        /// <returns></returns>
        private static bool UpdateNodeValue(string currentNodeName, string atrributeName, string atrributeValue, string path, ClientToServerData clientData)
        {
            // Unlike UpdateNode, it changes only the payload: no execution count or time is
            // touched. The file is saved back even when no node matched or clientData is null.
            lock (objDisConFoldDatas)
            {
                try
                {
                    XMLHelper xmlHelper = new XMLHelper();
                    xmlHelper.XmlPath = path;
                    XmlNodeList nodes = xmlHelper.GetXmlNodes(currentNodeName);
                    foreach (XmlNode fnode in nodes)
                    {
                        XmlElement node = (XmlElement)fnode;
                        if (node.GetAttribute(atrributeName).ToUpper() == atrributeValue)
                        {
                            if (clientData != null)
                            {
                                string sqlStr = SerializableOperate.SerializeBinary(clientData);//序列化
                                node.Attributes[xmlNodeAttrDataObj].Value = sqlStr;
                            }
                            break;
                        }
                    }
                    xmlHelper.Doc.Save(path);
                    return true;
                }
                catch (Exception ex)
                {
                    Util.ThrowErrorMessag(ex);
                    // An exception also yields true, so callers cannot tell a failed update from a
                    // successful one by the return value.
                    return true;
                }
            }
        }
        #endregion

        #endregion



        #region 更改统计数

        #region 总数文件和失败成功已弃用
        /// <summary>
        /// 更新总数
        /// </summary>
        /// <param name="totalCount"></param>
        public static void UpdateTotalCount(string totalCount)
        {
            // Writes the value into the next total-count slot. GetTotalCount reads whichever slot
            // has the newest LastWriteTime and falls back to older slots when that one is empty or
            // unparsable, so up to five recent values are kept.
            UpdateTxtCountCommonSafe(totalCount, objtotalCount, NewTotalCountTxt);
        }
        /// <summary>
        /// 更新错误数
        /// </summary>
        /// <param name="totalCount"></param>
        public static void UpdateErrorCount(string totalCount)
        {
            UpdateTxtCountCommonSafe(totalCount, objErrorCount, NewErrorCountTxt);
        }
        /// <summary>
        /// 更新成功数
        /// </summary>
        /// <param name="count"></param>
        public static void UpdateSuccesCount(string count)
        {
            UpdateTxtCountCommonSafe(count, objSuccessCount, NewSuccessCountTxt);
        }
        #endregion

        /// <summary>
        /// 更新非成功数
        /// </summary>
        /// <param name="count"></param>
        public static void UpdateNoSuccesCount(string count)
        {
            UpdateTxtCountCommonSafe(count, objNoSuccessCount, NewNoSuccessCountTxt);
        }

        /// <summary>
        /// Only the first name is used, and an empty array writes nothing. The slot has already
        /// advanced at the call site, because NewXxxCountTxt is evaluated before this method runs.
        /// </summary>
        private static void UpdateTxtCountCommonSafe(string totalCount, object lockobj, params string[] txt)
        {
            if (txt.Length > 0)
            {
                UpdateTxtCountCommon(totalCount, lockobj, txt[0]);
            }
        }

        /// <summary>
        /// 更新总的记录数
        /// </summary>
        /// <param name="totalCount">总数</param>
        /// <param name="lockobj">文件锁</param>
        /// <param name="txt">总数文件名</param>
        private static void UpdateTxtCountCommon(string totalCount, object lockobj, string txt)
        {
            try
            {
                // DataTxt\<slot name> under BaseInfo.BasePath, the folder that GetCountCommonSafe
                // lists.
                string fileInfoTxt = BaseInfo.BasePath + txtFoldName + "\\" + txt;
                lock (lockobj)
                {
                    // FileMode.Create replaces the file's contents with the new value, so each
                    // slot holds only the most recent number written to it.
                    LogHelper.WriteContent(fileInfoTxt, totalCount, FileMode.Create);
                }
            }
            catch (Exception ex)
            {
                Util.ThrowErrorMessag(ex);
            }
        }
        #endregion

    }
}
