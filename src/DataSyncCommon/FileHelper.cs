using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DataSyncCommon
{
    /// <summary>
    /// 文件操作公共方法
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 读取二进制序列化文件
        /// </summary>
        /// <typeparam name="T">文件中对象的类型</typeparam>
        /// <param name="path">文件路径</param>
        /// <returns>反序列化的对象</returns>
        public static T LoadBinaryFile<T>(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter bf = new BinaryFormatter();
                return (T)bf.Deserialize(fs);
            }
        }

        /// <summary>
        /// 把对象二进制序列化保存到文件，已有文件被替换
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="obj">可序列化对象</param>
        public static void SaveBinaryFile(string path, object obj)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, obj);
            }
        }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>字节数</returns>
        public long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        /// <summary>
        /// 重命名（移动）文件
        /// </summary>
        /// <param name="oldPath">原路径</param>
        /// <param name="newPath">新路径</param>
        public void RenameFile(string oldPath, string newPath)
        {
            File.Move(oldPath, newPath);
        }

        /// <summary>
        /// 以二进制形式保存xml文本的备份，可用LoadBinaryFile&lt;string&gt;读回
        /// </summary>
        /// <param name="content">xml文本</param>
        /// <param name="path">备份文件路径</param>
        public void BackUpFileNew(string content, string path)
        {
            SaveBinaryFile(path, content);
        }
    }
}
