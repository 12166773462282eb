/*
 * Two text protocol models that move ASCII data over a socket. The server model sizes its header
 * from FormatType. CheckHead first checks the header length against HeadLength, then either
 * compares the first character with StartChar or splits the header into a two-character command
 * and the full header text. GetContentLength reads a hexadecimal body length from header bytes 2
 * and 3. The client model expects a fixed four-byte header and frames outgoing text between '@'
 * and '$'.
 */
using Curtain.Net.Sockets.PLC.Model.Melsec;
using System;
using System.Text;

namespace Curtain.Net.Sockets.PLC.Model
{
    public class SimpleSocketServerModel : ServerModel
    {
        /// <summary>
        /// Four bytes in PLCCommand format: two command characters followed by two hex length
        /// digits. Any other format uses one byte, which CheckHeadChar compares with StartChar.
        /// </summary>
        public override int HeadLength {
            get
            {
                if (FormatType != CommandFormatType.PLCCommand)
                {
                    return 1;
                }
                return 4;
            }
        }
        
        /// <summary>
        /// 获取响应长度
        /// </summary>
        /// <param name="rs"></param>
        /// <returns></returns>
        public override int GetContentLength(ReceiveSession rs)
        {
            try
            {
                // Header bytes 2–3 are read as hex, so a header "RD1A" gives "1A", which is 26
                // body bytes. A null or short header, or non-hex digits, makes the call throw, and
                // -1 is returned instead.
                return Convert.ToInt32(Encoding.ASCII.GetString(rs.HeadBytes, 2, 2), 16);
            }
            catch { return -1; }
        }

        /// <summary>
        /// 检查头数据
        /// </summary>
        /// <param name="rs"></param>
        /// <returns></returns>
        public override bool CheckHead(ReceiveSession rs)
        {
            // A header whose length does not match HeadLength for the current FormatType is
            // rejected before it is parsed.
            if (rs == null || rs.HeadBytes == null || rs.HeadBytes.Length != HeadLength)
            {
                return false;
            }
            // In StartStopChar format only the first character is checked, and Command and Head
            // stay unset.
            if (FormatType == CommandFormatType.StartStopChar)
            {
                return CheckHeadChar(rs.HeadBytes);
            }
            // For a header "RD1A", Command becomes "RD" and Head becomes "RD1A".
            rs.Command = ToCommandFromReceive(rs.HeadBytes);
            rs.Head =ToHeadFromReceive(rs.HeadBytes);

            return true;
        }

        /// <summary>
        /// 将响应数据接收的字节数组转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToCommandFromReceive(byte[] receive)
        {
            if (receive == null || receive.Length == 0)
            {
                return null;
            }
            // Only the first two bytes are decoded, so the array must hold at least two.
            return Encoding.ASCII.GetString(receive, 0, 2);
        }

        /// <summary>
        /// 将响应头接收的字节数组转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToHeadFromReceive(byte[] receive)
        {
            if (receive == null || receive.Length == 0)
            {
                return null;
            }
            return Encoding.ASCII.GetString(receive);
        }

        /// <summary>
        /// 将响应内容接收的字节数组转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToContentFromReceive(byte[] receive)
        {
            if (receive == null || receive.Length == 0)
            {
                return null;
            }
            return Encoding.ASCII.GetString(receive);
        }

        /// <summary>
        /// 根据PLC命令生成用于发送的数据
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override byte[] ToSendFromCommand(string command)
        {
            // Null or empty text yields null rather than an empty byte array.
            if (string.IsNullOrEmpty(command))
            {
                return null;
            }
            return Encoding.ASCII.GetBytes(command);
        }
    }
}
namespace Curtain.Net.Sockets.PLC.Model.Melsec
{
    public class SimpleSocketClientModel : ClientModel
    {
        /// <summary>
        /// 接收超时，默认5000毫秒
        /// </summary>
        public override int ReceiveTimeout { get { return 5000; } }

        /// <summary>
        /// 发送超时，默认3000毫秒
        /// </summary>
        public override int SendTimeout { get { return 3000; } }

        /// <summary>
        /// 头长度
        /// </summary>
        public override int HeadLength => 4;

        /// <summary>
        /// 获取要接收数据的长度
        /// </summary>
        /// <param name="m">命令</param>
        /// <returns>返回要响应数据的长度，包含除去头的命令数据和内容数据的字节长度之和</returns>
        public override int GetContentLength(PLCMessage m) => 0;

        /// <summary>
        /// 检查响应头
        /// </summary>
        /// <param name="m">请求的数据</param>
        /// <returns></returns>
        public override bool CheckHead(PLCMessage m)
        {
            // Only the header size is checked here. Its bytes are not inspected.
            if (m == null || m.HeadBytes == null || m.HeadBytes.Length != HeadLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据PLC命令生成用于发送的数据
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override byte[] ToSendFromCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
            {
                return null;
            }
            return Encoding.ASCII.GetBytes(command);
        }

        /// <summary>
        /// 将响应数据接收的字节数组转换为字符串
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public override string ToResponseFromReceive(byte[] receive)
        {
            if (receive == null || receive.Length == 0)
            {
                return null;
            }
            return Encoding.ASCII.GetString(receive);
        }

        public override PLCMessage<string> GetSendMessage(string value)
            => new PLCMessage<string>(PLCMessageType.Send)
            {
                Value = value,
                Length = 1,
                Command = "@" + value + "$",
                CommandBytes= ToSendFromCommand("@" + value + "$")
            };
    }
}
