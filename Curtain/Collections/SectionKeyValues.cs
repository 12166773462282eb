/*
 * Holds a two-level map of sections to key/value lists on top of a single KeyValues whose values
 * are KeyValues. That outer KeyValues indexer returns null for an absent section. Most members
 * fetch the inner list with it and treat null as "no section", so lookups on missing sections give
 * defaults, 0 or false instead of throwing. The single-section indexer can also store a null list,
 * which is why members that read a list check for null. Writes through the two-key indexer create
 * a section on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Curtain.Collections
{
    [Serializable]
    public class SectionKeyValues<TSection, TKey, TValue>
    {
        /// <summary>
        /// Outer map keyed by section. Each value is the inner key/value list of that section, and
        /// it may be null when assigned so through this[section].
        /// </summary>
        private readonly KeyValues<TSection, KeyValues<TKey, TValue>> _sectionKeyValues = new KeyValues<TSection, KeyValues<TKey, TValue>>();

        #region 属性
        #region SectionCount
        /// <summary>
        /// 获取段落数。
        /// </summary>
        public int SectionCount { get { return _sectionKeyValues.Count; } }
        #endregion

        #region Sections
        /// <summary>
        /// 获取所有段落。
        /// </summary>
        public Dictionary<TSection, KeyValues<TKey, TValue>>.KeyCollection Sections { get { return _sectionKeyValues.Keys; } }
        #endregion

        #region KeyValues
        /// <summary>
        /// 获取所有键值。
        /// </summary>
        public Dictionary<TSection, KeyValues<TKey, TValue>>.ValueCollection KeyValues { get { return _sectionKeyValues.Values; } }
        #endregion

        #region Item
        /// <summary>
        /// 获取或设置某段落下的键值列表。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <returns>指定段落下的键值列表。</returns>
        public KeyValues<TKey, TValue> this[TSection section]
        {
            // Returns null for an absent or null section, because the outer KeyValues indexer does
            // not throw.
            get { return _sectionKeyValues[section]; }
            // A null section is ignored. A null list is stored as an entry, so ContainsSection
            // then reports true while lookups under it fail.
            set { _sectionKeyValues[section] = value; }
        }

        /// <summary>
        /// 获取或设置指定段落与键下的键值。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <returns>指定段落与键下的键值。</returns>
        public TValue this[TSection section, TKey key]
        {
            get
            {
                if (section == null || key == null) return default(TValue);
                KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
                // An absent section and an absent key both end as default(TValue), so a stored
                // default cannot be told apart from a missing entry here; TryGetValue can tell
                // them apart.
                return keyValues == null ? default(TValue) : keyValues[key];
            }
            set
            {
                if (section == null || key == null) return;
                KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
                // Creates the section on first write: setting ["db","host"] on an empty instance
                // adds section db holding one pair.
                if (keyValues == null) keyValues = new KeyValues<TKey, TValue>();
                keyValues[key] = value;
                // Writes the list back so a newly created one is added. For an existing list this
                // replaces it with itself.
                _sectionKeyValues[section] = keyValues;
            }
        }
        #endregion
        #endregion

        #region 方法
        #region GetValue
        /// <summary>
        /// 获取指定段落下的键值数。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <returns>指定段落下的键值数。</returns>
        public int GetKeyValueCount(TSection section)
        {
            KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
            // Absent sections and sections stored with a null list both count 0 pairs.
            return keyValues == null ? 0 : keyValues.Count;
        }
        /// <summary>
        /// 获取指定段落与键下的键值。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <returns>指定段落与键下的键值。</returns>
        public TValue GetValue(TSection section, TKey key)
        {
            return this[section, key];
        }
        /// <summary>
        /// 获取指定段落与键下的字符串值。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <returns>指定段落与键下的字符串值。</returns>
        public string GetStringValue(TSection section, TKey key)
        {
            // The value is boxed to object first. For a value-type TValue an absent entry gives
            // default, so with int values a missing key yields "0" instead of null.
            object obj = this[section, key];
            return obj == null ? null : obj.ToString();
        }
        #endregion

        #region Clear
        /// <summary>
        /// 清空所有段落。
        /// </summary>
        public void Clear()
        {
            _sectionKeyValues.Clear();
        }
        /// <summary>
        /// 清空指定段落。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        public void ClearKeyValues(TSection section)
        {
            // Empties the pairs but keeps the section itself, so ContainsSection stays true;
            // Remove(section) drops it.
            KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
            if (keyValues != null)
                keyValues.Clear();
        }
        #endregion

        #region ContainsKey
        /// <summary>
        /// 是否包含指定段落。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <returns>true，包含指定段落，false，不含指定段落。</returns>
        public bool ContainsSection(TSection section)
        {
            // Also true for a section stored with a null list.
            return _sectionKeyValues.ContainsKey(section);
        }
        /// <summary>
        /// 是否包含指定段落下的指定键值。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <returns>true，包含指定段落下的指定键值，false，不含指定段落下的指定键值。</returns>
        public bool ContainsKey(TSection section, TKey key)
        {
            KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
            // A null list and an absent section both mean false, and a null key is answered false
            // by KeyValues.ContainsKey.
            return keyValues != null && keyValues.ContainsKey(key);
        }
        /// <summary>
        /// 取得包含指定键的段落列表。
        /// </summary>
        /// <param name="key">指定的键。</param>
        /// <returns>取得包含指定键的段落列表。</returns>
        public TSection[] ContainsKey(TKey key)
        {
            // A null key yields null instead of an empty array. A key found in no section yields
            // an empty array.
            if (key == null) return null;
            List<TSection> list = new List<TSection>();
            foreach (KeyValuePair<TSection, KeyValues<TKey, TValue>> item in _sectionKeyValues)
            {
                if (item.Value != null && item.Value.ContainsKey(key))
                    list.Add(item.Key);
            }
            return list.ToArray();
        }
        #endregion

        #region ContainsValue
        /// <summary>
        /// 是否在任意段落下包含指定值。
        /// </summary>
        /// <param name="value">指定的值。</param>
        /// <returns>true，包含指定值，false，不含指定值。</returns>
        public bool ContainsValue(TValue value)
        {
            foreach (KeyValuePair<TSection, KeyValues<TKey, TValue>> item in _sectionKeyValues)
            {
                // Each list is searched with Dictionary.ContainsValue, which uses the default
                // equality comparer for TValue. The scan stops at the first section that has the
                // value.
                if (item.Value != null && item.Value.ContainsValue(value))
                    return true;
            }
            return false;
        }
        #endregion

        #region Remove
        /// <summary>
        /// 移除指定的段落。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <returns>若移除成功，则为 true，否则为 false。</returns>
        public bool Remove(TSection section)
        {
            // Removes the section and every pair in it, and returns false if it was absent.
            return _sectionKeyValues.Remove(section);
        }
        /// <summary>
        /// 移除指定段落下的指定的键值。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <returns>若移除成功，则为 true，否则为 false。</returns>
        public bool Remove(TSection section, TKey key)
        {
            KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
            // Returns false for an absent section or one stored with a null list. The section
            // entry itself stays even when its last pair is removed.
            return keyValues == null ? false : keyValues.Remove(key);
        }
        #endregion

        #region TryGetValue
        /// <summary>
        /// 尝试获取指定段落与键下的键值，并返回成功与否的状态。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <param name="value">指定段落与键下的键值。</param>
        /// <returns>true,获得指定值，false，未获得指定值。</returns>
        public bool TryGetValue(TSection section, TKey key, out TValue value)
        {
            if (section == null || key == null)
            {
                value = default(TValue);
                return false;
            }
            else if (!_sectionKeyValues.ContainsKey(section))
            {
                value = default(TValue);
                return false;
            }
            // The outer ContainsKey check above catches an absent section and the inner
            // ContainsKey check below catches an absent key. So true is returned only when the
            // pair exists, even if its stored value is null or default.
            KeyValues<TKey, TValue> keyValues = _sectionKeyValues[section];
            if (keyValues == null)
            {
                value = default(TValue);
                return false;
            }
            else if (!keyValues.ContainsKey(key))
            {
                value = default(TValue);
                return false;
            }
            else
            {
                value = keyValues[key];
                return true;
            }
        }
        /// <summary>
        /// 尝试获取指定段落与键下的字符串值，并返回成功与否的状态。
        /// </summary>
        /// <param name="section">指定的段落。</param>
        /// <param name="key">指定的键。</param>
        /// <param name="value">指定段落与键下的字符串值。</param>
        /// <returns>true,获得指定值，false，未获得指定值。</returns>
        public bool TryGetStringValue(TSection section, TKey key, out string value)
        {
            if (section == null || key == null)
            {
                value = null;
                return false;
            }
            TValue obj;
            // Reuses TryGetValue, so a pair stored with a null value succeeds with a null string.
            if (TryGetValue(section, key, out obj))
            {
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
            IEnumerator enumerator = _sectionKeyValues.GetEnumerator();
            enumerator.Reset();
            int i = 0;
            while (enumerator.MoveNext())
            {
                // Uses the same layout as KeyValues.ToString, nesting each list's own text. One
                // section s holding a=1 gives {[{s:{[{a:1}]}}]}, and a null list prints as {s:}.
                if (i++ > 0) builder.Append(",");
                KeyValuePair<TSection, KeyValues<TKey, TValue>> item = (KeyValuePair<TSection, KeyValues<TKey, TValue>>)enumerator.Current;
                builder.Append("{" + item.Key.ToString() + ":" + item.Value?.ToString() + "}");
            }
            builder.Append("]}");
            return builder.ToString();
        }
        #endregion
        #endregion
    }
}
