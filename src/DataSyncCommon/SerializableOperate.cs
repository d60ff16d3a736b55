/*
 * Turns a serializable object graph into a Base64 string with BinaryFormatter and back, so a whole
 * object fits in an xml attribute. The two methods are used as a pair.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DataSyncCommon
{
    /// <summary>
    /// 对象与字符串之间的二进制序列化，结果为Base64，可存入xml属性
    /// </summary>
    public class SerializableOperate
    {
        /// <summary>
        /// 二进制序列化对象，返回Base64字符串
        /// </summary>
        /// <param name="obj">可序列化对象</param>
        /// <returns>Base64字符串</returns>
        public static string SerializeBinary(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                // ToArray copies the written bytes out before the stream is disposed.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// 由SerializeBinary得到的Base64字符串还原对象
        /// </summary>
        /// <param name="str">Base64字符串</param>
        /// <returns>还原的对象</returns>
        public static object DeserializeBinary(string str)
        {
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Returns object, which callers cast to the type that was written. A string that
                // isn't Base64 throws FormatException.
                return bf.Deserialize(ms);
            }
        }
    }
}
