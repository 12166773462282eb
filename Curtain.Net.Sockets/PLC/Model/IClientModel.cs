using System.Text;

namespace Curtain.Net.Sockets.PLC.Model
{
    /// <summary>
    /// SocketClient 模型
    /// </summary>
    public interface IClientModel : ISocketModel
    {
        /// <summary>
        /// PLC Socket 已连接
        /// </summary>
        void OnSocketConnect(PLCSocket socket);

        /// <summary>
        /// 获取信息的数据长度, 用于确认是否结束
        /// </summary>
        /// <param name="m">已接收的部分</param>
        int GetContentLength(PLCMessage m);

        /// <summary>
        /// 验证报文头, 用于确认是否结束
        /// </summary>
        bool CheckHead(PLCMessage m);

        /// <summary>
        /// 将命令转为发送PLC数据的Byte[]
        /// </summary>
        /// <param name="command">命令正文</param>
        byte[] ToSendFromCommand(string command);

        /// <summary>
        /// 将PLC返回数据转换成响应文本
        /// </summary>
        /// <param name="receive">响应数据</param>
        string ToResponseFromReceive(byte[] receive);

        /// <summary>
        /// 设置消息值
        /// </summary>
        /// <typeparam name="TValue">值格式</typeparam>
        /// <param name="plc_m">读取消息</param>
        /// <param name="encoding">读取消息时的编码</param>
        void SetReadValueFromBytes<TValue>(PLCMessage<TValue> plc_m, Encoding encoding = null);

        #region 读取
        /// <summary>
        /// 读取PLC数据
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="length">数据长度, 单字节读取时有效, 字节数量</param>
        PLCMessage<TValue> GetReadMessage<TValue>(char code, int number, int length = 1);
        /// <summary>
        /// 读取PLC数据
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="length">数据长度, 单字节读取时有效, 字节数量</param>
        PLCMessage<TValue> GetReadMessage<TValue>(string code, string number, int length = 1);
        /// <summary>
        /// 读取PLC数据
        /// </summary>
        /// <param name="code">数据类型代码和地址</param>
        /// <param name="length">数据长度, 单字节读取时有效, 字节数量</param>
        /// <example>3001.22</example>
        /// <example>3001.22.11</example>
        PLCMessage<TValue> GetReadMessage<TValue>(string code, int length = 1);
        #endregion

        #region 写入
        /// <summary>
        /// 写入PLC数据
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        PLCMessage<TValue> GetWriteMessage<TValue>(char code, int number, TValue value, int length = 0);
        /// <summary>
        /// 写入PLC数据
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        PLCMessage<TValue> GetWriteMessage<TValue>(string code, string number, TValue value, int length = 0);
        /// <summary>
        /// 写入PLC数据
        /// </summary>
        /// <param name="code">数据类型代码和地址</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        /// <param name="value">要写入的数据</param>
        PLCMessage<TValue> GetWriteMessage<TValue>(string code, TValue value, int length = 0);

        /// <summary>
        /// 写入PLC数据
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        PLCMessage<string> GetWriteMessage(char code, int number, string value, Encoding encoding, int length = 0);
        /// <summary>
        /// 写入PLC数据
        /// </summary>
        /// <param name="code">数据类型代码</param>
        /// <param name="number">数据地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        PLCMessage<string> GetWriteMessage(string code, string number, string value, Encoding encoding, int length = 0);
        /// <summary>
        /// 写入PLC数据
        /// </summary>
        /// <param name="code">数据类型代码和地址</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">数据长度, 仅在写入字节类型时有效</param>
        PLCMessage<string> GetWriteMessage(string code, string value, Encoding encoding, int length = 0);

        /// <summary>
        /// 读取PLC数据
        /// </summary>
        /// <param name="value">数据地址（数据类型代码1字节+地址4字节）</param>
        PLCMessage<string> GetSendMessage(string value);
        /// <summary>
        /// 读取PLC数据
        /// </summary>
        /// <param name="value">数据地址（数据类型代码1字节+地址4字节）</param>
        PLCMessage<string> GetSendMessage(string value, Encoding encoding);
        #endregion
    }
}
