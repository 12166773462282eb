namespace Curtain.Net.Sockets.PLC.Model
{
    /// <summary>
    /// 起停字符命令格式
    /// </summary>
    public enum CommandFormatType
    {
        /// <summary>
        /// PLC命令
        /// </summary>
        PLCCommand = 1,
        /// <summary>
        /// 起停字符
        /// </summary>
        StartStopChar = 2
    }

    /// <summary>
    /// SocketServer 模型
    /// </summary>
    public interface IServerModel : ISocketModel
    {
        /// <summary>
        /// 格式化类型
        /// </summary>
        CommandFormatType FormatType { get; set; }
        /// <summary>
        /// 获取或设置协议起始字符
        /// </summary>
        char StartChar { get; set; }
        /// <summary>
        /// 获取或设置协议结束符
        /// </summary>
        char StopChar { get; set; }
        /// <summary>
        /// 获取或设置协议转义符
        /// </summary>
        char EscapeChar { get; set; }

        /// <summary>
        /// 获取信息的数据长度, 用于确认是否结束
        /// </summary>
        /// <param name="rs">已接收的部分</param>
        int GetContentLength(ReceiveSession rs);
        /// <summary>
        /// 验证报文头, 用于确认是否结束
        /// </summary>
        bool CheckHead(ReceiveSession rs);

        /// <summary>
        /// 将PCL原始数据转换为命令文本
        /// </summary>
        /// <param name="receive">PLC原始数据</param>
        string ToCommandFromReceive(byte[] receive);
        /// <summary>
        /// 将PCL原始数据转换为命令包头文本
        /// </summary>
        /// <param name="receive">PLC原始数据</param>
        string ToHeadFromReceive(byte[] receive);
        /// <summary>
        /// 将PCL原始数据转换为命令包体文本
        /// </summary>
        /// <param name="receive">PLC原始数据</param>
        string ToContentFromReceive(byte[] receive);
        /// <summary>
        /// 将响应文本转为发送PLC数据的Byte[]
        /// </summary>
        /// <param name="command">响应文本</param>
        byte[] ToSendFromCommand(string command);
    }
}
