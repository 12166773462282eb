namespace Curtain.Windows
{
    /// <summary>
    /// 网卡结构体。
    /// </summary>
    public struct NetCard
    {
        /// <summary>
        /// 网卡地址(MAC)。
        /// </summary>
        public string Mac;
        /// <summary>
        /// IP4地址。
        /// </summary>
        public string IP4;
        /// <summary>
        /// IP6地址。
        /// </summary>
        public string IP6;
    }
}
