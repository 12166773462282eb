using System;

using Curtain.Helpers;

namespace Curtain.Extension.ExString
{
    /// <summary>
    /// Extension wrappers over ConvertHelper and ArrayHelper. Each member forwards its arguments
    /// unchanged, so the result for null, empty or malformed input is whatever the helper returns
    /// or throws.
    /// </summary>
    public static class ExString
    {
        /// <summary>
        /// 指示指定的字符串是 null 还是空字符串 ("")
        /// </summary>
        /// <param name="value">要测试的字符串。</param>
        /// <returns>如果 value 参数为 null 或空字符串 ("")，则为 true；否则为 false。</returns>
        public static bool IsNullOrEmpty(this string value)
        {
            // An extension method can be invoked on a null reference without throwing, so
            // s.IsNullOrEmpty() is valid when s is null, unlike an instance call.
            return String.IsNullOrEmpty(value);
        }
        /// <summary>
        /// 指示指定的字符串是 null、空还是仅由空白字符组成。
        /// </summary>
        /// <param name="value">要测试的字符串。</param>
        /// <returns>如果 value 参数为 null 或 String.Empty，或者如果 value 仅由空白字符组成，则为 true。</returns>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            // Same null tolerance as IsNullOrEmpty; it is also true for strings made only of
            // white-space characters, such as "  \t".
            return String.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 将字符串类型转为 DateTime 类型(可指定格式化字符串)。
        /// </summary>
        /// <param name="value">要进行转换的字符串。</param>
        /// <param name="format">要进行格式化的字符串。</param>
        public static DateTime? ToNullableDateTime(this string value, string format = null)
        {
            // format defaults to null and is passed through unchanged to ConvertHelper.
            return ConvertHelper.ToNullableDateTime(value, format);
        }

        /// <summary>
        /// 将字符串类型转为指定类型的数组。
        /// </summary>
        /// <typeparam name="T">指定数组类型。</typeparam>
        /// <param name="value">待指定符号分隔的字符串。</param>
        /// <param name="separator">分隔符。</param>
        /// <param name="trimSpace">是否删除每个元素前后的空格。</param>
        public static T[] ToArray<T>(this string value, char separator = ',', bool trimSpace = false)
        {
            // No parameter uses T, so T cannot be inferred; a call without a type argument binds
            // to the non-generic string[] overload below.
            return ArrayHelper.ToArray<T>(value, separator, trimSpace);
        }

        /// <summary>
        /// 将字符串类型转为字符串类型的数组。
        /// </summary>
        /// <param name="value">待指定符号分隔的字符串。</param>
        /// <param name="separator">分隔符。</param>
        /// <param name="trimSpace">是否删除每个元素前后的空格。</param>
        public static string[] ToArray(this string value, char separator = ',', bool trimSpace = false)
        {
            return ArrayHelper.ToArray(value, separator, trimSpace);
        }

        /// <summary>
        /// 将十进制数值转为指定小数位数的字符串，小数位只保留最近两小数类型范围内有效数字位数的小数(整数部分末尾或不足的整数位补0)。
        /// </summary>
        /// <param name="value">十进制数字。</param>
        /// <param name="dec">小数位。</param>
        /// <param name="min_length">整数最小补全位数。</param>
        /// <param name="max_length">整数最大位数，超出部分用0替换。</param>
        public static string ToDecString(this Int32 value, int dec = 0, int min_length = 0, int max_length = 0)
        {
            // The Int32, Int64 and Decimal overloads share the same defaults and forward to the
            // matching ConvertHelper overloads; with all defaults, dec, min_length and max_length
            // are 0.
            return ConvertHelper.ToDecString(value, dec, min_length, max_length);
        }

        /// <summary>
        /// 将十进制数值转为指定小数位数的字符串，小数位只保留最近两小数类型范围内有效数字位数的小数(整数部分末尾或不足的整数位补0)。
        /// </summary>
        /// <param name="value">十进制数字。</param>
        /// <param name="dec">小数位。</param>
        /// <param name="min_length">整数最小补全位数。</param>
        /// <param name="max_length">整数最大位数，超出部分用0替换。</param>
        public static string ToDecString(this Int64 value, int dec = 0, int min_length = 0, int max_length = 0)
        {
            return ConvertHelper.ToDecString(value, dec, min_length, max_length);
        }

        /// <summary>
        /// 将十进制数值转为指定小数位数的字符串，小数位只保留最近两小数类型范围内有效数字位数的小数(整数部分末尾或不足的整数位补0)。
        /// </summary>
        /// <param name="value">十进制数字。</param>
        /// <param name="dec">小数位。</param>
        /// <param name="min_length">整数最小补全位数。</param>
        /// <param name="max_length">整数最大位数，超出部分用0替换。</param>
        public static string ToDecString(this Decimal value, int dec = 0, int min_length = 0, int max_length = 0)
        {
            return ConvertHelper.ToDecString(value, dec, min_length, max_length);
        }

        /// <summary>
        /// 将十进制数值转为36进制的字符串，整数部分不足的整数位补0。
        /// </summary>
        /// <param name="value">十进制数字。</param>
        /// <param name="min_length">36进制字符串最小补全位数。</param>
        /// <param name="max_length">36进制字符串最大位数，超出部分用0替换。</param>
        public static string ToDec36String(this Int32 value, int min_length = 0, int max_length = 0)
        {
            // min_length and max_length default to 0 and are forwarded unchanged for each integer
            // or decimal overload.
            return ConvertHelper.ToDec36String(value, min_length, max_length);
        }

        /// <summary>
        /// 将十进制数值转为36进制的字符串，整数部分不足的整数位补0。
        /// </summary>
        /// <param name="value">十进制数字。</param>
        /// <param name="min_length">36进制字符串最小补全位数。</param>
        /// <param name="max_length">36进制字符串最大位数，超出部分用0替换。</param>
        public static string ToDec36String(this Int64 value, int min_length = 0, int max_length = 0)
        {
            return ConvertHelper.ToDec36String(value, min_length, max_length);
        }

        /// <summary>
        /// 将十进制数值转为36进制的字符串，整数部分不足的整数位补0。
        /// </summary>
        /// <param name="value">十进制数字。</param>
        /// <param name="min_length">36进制字符串最小补全位数。</param>
        /// <param name="max_length">36进制字符串最大位数，超出部分用0替换。</param>
        public static string ToDec36String(this Decimal value, int min_length = 0, int max_length = 0)
        {
            return ConvertHelper.ToDec36String(value, min_length, max_length);
        }

        /// <summary>
        /// 通过十进制字符串的数值及小数位转换成整数值，其中小数部分只保留最近两小数类型范围内的有效数字位数部分。
        /// </summary>
        /// <param name="value">十进制数字字符串。</param>
        /// <param name="dec">小数位。</param>
        public static Int32 ToInt32ByDecStr(string value, int dec = 0)
        {
            // Declared without the this modifier, so it is called as ExString.ToInt32ByDecStr(s),
            // not s.ToInt32ByDecStr().
            return ConvertHelper.ToInt32ByDecStr(value, dec);
        }

        /// <summary>
        /// 通过十进制字符串的数值及小数位转换成整数值，其中小数部分只保留最近两小数类型范围内的有效数字位数部分。
        /// </summary>
        /// <param name="value">十进制数字字符串。</param>
        /// <param name="dec">小数位。</param>
        public static Int64 ToInt64ByDecStr(string value, int dec = 0)
        {
            return ConvertHelper.ToInt64ByDecStr(value, dec);
        }

        /// <summary>
        /// 通过十进制字符串数值及小数位转换成实际数值。
        /// </summary>
        /// <param name="value">十进制数字字符串。</param>
        /// <param name="dec">小数位。</param>
        public static Decimal ToNumByDecStr(string value, int dec = 0)
        {
            return ConvertHelper.ToNumByDecStr(value, dec);
        }

        /// <summary>
        /// 通过十进制字符串数值转换成整数。
        /// </summary>
        /// <param name="value">十进制数字字符串。</param>
        public static Int32 ToInt32ByDec36Str(string value)
        {
            return ConvertHelper.ToInt32ByDecStr(value, 36);
        }

        /// <summary>
        /// 通过十进制字符串数值转换成实际数值。
        /// </summary>
        /// <param name="value">十进制数字字符串。</param>
        public static Int64 ToInt64ByDec36Str(string value)
        {
            return ConvertHelper.ToInt64ByDecStr(value, 36);
        }

        /// <summary>
        /// 通过十进制字符串数值转换成实际数值。
        /// </summary>
        /// <param name="value">十进制数字字符串。</param>
        public static Decimal ToNumByDec36Str(string value)
        {
            return ConvertHelper.ToNumByDecStr(value, 36);
        }
    }
}
