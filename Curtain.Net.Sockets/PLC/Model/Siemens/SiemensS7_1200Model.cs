using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Curtain.Net.Sockets.PLC.Model.Siemens
{
    /// <summary>
    /// S7-1200模型
    /// </summary>
    public class SiemensS7_1200Model : ClientModel
    {
        private static readonly byte[] PLC_Head1 = new byte[]
        {
            0x03,0x00,0x00,0x16,0x11,0xE0,0x00,0x00,0x00,0x01,0x00,0xC0,0x01,0x0A,0xC1,0x02,0x01,0x02,0xC2,0x02,0x01,0x00
        };

        private static readonly byte[] PLC_Head2 = new byte[]
        {
            0x03,0x00,0x00,0x19,0x02,0xF0,0x80,0x32,0x01,0x00,0x00,0x04,0x00,0x00,0x08,0x00,0x00,0xF0,0x00,0x00,0x01,0x00,0x01,0x01,0xE0
        };

        /// <summary>
        /// 获取接收超时
        /// </summary>
        public override int ReceiveTimeout => 5_000;

        /// <summary>
        /// 获取发送超时
        /// </summary>
        public override int SendTimeout => 5_000;

        /// <summary>
        /// 获取报文头长度
        /// </summary>
        public override int HeadLength => 4;

        /// <summary>
        /// 获取PLC Socket 已连接的初始化命令
        /// </summary>
        public override void OnSocketConnect(PLCSocket socket)
        {
            if (socket is SocketClient<SiemensS7_1200Model> client)
            {
                var message = new PLCMessage(PLCMessageType.SocketConnect1)
                {
                    CommandBytes = PLC_Head1,
                    Length = 18
                };
                var rt = client.DoCommand(message);
                if (rt.Successed)
                {
                    message = new PLCMessage(PLCMessageType.SocketConnect2)
                    {
                        CommandBytes = PLC_Head2,
                        Length = 23
                    };
                    rt = client.DoCommand(message);
                }
                if (!rt.Successed) throw new Exception(rt.Message);
            }
        }


        /// <summary>
        /// 获取正文长度
        /// </summary>
        public override int GetContentLength(PLCMessage plc_m)
        {
            if (plc_m.PLCError) return 0;
            if (plc_m.MessageType == PLCMessageType.SocketConnect1 || plc_m.MessageType == PLCMessageType.SocketConnect2)
            {
                return plc_m.Length;
            }
            else if (plc_m.MessageType == PLCMessageType.Send)
            {
                if (plc_m.HeadBytes != null && plc_m.HeadBytes.Length == HeadLength)
                {
                    return plc_m.HeadBytes[2] * 256 + plc_m.HeadBytes[3] - 4;
                }
                else
                {
                    return 0;
                }
            }
            else if (plc_m.MessageType == PLCMessageType.Read)
            {
                int rt = 0;
                if (plc_m.HeadBytes != null && plc_m.HeadBytes.Length == HeadLength)
                {
                    rt = plc_m.HeadBytes[2] * 256 + plc_m.HeadBytes[3] - 4;
                }
                if (rt <= 21)
                {
                    plc_m.PLCError = true;
                }
                return rt;
            }
            else if (plc_m.MessageType == PLCMessageType.Write)
            {
                return 18;
            }
            return 0;
        }

        /// <summary>
        /// 验证报文头, 用于确认是否从消息结束
        /// </summary>
        public override bool CheckHead(PLCMessage plc_m)
        {
            if (plc_m == null || plc_m.HeadBytes == null || plc_m.HeadBytes.Length != HeadLength)
            {
                return false;
            }
            if (plc_m.HeadBytes[1] == 0x00 && plc_m.HeadBytes[0] == 0x03)
            {
                if (plc_m.MessageType == PLCMessageType.SocketConnect1 || plc_m.MessageType == PLCMessageType.SocketConnect2)
                {
                    if (plc_m.HeadBytes[3] == plc_m.Length + 4)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// 将命令转为发送PLC数据的Byte[]
        /// </summary>
        /// <param name="command">命令正文</param>
        public override byte[] ToSendFromCommand(string command)
        {
            if (string.IsNullOrEmpty(command)) return null;
            return ConvertTool.HexStrToBytes(command, 2);
        }

        /// <summary>
        /// 将PLC返回数据转换成响应文本
        /// </summary>
        /// <param name="receive">响应数据</param>
        public override string ToResponseFromReceive(byte[] receive)
        {
            if (receive == null || receive.Length == 0) return null;
            return ConvertTool.BytesToHexStr(receive, 2);
        }

        /// <summary>
        /// 设置消息值
        /// </summary>
        /// <typeparam name="TValue">值格式</typeparam>
        /// <param name="plc_m">读取消息</param>
        /// <param name="encoding">读取消息时的编码</param>
        public override void SetReadValueFromBytes<TValue>(PLCMessage<TValue> plc_m, Encoding encoding = null)
        {
            if (plc_m.ContentBytes == null || plc_m.ContentBytes.Length <= 21)
            {
                plc_m.PLCError = true;
                return;
            }
            byte[] data = new byte[plc_m.ContentBytes.Length - 21];
            Array.Copy(plc_m.ContentBytes, 21, data, 0, data.Length);

            object value = null;
            if (plc_m.Value is bool)
            {
                value = data[0] != 0;
            }
            else if (plc_m.Value is byte)
            {
                value = data[0];
            }
            else if (plc_m.Value is short)
            {
                Array.Reverse(data);
                value = BitConverter.ToInt16(data, 0);
            }
            else if (plc_m.Value is ushort)
            {
                Array.Reverse(data);
                value = BitConverter.ToUInt16(data, 0);
            }
            else if (plc_m.Value is int)
            {
                Array.Reverse(data);
                value = BitConverter.ToInt32(data, 0);
            }
            else if (plc_m.Value is uint)
            {
                Array.Reverse(data);
                value = BitConverter.ToUInt32(data, 0);
            }
            else if (plc_m.Value is long)
            {
                Array.Reverse(data);
                value = BitConverter.ToInt64(data, 0);
            }
            else if (plc_m.Value is ulong)
            {
                Array.Reverse(data);
                value = BitConverter.ToUInt64(data, 0);
            }
            else if (plc_m.Value is float)
            {
                Array.Reverse(data);
                value = BitConverter.ToSingle(data, 0);
            }
            else if (plc_m.Value is double)
            {
                Array.Reverse(data);
                value = BitConverter.ToDouble(data, 0);
            }
            else
            {
                Type type = typeof(TValue);
                if (type == typeof(object))
                {
                    value = data;
                }
                else if (type == typeof(string))
                {
                    if (encoding == null || encoding == Encoding.ASCII)
                    {
                        value = Encoding.ASCII.GetString(data);
                    }
                    else
                    {
                        data = ConvertTool.ReverseBy2(data);
                        value = encoding.GetString(data);
                    }
                }
                else if (type == typeof(bool[]))
                {
                    value = ConvertTool.BytesToBools(data, plc_m.Length);
                }
                else if (type == typeof(byte[]))
                {
                    value = data;
                }
                else if (type == typeof(short[]))
                {
                    var results = new List<short>();
                    byte[] subdata = new byte[2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        Array.Copy(data, i, subdata, 0, 2);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToInt16(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(ushort[]))
                {
                    var results = new List<ushort>();
                    byte[] subdata = new byte[2];
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        Array.Copy(data, i, subdata, 0, 2);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToUInt16(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(int[]))
                {
                    var results = new List<int>();
                    byte[] subdata = new byte[4];
                    for (int i = 0; i < data.Length; i += 4)
                    {
                        Array.Copy(data, i, subdata, 0, 4);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToInt32(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(uint[]))
                {
                    var results = new List<uint>();
                    byte[] subdata = new byte[4];
                    for (int i = 0; i < data.Length; i += 4)
                    {
                        Array.Copy(data, i, subdata, 0, 4);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToUInt32(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(long[]))
                {
                    var results = new List<long>();
                    byte[] subdata = new byte[8];
                    for (int i = 0; i < data.Length; i += 8)
                    {
                        Array.Copy(data, i, subdata, 0, 8);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToInt64(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(ulong[]))
                {
                    var results = new List<ulong>();
                    byte[] subdata = new byte[8];
                    for (int i = 0; i < data.Length; i += 8)
                    {
                        Array.Copy(data, i, subdata, 0, 8);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToUInt64(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(float[]))
                {
                    var results = new List<float>();
                    byte[] subdata = new byte[4];
                    for (int i = 0; i < data.Length; i += 4)
                    {
                        Array.Copy(data, i, subdata, 0, 4);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToSingle(subdata, 0));
                    }
                    value = results.ToArray();
                }
                else if (type == typeof(double[]))
                {
                    var results = new List<double>();
                    byte[] subdata = new byte[8];
                    for (int i = 0; i < data.Length; i += 8)
                    {
                        Array.Copy(data, i, subdata, 0, 8);
                        Array.Reverse(subdata);
                        results.Add(BitConverter.ToDouble(subdata, 0));
                    }
                    value = results.ToArray();
                }
            }
            if (value == null)
            {
                throw new NotSupportedException(typeof(TValue).Name);
            }
            plc_m.Value = (TValue)value;
        }

        /// <summary>
        /// 设置写入的数据（ContentBytes，高字节在前）
        /// </summary>
        /// <typeparam name="TValue">值格式</typeparam>
        /// <param name="plc_m">写入消息</param>
        /// <param name="encoding">写入字符串时的编码</param>
        private void SetWriteValueToSendData<TValue>(PLCMessage<TValue> plc_m, Encoding encoding)
        {
            SiemensS7_200SmartModel.SetWriteValueToSendData(plc_m, encoding);
            if (plc_m.Value is string && encoding != Encoding.ASCII)
            {
                byte[] data = plc_m.ContentBytes;
                Array.Resize(ref data, data.Length + data.Length % 2);
                plc_m.ContentBytes = ConvertTool.ReverseBy2(data);
            }
        }

        /// <summary>
        /// 根据值类型，设置读取的长度
        /// </summary>
        private int SetReadBytesLength<TValue>(PLCMessage<TValue> plc_m)
        {
            if (plc_m.Value is bool)
            {
                plc_m.Length = 1;
                return 1;
            }
            else if (plc_m.Value is byte)
            {
                plc_m.Length = 1;
                return 1;
            }
            else if (plc_m.Value is short || plc_m.Value is ushort)
            {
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
                    return plc_m.Length;
                }
                else if (type == typeof(string))
                {
                    int bytes_count = plc_m.Length;
                    plc_m.Length = 1;
                    return bytes_count;
                }
                else if (type == typeof(bool[]))
                {
                    return plc_m.Length / 8 + (plc_m.Length % 8 == 0 ? 0 : 1);
                }
                else if (type == typeof(byte[]))
                {
                    return plc_m.Length;
                }
                else if (type == typeof(short[]) || type == typeof(ushort[]))
                {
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
            }
            throw new NotSupportedException(typeof(TValue).Name);
        }

        #region 读取
        /// <summary>
        /// 获取读取数据的指令报文
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="length">数据长度, 仅在读取字节类型时有效</param>
        public override PLCMessage<TValue> GetReadMessage<TValue>(string code, string number, int length = 1)
        {
            return GetReadMessageCore<TValue>(code, number, length);
        }
        /// <summary>
        /// 获取读取数据的指令报文
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="length">数据长度, 仅在读取字节类型时有效</param>
        private PLCMessage<TValue> GetReadMessageCore<TValue>(string code, string number, int length = 1)
        {
            var plc_m = new PLCMessage<TValue, SiemensS7_AddressData>(PLCMessageType.Read)
            {
                Code = code,
                Number = number,
                Length = length,
            };
            plc_m.AddressData = SiemensS7_AddressData.GetAddressData(code, number, SetReadBytesLength(plc_m));

            if (plc_m.Value is bool)
            {
                plc_m.CommandBytes = new byte[]
                {
                    0x03,0x00,0x00,0x1f,0x02,0xf0,0x80,0x32,0x01,0x00,0x00,0x00,0x01,0x00,0x0e,0x00,0x00,0x04,0x01,0x12,0x0a,0x10,
                    0x01,
                    (byte)(plc_m.AddressData.Length / 256), (byte)(plc_m.AddressData.Length % 256),
                    (byte)(plc_m.AddressData.Block / 256),(byte)(plc_m.AddressData.Block % 256),
                    (byte)plc_m.AddressData.Storage,
                    (byte)(plc_m.AddressData.StartAddress / 256 / 256),(byte)(plc_m.AddressData.StartAddress / 256), (byte)(plc_m.AddressData.StartAddress % 256)
                };
            }
            else
            {
                plc_m.CommandBytes = new byte[]
                {
                    0x03,0x00,0x00,0x1f,0x02,0xf0,0x80,0x32,0x01,0x00,0x00,0x00,0x01,0x00,0x0e,0x00,0x00,0x04,0x01,0x12,0x0a,0x10,
                    0x02,
                    (byte)(plc_m.AddressData.Length / 256), (byte)(plc_m.AddressData.Length % 256),
                    (byte)(plc_m.AddressData.Block / 256),(byte)(plc_m.AddressData.Block % 256),
                    (byte)plc_m.AddressData.Storage,
                    (byte)(plc_m.AddressData.StartAddress / 256 / 256),(byte)(plc_m.AddressData.StartAddress / 256), (byte)(plc_m.AddressData.StartAddress % 256)
                };
            }
            plc_m.Command = ConvertTool.BytesToHexStr(plc_m.CommandBytes, 2);

            return plc_m;
        }
        #endregion

        #region 写入
        /// <summary>
        /// 获取写入数据的指令报文
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        public override PLCMessage<TValue> GetWriteMessage<TValue>(string code, string number, TValue value, int length = 0)
        {
            return GetWriteMessageCore(code, number, value);
        }
        /// <summary>
        /// 获取写入数据的指令报文
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        public override PLCMessage<string> GetWriteMessage(string code, string number, string value, Encoding encoding, int length = 0)
        {
            return GetWriteMessageCore(code, number, value, encoding);
        }
        /// <summary>
        /// 获取写入数据的指令报文
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="encoding">写入字符串时的编码</param>
        private PLCMessage<TValue> GetWriteMessageCore<TValue>(string code, string number, TValue value, Encoding encoding = null)
        {
            var plc_m = new PLCMessage<TValue, SiemensS7_AddressData>(PLCMessageType.Write)
            {
                Code = code,
                Number = number,
                Value = value,
                Length = 1,
            };

            if (encoding == null)
            {
                encoding = Encoding.ASCII;
            }
            SetWriteValueToSendData(plc_m, encoding);
            byte[] bytes = plc_m.ContentBytes;
            plc_m.AddressData = SiemensS7_AddressData.GetAddressData(code, number, bytes.Length);

            if (value is bool)
            {
                plc_m.CommandBytes = new byte[]
                {
                    0x03,0x00,0x00,0x24,0x02,0xf0,0x80,0x32,0x01,0x00,0x00,0x00,0x01,0x00,0x0e,0x00,0x05,0x05,0x01,0x12,0x0a,0x10,
                    0x01,
                    0x00,1,
                    (byte)(plc_m.AddressData.Block / 256),(byte)(plc_m.AddressData.Block % 256),
                    (byte)plc_m.AddressData.Storage,
                    (byte)(plc_m.AddressData.StartAddress / 256 / 256),(byte)(plc_m.AddressData.StartAddress / 256),(byte)(plc_m.AddressData.StartAddress % 256),
                    0x00,
                    (byte)(0x03),
                    0x00,0x01, bytes[0]
                };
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
                plc_m.CommandBytes = new byte[35 + plc_m.AddressData.Length];
                plc_m.CommandBytes[0] = 0x03;
                plc_m.CommandBytes[1] = 0x00;
                plc_m.CommandBytes[2] = (byte)((35 + plc_m.AddressData.Length) / 256);
                plc_m.CommandBytes[3] = (byte)((35 + plc_m.AddressData.Length) % 256);
                plc_m.CommandBytes[4] = 0x02;
                plc_m.CommandBytes[5] = 0xf0;
                plc_m.CommandBytes[6] = 0x80;
                plc_m.CommandBytes[7] = 0x32;
                plc_m.CommandBytes[8] = 0x01;
                plc_m.CommandBytes[9] = 0x00;
                plc_m.CommandBytes[10] = 0x00;
                plc_m.CommandBytes[11] = 0x00;
                plc_m.CommandBytes[12] = 0x01;
                plc_m.CommandBytes[13] = 0x00;
                plc_m.CommandBytes[14] = 0x0E;
                plc_m.CommandBytes[15] = (byte)((4 + plc_m.AddressData.Length) / 256);
                plc_m.CommandBytes[16] = (byte)((4 + plc_m.AddressData.Length) % 256);
                plc_m.CommandBytes[17] = 0x05;
                plc_m.CommandBytes[18] = 0x01;
                plc_m.CommandBytes[19] = 0x12;
                plc_m.CommandBytes[20] = 0x0a;
                plc_m.CommandBytes[21] = 0x10;
                plc_m.CommandBytes[22] = 0x02;
                plc_m.CommandBytes[23] = (byte)(plc_m.AddressData.Length / 256);
                plc_m.CommandBytes[24] = (byte)(plc_m.AddressData.Length % 256);
                plc_m.CommandBytes[25] = (byte)(plc_m.AddressData.Block / 256);
                plc_m.CommandBytes[26] = (byte)(plc_m.AddressData.Block % 256);
                plc_m.CommandBytes[27] = (byte)plc_m.AddressData.Storage;
                plc_m.CommandBytes[28] = (byte)(plc_m.AddressData.StartAddress / 256 / 256);
                plc_m.CommandBytes[29] = (byte)(plc_m.AddressData.StartAddress / 256);
                plc_m.CommandBytes[30] = (byte)(plc_m.AddressData.StartAddress % 256);
                plc_m.CommandBytes[31] = 0x00;
                plc_m.CommandBytes[32] = 0x04;
                plc_m.CommandBytes[33] = (byte)(plc_m.AddressData.Length * 8 / 256);
                plc_m.CommandBytes[34] = (byte)(plc_m.AddressData.Length * 8 % 256);
                bytes.CopyTo(plc_m.CommandBytes, 35);
            }
            plc_m.Command = ConvertTool.BytesToHexStr(plc_m.CommandBytes, 2);
            return plc_m;
        }
        #endregion
    }
}
