/*
 * Wraps Json.NET with one shared settings object, so every call here uses the same date format and
 * tolerance rules. The two extension methods only forward to FromObject and ToObject.
 */
using Newtonsoft.Json;

namespace Curtain.Framework.Json
{
    /// <summary>
    /// 依赖支持Net.Frtamework.4及以上的 'Json.Net' 程序包。支持匿名类型的序列化与反序列化。
    /// </summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings _jsonSettings;

        static JsonHelper()
        {
            // The settings are built once and reused. Dates are written with up to seven fraction
            // digits and trailing zeros dropped. Unknown JSON members are skipped, and reference
            // loops are left out instead of throwing.
            _jsonSettings = new JsonSerializerSettings
            {
                DateFormatString = "yyyy-MM-dd HH:mm:ss.FFFFFFF",
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }

        /// <summary>
        /// 将指定对象序列化为json字符串
        /// </summary>
        /// <param name="obj">待转换为json的对象</param>
        public static string FromObject(object obj)
        {
            // A null object gives null rather than the JSON text null.
            if (obj == null)
            {
                return null;
            }
            return JsonConvert.SerializeObject(obj, _jsonSettings);
        }
        /// <summary>
        /// 将json字符串反序列化为指定类型对象
        /// </summary>
        /// <typeparam name="T">指定类型。支持匿名类型(如果json基于匿名类型json反序列化)</typeparam>
        /// <param name="json">需要反序列化的json字符串</param>
        public static T ToObject<T>(string json)
        {
            // Null, empty or whitespace-only input returns default(T), such as null for a class or
            // 0 for int, without calling Json.NET.
            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(json, _jsonSettings);
        }

        /// <summary>
        /// 将指定对象序列化为json字符串
        /// </summary>
        /// <param name="value">待转换为json的对象。</param>
        public static string ToJson(this object value)
        {
            return FromObject(value);
        }

        /// <summary>
        /// 将json字符串反序列化为指定类型对象。支持匿名类型，前提是序列化该Json字符串的对象也是基于该匿名类型序列化的。
        /// </summary>
        public static T ToObjectByJson<T>(this string value)
        {
            return ToObject<T>(value);
        }
    }
}
