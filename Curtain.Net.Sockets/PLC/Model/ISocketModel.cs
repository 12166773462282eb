namespace Curtain.Net.Sockets.PLC.Model
{
    /// <summary>
    /// Socket 模型
    /// </summary>
    public interface ISocketModel
    {
        /// <summary>
        /// 获取接收超时
        /// </summary>
        int ReceiveTimeout { get; }
        /// <summary>
        /// 获取发送超时
        /// </summary>
        int SendTimeout { get; }
        /// <summary>
        /// 获取报文头长度
        /// </summary>
        int HeadLength { get; }
    }
}
