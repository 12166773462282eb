/*
 * Builds and parses ASCII-text frames for a Melsec PLC, where every word travels as four hex
 * characters. GetReadMessage and GetWriteMessageCore assemble a command string, turn it into ASCII
 * bytes with ToSendFromCommand, and store both on the message. On the write path,
 * SetWriteValueToSendData first fills Content with the value's words, low word first. When a reply
 * arrives, CheckHead matches its head against the stored CommandBytes and sets PLCError,
 * GetContentLength tells how many more characters to read, and SetReadValueFromBytes turns the hex
 * Content back into a typed Value. CheckHead therefore needs CommandBytes to be set from the
 * request beforehand.
 */
using System;
using System.Linq;
using System.Text;

namespace Curtain.Net.Sockets.PLC.Model.Melsec
{
    /// <summary>
    /// 三菱ACII码的A兼容1E帧协议类
    /// </summary>
    public class MelsecA1EAsciiModel : ClientModel
    {
        /// <summary>
        /// 接收超时，单位：ms
        /// </summary>
        public override int ReceiveTimeout { get { return 5000; } }

        /// <summary>
        /// 发送超时，单位：ms
        /// </summary>
        public override int SendTimeout { get { return 3000; } }

        /// <summary>
        /// 报文头部长度
        /// </summary>
        public override int HeadLength { get { return 4; } }

        /// <summary>
        /// 获取报文体（各种读写内容）长度，要根据头数据
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public override int GetContentLength(PLCMessage m)
        {
            // Lengths here are counted in ASCII characters. On an error reply, only a head ending
            // in "5B" is followed by 4 more characters; any other error code has no body.
            if (m.PLCError)
            {
                return m.Head.EndsWith("5B") ? 4 : 0;
            }
            else if (m.MessageType == PLCMessageType.Read)
            {
                // Each read word arrives as four hex characters, so a Length of 2 expects 8
                // characters after the head.
                return m.Length * 4;
            }
            else if (m.MessageType == PLCMessageType.Write || m.Head == "8100")
            {
                // Write acknowledgements, and a head of "8100", carry nothing after the head.
                return 0;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 检查报文头
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public override bool CheckHead(PLCMessage m)
        {
            // A head must be exactly HeadLength (4) bytes before its bytes are compared.
            if (m == null || m.HeadBytes == null || m.HeadBytes.Length != HeadLength)
            {
                return false;
            }

            // A valid reply echoes the command's second character and raises its first by 8. For a
            // read command starting "01", ASCII '0' (0x30) becomes '8' (0x38), so a valid head
            // starts "81"; a write starting "03" expects "83". This dereferences CommandBytes, so
            // the request must already have been built.
            if (m.HeadBytes[1] == m.CommandBytes[1] && ((int)m.HeadBytes[0] - (int)m.CommandBytes[0]) == 8)
            {
                // The last two head characters are the end code; anything other than "00" marks
                // the message as failed, which GetContentLength and SetReadValueFromBytes then act
                // on.
                m.PLCError = !m.Head.EndsWith("00");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 把命令转换为发送数据
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override byte[] ToSendFromCommand(string command)
        {
            // Null or empty commands give null rather than an empty byte array.
            if (string.IsNullOrEmpty(command))
            {
                return null;
            }
            return Encoding.ASCII.GetBytes(command);
        }

        /// <summary>
        /// 把接收到的数据转换为返回的内容
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public override string ToResponseFromReceive(byte[] receive)
        {
            // Null or empty input yields null rather than an empty string.
            if (receive == null || receive.Length == 0)
            {
                return null;
            }
            return Encoding.ASCII.GetString(receive);
        }

        /// <summary>
        /// 从Bytes中读取Value
        /// </summary>
        /// <typeparam name="TValue">Value的类型</typeparam>
        /// <param name="plc_m">PLC消息</param>
        /// <param name="encoding">编码</param>
        public override void SetReadValueFromBytes<TValue>(PLCMessage<TValue> plc_m, System.Text.Encoding encoding = null)
        {
            // Errored or empty replies leave Value untouched.
            if (plc_m.PLCError || plc_m.ContentBytes == null || plc_m.ContentBytes.Length == 0)
            {
                return;
            }

            byte[] contentBytes = plc_m.ContentBytes;
            object value = null;
            // Reorders the 4-character words from last to first, since the low word comes first:
            // Content "56781234" becomes "12345678", which the 32- and 64-bit branches parse as
            // 0x12345678. Characters beyond a multiple of 4 are dropped. The single-word types
            // below parse Content directly.
            string content = string.Concat(Enumerable.Range(0, plc_m.Content.Length / 4).Reverse().Select(i => plc_m.Content.Substring(i * 4, 4)));
            // When TValue is a value type such as int, Value is not null, so these is tests select
            // the branch by type. A bool reads only the lowest bit of the word.
            if (plc_m.Value is bool)
            {
                value = (Convert.ToInt32(plc_m.Content, 16) & 1) != 0;
            }
            else if (plc_m.Value is byte)
            {
                value = Convert.ToByte(plc_m.Content, 16);
            }
            else if (plc_m.Value is short)
            {
                value = Convert.ToInt16(plc_m.Content, 16);
            }
            else if (plc_m.Value is ushort)
            {
                value = Convert.ToUInt16(plc_m.Content, 16);
            }
            else if (plc_m.Value is int)
            {
                value = Convert.ToInt32(content, 16);
            }
            else if (plc_m.Value is uint)
            {
                value = Convert.ToUInt32(content, 16);
            }
            else if (plc_m.Value is long)
            {
                value = Convert.ToInt64(content, 16);
            }
            else if (plc_m.Value is ulong)
            {
                value = Convert.ToUInt64(content, 16);
            }
            else
            {
                // For reference types Value may be null, so TValue itself is inspected; object
                // returns with Value as it was.
                Type type = typeof(TValue);
                if (type == typeof(object))
                {
                    return;
                }
                else if (type == typeof(string))
                {
                    // Strings go through ConvertTool.HexStrToBytes and ConvertTool.ReverseBy2
                    // before ASCII decoding.
                    contentBytes = ConvertTool.HexStrToBytes(plc_m.Content, 2);
                    value = System.Text.Encoding.ASCII.GetString(ConvertTool.ReverseBy2(contentBytes));
                }
            }

            // Any type without a branch above, e.g. float, arrives here with value null and is
            // rejected.
            if (value == null)
            {
                throw new NotSupportedException(typeof(TValue).Name);
            }
            else
            {
                plc_m.Value = (TValue)value;
                return;
            }
        }

        /// <summary>
        /// 把Value写入发送数据Content（每个字4个16进制字符，低位字在前），返回字的个数
        /// </summary>
        /// <typeparam name="TValue">Value的类型</typeparam>
        /// <param name="plc_m">PLC消息</param>
        /// <param name="length">字符串的字数</param>
        private int SetWriteValueToSendData<TValue>(PLCMessage<TValue> plc_m, int length)
        {
            // Produces an even number of bytes so that they pair into words.
            object value = plc_m.Value;
            byte[] bytes;
            if (value is bool)
            {
                // bool and byte are padded with a zero high byte to fill one word.
                bytes = new byte[] { (byte)((bool)value ? 1 : 0), 0 };
            }
            else if (value is byte)
            {
                bytes = new byte[] { (byte)value, 0 };
            }
            else if (value is short)
            {
                // BitConverter uses the host's byte order; on a little-endian host the first byte
                // of each pair is the low byte, as the loop below expects.
                bytes = BitConverter.GetBytes((short)value);
            }
            else if (value is ushort)
            {
                bytes = BitConverter.GetBytes((ushort)value);
            }
            else if (value is int)
            {
                bytes = BitConverter.GetBytes((int)value);
            }
            else if (value is uint)
            {
                bytes = BitConverter.GetBytes((uint)value);
            }
            else if (value is long)
            {
                bytes = BitConverter.GetBytes((long)value);
            }
            else if (value is ulong)
            {
                bytes = BitConverter.GetBytes((ulong)value);
            }
            else if (value is string)
            {
                bytes = Encoding.ASCII.GetBytes((string)value);
                // Pads the ASCII bytes with zeros to at least length words and to an even count.
                // "ABC" with length 0 becomes 4 bytes (2 words); with length 4 it becomes 8 bytes.
                // A longer string is never cut.
                Array.Resize(ref bytes, Math.Max(length * 2, bytes.Length + bytes.Length % 2));
            }
            else
            {
                throw new NotSupportedException(typeof(TValue).Name);
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i += 2)
            {
                // Each pair becomes one word, low byte first, printed as four hex digits. Int
                // 0x12345678 gives bytes 78 56 34 12 and so Content "56781234", the order that
                // SetReadValueFromBytes reverses.
                sb.Append((bytes[i] | bytes[i + 1] << 8).ToString("X4"));
            }
            plc_m.Content = sb.ToString();
            // The returned word count becomes the command's length field.
            return bytes.Length / 2;
        }

        /// <summary>
        /// 获取读数据的二进制数据，Length表示单位的个数，读字表示word的个数，读位表示word的个数（bit=Length*16）
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<TValue> GetReadMessage<TValue>(char code, int number, int length = 1)
        {
            PLCMessage<TValue> plc_m = new PLCMessage<TValue>(PLCMessageType.Read) { Code = code.ToString(), Number = number.ToString(), Length = length };

            // A length below 1 returns the message with no Command or CommandBytes set.
            if (plc_m.Length < 1)
            {
                return plc_m;
            }

            // Command layout: a fixed prefix, the device code as two hex digits of its character
            // value, "20", the address as eight hex digits, the word count as two hex digits, then
            // "00". Reading 2 words from 'D' at 100 gives "01FF000C" + "44" + "20" + "00000064" +
            // "02" + "00".
            StringBuilder sb = new StringBuilder("01FF000C");
            sb.Append(((int)code).ToString("X2"));
            sb.Append("20");
            sb.Append(number.ToString("X8"));
            sb.Append(length.ToString("X2"));
            sb.Append("00");

            plc_m.Command = sb.ToString();
            plc_m.CommandBytes = ToSendFromCommand(plc_m.Command);

            return plc_m;
        }

        /// <summary>
        /// 获取读数据的二进制数据，Length表示单位的个数，读字表示word的个数，读位表示word的个数（bit=Length*16）
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<TValue> GetReadMessage<TValue>(string code, string number, int length = 1)
        {
            // Uses only the first character of code and parses number as a decimal integer; the
            // address is still sent in hex.
            return GetReadMessage<TValue>(code[0], Convert.ToInt32(number), length);
        }

        /// <summary>
        /// 获取写数据的二进制数据，Length表示单位的个数，写字表示word的个数，写位表示word的个数（bit=Length*16）
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="value">写入的值</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<TValue> GetWriteMessage<TValue>(char code, int number, TValue value, int length = 0)
        {
            return GetWriteMessageCore<TValue>(code, number, value, length);
        }

        /// <summary>
        /// 获取写数据的二进制数据，Length表示单位的个数，写字表示word的个数，写位表示word的个数（bit=Length*16）
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="value">写入的值</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<TValue> GetWriteMessage<TValue>(string code, string number, TValue value, int length = 0)
        {
            return GetWriteMessageCore<TValue>(code[0], Convert.ToInt32(number), value, length);
        }

        /// <summary>
        /// 获取写数据的二进制数据，Length表示单位的个数，写字表示word的个数，写位表示word的个数（bit=Length*16）
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="value">写入的值</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        private PLCMessage<TValue> GetWriteMessageCore<TValue>(char code, int number, TValue value, int length = 0)
        {
            // Length is fixed to 1 here. The header instead carries the word count returned by
            // SetWriteValueToSendData, which must run first because it also fills Content.
            PLCMessage<TValue> plc_m = new PLCMessage<TValue>(PLCMessageType.Write) { Code = code.ToString(), Number = number.ToString(), Value = value, Length = 1 };
            // The length argument only matters for strings, as their minimum padded size in words.
            length = SetWriteValueToSendData(plc_m, length);
            // Same layout as a read command but with a different leading code, followed by the
            // data words from Content.
            StringBuilder sb = new StringBuilder("03FF000C");
            sb.Append(((int)code).ToString("X2"));
            sb.Append("20");
            sb.Append(number.ToString("X8"));
            sb.Append(length.ToString("X2"));
            sb.Append("00");
            sb.Append(plc_m.Content);

            plc_m.Command = sb.ToString();
            plc_m.CommandBytes = ToSendFromCommand(plc_m.Command);
            return plc_m;
        }
    }
}
