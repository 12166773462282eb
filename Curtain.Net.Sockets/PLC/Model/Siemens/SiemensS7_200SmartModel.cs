/*
 * Builds binary request frames for a Siemens S7-200 Smart PLC and decodes its replies.
 * OnSocketConnect runs a two-step handshake with two fixed frames before any reads or writes. Read
 * requests come from GetReadMessageCore: it has SetReadBytesLength work out the byte count and
 * SiemensS7_AddressData resolve the address, then lays out a 31-byte frame. Writes come from
 * GetWriteMessageCore, which first has SetWriteValueToSendData turn the value into high-byte-first
 * bytes. Replies are checked by CheckHead on a 4-byte head and sized by GetContentLength, and
 * SetReadValueFromBytes takes the data that follows the first 21 bytes of the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Curtain.Net.Sockets.PLC.Model.Siemens
{
    /// <summary>
    /// 西门子S7_200Smart的Tcp帧协议类
    /// </summary>
    public class SiemensS7_200SmartModel : ClientModel
    {
        /// <summary>
        /// First handshake frame, sent unchanged by OnSocketConnect; its reply body is expected to
        /// be 18 bytes.
        /// </summary>
        private static readonly byte[] PLC_Head1 = new byte[22]
        {
               0x03, 0x00, 0x00, 0x16, 0x11, 0xE0, 0x00, 0x00, 0x00, 0x01, 0x00, 0xC1, 0x02, 0x10, 0x00, 0xC2, 0x02, 0x03, 0x00, 0xC0, 0x01, 0x0A
        };

        /// <summary>
        /// Second handshake frame, sent only after the first succeeds; its reply body is expected
        /// to be 23 bytes.
        /// </summary>
        private static readonly byte[] PLC_Head2 = new byte[25]
        {
               0x03, 0x00, 0x00, 0x19, 0x02, 0xF0, 0x80, 0x32, 0x01, 0x00, 0x00, 0xCC, 0xC1, 0x00, 0x08, 0x00, 0x00, 0xF0, 0x00, 0x00, 0x01, 0x00, 0x01, 0x03, 0xC0
        };

        /// <summary>
        /// 接收超时，单位：ms
        /// </summary>
        public override int ReceiveTimeout { get { return 5000; } }

        /// <summary>
        /// 发送超时，单位：ms
        /// </summary>
        public override int SendTimeout { get { return 5000; } }

        /// <summary>
        /// 报文头部长度
        /// </summary>
        public override int HeadLength { get { return 4; } }

        /// <summary>
        /// 在成功连接到PLC之后要执行的Socket操作，因为每个PLC的协议都不同，所以这些代码不是通用的，所以提供了这个接口
        /// </summary>
        /// <param name="socket">当前Socket</param>
        public override void OnSocketConnect(PLCSocket socket)
        {
            // Only a SocketClient of this model runs the handshake; any other socket is left as it
            // is.
            var client = socket as SocketClient<SiemensS7_200SmartModel>;
            if (client != null)
            {
                // Length here is the expected reply body size. GetContentLength returns it, and
                // CheckHead requires HeadBytes[3] to equal Length + 4.
                var m = new PLCMessage(PLCMessageType.SocketConnect1) { CommandBytes = PLC_Head1, Length = 18 };
                var r = client.DoCommand(m);
                // The second frame is sent only when the first succeeds, so r reflects whichever
                // step ran last.
                if (r.Successed)
                {
                    m = new PLCMessage(PLCMessageType.SocketConnect2) { CommandBytes = PLC_Head2, Length = 23 };
                    r = client.DoCommand(m);
                }
                if (!r.Successed)
                {
                    // A failed step aborts the connection by throwing with the result's message.
                    throw new Exception(r.Message);
                }
            }
        }

        /// <summary>
        /// 获取报文体（各种读写内容）长度，要根据头数据
        /// </summary>
        /// <param name="plc_m"></param>
        /// <returns></returns>
        public override int GetContentLength(PLCMessage plc_m)
        {
            // When an error has already been flagged, no body is expected.
            if (plc_m.PLCError)
            {
                return 0;
            }
            else if (plc_m.MessageType == PLCMessageType.SocketConnect1 || plc_m.MessageType == PLCMessageType.SocketConnect2)
            {
                // Handshake replies use the fixed size set in OnSocketConnect.
                return plc_m.Length;
            }
            else if (plc_m.MessageType == PLCMessageType.Write)
            {
                if (plc_m.HeadBytes != null && plc_m.HeadBytes.Length == HeadLength)
                {
                    // Write replies are sized from head byte 3 minus the 4 head bytes; a head
                    // ending 0x16 gives 22 - 4 = 18.
                    return plc_m.HeadBytes[3] - 4;
                }
                else
                {
                    return 0;
                }
            }
            else if (plc_m.MessageType == PLCMessageType.Read)
            {
                int len = 0;
                if (plc_m.HeadBytes != null && plc_m.HeadBytes.Length == HeadLength)
                {
                    // Bytes 2 and 3 hold the total frame length, high byte first, and subtracting
                    // the head gives the body. A head of 03 00 00 1D means 29 - 4 = 25 body bytes,
                    // of which 4 are data.
                    len = plc_m.HeadBytes[2] * 256 + plc_m.HeadBytes[3] - 4;
                }
                // Data starts at body offset 21, so a body of 21 bytes or fewer carries no value
                // and is flagged as an error; the length is still returned.
                if (len <= 21)
                {
                    plc_m.PLCError = true;
                }
                return len;
            }
            else if (plc_m.MessageType == PLCMessageType.Write)
            {
                return 18;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 检查报文头
        /// </summary>
        /// <param name="plc_m"></param>
        /// <returns></returns>
        public override bool CheckHead(PLCMessage plc_m)
        {
            // A head must be exactly 4 bytes.
            if (plc_m == null || plc_m.HeadBytes == null || plc_m.HeadBytes.Length != HeadLength)
            {
                return false;
            }
            else if (plc_m.HeadBytes[1] == 0 && plc_m.HeadBytes[0] == 3)
            {
                // Every accepted reply starts 03 00. Handshake replies must also state a total
                // length of Length + 4 in byte 3, e.g. 22 for the first step. Other replies are
                // accepted here and sized later by GetContentLength.
                if (plc_m.MessageType == PLCMessageType.SocketConnect1 || plc_m.MessageType == PLCMessageType.SocketConnect2)
                {
                    if (plc_m.HeadBytes[3] == plc_m.Length + 4)
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 把命令转换为发送数据，这里的命令一般是16进制的字符串，除MC协议以外，一般PLC都是16进制字符串
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override byte[] ToSendFromCommand(string command)
        {
            // Null or empty gives null; otherwise the hex string is converted to bytes via
            // ConvertTool.HexStrToBytes.
            if (string.IsNullOrEmpty(command))
            {
                return null;
            }
            return ConvertTool.HexStrToBytes(command, 2);
        }

        /// <summary>
        /// 把接收到的数据转换为返回的内容，这里的内容一般是16进制的字符串，除MC协议以外，一般PLC都是16进制字符串
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public override string ToResponseFromReceive(byte[] receive)
        {
            // Null or empty gives null; otherwise the bytes are rendered as a hex string, the
            // reverse of ToSendFromCommand.
            if (receive == null || receive.Length == 0)
            {
                return null;
            }
            return ConvertTool.BytesToHexStr(receive, 2);
        }

        /// <summary>
        /// 从Bytes中读取Value
        /// </summary>
        /// <typeparam name="TValue">Value的类型</typeparam>
        /// <param name="plc_m">PLC消息</param>
        /// <param name="encoding">编码</param>
        public override void SetReadValueFromBytes<TValue>(PLCMessage<TValue> plc_m, System.Text.Encoding encoding = null)
        {
            // The first 21 body bytes precede the data, so a missing or shorter body marks the
            // message as failed and leaves Value as it was.
            if (plc_m.ContentBytes == null || plc_m.ContentBytes.Length <= 21)
            {
                plc_m.PLCError = true;
                return;
            }
            else
            {
                // Copies only the data part, so contentBytes[0] is the first data byte.
                var contentLength = plc_m.ContentBytes.Length - 21;
                var contentBytes = new byte[contentLength];
                Array.Copy(plc_m.ContentBytes, 21, contentBytes, 0, contentBytes.Length);

                object value = null;
                // When TValue is a value type, Value is not null, so the is tests dispatch on the
                // type.
                if (plc_m.Value is bool)
                {
                    // bool and byte read only the first data byte; any non-zero byte counts as
                    // true.
                    value = contentBytes[0] != 0;
                }
                else if (plc_m.Value is byte)
                {
                    value = contentBytes[0];
                }
                else if (plc_m.Value is short)
                {
                    // The PLC sends multi-byte values high byte first, and reversing lets
                    // BitConverter read them on a little-endian host. Data 00 00 01 2C reverses to
                    // 2C 01 00 00 and reads as int 300.
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToInt16(contentBytes, 0);
                }
                else if (plc_m.Value is ushort)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToUInt16(contentBytes, 0);
                }
                else if (plc_m.Value is int)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToInt32(contentBytes, 0);
                }
                else if (plc_m.Value is uint)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToUInt32(contentBytes, 0);
                }
                else if (plc_m.Value is long)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToInt64(contentBytes, 0);
                }
                else if (plc_m.Value is ulong)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToUInt64(contentBytes, 0);
                }
                else if (plc_m.Value is float)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToSingle(contentBytes, 0);
                }
                else if (plc_m.Value is double)
                {
                    Array.Reverse(contentBytes);
                    value = BitConverter.ToDouble(contentBytes, 0);
                }
                else
                {
                    // Reference types are recognized through TValue itself, since Value may be
                    // null.
                    Type type = typeof(TValue);
                    if (type == typeof(object))
                    {
                        // object and byte[] receive the raw data bytes.
                        value = contentBytes;
                    }
                    else if (type == typeof(string))
                    {
                        // Strings decode with the given encoding, or with ASCII when none is
                        // passed.
                        value = (encoding ?? System.Text.Encoding.ASCII).GetString(contentBytes);
                    }
                    else if (type == typeof(bool[]))
                    {
                        // Length here is the number of bits requested, because SetReadBytesLength
                        // leaves it unchanged for bool[].
                        value = ConvertTool.BytesToBools(contentBytes, plc_m.Length);
                    }
                    else if (type == typeof(byte[]))
                    {
                        value = contentBytes;
                    }
                    else if (type == typeof(short[]))
                    {
                        var list = new List<short>();
                        var tempBto = new byte[2];
                        // Arrays are cut into element-sized chunks, each reversed from
                        // high-byte-first order before conversion; a short[] body of 00 01 00 02
                        // yields { 1, 2 }.
                        for (int i = 0; i < contentBytes.Length; i += 2)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 2);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToInt16(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(ushort[]))
                    {
                        var list = new List<ushort>();
                        var tempBto = new byte[2];
                        for (int i = 0; i < contentBytes.Length; i += 2)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 2);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToUInt16(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(int[]))
                    {
                        var list = new List<int>();
                        var tempBto = new byte[4];
                        for (int i = 0; i < contentBytes.Length; i += 4)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 4);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToInt32(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(uint[]))
                    {
                        var list = new List<uint>();
                        var tempBto = new byte[4];
                        for (int i = 0; i < contentBytes.Length; i += 4)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 4);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToUInt32(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(long[]))
                    {
                        var list = new List<long>();
                        var tempBto = new byte[8];
                        for (int i = 0; i < contentBytes.Length; i += 8)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 8);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToInt64(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(ulong[]))
                    {
                        var list = new List<ulong>();
                        var tempBto = new byte[8];
                        for (int i = 0; i < contentBytes.Length; i += 8)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 8);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToUInt64(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(float[]))
                    {
                        var list = new List<float>();
                        var tempBto = new byte[4];
                        for (int i = 0; i < contentBytes.Length; i += 4)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 4);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToSingle(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                    else if (type == typeof(double[]))
                    {
                        var list = new List<double>();
                        var tempBto = new byte[8];
                        for (int i = 0; i < contentBytes.Length; i += 8)
                        {
                            Array.Copy(contentBytes, i, tempBto, 0, 8);
                            Array.Reverse(tempBto);
                            list.Add(BitConverter.ToDouble(tempBto, 0));
                        }
                        value = list.ToArray();
                    }
                }

                // Types with no branch, e.g. decimal or char, end up with null here and are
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
        }

        /// <summary>
        /// 把Value转换为写入的Bytes（ContentBytes，高字节在前）
        /// </summary>
        /// <typeparam name="TValue">Value的类型</typeparam>
        /// <param name="plc_m">PLC消息</param>
        /// <param name="encoding">编码</param>
        internal static void SetWriteValueToSendData<TValue>(PLCMessage<TValue> plc_m, System.Text.Encoding encoding)
        {
            // Produces the data bytes for a write and stores them in ContentBytes. A non-null
            // encoding is needed when Value is a string.
            object value = plc_m.Value;
            byte[] contentBytes;
            if (value is bool)
            {
                // bool and byte take one byte each.
                contentBytes = new byte[] { (byte)((bool)value ? 1 : 0) };
            }
            else if (value is byte)
            {
                contentBytes = new byte[] { (byte)value };
            }
            else if (value is short)
            {
                // BitConverter gives the host byte order; numbers are reversed below into
                // high-byte-first order.
                contentBytes = BitConverter.GetBytes((short)value);
            }
            else if (value is ushort)
            {
                contentBytes = BitConverter.GetBytes((ushort)value);
            }
            else if (value is int)
            {
                contentBytes = BitConverter.GetBytes((int)value);
            }
            else if (value is uint)
            {
                contentBytes = BitConverter.GetBytes((uint)value);
            }
            else if (value is long)
            {
                contentBytes = BitConverter.GetBytes((long)value);
            }
            else if (value is ulong)
            {
                contentBytes = BitConverter.GetBytes((ulong)value);
            }
            else if (value is float)
            {
                contentBytes = BitConverter.GetBytes((float)value);
            }
            else if (value is double)
            {
                contentBytes = BitConverter.GetBytes((double)value);
            }
            else if (value is string)
            {
                // Strings are encoded as they are, with no terminator or length prefix added.
                contentBytes = encoding.GetBytes((string)value);
            }
            else if (value is byte[])
            {
                contentBytes = (byte[])value;
            }
            else if (value is bool[])
            {
                // bool[] is packed into bytes by ConvertTool.BoolsToBytes.
                contentBytes = ConvertTool.BoolsToBytes((bool[])value);
            }
            else
            {
                throw new NotSupportedException(typeof(TValue).Name);
            }

            // Only value types are reversed, so strings, byte[] and bool[] keep their order. On a
            // little-endian host, short 0x1234 gives 34 12 and becomes 12 34.
            if (value is ValueType)
            {
                Array.Reverse(contentBytes);
            }
            plc_m.ContentBytes = contentBytes;
        }

        /// <summary>
        /// 设置读取的长度，连带着会改变其他属性
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="plc_m">PLC消息</param>
        /// <returns></returns>
        private int SetReadBytesLength<TValue>(PLCMessage<TValue> plc_m)
        {
            // Returns the number of bytes to request. For single values and strings it also resets
            // Length to 1.
            if (plc_m.Value is bool)
            {
                plc_m.Length = 1;
                return plc_m.Length;
            }
            else if (plc_m.Value is byte)
            {
                plc_m.Length = 1;
                return plc_m.Length;
            }
            else if (plc_m.Value is short || plc_m.Value is ushort)
            {
                // Single numbers ask for their size in bytes: 2, 4 or 8.
                plc_m.Length = 1;
                return 2;
            }
            else if (plc_m.Value is int || plc_m.Value is uint || plc_m.Value is float)
            {
                plc_m.Length = 1;
                return 4;
            }
            else if (plc_m.Value is long || plc_m.Value is ulong || plc_m.Value is double)
            {
                plc_m.Length = 1;
                return 8;
            }
            else
            {
                Type type = typeof(TValue);
                if (type == typeof(object))
                {
                    // object requests Length bytes, as given.
                    return plc_m.Length;
                }
                else if (type == typeof(string))
                {
                    // For a string, the caller's length is the byte count, and Length itself
                    // becomes 1.
                    var temp = plc_m.Length;
                    plc_m.Length = 1;
                    return temp;
                }
                else if (type == typeof(bool[]))
                {
                    // Length bits round up to whole bytes: 10 bits need 10 / 8 + 1 = 2 bytes, and
                    // 16 bits need exactly 2.
                    return plc_m.Length / 8 + (plc_m.Length % 8 == 0 ? 0 : 1);
                }
                else if (type == typeof(byte[]))
                {
                    return plc_m.Length;
                }
                else if (type == typeof(short[]) || type == typeof(ushort[]))
                {
                    // Arrays request Length elements times the element size; for example, 3 ints
                    // need 12 bytes.
                    return plc_m.Length * 2;
                }
                else if (type == typeof(int[]) || type == typeof(uint[]) || type == typeof(float[]))
                {
                    return plc_m.Length * 4;
                }
                else if (type == typeof(long[]) || type == typeof(ulong[]) || type == typeof(double[]))
                {
                    return plc_m.Length * 8;
                }
                else
                {
                    // Unsupported types are rejected before any address is resolved or frame
                    // built.
                    throw new NotSupportedException(typeof(TValue).Name);
                }
            }
        }

        /// <summary>
        /// 获取读数据Bytes
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<TValue> GetReadMessage<TValue>(string code, string number, int length = 1)
        {
            return GetReadMessageCore<TValue>(code, number, length);
        }

        /// <summary>
        /// 获取读数据Bytes
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        private PLCMessage<TValue> GetReadMessageCore<TValue>(string code, string number, int length = 1)
        {
            // The message also carries the resolved address, which fills the frame below.
            PLCMessage<TValue, SiemensS7_AddressData> plc_m = new PLCMessage<TValue, SiemensS7_AddressData>(PLCMessageType.Read) { Code = code, Number = number, Length = length };

            // SetReadBytesLength runs before the address is resolved because its byte count sizes
            // the request, and it may change Length.
            plc_m.AddressData = SiemensS7_AddressData.GetAddressData(code, number, SetReadBytesLength(plc_m));

            // The bool and non-bool frames are identical except at index 22, which is 1 for a bool
            // and 2 otherwise.
            if (plc_m.Value is bool)
            {
                // After the fixed bytes come AddressData.Length and Block as two bytes each (high
                // byte first), the Storage code, and StartAddress as three bytes. The byte casts
                // keep the low 8 bits, so StartAddress 0x012345 gives 01 23 45.
                plc_m.CommandBytes = new byte[] {
                    3,
                    0,
                    0,
                    31,
                    2,
                    240,
                    128,
                    50,
                    1,
                    0,
                    0,
                    0,
                    1,
                    0,
                    14,
                    0,
                    0,
                    4,
                    1,
                    18,
                    10,
                    16,
                    1,
                    (Byte)(plc_m.AddressData.Length / 256),
                    (Byte)(plc_m.AddressData.Length % 256),
                    (Byte)(plc_m.AddressData.Block / 256),
                    (Byte)(plc_m.AddressData.Block % 256),
                    (Byte)plc_m.AddressData.Storage,
                    (Byte)((plc_m.AddressData.StartAddress / 256 / 256)),
                    (Byte)(plc_m.AddressData.StartAddress / 256),
                    (Byte)(plc_m.AddressData.StartAddress % 256)
                };
            }
            else
            {
                plc_m.CommandBytes = new byte[] {
                    3,
                    0,
                    0,
                    31,
                    2,
                    240,
                    128,
                    50,
                    1,
                    0,
                    0,
                    0,
                    1,
                    0,
                    14,
                    0,
                    0,
                    4,
                    1,
                    18,
                    10,
                    16,
                    2,
                    (Byte)(plc_m.AddressData.Length / 256),
                    (Byte)(plc_m.AddressData.Length % 256),
                    (Byte)(plc_m.AddressData.Block / 256),
                    (Byte)(plc_m.AddressData.Block % 256),
                    (Byte)plc_m.AddressData.Storage,
                    (Byte)((plc_m.AddressData.StartAddress / 256 / 256)),
                    (Byte)(plc_m.AddressData.StartAddress / 256),
                    (Byte)(plc_m.AddressData.StartAddress % 256)
                };
            }

            // Command mirrors the bytes as a hex string.
            plc_m.Command = ConvertTool.BytesToHexStr(plc_m.CommandBytes, 2);

            return plc_m;
        }

        /// <summary>
        /// 获取二进制的写数据
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="value">写入的值</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<TValue> GetWriteMessage<TValue>(string code, string number, TValue value, int length = 0)
        {
            // length is not used, and strings are encoded as ASCII.
            return GetWriteMessageCore<TValue>(code, number, value);
        }

        /// <summary>
        /// 获取二进制的写数据
        /// </summary>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="value">写入的值</param>
        /// <param name="encoding">编码</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override PLCMessage<string> GetWriteMessage(string code, string number, string value, Encoding encoding, int length = 0)
        {
            // Lets the caller choose the string encoding; null falls back to ASCII in
            // GetWriteMessageCore.
            return GetWriteMessageCore<string>(code, number, value, encoding);
        }

        /// <summary>
        /// 获取二进制的写数据
        /// </summary>
        /// <typeparam name="TValue">数据类型</typeparam>
        /// <param name="code">数据区</param>
        /// <param name="number">地址</param>
        /// <param name="value">写入的值</param>
        /// <param name="encoding">编码</param>
        /// <returns></returns>
        private PLCMessage<TValue> GetWriteMessageCore<TValue>(string code, string number, TValue value, System.Text.Encoding encoding = null)
        {
            // Length is set to 1; the payload size comes from the value's bytes instead.
            PLCMessage<TValue, SiemensS7_AddressData> plc_m = new PLCMessage<TValue, SiemensS7_AddressData>(PLCMessageType.Write) { Code = code, Number = number, Value = value, Length = 1 };

            if (encoding == null)
            {
                encoding = Encoding.ASCII;
            }
            // Must run before GetAddressData, whose byte count is valueBytes.Length.
            SetWriteValueToSendData(plc_m, encoding);
            byte[] valueBytes = plc_m.ContentBytes;

            plc_m.AddressData = SiemensS7_AddressData.GetAddressData(code, number, valueBytes.Length);

            // A bool is written as a fixed 36-byte frame carrying only valueBytes[0].
            if (value is bool)
            {
                plc_m.CommandBytes = new byte[] {
                    3,
                    0,
                    0,
                    36,
                    2,
                    240,
                    128,
                    50,
                    1,
                    0,
                    0,
                    0,
                    1,
                    0,
                    14,
                    0,
                    5,
                    5,
                    1,
                    18,
                    10,
                    16,
                    1,
                    0x00,
                    0x01,
                    (Byte)(plc_m.AddressData.Block / 256),
                    (Byte)(plc_m.AddressData.Block % 256),
                    (Byte)plc_m.AddressData.Storage,
                    (Byte)((plc_m.AddressData.StartAddress / 256 / 256)),
                    (Byte)(plc_m.AddressData.StartAddress / 256),
                    (Byte)(plc_m.AddressData.StartAddress % 256),
                    0x00,
                    0x03,
                    0x00,
                    0x01,
                    valueBytes[0]
                };
                // Bytes 31 and 32 become 00 09 for StorageType.C and stay 00 03 otherwise.
                if (plc_m.AddressData.Storage == StorageType.C)
                {
                    plc_m.CommandBytes[31] = 0x00;
                    plc_m.CommandBytes[32] = 0x09;
                }
                else
                {
                    plc_m.CommandBytes[31] = 0x00;
                    plc_m.CommandBytes[32] = 0x03;
                }
            }
            else
            {
                // Other values use 35 header bytes followed by the data, so AddressData.Length
                // must be at least valueBytes.Length or the copy at offset 35 throws.
                plc_m.CommandBytes = new byte[plc_m.AddressData.Length + 35];

                plc_m.CommandBytes[0] = 3;
                plc_m.CommandBytes[1] = 0;
                // Bytes 2 and 3 hold the total frame length, high byte first: a 4-byte int gives
                // 39, i.e. 00 27.
                plc_m.CommandBytes[2] = (Byte)(((35 + plc_m.AddressData.Length)) / 256);
                plc_m.CommandBytes[3] = (Byte)(((35 + plc_m.AddressData.Length)) % 256);
                plc_m.CommandBytes[4] = 2;
                plc_m.CommandBytes[5] = 240;
                plc_m.CommandBytes[6] = 128;
                plc_m.CommandBytes[7] = 50;
                plc_m.CommandBytes[8] = 1;
                plc_m.CommandBytes[9] = 0;
                plc_m.CommandBytes[10] = 0;
                plc_m.CommandBytes[11] = 0;
                plc_m.CommandBytes[12] = 1;
                plc_m.CommandBytes[13] = 0;
                plc_m.CommandBytes[14] = 14;
                // Bytes 15 and 16 hold the data length plus 4, e.g. 00 08 for an int.
                plc_m.CommandBytes[15] = (Byte)((4 + plc_m.AddressData.Length) / 256);
                plc_m.CommandBytes[16] = (Byte)((4 + plc_m.AddressData.Length) % 256);
                plc_m.CommandBytes[17] = 5;
                plc_m.CommandBytes[18] = 1;
                plc_m.CommandBytes[19] = 18;
                plc_m.CommandBytes[20] = 10;
                plc_m.CommandBytes[21] = 16;
                plc_m.CommandBytes[22] = 2;
                // Bytes 23 to 30 carry AddressData.Length, Block, Storage and StartAddress in the
                // same layout as a read request.
                plc_m.CommandBytes[23] = (Byte)(plc_m.AddressData.Length / 256);
                plc_m.CommandBytes[24] = (Byte)(plc_m.AddressData.Length % 256);
                plc_m.CommandBytes[25] = (Byte)(plc_m.AddressData.Block / 256);
                plc_m.CommandBytes[26] = (Byte)(plc_m.AddressData.Block % 256);
                plc_m.CommandBytes[27] = (Byte)plc_m.AddressData.Storage;
                plc_m.CommandBytes[28] = (Byte)((plc_m.AddressData.StartAddress / 256 / 256));
                plc_m.CommandBytes[29] = (Byte)(plc_m.AddressData.StartAddress / 256);
                plc_m.CommandBytes[30] = (Byte)(plc_m.AddressData.StartAddress % 256);
                plc_m.CommandBytes[31] = 0x00;
                plc_m.CommandBytes[32] = 0x04;
                // Bytes 33 and 34 give the data size in bits: 4 bytes give 32, i.e. 00 20.
                plc_m.CommandBytes[33] = (Byte)(plc_m.AddressData.Length * 8 / 256);
                plc_m.CommandBytes[34] = (Byte)(plc_m.AddressData.Length * 8 % 256);

                // The value's bytes follow the header, starting at index 35.
                valueBytes.CopyTo(plc_m.CommandBytes, 35);
            }

            // Command mirrors the finished bytes as a hex string.
            plc_m.Command = ConvertTool.BytesToHexStr(plc_m.CommandBytes, 2);

            return plc_m;
        }
    }
}
