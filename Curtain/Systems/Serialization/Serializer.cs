/*
 * Converts objects to bytes, streams and strings and back, through one of several format helpers
 * chosen by the static DefaultSerializationType. Unlisted values fall back to the BinaryFormatter
 * helper. Byte and string overloads funnel into the stream overloads, except that the
 * BinaryFormatter setting uses that helper's own string methods instead of ConvertHelper.
 * DataContractJsonSerializer offers the same overload shape around the framework JSON serializer.
 * Null values, null streams and empty byte arrays return null, write nothing or give default(T).
 */
using Curtain.Helpers;
using System;
using System.IO;


namespace Curtain.Systems.Serialization
{
    /// <summary>
    /// DefaultSerializationType is shared process-wide, so data must be read back under the same
    /// setting it was written with.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// 默认的序列化机制
        /// </summary>
        public static SerializationType DefaultSerializationType { get; set; } = SerializationType.BinaryFormatter;

        public static string SerializeString(object value)
        {
            // Pairs with Deserialize<T>(string): both take the BinaryFormatter helper's string
            // path for that setting and the ConvertHelper path otherwise.
            return DefaultSerializationType == SerializationType.BinaryFormatter ? BinaryFormatter.SerializeString(value) : ConvertHelper.ToString(Serialize(value));
        }

        public static byte[] Serialize(object value)
        {
            if (value == null) {
                // Null gives null rather than an empty array.
                return null;
            }
            using (var stream = new MemoryStream()) {
                Serialize(stream, value);
                // ToArray returns the written bytes, taken before the stream is disposed.
                return stream.ToArray();
            }
        }

        public static void Serialize(Stream stream, object value)
        {
            // Nothing is written for a null value or a null stream.
            if (value == null || stream == null) {
                return;
            }
            if (DefaultSerializationType == SerializationType.DataContract) {
                DataContractSerializer.Serialize(stream, value);
            } else if (DefaultSerializationType == SerializationType.DataContractJson) {
                DataContractJsonSerializer.Serialize(stream, value);
            } else if (DefaultSerializationType == SerializationType.Xml) {
                XmlSerializer.Serialize(stream, value);
            } else if (DefaultSerializationType == SerializationType.BinaryFormatter) {
                BinaryFormatter.Serialize(stream, value);
            } else if (DefaultSerializationType == SerializationType.SoapFormatter) {
                SoapFormatter.Serialize(stream, value);
            } else {
                // Unlisted enum values fall back to the BinaryFormatter helper.
                BinaryFormatter.Serialize(stream, value);
            }
        }

        public static T Deserialize<T>(string data)
        {
            // The string goes through the same branch choice as SerializeString, so both must run
            // under the same setting.
            return DefaultSerializationType == SerializationType.BinaryFormatter ? BinaryFormatter.Deserialize<T>(data) : Deserialize<T>(ConvertHelper.ToBytes(data));
        }

        public static T Deserialize<T>(byte[] bytes)
        {
            // Null or empty input gives default(T), such as 0 for int or null for a class.
            if (bytes == null || bytes.Length == 0) {
                return default(T);
            }
            using (var stream = new MemoryStream(bytes)) {
                return Deserialize<T>(stream);
            }
        }

        public static T Deserialize<T>(Stream stream)
        {
            if (stream == null) {
                return default(T);
            }
            if (DefaultSerializationType == SerializationType.DataContract) {
                return DataContractSerializer.Deserialize<T>(stream);
            } else if (DefaultSerializationType == SerializationType.DataContractJson) {
                return DataContractJsonSerializer.Deserialize<T>(stream);
            } else if (DefaultSerializationType == SerializationType.Xml) {
                return XmlSerializer.Deserialize<T>(stream);
            } else if (DefaultSerializationType == SerializationType.BinaryFormatter) {
                return BinaryFormatter.Deserialize<T>(stream);
            } else if (DefaultSerializationType == SerializationType.SoapFormatter) {
                return SoapFormatter.Deserialize<T>(stream);
            } else {
                return BinaryFormatter.Deserialize<T>(stream);
            }
        }
    }

    /// <summary>
    /// 用于Json序列化的辅助类
    /// </summary>
    public static class DataContractJsonSerializer
    {
        /// <summary>
        /// 序列化对象成字符串
        /// </summary>
        public static string SerializeString(object value)
        {
            return ConvertHelper.ToString(Serialize(value));
        }

        /// <summary>
        /// 序列化对象成字节集合
        /// </summary>
        public static byte[] Serialize(object value)
        {
            if (value == null) {
                return null;
            }
            using (var stream = new MemoryStream()) {
                Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 序列化对象成数据流
        /// </summary>
        public static void Serialize(Stream stream, object value)
        {
            if (value == null || stream == null) {
                return;
            }
            try {
                // Uses the runtime type of value, so a derived object is written with its own
                // contract, while Deserialize reads with typeof(T).
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(value.GetType());
                serializer.WriteObject(stream, value);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 反序列化字符串为指定的对象
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            // The text is turned back into bytes with ConvertHelper.ToBytes, the counterpart of
            // the ToString call in SerializeString.
            return Deserialize<T>(ConvertHelper.ToBytes(json));
        }

        /// <summary>
        /// 反序列化字节集合为指定的对象
        /// </summary>
        public static T Deserialize<T>(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) {
                return default(T);
            }
            using (var stream = new MemoryStream(bytes)) {
                return Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// 反序列化数据流为指定对象
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            if (stream == null) {
                return default(T);
            }
            try {
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                // ReadObject returns object, and the cast throws if the result isn't a T.
                return (T)serializer.ReadObject(stream);
            } catch (Exception ex) {
                throw ex;
            }
        }
    }
}
