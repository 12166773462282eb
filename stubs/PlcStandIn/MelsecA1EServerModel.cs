// Stands in for a Mitsubishi Melsec PLC (Ethernet module) answering the A-compatible 1E frame in ASCII, as 004's
// MelsecA1EAsciiModel talks to it: batch read (01) and batch write (03) in word units of the word devices D, R and of the
// bit devices X, Y, M (16 bits a word, the head device in bit 0). What is written is kept in memory and reads are
// answered from it. A device it does not have or a range past the device's end is refused with end code 56 (device
// designation error); another command with end code 50.
using System;
using System.Collections.Generic;
using System.Text;
using Curtain.Net.Sockets.PLC;
using Curtain.Net.Sockets.PLC.Model;

namespace Curtain.Stubs
{
    /// <summary>
    /// 三菱 A 兼容 1E 帧（ASCII）PLC 替身的服务模型
    /// </summary>
    public class MelsecA1EServerModel : ServerModel
    {
        /// <summary>
        /// 字软元件（字数）
        /// </summary>
        private readonly Dictionary<char, ushort[]> words = new Dictionary<char, ushort[]>
        {
            { 'D', new ushort[8192] }, { 'R', new ushort[8192] }
        };

        /// <summary>
        /// 位软元件（点数）
        /// </summary>
        private readonly Dictionary<char, bool[]> bits = new Dictionary<char, bool[]>
        {
            { 'X', new bool[2048] }, { 'Y', new bool[2048] }, { 'M', new bool[8192] }
        };

        /// <summary>
        /// 报文头：副头部2、PC号2、监视定时器4、软元件4、起始地址8、点数2、固定00 2，共24字符
        /// </summary>
        public override int HeadLength => 24;

        public override bool CheckHead(ReceiveSession rs)
        {
            rs.Head = Encoding.ASCII.GetString(rs.HeadBytes);
            rs.Command = rs.Head.Substring(0, 2);
            return true;
        }

        /// <summary>
        /// 批量写入时后面跟着 点数*4 个字符的数据
        /// </summary>
        public override int GetContentLength(ReceiveSession rs) => rs.Command == "03" ? Points(rs.Head) * 4 : 0;

        public override string ToContentFromReceive(byte[] receive) => Encoding.ASCII.GetString(receive);

        public override byte[] ToSendFromCommand(string command) => Encoding.ASCII.GetBytes(command);

        private static int Points(string head)
        {
            int points = Convert.ToInt32(head.Substring(20, 2), 16);
            return points == 0 ? 256 : points;
        }

        /// <summary>
        /// 应答一个请求，返回应答文本：副头部（命令+80）、结束代码、读出的数据
        /// </summary>
        public string Answer(ReceiveSession rs)
        {
            string head = rs.Head;
            string subHeader = (Convert.ToInt32(rs.Command, 16) + 0x80).ToString("X2");
            if (rs.Command != "01" && rs.Command != "03")
            {
                return subHeader + "50";
            }
            char device = (char)Convert.ToInt32(head.Substring(8, 2), 16);
            int address = Convert.ToInt32(head.Substring(12, 8), 16);
            int points = Points(head);
            lock (words)
            {
                bool isWord = words.TryGetValue(device, out ushort[] wordMemory);
                bool isBit = bits.TryGetValue(device, out bool[] bitMemory);
                int size = isWord ? wordMemory.Length : isBit ? bitMemory.Length : 0;
                if (address + points * (isBit ? 16 : 1) > size)
                {
                    return subHeader + "56";
                }
                var sb = new StringBuilder(subHeader + "00");
                for (int i = 0; i < points; i++)
                {
                    if (rs.Command == "03")
                    {
                        ushort value = Convert.ToUInt16(rs.Content.Substring(i * 4, 4), 16);
                        if (isWord)
                        {
                            wordMemory[address + i] = value;
                        }
                        else
                        {
                            for (int b = 0; b < 16; b++)
                            {
                                bitMemory[address + i * 16 + b] = (value >> b & 1) == 1;
                            }
                        }
                    }
                    else if (isWord)
                    {
                        sb.Append(wordMemory[address + i].ToString("X4"));
                    }
                    else
                    {
                        int value = 0;
                        for (int b = 0; b < 16; b++)
                        {
                            value |= bitMemory[address + i * 16 + b] ? 1 << b : 0;
                        }
                        sb.Append(value.ToString("X4"));
                    }
                }
                return sb.ToString();
            }
        }
    }
}
