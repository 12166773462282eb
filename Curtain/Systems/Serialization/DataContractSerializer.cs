/*
 * Wraps the framework DataContractSerializer to turn objects into bytes, strings or stream content
 * and back. String and byte overloads convert through ConvertHelper and a MemoryStream, then hand
 * off to the stream overloads, which create the framework serializer on each call. Serialization
 * keys the serializer on the object's runtime type plus optional knownTypes, while deserialization
 * keys it on T alone. Null input short-circuits: serializing null yields null or writes nothing,
 * and deserializing null or empty input yields default(T).
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Curtain.Helpers;

namespace Curtain.Systems.Serialization
{
    /// <summary>
    /// 序列化 - 数据契约序列化工具类
    /// </summary>
    /// <remarks>
    /// Using System.Runtime.Serialization;
    /// </remarks>
    public static class DataContractSerializer
    {
        #region ==序列化==

        #region ==序列化指定对象==

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="value">指定对象</param>
        /// <param name="knownTypes">额外类型列表</param>
        /// <returns>序列化内容字符串</returns>
        public static string SerializeString(Object value, List<Type> knownTypes = null)
        {
            return ConvertHelper.ToString(Serialize(value, knownTypes));
        }

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="value">指定对象</param>
        /// <param name="knownTypes">额外类型列表</param>
        /// <returns>指定对象的序列化内容数组</returns>
        public static Byte[] Serialize(Object value, List<Type> knownTypes = null)
        {
            // Returning null here means SerializeString passes null on to ConvertHelper.ToString.
            if (value == null) return null;

            using (MemoryStream stream = new MemoryStream())
            {
                Serialize(stream, value, knownTypes);
                // ToArray copies the whole buffer whatever the stream position, so the result is
                // exactly what WriteObject wrote.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 序列化指定对象
        /// </summary>
        /// <param name="stream">数据流</param>
        /// <param name="value">指定对象</param>
        /// <param name="knownTypes">额外类型列表</param>
        public static void Serialize(Stream stream, Object value, List<Type> knownTypes = null)
        {
            // A null value or stream is ignored silently rather than reported.
            if (value == null || stream == null) return;

            try
            {
                // knownTypes lists additional types the serializer may meet, such as subclasses
                // stored in base-typed members, and null adds none beyond those it infers.
                System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(value.GetType(), knownTypes);
                serializer.WriteObject(stream, value);
            }
            catch (Exception ex)
            {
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
            return Deserialize<T>(ConvertHelper.ToBytes(data));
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
                System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
                // ReadObject reads from the stream's current position, and the cast throws
                // InvalidCastException if the root object is not a T.
                return (T)serializer.ReadObject(stream);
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
