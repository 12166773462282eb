using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Drawing;

namespace Curtain.Helpers
{

    /// <summary>   Convert助手. </summary>

    public static class ConvertHelper
    {
        #region -- 类型转义为其它类型 --

        #region -- 金额大小写 --

        /// <summary>   取得金额大小写 </summary>
        /// 
        /// <param name="value">    The value. </param>
        /// <returns>   The amout in words. </returns>

        public static String GetAmoutInWords(decimal value)
        {
            return GetAmoutInWords(value.ToString(AMOUNTTOWORDSFORMAT), value < 0);
        }
        public static String GetAmoutInWords(double value)
        {
            return GetAmoutInWords(value.ToString(AMOUNTTOWORDSFORMAT), value < 0);
        }
        public static String GetAmoutInWords(float value)
        {
            return GetAmoutInWords(value.ToString(AMOUNTTOWORDSFORMAT), value < 0);
        }
        public static String GetAmoutInWords(long value)
        {
            return GetAmoutInWords(value.ToString(AMOUNTTOWORDSFORMAT), value < 0);
        }
        public static String GetAmoutInWords(int value)
        {
            return GetAmoutInWords(value.ToString(AMOUNTTOWORDSFORMAT), value < 0);
        }

        private static String GetAmoutInWords(String value, bool hasNegative)
        {
            String result = Regex.Replace(value, @"((?<=^-|^)[^1-9]*)|((?'z'0)[0A-E]*((?=[1-9])|(?'-z'(?=[F-L\.]|$))))|((?'b'[F-L])(?'z'0)[0A-L]*((?=[1-9])|(?'-z'(?=[\.]|$))))", "${b}${z}");
            if (hasNegative)
            {
                result = "-" + result;
            }
            return Regex.Replace(result, ".", m => "负元空零壹贰叁肆伍陆柒捌玖空空空空空空空分角拾佰仟萬億兆京垓秭穰".Substring(m.Value[0] - '-', 1)) + '整';
        }
        private const String AMOUNTTOWORDSFORMAT = "#L#E#D#C#K#E#D#C#J#E#D#C#I#E#D#C#H#E#D#C#G#E#D#C#F#E#D#C#.0B0A";

        #endregion -- 金额大小写 --

        #region -- 通过流等类型转义为Image --
        /// <summary>   由<see cref="Image"/>转化为<see cref="byte[]"/> </summary>
        /// 
        /// <param name="image">    The image. </param>
        /// 
        /// <returns>   The image as bytes. </returns>

        public static byte[] ToBytes(Image image)
        {
            if (image == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, image.RawFormat);
                return memoryStream.ToArray();
            }
        }
        /// <summary>   将<see cref="Stream"/>转化为<see cref="byte[]"/>. </summary>
        /// <param name="stream">   流. </param>
        /// <returns>   The given data converted to a <see cref="byte[]"/>. </returns>
        public static byte[] ToBytes(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            byte[] result = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            // Read可能一次读不满
            for (int offset = 0, count; offset < result.Length && (count = stream.Read(result, offset, result.Length - offset)) > 0; offset += count) { }
            stream.Seek(0, SeekOrigin.Begin);
            return result;
        }
        /// <summary>   将<see cref="string"/>(base64)转化为<see cref="byte[]"/>. </summary>
        /// <param name="base64">   base64. </param>
        /// <returns>   The given data converted to a <see cref="byte[]"/>. </returns>
        public static byte[] ToBytesFromBase64(string base64)
        {
            return base64 == null ? null : Convert.FromBase64String(base64);
        }
        /// <summary>   将<see cref="string"/>转化为<see cref="byte[]"/>(<see cref="Encoding.UTF8"/>). </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="byte[]"/>. </returns>
        public static byte[] ToBytes(string value)
        {
            return value == null ? null : ToBytes(value, Encoding.UTF8);
        }
        /// <summary>   将<see cref="string"/>转化为<see cref="byte[]"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="encode">   The encode. </param>
        /// <returns>   The given data converted to a <see cref="byte[]"/>. </returns>
        public static byte[] ToBytes(string value, Encoding encode)
        {
            return value == null || encode == null ? null : encode.GetBytes(value);
        }

        /// <summary>   将<see cref="byte[]"/>转化为<see cref="Image"/>. </summary>
        /// <param name="bytes">    The bytes. </param>
        /// <returns>   The given data converted to an <see cref="Image"/>. </returns>
        public static Image ToImage(byte[] bytes)
        {
            return bytes == null || bytes.Length == 0 ? null : Image.FromStream(new MemoryStream(bytes));
        }
        /// <summary>   将<see cref="string"/>(base64)转化为<see cref="Image"/>. </summary>
        /// <param name="base64">   base64. </param>
        /// <returns>   The given data converted to an <see cref="Image"/>. </returns>
        public static Image ToImage(string base64)
        {
            return ToImage(ToBytesFromBase64(base64));
        }

        public static string ToBase64(Image image)
        {
            return ToBase64(ToBytes(image));
        }

        /// <summary>   将<see cref="byte[]"/>转化为<see cref="string"/>(base64). </summary>
        /// <param name="bytes">    The bytes. </param>
        /// <returns>   The given data converted to a <see cref="string"/>(base64). </returns>
        public static string ToBase64(byte[] bytes)
        {
            return bytes == null || bytes.Length == 0 ? null : Convert.ToBase64String(bytes);
        }
        /// <summary>   将<see cref="string"/>转化为<see cref="string"/>(base64)(<see cref="Encoding.UTF8"/>). </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="string"/>(base64). </returns>
        public static string ToBase64(string value)
        {
            return ToBase64(ToBytes(value));
        }

        /// <summary>   将<see cref="string"/>(base64)转化为<see cref="string"/>(<see cref="Encoding.UTF8"/>). </summary>
        /// <param name="base64">   base64. </param>
        /// <returns>   The given data converted to a <see cref="string"/>(<see cref="Encoding.UTF8"/>). </returns>
        public static string ToString(string base64)
        {
            return ToString(ToBytesFromBase64(base64));
        }
        /// <summary>   将<see cref="byte[]"/>转化为<see cref="string"/>(<see cref="Encoding.UTF8"/>). </summary>
        /// <param name="bytes">    The bytes. </param>
        /// <returns>   The given data converted to a <see cref="string"/>(<see cref="Encoding.UTF8"/>). </returns>
        public static string ToString(byte[] bytes)
        {
            return bytes == null || bytes.Length == 0 ? null : ToString(bytes, Encoding.UTF8);
        }
        /// <summary>   将<see cref="byte[]"/>转化为<see cref="string"/>. </summary>
        /// <param name="bytes">    The bytes. </param>
        /// <param name="encode">   The encode. </param>
        /// <returns>   The given data converted to a <see cref="string"/>. </returns>
        public static string ToString(byte[] bytes, Encoding encode)
        {
            return bytes == null || bytes.Length == 0 || encode == null ? null : encode.GetString(bytes);
        }
        /// <summary>   将<see cref="byte[]"/>转化为<see cref="XString"/>. </summary>
        /// <param name="bytes">    The bytes. </param>
        /// <returns>   The given data converted to a <see cref="XString"/>. </returns>
        public static string ToXString(byte[] bytes)
        {
            return bytes == null || bytes.Length == 0 ? null : BitConverter.ToString(bytes)?.Replace("-", String.Empty);
        }
        #endregion -- 通过流等类型转义为Image --

        #region -- 将dec(10进制)转为2-36进制的字符串(dec>36时则所有数字取10个编码/decStr to 2-36) --

        private static readonly char[] CHAR_CODE = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

        /// <summary>
        /// 将dec(10进制)转为2-36进制的字符串(默认dec>36时则所有数字取10个编码)
        /// </summary>
        /// <param name="value">实数(取绝对值)</param>
        /// <param name="dec">10=>2-36;2/8/10/16的类型会转而使用<see cref="Convert.ToString"/>来实现.当输入>36时则所有数字取10个编码</param>
        /// <param name="min_length">返回字符串的最小长度(<=0时不设置限制)</param>
        /// <param name="max_length">返回字符串的最大长度(<=0时不设置限制;<![CDATA[0 < max_length < min_length时max_length=min_length;]]>当超出长度时舍弃高位数的字符)</param>
        /// <returns></returns>
        public static string ToDecString(int value, int dec = 0, int min_length = 0, int max_length = 0)
        {
            if (value < 0)
            {
                value = -value;
            }
            if (dec <= 0 || dec > CHAR_CODE.Length)
            {
                dec = CHAR_CODE.Length;
            }
            if (0 < max_length && max_length < min_length)
            {
                max_length = min_length;
            }
            switch (dec)
            {
                case (2):
                case (8):
                case (10):
                case (16):
                    string str = Convert.ToString(value, dec);
                    return min_length > 0 && str.Length < min_length
                        ? str.PadLeft(min_length, CHAR_CODE[0])
                        : max_length > 0 && str.Length > max_length
                            ? str.Substring(str.Length - max_length)
                            : str;
                default:
                    {
                        List<char> result = new List<char>();
                        if (value < dec)
                        {
                            result.Add(CHAR_CODE[value]);
                        }
                        else if (value == dec)
                        {
                            result.Add(CHAR_CODE[0]);
                            result.Add(CHAR_CODE[1]);
                        }
                        else
                        {
                            while (value > 0)
                            {
                                int _remainder = value % dec;
                                result.Add(CHAR_CODE[_remainder]);
                                value = value / dec;
                            }
                        }
                        int current_length = result.Count;
                        if (min_length > 0 && current_length < min_length)
                        {
                            for (int i = 0; i < (min_length - current_length); i++)
                            {
                                result.Add(CHAR_CODE[0]);
                            }
                        }
                        if (max_length > 0 && current_length > max_length)
                        {
                            result.RemoveRange(max_length, result.Count - max_length);
                        }
                        result.Reverse();
                        return new string(result.ToArray());
                    }
            }
        }

        /// <summary>
        /// 将dec(10进制)转为2-36进制的字符串(默认dec>36时则所有数字取10个编码)
        /// </summary>
        /// <param name="value">实数(取绝对值)</param>
        /// <param name="dec">10=>2-36;2/8/10/16的类型会转而使用<see cref="Convert.ToString"/>来实现.当输入>36时则所有数字取10个编码</param>
        /// <param name="min_length">返回字符串的最小长度(<=0时不设置限制)</param>
        /// <param name="max_length">返回字符串的最大长度(<=0时不设置限制;0 < max_length < min_length时max_length=min_length;当超出长度时舍弃高位数的字符)</param>
        /// <returns></returns>
        public static string ToDecString(long value, int dec = 0, int min_length = 0, int max_length = 0)
        {
            if (value < 0)
            {
                value = -value;
            }
            if (dec <= 0 || dec > CHAR_CODE.Length)
            {
                dec = CHAR_CODE.Length;
            }
            if (0 < max_length && max_length < min_length)
            {
                max_length = min_length;
            }
            switch (dec)
            {
                case (2):
                case (8):
                case (10):
                case (16):
                    string str = Convert.ToString(value, dec);
                    return min_length > 0 && str.Length < min_length
                        ? str.PadLeft(min_length, CHAR_CODE[0])
                        : max_length > 0 && str.Length > max_length
                            ? str.Substring(str.Length - max_length)
                            : str;
                default:
                    {
                        List<char> result = new List<char>();
                        if (value < dec)
                        {
                            result.Add(CHAR_CODE[value]);
                        }
                        else if (value == dec)
                        {
                            result.Add(CHAR_CODE[0]);
                            result.Add(CHAR_CODE[1]);
                        }
                        else
                        {
                            while (value > 0)
                            {
                                int _remainder = (int)(value % dec);
                                result.Add(CHAR_CODE[_remainder]);
                                value = value / dec;
                            }
                        }
                        int current_length = result.Count;
                        if (min_length > 0 && current_length < min_length)
                        {
                            for (int i = 0; i < (min_length - current_length); i++)
                            {
                                result.Add(CHAR_CODE[0]);
                            }
                        }
                        if (max_length > 0 && current_length > max_length)
                        {
                            result.RemoveRange(max_length, result.Count - max_length);
                        }
                        result.Reverse();
                        return new string(result.ToArray());
                    }
            }
        }

        /// <summary>
        /// 将dec(10进制)转为2-36进制的字符串(默认dec>36时则所有数字取10个编码)
        /// </summary>
        /// <param name="value">实数(取绝对值)</param>
        /// <param name="dec">10=>2-36;2/8/10/16的类型会转而使用<see cref="Convert.ToString"/>来实现.当输入>36时则所有数字取10个编码</param>
        /// <param name="min_length">返回字符串的最小长度(<=0时不设置限制)</param>
        /// <param name="max_length">返回字符串的最大长度(<=0时不设置限制;0 < max_length < min_length时max_length=min_length;当超出长度时舍弃高位数的字符)</param>
        /// <returns></returns>
        public static string ToDecString(decimal value, int dec = 0, int min_length = 0, int max_length = 0)
        {

            if (value < 0)
            {
                value = -value;
            }
            if (dec <= 0 || dec > CHAR_CODE.Length)
            {
                dec = CHAR_CODE.Length;
            }
            if (0 < max_length && max_length < min_length)
            {
                max_length = min_length;
            }
            var result = new List<char>();
            if (value < dec)
            {
                result.Add(CHAR_CODE[(int)value]);
            }
            else if (value == dec)
            {
                result.Add(CHAR_CODE[0]);
                result.Add(CHAR_CODE[1]);
            }
            else
            {
                while (value > 0)
                {
                    int _remainder = (int)(value % dec);
                    result.Add(CHAR_CODE[_remainder]);
                    value = Math.Truncate(value / dec);
                }
            }
            int current_length = result.Count;
            if (min_length > 0 && current_length < min_length)
            {
                for (int i = 0; i < (min_length - current_length); i++)
                {
                    result.Add(CHAR_CODE[0]);
                }
            }
            if (max_length > 0 && current_length > max_length)
            {
                result.RemoveRange(max_length, result.Count - max_length);
            }
            result.Reverse();
            return new string(result.ToArray());
        }
        /// <summary>   将<see cref="int"/>转为dec36进制. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="min_length">   (Optional) Length of the minimum. </param>
        /// <param name="max_length">   (Optional) Length of the maximum. </param>
        /// <returns>   限制值 between the given minimum and maximum length. </returns>
        public static string ToDec36String(int value, int min_length = 0, int max_length = 0)
        {
            return ToDecString(value, 36, min_length, max_length);
        }
        /// <summary>   将<see cref="long"/>转为dec36进制. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="min_length">   (Optional) Length of the minimum. </param>
        /// <param name="max_length">   (Optional) Length of the maximum. </param>
        /// <returns>   限制值 between the given minimum and maximum length. </returns>
        public static string ToDec36String(long value, int min_length = 0, int max_length = 0)
        {
            return ToDecString(value, 36, min_length, max_length);
        }
        /// <summary>   将<see cref="decimal"/>转为dec36进制. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="min_length">   (Optional) Length of the minimum. </param>
        /// <param name="max_length">   (Optional) Length of the maximum. </param>
        /// <returns>   限制值 between the given minimum and maximum length. </returns>
        public static string ToDec36String(decimal value, int min_length = 0, int max_length = 0)
        {
            return ToDecString(value, 36, min_length, max_length);
        }


        #region --ToInt32ByDecStr--

        /// <summary>
        /// 将2-36进制的字符串转为十进值结果(默认dec>36时则所有数字取10个编码)
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="dec">10=>2-36;2/8/10/16的类型会转而使用<see cref="Convert.ToInt32"/>来实现;当输入10而传入的str有大小写时会默认取大写逻辑(String.IsNullOrWhiteSpace(value)则返回0)</param>
        /// <returns>输入至当前允许输入>36时则值为全部为10</returns>
        public static int ToInt32ByDecStr(string value, int dec = 0)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            if (dec <= 0 || dec > CHAR_CODE.Length)
            {
                dec = CHAR_CODE.Length;
            }
            switch (dec)
            {
                case (2):
                case (8):
                case (10):
                case (16):
                    return Convert.ToInt32(value, dec);
                default:
                    int sum = 0;
                    int power = value.Length;
                    foreach (char digit in value)
                    {
                        int _index = Array.IndexOf(CHAR_CODE, char.ToUpper(digit));
                        sum += _index * (int)MathHelper.Pow(dec, --power);
                    }
                    return sum;
            }
        }
        /// <summary>
        /// 将2-36进制的字符串转为十进值结果(默认dec>36时则所有数字取10个编码)
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="dec">10=>2-36;2/8/10/16的类型会转而使用<see cref="Convert.ToInt64"/>来实现;当输入10而传入的str有大小写时会默认取大写逻辑(String.IsNullOrWhiteSpace(value)则返回0)</param>
        /// <returns>输入至当前允许输入>36时则值为全部为10</returns>
        public static long ToInt64ByDecStr(string value, int dec = 0)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            if (dec <= 0 || dec > CHAR_CODE.Length)
            {
                dec = CHAR_CODE.Length;
            }
            switch (dec)
            {
                case (2):
                case (8):
                case (10):
                case (16):
                    return Convert.ToInt64(value, dec);
                default:
                    long sum = 0;
                    int power = value.Length;
                    foreach (char digit in value)
                    {
                        int _index = Array.IndexOf(CHAR_CODE, char.ToUpper(digit));
                        sum += _index * (long)MathHelper.Pow(dec, --power);
                    }
                    return sum;
            }
        }
        /// <summary>
        /// 将2-36进制的字符串转为数字结果(默认dec>36时则所有数字取10个编码)
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="dec">10=>2-36;当传入的str有大小写时会默认取大写逻辑(String.IsNullOrWhiteSpace(value)则返回0)</param>
        /// <returns>输入至当前允许输入>36时则值为全部为10</returns>
        public static decimal ToNumByDecStr(string value, int dec = 0)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            if (dec <= 0 || dec > CHAR_CODE.Length)
            {
                dec = CHAR_CODE.Length;
            }
            decimal sum = 0;
            int power = value.Length;
            foreach (char digit in value)
            {
                int _index = Array.IndexOf(CHAR_CODE, char.ToUpper(digit));
                sum += _index * MathHelper.Pow(dec, --power);
            }
            return sum;
        }

        /// <summary>   将2-36进制的字符串转为十进值结果. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The 32 by dec 36 string. </returns>
        public static int ToInt32ByDec36Str(string value)
        {
            return ToInt32ByDecStr(value, 36);
        }
        /// <summary>   将2-36进制的字符串转为十进值结果. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The 64 by dec 36 string. </returns>
        public static long ToInt64ByDec36Str(string value)
        {
            return ToInt64ByDecStr(value, 36);
        }
        /// <summary>   将2-36进制的字符串转为数字结果. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The number by dec 36 string. </returns>
        public static decimal ToNumByDec36Str(string value)
        {
            return ToNumByDecStr(value, 36);
        }
        #endregion --ToInt32ByDecStr--
        #endregion

        #region -- 将T转化为任意可胜任的类型 --

        #region -- 为空类型特色转化 --

        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Boolean}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Boolean}"/>. </returns>
        public static bool? ToNullableBoolean(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return ToBoolean(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Char}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Char}"/>. </returns>
        public static char? ToNullableChar(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToChar(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Byte}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Byte}"/>. </returns>
        public static byte? ToNullableByte(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToByte(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{SByte}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{SByte}"/>. </returns>
        public static sbyte? ToNullableSByte(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToSByte(value);
        }

        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Int16}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Int16}"/>. </returns>
        public static short? ToNullableInt16(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToInt16(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{UInt16}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{UInt16}"/>. </returns>
        public static ushort? ToNullableUInt16(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToUInt16(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Int32}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Int32}"/>. </returns>
        public static int? ToNullableInt32(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToInt32(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{UInt32}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{UInt32}"/>. </returns>
        public static uint? ToNullableUInt32(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToUInt32(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Int64}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Int64}"/>. </returns>
        public static long? ToNullableInt64(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToInt64(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{UInt64}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{UInt64}"/>. </returns>
        public static ulong? ToNullableUInt64(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToUInt64(value);
        }

        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Single}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Single}"/>. </returns>
        public static float? ToNullableSingle(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToSingle(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Double}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Double}"/>. </returns>
        public static double? ToNullableDouble(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToDouble(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{Decimal}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{Decimal}"/>. </returns>
        public static decimal? ToNullableDecimal(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToDecimal(value);
        }

        /// <summary>   将<see cref="object"/>转化为<see cref="Nullable{DateTime}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{DateTime}"/>. </returns>
        public static DateTime? ToNullableDateTime(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return null;
            }
            return Convert.ToDateTime(value);
        }
        /// <summary>   将<see cref="string"/>转化为<see cref="Nullable{DateTime}"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="format">   Describes the format to use. </param>
        /// <returns>   The given data converted to a <see cref="Nullable{DateTime}"/>. </returns>

        public static DateTime? ToNullableDateTime(string value, string format = null)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            if (String.IsNullOrWhiteSpace(format))
            {
                if (DateTime.TryParse(value, out DateTime date))
                {
                    return date;
                }
            }
            else if (DateTime.TryParseExact(value, format, null, System.Globalization.DateTimeStyles.None, out DateTime exactDate))
            {
                return exactDate;
            }
            return null;
        }

        #endregion -- 为空类型特色转化 --

        /// <summary>   将<see cref="object"/>转化为<see cref="Boolean"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Boolean"/>. </returns>

        public static bool ToBoolean(object value, bool default_value = false)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            string text = (value?.ToString() ?? String.Empty).ToUpper();
            if (String.IsNullOrWhiteSpace(text))
            {
                return default_value;
            }
            if ("TRUE" == text || "YES" == text || "T" == text || "Y" == text || "1" == text)
            {
                return true;
            }
            if (int.TryParse(text, out int number) && number > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Char"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Char"/>. </returns>
        public static char ToChar(object value, char default_value = ' ')
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToChar(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Byte"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Byte"/>. </returns>
        public static byte ToByte(object value, byte default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToByte(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="SByte"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="SByte"/>. </returns>
        public static sbyte ToSByte(object value, sbyte default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToSByte(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Int16"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Int16"/>. </returns>
        public static short ToInt16(object value, short default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToInt16(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="UInt16"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="UInt16"/>. </returns>
        public static ushort ToUInt16(object value, ushort default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToUInt16(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Int32"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Int32"/>. </returns>
        public static int ToInt32(object value, int default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToInt32(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="UInt32"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="UInt32"/>. </returns>
        public static uint ToUInt32(object value, uint default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToUInt32(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Int64"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Int64"/>. </returns>
        public static long ToInt64(object value, long default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToInt64(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="UInt64"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="UInt64"/>. </returns>
        public static ulong ToUInt64(object value, ulong default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToUInt64(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Single"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Single"/>. </returns>
        public static float ToSingle(object value, float default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToSingle(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Double"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Double"/>. </returns>
        public static double ToDouble(object value, double default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToDouble(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="Decimal"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <param name="default_value">    (Optional) The default value. </param>
        /// <returns>   The given data converted to a <see cref="Decimal"/>. </returns>
        public static decimal ToDecimal(object value, decimal default_value = 0)
        {
            if (value == null || value == DBNull.Value)
            {
                return default_value;
            }
            if (value is string && String.IsNullOrWhiteSpace(value as string))
            {
                return default_value;
            }
            return Convert.ToDecimal(value);
        }
        /// <summary>   将<see cref="object"/>转化为<see cref="DateTime"/>. </summary>
        /// <param name="value">    The value. </param>
        /// <returns>   The given data converted to a <see cref="DateTime"/>. </returns>
        public static DateTime ToDateTime(object value)
        {
            return Convert.ToDateTime(value);
        }

        #endregion -- 将T转化为任意可胜任的类型 --
        #endregion -- 类型转义为其它类型 --
    }
}
