using System;
using System.Collections.Generic;
using System.Linq;

namespace Curtain.Helpers
{
    /// <summary>
    /// 数组辅助类
    /// </summary>
    public static class ArrayHelper
    {
        /// <summary>
        /// 数组为空(null或无元素)。
        /// </summary>
        public static bool IsNullOrEmpty<T>(T[] values)
        {
            return values == null || values.Length == 0;
        }

        /// <summary>
        /// 集合为空(null或无元素)。
        /// </summary>
        public static bool IsNullOrEmpty<T>(List<T> values)
        {
            return values == null || values.Count == 0;
        }

        /// <summary>
        /// 字典为空(null或无元素)。
        /// </summary>
        public static bool IsNullOrEmpty<K, V>(Dictionary<K, V> values)
        {
            return values == null || values.Count == 0;
        }

        /// <summary>
        /// 字典转数组[Key]，从第index项开始。
        /// </summary>
        public static TKey[] ToKeyArray<TKey, TValue>(Dictionary<TKey, TValue> dictionary, int index = 0)
        {
            return dictionary == null ? new TKey[0] : dictionary.Keys.Skip(index).ToArray();
        }

        /// <summary>
        /// 字典转数组[Value]，从第index项开始。
        /// </summary>
        public static TValue[] ToValueArray<TKey, TValue>(Dictionary<TKey, TValue> dictionary, int index = 0)
        {
            return dictionary == null ? new TValue[0] : dictionary.Values.Skip(index).ToArray();
        }

        /// <summary>
        /// 将字符串类型转为字符串类型的数组。
        /// </summary>
        /// <param name="value">待指定符号分隔的字符串。</param>
        /// <param name="separator">分隔符。</param>
        /// <param name="trimSpace">是否删除每个元素前后的空格。</param>
        public static string[] ToArray(string value, char separator = ',', bool trimSpace = false)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new string[0];
            }
            string[] values = value.Split(separator);
            return trimSpace ? values.Select(v => v.Trim()).ToArray() : values;
        }

        /// <summary>
        /// 将字符串类型转为指定类型的数组。
        /// </summary>
        /// <typeparam name="T">指定数组类型。</typeparam>
        /// <param name="value">待指定符号分隔的字符串。</param>
        /// <param name="separator">分隔符。</param>
        /// <param name="trimSpace">是否删除每个元素前后的空格。</param>
        public static T[] ToArray<T>(string value, char separator = ',', bool trimSpace = false)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return ToArray(value, separator, trimSpace).Select(v => (T)Convert.ChangeType(v, type)).ToArray();
        }
    }
}
