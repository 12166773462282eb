using System;

namespace Curtain.Extension.ExCompareOperator
{
    /// <summary>
    /// Extension comparisons for any IComparable type. Every method calls CompareTo on the instance
    /// value, so a null reference-type value throws NullReferenceException, and a null values array
    /// throws when the loop enumerates it.
    /// </summary>
    public static class ExCompareOperator
    {
        /// <summary>
        /// 指示当前值实例是否等于其它值中的任意一个。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool EqualAny<T>(this T value, params T[] values) where T : IComparable
        {
            // With an empty values array the loop never runs and the result is false.
            foreach (T otherValue in values)
            {
                // Equality is decided by CompareTo returning zero, not by Equals, so for a type
                // whose ordering and equality disagree, the ordering wins.
                if (value.CompareTo(otherValue) == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围内。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="leftEqual">左侧是否含等于。</param>
        /// <param name="rightEqual">右侧是否含等于。</param>
        public static bool In<T>(this T value, T minValue, T maxValue, bool leftEqual, bool rightEqual) where T : IComparable
        {
            // Both flags are tested together first; otherwise a call with both flags set would
            // stop at the leftEqual branch and go to In10.
            if (leftEqual && rightEqual) return value.In11(minValue, maxValue);
            if (leftEqual) return value.In10(minValue, maxValue);
            if (rightEqual) return value.In01(minValue, maxValue);
            // Example with minValue 1 and maxValue 5: value 5 gives In11 true, In10 false, In01
            // true and In00 false. No check that minValue ≤ maxValue is made; with minValue above
            // maxValue every In variant returns false.
            return value.In00(minValue, maxValue);
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围内。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        public static bool In00<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) > 0 && value.CompareTo(maxValue) < 0) return true;
            return false;

        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围内。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值(右侧包含等于的值)。</param>
        public static bool In01<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) > 0 && value.CompareTo(maxValue) <= 0) return true;
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围内。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值(左侧包含等于的值)。</param>
        /// <param name="maxValue">最大值。</param>
        public static bool In10<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) >= 0 && value.CompareTo(maxValue) < 0) return true;
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围内。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值(左侧包含等于的值)。</param>
        /// <param name="maxValue">最大值(右侧包含等于的值)。</param>
        public static bool In11<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) >= 0 && value.CompareTo(maxValue) <= 0) return true;
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围外。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        /// <param name="leftEqual">左侧是否含等于。</param>
        /// <param name="rightEqual">右侧是否含等于。</param>
        public static bool Out<T>(this T value, T minValue, T maxValue, bool leftEqual, bool rightEqual) where T : IComparable
        {
            // Here a set flag means that boundary counts as outside. Each Out variant is the exact
            // opposite of one In variant: Out11 of In00, Out00 of In11, Out10 of In01 and Out01 of
            // In10.
            if (leftEqual && rightEqual) return value.Out11(minValue, maxValue);
            if (leftEqual) return value.Out10(minValue, maxValue);
            if (rightEqual) return value.Out01(minValue, maxValue);
            // Example with minValue 1 and maxValue 5: value 5 gives Out00 false, Out01 true, Out10
            // false and Out11 true.
            return value.Out00(minValue, maxValue);
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围外。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值。</param>
        public static bool Out00<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) < 0 || value.CompareTo(maxValue) > 0) return true;
            return false;

        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围外。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值。</param>
        /// <param name="maxValue">最大值(右侧包含等于的值)。</param>
        public static bool Out01<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) < 0 || value.CompareTo(maxValue) >= 0) return true;
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围外。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值(左侧包含等于的值)。</param>
        /// <param name="maxValue">最大值。</param>
        public static bool Out10<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) <= 0 || value.CompareTo(maxValue) > 0) return true;
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否在指定值范围外。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="minValue">最小值(左侧包含等于的值)。</param>
        /// <param name="maxValue">最大值(右侧包含等于的值)。</param>
        public static bool Out11<T>(this T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(minValue) <= 0 || value.CompareTo(maxValue) >= 0) return true;
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否小于其它值中的任意一个。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool LessAny<T>(this T value, params T[] values) where T : IComparable
        {
            // Returns true at the first element strictly greater than value; an empty array gives
            // false.
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) < 0) return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否小于等于其它值中的任意一个。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值</param>
        public static bool LessOrEqualAny<T>(this T value, params T[] values) where T : IComparable
        {
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) <= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否是其它值中的最小值。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool LessMin<T>(this T value, params T[] values) where T : IComparable
        {
            // Strict: value must be below every element, and one equal element returns false. With
            // an empty array the loop never runs and the result is true.
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) >= 0) return false;
            }
            return true;
        }

        /// <summary>
        /// 指示当前值实例是否是其它值中的最小值。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool LessOrEqualMin<T>(this T value, params T[] values) where T : IComparable
        {
            // Unlike LessMin, ties pass: 3.LessOrEqualMin(3, 4) is true while 3.LessMin(3, 4) is
            // false. An empty array gives true.
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) > 0) return false;
            }
            return true;
        }

        /// <summary>
        /// 指示当前值实例是否大于其它值中的任意一个。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool GreaterAny<T>(this T value, params T[] values) where T : IComparable
        {
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否大于等于其它值中的任意一个。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool GreaterOrEqualAny<T>(this T value, params T[] values) where T : IComparable
        {
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) >= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前值实例是否是其它值中的最大值。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool GreaterMax<T>(this T value, params T[] values) where T : IComparable
        {
            // Strict counterpart of GreaterOrEqualMax: any element equal to or above value returns
            // false. An empty array gives true.
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) <= 0) return false;
            }
            return true;
        }

        /// <summary>
        /// 指示当前值实例是否是其它值中的最大值。
        /// </summary>
        /// <typeparam name="T">指定数据类型。</typeparam>
        /// <param name="value">当前实例值。</param>
        /// <param name="values">其它值。</param>
        public static bool GreaterOrEqualMax<T>(this T value, params T[] values) where T : IComparable
        {
            foreach (T otherValue in values)
            {
                if (value.CompareTo(otherValue) < 0) return false;
            }
            return true;
        }
    }
}
