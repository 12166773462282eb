using System;
using System.Collections.Generic;
using Curtain.Helpers;

namespace Curtain.Extension.ExCollections
{
    /// <summary>   集合扩展. </summary>
    public static class ExCollections
    {
        /// <summary>   数组或集合为空. </summary>
        ///
        /// <typeparam name="T">    Generic type parameter. </typeparam>
        /// <param name="values">   The values. </param>
        /// 
        /// <returns>   true if null or empty, false if not. </returns>
        public static bool IsNullOrEmpty<T>(this T[] values)
        {
            // As an extension method this can be called on a null array reference; the null is
            // passed to ArrayHelper as an argument and never dereferenced here.
            return ArrayHelper.IsNullOrEmpty<T>(values);
        }
        /// <summary>   数组或集合为空. </summary>
        ///
        /// <typeparam name="T">    Generic type parameter. </typeparam>
        /// <param name="values">   The values. </param>
        /// 
        /// <returns>   true if null or empty, false if not. </returns>
        public static bool IsNullOrEmpty<T>(this List<T> values)
        {
            // A separate List<T> overload binds directly for lists, so they are not routed through
            // the array overload; a null list reaches ArrayHelper unchanged.
            return ArrayHelper.IsNullOrEmpty<T>(values);
        }
        /// <summary>   数组或集合为空. </summary>
        ///
        /// <typeparam name="K">    Type of the k. </typeparam>
        /// <typeparam name="V">    Type of the v. </typeparam>
        /// <param name="values">   The values. </param>
        /// 
        /// <returns>   true if null or empty, false if not. </returns>
        public static bool IsNullOrEmpty<K, V>(this Dictionary<K, V> values)
        {
            // Same null-receiver rule as the array overload: calling this on a null dictionary
            // does not throw here.
            return ArrayHelper.IsNullOrEmpty<K, V>(values);
        }

        /// <summary>   字典转数组[Key]. </summary>
        ///
        /// <typeparam name="TKey">     Type of the key. </typeparam>
        /// <typeparam name="TValue">   Type of the value. </typeparam>
        /// <param name="dictionary"> The dictionary to act on. </param>
        /// <param name="index">    (Optional) One-based index of the row. </param>
        /// 
        /// <returns>   TO key array. </returns>
        public static TKey[] ToKeyArray<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, int index = 0)
        {
            // index is forwarded untouched, so what its value selects is decided only by
            // ArrayHelper.ToKeyArray.
            return ArrayHelper.ToKeyArray<TKey, TValue>(dictionary, index);
        }
        /// <summary>   字典转数组[Value]. </summary>
        ///
        /// <typeparam name="TKey">     Type of the key. </typeparam>
        /// <typeparam name="TValue">   Type of the value. </typeparam>
        /// <param name="dictionary"> The dictionary to act on. </param>
        /// <param name="index">    (Optional) One-based index of the row. </param>
        /// 
        /// <returns>   TO value array. </returns>
        public static TValue[] ToValueArray<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, int index = 0)
        {
            return ArrayHelper.ToValueArray<TKey, TValue>(dictionary, index);
        }

    }
}
