namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// PLC 消息的类型
    /// </summary>
    public enum PLCMessageType
    {
        /// <summary>
        /// 其它
        /// </summary>
        Other = -1,
        /// <summary>
        /// 其它-发送
        /// </summary>
        Send = 0,
        /// <summary>
        /// 读取
        /// </summary>
        Read = 1,
        /// <summary>
        /// 写入
        /// </summary>
        Write = 2,
        /// <summary>
        /// 与PLC建立Socket连接-1
        /// </summary>
        SocketConnect1 = 11,
        /// <summary>
        /// 与PLC建立Socket连接-2
        /// </summary>
        SocketConnect2 = 12,
    }
}
