/*
 * Converts objects to and from XML with the framework XmlSerializer, offering string, byte and
 * stream forms that end in the two stream methods. Writing builds a serializer for the value's
 * runtime type and reading builds one for T, so the stored root element must match what T expects.
 * A null value or stream is skipped on write, and null or empty input returns default(T) on read.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Curtain.Helpers;

namespace Curtain.Systems.Serialization
{
    /// <summary>
    /// 序列化 - Xml 序列化工具类
    /// </summary>
    /// <remarks>
    /// Using System.Xml.Serialization;
    /// </remarks>
    public static class XmlSerializer
    {
        #region ==序列化指定对象==

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="value">指定对象</param>
        /// <returns>序列化内容字符串</returns>
        public static string SerializeString(Object value)
        {
            // Text goes through ConvertHelper.ToString here and ConvertHelper.ToBytes in
            // Deserialize, so both directions must use that pair for a round trip.
            return ConvertHelper.ToString(Serialize(value));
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
            if (value == null || stream == null) return;

            try
            {
                // XmlSerializer needs a public type with a parameterless constructor and writes
                // only public fields and properties, and other types throw
                // InvalidOperationException.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(value.GetType());
                serializer.Serialize(stream, value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region ==反序列化对象==

        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T">反序列化指定类型</typeparam>
        /// <param name="xml">序列化内容字符串</param>
        /// <returns>反序列化指定类型对象</returns>
        public static T Deserialize<T>(string xml)
        {
            return Deserialize<T>(ConvertHelper.ToBytes(xml));
        }

        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T">反序列化指定类型</typeparam>
        /// <param name="bytes">序列化内容数组</param>
        /// <returns>反序列化指定类型对象</returns>
        public static T Deserialize<T>(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return default(T);

            // Wrapping the array in a MemoryStream lets the byte and string overloads share the
            // stream logic.
            using (MemoryStream stream = new MemoryStream(bytes))
            {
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
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                // Deserialize reads from the stream's current position, and content whose root
                // element does not match T raises InvalidOperationException.
                return (T)serializer.Deserialize(stream);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
