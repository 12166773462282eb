using Curtain.Helpers;
using System;

namespace Curtain.Extension.ExObjectConvert
{
    /// <summary>   对象转换扩展. </summary>
    public static class ExObjectConvert
    {
        /// <summary>   对象是否为空. </summary>
        /// 
        /// <param name="value">    The value. </param>
        /// 
        /// <returns>   true if null or DB null, false if not. </returns>
        public static bool IsNullOrDBNull(this object value)
        {
            // Can be called as value.IsNullOrDBNull() even when value is null, because an
            // extension call does not dereference its receiver.
            return ObjectHelper.IsNullOrDBNull(value);
        }
        /// <summary>   对象转<see cref="Boolean"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Boolean. </returns>
        public static bool ToBoolean(this object value, bool default_value = false)
        {
            // default_value is passed straight through; when it is returned instead of a converted
            // value is up to ConvertHelper.ToBoolean.
            return ConvertHelper.ToBoolean(value, default_value);
        }
        /// <summary>   对象转<see cref="Char"/> </summary>
        ///
        /// <param name="value">    The value to act on. </param>
        ///
        /// <returns>   Value as a Char. </returns>
        public static char ToChar(this object value, char default_value = ' ')
        {
            // The fallback character is a space, not '\0', so callers testing for "no value" must
            // compare against ' ' or pass their own default.
            return ConvertHelper.ToChar(value, default_value);
        }
        /// <summary>   对象转<see cref="Byte"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Byte. </returns>
        public static byte ToByte(this object value, byte default_value = 0)
        {
            return ConvertHelper.ToByte(value, default_value);
        }
        /// <summary>   对象转<see cref="SByte"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a SByte. </returns>
        public static sbyte ToSByte(this object value, sbyte default_value = 0)
        {
            return ConvertHelper.ToSByte(value, default_value);
        }
        /// <summary>   对象转<see cref="Int16"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Int16. </returns>
        public static short ToInt16(this object value, short default_value = 0)
        {
            return ConvertHelper.ToInt16(value, default_value);
        }
        /// <summary>   对象转<see cref="UInt16"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a UInt16. </returns>
        public static ushort ToUInt16(this object value, ushort default_value = 0)
        {
            return ConvertHelper.ToUInt16(value, default_value);
        }
        /// <summary>   对象转<see cref="Int32"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Int32. </returns>
        public static int ToInt32(this object value, int default_value = 0)
        {
            // The receiver is object, so every value-type argument is boxed before ConvertHelper
            // sees it; default_value is forwarded as given.
            return ConvertHelper.ToInt32(value, default_value);
        }
        /// <summary>   对象转<see cref="UInt32"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a UInt32. </returns>
        public static uint ToUInt32(this object value, uint default_value = 0)
        {
            return ConvertHelper.ToUInt32(value, default_value);
        }
        /// <summary>   对象转<see cref="Int64"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Int64. </returns>
        public static long ToInt64(this object value, long default_value = 0)
        {
            return ConvertHelper.ToInt64(value, default_value);
        }
        /// <summary>   对象转<see cref="UInt64"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a UInt64. </returns>
        public static ulong ToUInt64(this object value, ulong default_value = 0)
        {
            return ConvertHelper.ToUInt64(value, default_value);
        }
        /// <summary>   对象转<see cref="Single"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Single. </returns>
        public static float ToSingle(this object value, float default_value = 0)
        {
            // The 0 default is an int literal implicitly converted to float, so the fallback is
            // exactly 0f.
            return ConvertHelper.ToSingle(value, default_value);
        }
        /// <summary>   对象转<see cref="Double"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Double. </returns>
        public static double ToDouble(this object value, double default_value = 0)
        {
            return ConvertHelper.ToDouble(value, default_value);
        }
        /// <summary>   对象转<see cref="Decimal"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Decimal. </returns>
        public static decimal ToDecimal(this object value, decimal default_value = 0)
        {
            return ConvertHelper.ToDecimal(value, default_value);
        }
        /// <summary>   对象转<see cref="DateTime"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a DateTime. </returns>
        public static DateTime ToDateTime(this object value)
        {
            // Unlike the numeric conversions, this takes no default_value; what it returns for
            // null, DBNull or unparsable input is decided by ConvertHelper.ToDateTime.
            return ConvertHelper.ToDateTime(value);
        }
        /// <summary>   对象转<see cref="String"/>(避免Found the type of the contextual method clash in the internal(null)) </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value to a String. </returns>
        public static string ToStringEx(this object value, String default_value = null)
        {
            // Named ToStringEx because an extension called ToString would never be chosen: the
            // instance method object.ToString() always wins. DBNull is not null here, so it
            // reaches ToString() instead of getting default_value.
            return value == null ? default_value : value.ToString();
        }
        /// <summary>   转<see cref="Nullable{Boolean}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable Boolean. </returns>
        public static bool? ToNullableBoolean(this object value)
        {
            return ConvertHelper.ToNullableBoolean(value);
        }
        /// <summary>   转<see cref="Nullable{Byte}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable Byte. </returns>
        public static byte? ToNullableByte(this object value)
        {
            return ConvertHelper.ToNullableByte(value);
        }
        /// <summary>   转<see cref="Nullable{SByte}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable SByte. </returns>
        public static sbyte? ToNullableSByte(this object value)
        {
            return ConvertHelper.ToNullableSByte(value);
        }
        /// <summary>   转<see cref="Nullable{Int32}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable Int32. </returns>
        public static int? ToNullableInt32(this object value)
        {
            // Takes no default_value, so the result for null or DBNull input is whatever
            // ConvertHelper.ToNullableInt32 yields.
            return ConvertHelper.ToNullableInt32(value);
        }
        /// <summary>   转<see cref="Nullable{UInt32}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable UInt32. </returns>
        public static uint? ToNullableUInt32(this object value)
        {
            return ConvertHelper.ToNullableUInt32(value);
        }
        /// <summary>   转<see cref="Nullable{Int64}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable Int64. </returns>
        public static long? ToNullableInt64(this object value)
        {
            return ConvertHelper.ToNullableInt64(value);
        }
        /// <summary>   转<see cref="Nullable{UInt64}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable UInt64. </returns>
        public static ulong? ToNullableUInt64(this object value)
        {
            return ConvertHelper.ToNullableUInt64(value);
        }
        /// <summary>   转<see cref="Nullable{Single}"/> </summary>
        ///
        /// <param name="value">    The value to act on. </param>
        ///
        /// <returns>   Value as a Nullable Single. </returns>
        public static float? ToNullableSingle(this object value)
        {
            return ConvertHelper.ToNullableSingle(value);
        }
        /// <summary>   转<see cref="Nullable{Double}"/> </summary>
        ///
        /// <param name="value">    The value to act on. </param>
        ///
        /// <returns>   Value as a Nullable Double. </returns>
        public static double? ToNullableDouble(this object value)
        {
            return ConvertHelper.ToNullableDouble(value);
        }
        /// <summary>   转<see cref="Nullable{Decimal}"/> </summary>
        ///
        /// <param name="value">    The value to act on. </param>
        ///
        /// <returns>   Value as a Nullable Decimal. </returns>
        public static decimal? ToNullableDecimal(this object value)
        {
            return ConvertHelper.ToNullableDecimal(value);
        }
        /// <summary>   转<see cref="Nullable{DateTime}"/> </summary>
        /// 
        /// <param name="value">    The value to act on. </param>
        /// 
        /// <returns>   Value as a Nullable DateTime. </returns>
        public static DateTime? ToNullableDateTime(this object value)
        {
            return ConvertHelper.ToNullableDateTime(value);
        }
        /// <summary>   转<see cref="Nullable{DateTime}"/> </summary>
        /// <param name="value"> The value to act on. </param>
        /// <param name="format">   Describes the format to use. </param>
        /// <returns>   Value as a Nullable DateTime. </returns>
        public static DateTime? ToNullableDateTime(String value, string format = null)
        {
            return ConvertHelper.ToNullableDateTime(value, format);
        }
    }
}
