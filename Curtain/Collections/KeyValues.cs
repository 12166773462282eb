/*
 * Extends Dictionary so that null keys and absent keys do not throw. The indexer, ContainsKey and
 * TryGetValue hide the base members with new, returning defaults or false, and the string helpers
 * build on them. Because these members are hidden rather than overridden, the lenient behaviour
 * applies only when the object is used through a KeyValues or derived reference. Through a
 * Dictionary reference the base rules, including KeyNotFoundException, apply.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Curtain.Collections
{
    [Serializable]
    public class KeyValues<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public KeyValues() { }

        /// <summary>
        /// 反序列化。
        /// </summary>
        protected KeyValues(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Reads give default(TValue) for a null or absent key. Writes with a null key are dropped
        /// silently; otherwise they add or replace the entry.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                if (key == null) return default(TValue);
                return base.ContainsKey(key) ? base[key] : default(TValue);
            }
            set
            {
                if (key == null) return;
                if (base.ContainsKey(key))
                    base[key] = value;
                else
                    base.Add(key, value);
            }
        }

        #region 方法
        #region GetValue
        /// <summary>
        /// 获取指定键的值。
        /// </summary>
        /// <param name="key">指定的键。</param>
        /// <returns>指定键的值。</returns>
        public TValue GetValue(TKey key)
        {
            return this[key];
        }
        /// <summary>
        /// 获取指定键的字符串值。
        /// </summary>
        /// <param name="key">指定的键。</param>
        /// <returns>指定键的字符串值。</returns>
        public string GetStringValue(TKey key)
        {
            if (key == null) return null;
            // Absent keys are not told apart from stored defaults. With TValue int, a missing key
            // returns 0 and this yields "0" rather than null.
            object obj = this[key];
            if (obj == null) return null;
            return obj.ToString();
        }
        #endregion

        #region ContainsKey
        /// <summary>
        /// 是否含有指定键的值。
        /// </summary>
        /// <param name="key">指定的键。</param>
        /// <returns>true，含有指定键的值，false，无指定键的值。</returns>
        public new bool ContainsKey(TKey key)
        {
            if (key == null) return false;
            return base.ContainsKey(key);
        }
        #endregion

        #region TryGetValue
        /// <summary>
        /// 尝试获取指定键的值，并返回成功与否的状态。
        /// </summary>
        /// <param name="key">指定的键。</param>
        /// <param name="value">指定键的值。</param>
        /// <returns>true,获得指定值，false，未获得指定值。</returns>
        public new bool TryGetValue(TKey key, out TValue value)
        {
            if (key == null)
            {
                value = default(TValue);
                return false;
            }
            // Returns true for a key present with a null value, so callers who must tell a stored
            // null from absence should use this instead of the indexer.
            return base.TryGetValue(key, out value);
        }
        /// <summary>
        /// 尝试获取指定键的字符串值，并返回成功与否的状态。
        /// </summary>
        /// <param name="key">指定的键。</param>
        /// <param name="value">指定键的值。</param>
        /// <returns>true,获得指定值，false，未获得指定值。</returns>
        public bool TryGetStringValue(TKey key, out string value)
        {
            if (key == null)
            {
                value = null;
                return false;
            }
            TValue obj;
            if (TryGetValue(key, out obj))
            {
                // A present key with a null value counts as success with a null string.
                value = (obj == null ? null : obj.ToString());
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("{[");
            IEnumerator enumerator = GetEnumerator();
            enumerator.Reset();
            int i = 0;
            while (enumerator.MoveNext())
            {
                // Inserts a comma before every pair but the first, so two entries give
                // {[{a:1},{b:2}]} and an empty collection gives {[]}.
                if (i++ > 0) builder.Append(",");
                KeyValuePair<TKey, TValue> item = (KeyValuePair<TKey, TValue>)enumerator.Current;
                // A null value prints as nothing after the colon, e.g. {a:}. Pairs appear in the
                // dictionary's enumeration order.
                builder.Append("{" + item.Key.ToString() + ":" + item.Value?.ToString() + "}");
            }
            builder.Append("]}");
            return builder.ToString();
        }
        #endregion
        #endregion
    }
}
