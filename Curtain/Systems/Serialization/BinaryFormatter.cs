/*
 * Serializes objects to bytes, streams or Base64 text and back, using one shared instance of the
 * framework's BinaryFormatter. The byte overloads wrap a MemoryStream and call the stream
 * overloads, and the string overloads add a Base64 step through ConvertHelper on top of the byte
 * overloads. Null inputs return early instead of throwing: a null object gives null bytes or
 * writes nothing, and null or empty data gives default(T).
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Curtain.Helpers;

namespace Curtain.Systems.Serialization
{
    /// <summary>
    /// 序列化 - 二进制序列化工具类
    /// </summary>
    /// <remarks>
    /// Using System.Runtime.Serialization.Formatters.Binary;
    /// </remarks>
    public static class BinaryFormatter
    {
        /// <summary>
        /// Created once and reused by every serialize and deserialize call in this class.
        /// </summary>
        private static readonly System.Runtime.Serialization.Formatters.Binary.BinaryFormatter _formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        #region ==序列化==

        #region ==序列化指定对象==

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="value">指定对象</param>
        /// <returns>序列化内容字符串</returns>
        public static string SerializeString(Object value)
        {
            return ConvertHelper.ToBase64(Serialize(value));
        }

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="value">指定对象</param>
        /// <returns>指定对象的序列化内容数组</returns>
        public static Byte[] Serialize(Object value)
        {
            if (value == null) return null;

            using (MemoryStream stream = new MemoryStream())
            {
                Serialize(stream, value);
                // ToArray copies only the bytes that were written, not the stream's spare buffer
                // capacity.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="stream">数据流</param>
        /// <param name="value">指定对象</param>
        public static void Serialize(Stream stream, Object value)
        {
            // Returns without writing or throwing when either argument is null.
            if (value == null || stream == null) return;

            try
            {
                _formatter.Serialize(stream, value);
            }
            catch (Exception ex)
            {
                // Serialization errors, such as a SerializationException for a type not marked
                // serializable, reach the caller.
                throw ex;
            }
        }
        #endregion
        #endregion

        #region ==反序列化==

        #region ==反序列化对象==

        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T">反序列化指定类型</typeparam>
        /// <param name="data">序列化内容字符串</param>
        /// <returns>反序列化指定类型对象</returns>
        public static T Deserialize<T>(string data)
        {
            return Deserialize<T>(ConvertHelper.ToBytesFromBase64(data));
        }

        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T">反序列化指定类型</typeparam>
        /// <param name="bytes">序列化内容数组</param>
        /// <returns>反序列化指定类型对象</returns>
        public static T Deserialize<T>(byte[] bytes)
        {
            // default(T) is null for reference types and the zero value for value types.
            if (bytes == null || bytes.Length == 0) return default(T);

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                // The stream starts at position 0 over the given bytes and is disposed once the
                // object is read.
                return Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T">反序列化指定类型</typeparam>
        /// <param name="stream">数据流</param>
        /// <returns>反序列化指定类型对象</returns>
        public static T Deserialize<T>(Stream stream)
        {
            if (stream == null) return default(T);

            try
            {
                // Reads one object graph from the stream's current position; the cast throws
                // InvalidCastException when the root object is not a T.
                return (T)_formatter.Deserialize(stream);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #endregion
    }
}
