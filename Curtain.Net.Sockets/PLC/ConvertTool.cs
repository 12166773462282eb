/*
 * Converts PLC data between byte arrays, hex strings and bool arrays, and defines the event data
 * for server messages. ReverseBy2 swaps bytes in pairs. The hex methods move between bytes and
 * fixed-width hex text, with BytesToHexStr built on ByteToHexStr. BoolsToBytes and BytesToBools
 * pack and unpack bits with the lowest bit first. The conversion methods are static and keep no
 * state. ServerMessageEventArgs carries a message type, client and server sessions, a code, text
 * and an optional exception, and its setters are internal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Curtain.Net.Sockets.PLC
{
    public static class ConvertTool
    {
        #region Byte[]转换类

        /// <summary>
        /// 字节数组按2字节逆序（高低字数据转换）
        /// <para>AB CD =&gt; CD AB</para>
        /// </summary>
        /// <param name="data">要转换的数据</param>
        /// <returns></returns>
        public static byte[] ReverseBy2(byte[] data)
        {
            // An odd length is rounded down, so the last unpaired byte is left out of the result;
            // e.g. AB CD EF gives CD AB.
            int len = data.Length;
            if (len % 2 != 0)
            {
                len--;
            }
            byte[] result = new byte[len];
            // Both indices advance by 2, so each pass writes one swapped pair.
            for (int i = 0, j = 1; i < len && j < len; i += 2, j += 2)
            {
                result[i] = data[j];
                result[j] = data[i];
            }
            return result;
        }

        /// <summary>
        /// 十六进制字符串转字节数组
        /// </summary>
        /// <param name="hex">16进制字符串</param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] HexStrToBytes(string hex, int length = 2)
        {
            // Null, empty or whitespace-only input returns null rather than an empty array.
            if (string.IsNullOrWhiteSpace(hex))
            {
                return null;
            }
            // Spaces are removed first, so "0A 1B" and "0A1B" both parse to {0x0A, 0x1B}.
            if (hex.IndexOf(' ') >= 0)
            {
                hex = hex.Replace(" ", "");
            }
            int i = 0;
            var bytes = new List<byte>();
            // Each chunk of length characters is read as one base-16 byte. If the text length is
            // not a multiple of length, the last Substring runs past the end and throws, and a
            // chunk above FF throws from Convert.ToByte.
            for (; i < hex.Length; i += length)
            {
                bytes.Add(Convert.ToByte(hex.Substring(i, length), 16));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// 字节数组转十六进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string BytesToHexStr(byte[] bytes, int length = 2)
        {
            // Null or empty input returns null, not an empty string.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            var sb = new StringBuilder();
            foreach (byte item in bytes)
            {
                sb.Append(ByteToHexStr(item, length));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字节转十六进制字符串
        /// </summary>
        /// <param name="item"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string ByteToHexStr(byte item, int length = 2)
        {
            // Convert.ToString gives lowercase hex without leading zeros, so it is upper-cased and
            // left-padded; e.g. 10 becomes "a", then "A", then "0A". A length smaller than the
            // digit count does not truncate.
            return Convert.ToString(item, 16).ToUpper().PadLeft(length, '0');
        }

        /// <summary>
        /// 布尔数据转字节数组
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] BoolsToBytes(bool[] data)
        {
            if (data == null)
            {
                return null;
            }
            var result = new List<byte>();

            // Each group of up to eight bools becomes one byte, and a final partial group is
            // padded with zero bits, so 9 bools give 2 bytes.
            for (int i = 0; i < data.Length; i += 8)
            {
                byte d = 0;
                for (int k = 0; k < 8 && i + k < data.Length; k++)
                {
                    if (data[i + k])
                    {
                        // Element k of the group sets bit k, lowest bit first; e.g.
                        // {true,false,true} gives 1 + 4 = 5.
                        d += (byte)System.Math.Pow(2, k);
                    }
                }

                result.Add(d);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 字节数组转布尔数组
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool[] BytesToBools(byte[] data, int length)
        {
            if (data == null)
            {
                return null;
            }
            var result = new List<bool>();
            foreach (byte row in data)
            {
                // Binary text has no leading zeros and puts the most significant bit first, so it
                // is reversed to put bit 0 first; e.g. 5 gives "101", and positions past the text
                // stay false.
                var td = Convert.ToString(row, 2).ToCharArray();
                Array.Reverse(td);
                // length counts the bools still wanted. Each byte yields at most 8 and reduces it
                // by 8, so with length 10 and three bytes the first gives 8 bools, the second 2
                // and the third none.
                int max = Math.Max(0, Math.Min(8, length));
                length -= 8;
                var td_result = new bool[max];
                for (int i = 0; i < max && i < td.Length; i++)
                {
                    td_result[i] = td[i] == '1';
                }
                result.AddRange(td_result);
            }
            return result.ToArray();
        }
        #endregion
    }


    /// <summary>
    /// Event data for a server message; properties are filled inside the assembly and read by
    /// handlers.
    /// </summary>
    [Serializable]
    public sealed class ServerMessageEventArgs : EventArgs
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public ServerMessageType Type { get; internal set; }

        /// <summary>
        /// 客户端会话
        /// </summary>
        public ClientSession Client { get; internal set; }

        /// <summary>
        /// 服务端会话
        /// </summary>
        public ServerSession Server { get; internal set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string Code { get; internal set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; internal set; }

        /// <summary>
        /// 错误时才有
        /// </summary>
        public Exception Exception { get; internal set; }

        public ServerMessageEventArgs()
        {
        }

        public override string ToString()
        {
            // The doubled braces print literal braces around the field list, and null fields show
            // as empty text.
            return string.Format("{{Code:{0},Message:{1},Type:{2},Client:{3},Server:{4},Exception:{5}   }}"
                , Code, Message, Type, Client, Server, Exception);
        }
    }
}
