// Stands in for a Siemens S7 PLC (S7-1200 / S7-200 Smart) as 004's SiemensS7_1200Model and SiemensS7_200SmartModel
// talk to it over ISO-on-TCP: COTP connect, setup communication, and read / write of one item (bytes or one bit) in the
// areas I, Q, M, DB (V is DB1), C and T. What is written is kept in memory and reads are answered from it; an item a PLC
// refuses (DB0 or an unknown area: 0x0A object does not exist; bytes past the end of the area: 0x05 address out of
// range) gets that return code and no data.
using System;
using System.Collections.Generic;
using System.Linq;
using Curtain.Net.Sockets.PLC;
using Curtain.Net.Sockets.PLC.Model;

namespace Curtain.Stubs
{
    /// <summary>
    /// 西门子 S7 PLC 替身的服务模型（TPKT + COTP + S7 报文）
    /// </summary>
    public class S7ServerModel : ServerModel
    {
        /// <summary>
        /// 各存储区的字节数：I、Q、M、DB（每个块）、C、T（每个计数器/定时器2字节）
        /// </summary>
        private static readonly Dictionary<byte, int> AreaSizes = new Dictionary<byte, int>
        {
            { 0x81, 1024 }, { 0x82, 1024 }, { 0x83, 8192 }, { 0x84, 65536 }, { 0x1C, 512 }, { 0x1D, 512 }
        };

        /// <summary>
        /// 存储：键为 存储区*65536+块号
        /// </summary>
        private readonly Dictionary<int, byte[]> memory = new Dictionary<int, byte[]>();

        /// <summary>
        /// 报文头为 TPKT 的4字节
        /// </summary>
        public override int HeadLength => 4;

        public override bool CheckHead(ReceiveSession rs) => rs.HeadBytes[0] == 0x03 && rs.HeadBytes[1] == 0x00;

        public override int GetContentLength(ReceiveSession rs) => rs.HeadBytes[2] * 256 + rs.HeadBytes[3] - 4;

        public override byte[] ToSendFromCommand(string command) => ConvertTool.HexStrToBytes(command);

        /// <summary>
        /// 应答一个请求，返回应答报文的16进制文本（不认识的请求返回 null）
        /// </summary>
        public string Answer(ReceiveSession rs)
        {
            byte[] f = rs.HeadBytes.Concat(rs.ContentBytes).ToArray();
            if (f[5] == 0xE0)//COTP 连接请求 CR，应答 CC
            {
                f[5] = 0xD0;
                return ConvertTool.BytesToHexStr(f);
            }
            if (f[7] != 0x32 || f[8] != 0x01)
            {
                return null;
            }
            switch (f[17])
            {
                case 0xF0://建立通讯：参数原样返回
                    return Reply(f, f.Skip(17).Take(8).ToArray(), new byte[0]);
                case 0x04:
                    return Reply(f, new byte[] { 0x04, 0x01 }, Read(f));
                case 0x05:
                    return Reply(f, new byte[] { 0x05, 0x01 }, new byte[] { Write(f) });
                default:
                    return null;
            }
        }

        /// <summary>
        /// 组成 Ack_Data 应答：TPKT、COTP、S7 头（PDU 引用同请求）、参数、数据
        /// </summary>
        private static string Reply(byte[] request, byte[] param, byte[] data)
        {
            int length = 19 + param.Length + data.Length;
            var head = new byte[]
            {
                0x03, 0x00, (byte)(length / 256), (byte)(length % 256), 0x02, 0xF0, 0x80,
                0x32, 0x03, 0x00, 0x00, request[11], request[12],
                (byte)(param.Length / 256), (byte)(param.Length % 256), (byte)(data.Length / 256), (byte)(data.Length % 256), 0x00, 0x00
            };
            return ConvertTool.BytesToHexStr(head.Concat(param).Concat(data).ToArray());
        }

        /// <summary>
        /// 读一项：返回码、传输类型、位长度、数据
        /// </summary>
        private byte[] Read(byte[] f)
        {
            lock (memory)
            {
                byte[] area = Area(f, out int start, out int count, out int bit, out byte code);
                if (area == null)
                {
                    return new byte[] { code, 0x00, 0x00, 0x00 };
                }
                if (bit >= 0)
                {
                    return new byte[] { 0xFF, 0x03, 0x00, 0x01, (byte)((area[start] >> bit) & 1) };
                }
                return new byte[] { 0xFF, 0x04, (byte)(count * 8 / 256), (byte)(count * 8 % 256) }.Concat(area.Skip(start).Take(count)).ToArray();
            }
        }

        /// <summary>
        /// 写一项：返回返回码
        /// </summary>
        private byte Write(byte[] f)
        {
            lock (memory)
            {
                byte[] area = Area(f, out int start, out int count, out int bit, out byte code);
                if (area == null)
                {
                    return code;
                }
                if (bit < 0)
                {
                    Array.Copy(f, 35, area, start, count);
                }
                else if (f[35] != 0)
                {
                    area[start] |= (byte)(1 << bit);
                }
                else
                {
                    area[start] &= (byte)~(1 << bit);
                }
                return 0xFF;
            }
        }

        /// <summary>
        /// 取请求项的存储区、起始字节、字节数和位号（按字节读写时为 -1）；PLC 拒绝的地址返回 null 和返回码
        /// </summary>
        private byte[] Area(byte[] f, out int start, out int count, out int bit, out byte code)
        {
            int block = f[25] * 256 + f[26];
            byte storage = f[27];
            int address = (f[28] << 16) | (f[29] << 8) | f[30];
            bit = f[22] == 0x01 ? address & 7 : -1;
            count = bit >= 0 ? 1 : f[23] * 256 + f[24];
            start = storage == 0x1C || storage == 0x1D ? address * 2 : address / 8;
            if (!AreaSizes.TryGetValue(storage, out int size) || (storage == 0x84 && block == 0))
            {
                code = 0x0A;
                return null;
            }
            if (start + count > size)
            {
                code = 0x05;
                return null;
            }
            int key = storage * 65536 + (storage == 0x84 ? block : 0);
            if (!memory.TryGetValue(key, out byte[] area))
            {
                memory[key] = area = new byte[size];
            }
            code = 0xFF;
            return area;
        }
    }
}
