/*
 * Specializes the section map to string sections, string keys and object values. It adds typed
 * reads that hand a value out only when its runtime type is assignable to T.
 */
using System;

namespace Curtain.Collections
{
    /// <summary>
    /// 配置集合
    /// </summary>
    [Serializable]
    public class Settings : SectionKeyValues<string, string, object>
    {
        #region 方法
        #region GetValue
        /// <summary>
        /// 获取指定段落与键下的键值。
        /// </summary>
        /// <typeparam name="T">指定值的类型。</typeparam>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <returns>指定段落与键下的键值。</returns>
        public T GetValue<T>(string section, string key)
        {
            // A null section or key gives default(T), and the two-key indexer also returns null
            // for a missing section or key.
            if (section == null || key == null) return default(T);
            object obj = this[section, key];
            if (obj == null) return default(T);
            Type objType = obj.GetType();
            Type type = typeof(T);
            // No conversion is done. A value stored as the string "42" read with GetValue<int>
            // returns 0, while GetValue<string> returns "42".
            return (objType.IsSubclassOf(type) || type.IsAssignableFrom(objType)) ? (T)obj : default(T);
        }
        #endregion

        #region TryGetValue
        /// <summary>
        /// 尝试获取指定段落与键下的键值，并返回成功与否的状态。
        /// </summary>
        /// <typeparam name="T">指定值的类型。</typeparam>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <param name="value">指定段落与键下的键值。</param>
        /// <returns>true,获得指定值，false，未获得指定值。</returns>
        public bool TryGetValue<T>(string section, string key, out T value)
        {
            if (section == null || key == null)
            {
                value = default(T);
                return false;
            }
            object obj;
            // Calls the base three-argument TryGetValue, which returns false only when the section
            // or key is absent.
            if (base.TryGetValue(section, key, out obj))
            {
                // A stored null counts as found and yields default(T) with true. A value of an
                // incompatible type yields default(T) with false.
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
