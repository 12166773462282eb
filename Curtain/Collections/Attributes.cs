/*
 * Stores named values of any type and reads them back typed. GetValue<T> and TryGetValue<T> look a
 * key up through the null-tolerant members of KeyValues. They hand the value out only when its
 * runtime type can be assigned to T, and perform no conversion.
 */
using System;
using System.Runtime.Serialization;

namespace Curtain.Collections
{
    [Serializable]
    public class Attributes : KeyValues<string, object>
    {
        public Attributes() { }

        /// <summary>
        /// 反序列化。
        /// </summary>
        protected Attributes(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #region 方法
        #region GetValue
        /// <summary>
        /// 获取指定键的值。
        /// </summary>
        /// <typeparam name="T">指定值的类型。</typeparam>
        /// <param name="key">指定的键。</param>
        /// <returns>指定键的值。</returns>
        public T GetValue<T>(string key)
        {
            // A null key yields default(T) rather than an exception. A missing key reaches the
            // same result because the inherited indexer returns null.
            if (key == null) return default(T);
            object obj = this[key];
            if (obj == null) return default(T);
            Type objType = obj.GetType();
            Type type = typeof(T);
            // Only reference or boxing compatibility counts. A stored int 5 read as long gives 0,
            // since typeof(long).IsAssignableFrom(typeof(int)) is false, while reading it as int
            // or object returns 5.
            return (objType.IsSubclassOf(type) || type.IsAssignableFrom(objType)) ? (T)obj : default(T);
        }
        #endregion

        #region TryGetValue
        /// <summary>
        /// 尝试获取指定键的值，并返回成功与否的状态。
        /// </summary>
        /// <typeparam name="T">指定值的类型。</typeparam>
        /// <param name="key">指定的键。</param>
        /// <param name="value">指定键的值。</param>
        /// <returns>true,获得指定值，false，未获得指定值。</returns>
        public bool TryGetValue<T>(string key, out T value)
        {
            if (key == null)
            {
                value = default(T);
                return false;
            }
            object obj;
            if (base.TryGetValue(key, out obj))
            {
                // A key present with a null value still reports success and hands out default(T).
                // Only an absent key or a type mismatch returns false.
                if (obj == null)
                {
                    value = default(T);
                }
                else
                {
                    Type objType = obj.GetType();
                    Type type = typeof(T);
                    if (objType.IsSubclassOf(type) || type.IsAssignableFrom(objType))
                        value = (T)obj;
                    else
                    {
                        value = default(T);
                        return false;
                    }
                }
                return true;
            }
            else
            {
                value = default(T);
                return false;
            }
        }
        #endregion
        #endregion
    }
}
