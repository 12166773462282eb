using System;

namespace Curtain.Net.Sockets.PLC
{
    public delegate void ServerMessageEventHandler(object sender, ServerMessageEventArgs e);

    /// <summary>
    /// 服务器信息类型
    /// </summary>
    [Flags]
    public enum ServerMessageType
    {
        /// <summary>
        /// 错误
        /// </summary>
        Error = 1,
        /// <summary>
        /// 警告
        /// </summary>
        Warning = 2,
        /// <summary>
        /// 跟踪
        /// </summary>
        Trace = 4,
        /// <summary>
        /// 调试
        /// </summary>
        Debug = 8
    }
}
