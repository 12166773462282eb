/*
 * Session and message objects that pass between the socket server, its clients and PLC calls.
 * ServerSession and ClientSession wrap a socket and an endpoint, expose the address, text IP and
 * port taken from that endpoint, and let a client point to its server. ReceiveSession carries one
 * received message with its head, content and command, and can reply through its SocketServer.
 * PLCMessage and its generic forms hold a PLC request or reply, adding first a typed value and
 * then typed address data. Each object gets a prefixed random ID at construction, which ToString
 * shows.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// 服务会话
    /// </summary>
    [Serializable]
    public class ServerSession
    {
        /// <summary>
        /// Sockets and endpoints are NonSerialized, so after binary serialization they come back
        /// null and the derived address properties return null through the null-conditional
        /// operators.
        /// </summary>
        [NonSerialized]
        private IPEndPoint _IPEndPoint;
        [NonSerialized]
        private Socket _Socket;

        public IPEndPoint IPEndPoint
        {
            get { return _IPEndPoint; }
            internal set { _IPEndPoint = value; }
        }

        /// <summary>
        /// Read-only views of the endpoint; each returns null while no endpoint is set.
        /// </summary>
        public IPAddress IPAddress { get { return _IPEndPoint?.Address; } }

        public string IP { get { return _IPEndPoint?.Address?.ToString(); } }

        public int? Port { get { return _IPEndPoint?.Port; } }

        public int Backlog { get;internal set; }        

        public Socket Socket
        {
            get { return _Socket; }
            internal set { _Socket = value; }
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public void Clear()
        {
            // Only the socket reference is dropped; the endpoint, backlog and ID are kept.
            Socket = null;
        }

        public override string ToString()
        {
            return string.Format("[{0}]:({1})", _IPEndPoint, ID);
        }

        /// <summary>
        /// The ID is "S-" plus the GUID in "N" format (32 hex digits, no hyphens), upper-cased, and
        /// a new one is made for every instance.
        /// </summary>
        public string ID { get; private set; } = $"S-{Guid.NewGuid().ToString("N").ToUpper()}";

    }

    /// <summary>
    /// 客户端会话
    /// </summary>
    [Serializable]
    public class ClientSession
    {
        [NonSerialized]
        private Socket _socket;
        [NonSerialized]
        private IPEndPoint _IPEndPoint;

        public ServerSession Server { get; internal set; }
        public Socket Socket
        {
            get { return _socket; }
            internal set { _socket = value; }
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public IPEndPoint IPEndPoint
        {
            get { return _IPEndPoint; }
            internal set { _IPEndPoint = value; }
        }

        public IPAddress IPAddress { get { return _IPEndPoint?.Address; } }

        public string IP { get { return _IPEndPoint?.Address?.ToString(); } }

        public int? Port { get { return _IPEndPoint?.Port; } }

        /// <summary>
        /// 清除数据
        /// </summary>
        public void Clear()
        {
            // Both the server link and the socket reference are dropped, while the endpoint and ID
            // stay.
            Server = null;
            Socket = null;
        }

        public override string ToString()
        {
            return string.Format("[{0}]:({1})", _IPEndPoint, ID);
        }

        /// <summary>
        /// Same scheme as the server ID but with prefix "C-", so client and server IDs can be told
        /// apart.
        /// </summary>
        public string ID { get; private set; } = $"C-{ Guid.NewGuid().ToString("N").ToUpper()}";
    }

    /// <summary>
    /// 接收信息类
    /// </summary>
    [Serializable]
    public class ReceiveSession
    {
        /// <summary>
        /// The raw bytes are NonSerialized, so only the string fields survive serialization.
        /// </summary>
        [NonSerialized]
        public byte[] HeadBytes;
        [NonSerialized]
        public byte[] ContentBytes;

        /// <summary>
        /// 服务链接对象
        /// </summary>
        public SocketServer ServerSocket { get; internal set; }
        /// <summary>
        /// 服务链接会话
        /// </summary>
        public ClientSession Client { get; internal set; }

        /// <summary>
        /// 报文头信息
        /// </summary>
        public string Head { get; set; }
        /// <summary>
        /// 报文内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 命令
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// 偏移量
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// 大小
        /// </summary>
        public int Size { get; set; }

        public void Clear()
        {
        }

        public override string ToString()
        {
            return string.Format("Command[{0}]:Head[{1}]:Content[{2}]:Client[{3}]", Command, Head, Content, Client);
        }

        public string ID { get; private set; } = $"R-{Guid.NewGuid().ToString("N").ToUpper()}";

        public virtual void ReturnMessage(string message)
        {
            // The reply goes through the owning SocketServer with this session as context; when
            // ServerSocket is null the call does nothing.
            this.ServerSocket?.ReturnMessage(this, message);
        }
    }

    /// <summary>
    /// Socket PLC传输消息实体
    /// </summary>
    [Serializable]
    public class PLCMessage
    {
        /// <summary>
        /// Raw byte forms of command, head and content are NonSerialized and are lost on
        /// serialization, while their string forms are kept.
        /// </summary>
        [NonSerialized]
        public byte[] CommandBytes;
        [NonSerialized]
        public byte[] HeadBytes;
        [NonSerialized]
        public byte[] ContentBytes;

        /// <summary>
        /// The parameterless constructor defaults to a Send message; MessageType has no setter, so
        /// it is fixed at construction.
        /// </summary>
        public PLCMessage() :this(PLCMessageType.Send){}
        public PLCMessage(PLCMessageType messageType)
        {
            this.MessageType = messageType;
        }

        public string Host { get; internal set; }
        public int Port { get; internal set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public PLCMessageType MessageType { get; }

        /// <summary>
        /// 监听回信中的校验
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 监听回信中的流水号种子
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// <see cref="Command"/>.Length
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 报文体
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// 报文头
        /// </summary>
        public string Head { get; set; }

        /// <summary>
        /// 报文内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 是否是PLC返回错误
        /// </summary>
        public bool PLCError { get; set; }
    }

    [Serializable]
    public class PLCMessage<TValue>:PLCMessage
    {
        /// <summary>
        /// Mirrors the base constructors so the message type still defaults to Send.
        /// </summary>
        public PLCMessage() :this(PLCMessageType.Send){ }
        public PLCMessage(PLCMessageType messageType) : base(messageType)
        {
        }

        /// <summary>
        /// 本次写入或读出的数据
        /// </summary>
        public TValue Value { get; set; }
    }

    /// <summary>
    /// 地址读取上下文
    /// </summary>
    /// <typeparam name="TAddress"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class PLCMessage<TValue,TAddress> : PLCMessage<TValue>
    {     
        /// <summary>
        /// Same defaulting again, passing the type down through the base chain.
        /// </summary>
        public PLCMessage() :this(PLCMessageType.Send){ }
        public PLCMessage(PLCMessageType messageType) : base(messageType)
        {
        }

        /// <summary>
        /// 读写的地址数据，继承类中具体实现此类，以便于反序列化解析对应地址
        /// </summary>
        public TAddress AddressData { get; set; }
    }
}
