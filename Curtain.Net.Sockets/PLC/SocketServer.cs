/*
 * Runs a TCP listener that accepts clients, reads header-plus-body or stop-character-framed
 * messages from each one, and raises Received per message, with replies sent through
 * ReturnMessage. Start binds, listens and begins an asynchronous accept, and each AcceptCallback
 * registers a ClientSession in clients and re-arms the accept. Per client, StartReceive reads a
 * header of Model.HeadLength bytes, and HeadReceiveCallback then reads a body, reads characters up
 * to a stop character, or completes at once. Failures, timeouts and disconnects close the client,
 * remove it from clients and report through ServerMessage.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using Curtain.Net.Sockets.PLC.Model;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;

namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// PLC通讯服务类
    /// </summary>
    public class SocketServer : PLCSocket
    {
        /// <summary>
        /// When set, ServerMessage and Received handlers are posted to this control's thread with
        /// BeginInvoke instead of running on the socket or thread-pool thread.
        /// </summary>
        public System.Windows.Forms.Control OwnerForm{get;set;}

        #region 成员属性和常量

        /// <summary>
        /// Set true by Start only after the first BeginAccept, and set false first in StopCore;
        /// every socket callback checks it and returns silently once the server is stopped.
        /// </summary>
        public bool Started { get; protected set; }

        /// <summary>
        /// 报文格式模板
        /// </summary>
        public virtual IServerModel Model { get { return null; } }

        /// <summary>
        /// Milliseconds; used as the wait limit for each watched header or body read and as
        /// Socket.ReceiveTimeout for stop-character reads. The generic subclass copies it from the
        /// model.
        /// </summary>
        public int ReceiveTimeout { get; set; }

        /// <summary>
        /// Milliseconds; applied to the client socket before each synchronous reply in
        /// ReturnMessage.
        /// </summary>
        public int SendTimeout { get; set; }

        /// <summary>
        /// 用于监听链接的服务会话
        /// </summary>
        public ServerSession ServerSession { get; protected set; }

        /// <summary>
        /// 服务重启尝试次数
        /// </summary>
        public int Repeated { get { return _repeated; }
            // Clamps to the range 1..20, so 0 becomes 1 and 25 becomes 20; AcceptCallback uses the
            // value as the number of BeginAccept attempts before stopping the server.
            set
            {
                if (value<1)
                {
                    _repeated = 1;
                    return;
                }
                if (value>20)
                {
                    _repeated = 20;
                    return;
                }
                _repeated = value;
            } }

        /// <summary>
        /// Number of accept attempts used when Repeated is never set.
        /// </summary>
        private int _repeated = 3;

        /// <summary>
        /// Live clients keyed by ClientSession.ID; added in AcceptCallback, removed in
        /// CloseClientSocket and emptied by StopCore, always under a lock because accepts and
        /// disconnects arrive on different threads.
        /// </summary>
        protected Dictionary<string, ClientSession> clients = new Dictionary<string, ClientSession>();


        #endregion

        #region 事件

        /// <summary>
        /// ServerStarting and ServerStoping receive a CancelEventArgs; a handler setting Cancel
        /// makes Start or Stop return without doing anything.
        /// </summary>
        public event CancelEventHandler ServerStarting;
        public event CancelEventHandler ServerStoping;
        public event EventHandler ServerStarted;
        public event EventHandler ServerStoped;
        public event ServerMessageEventHandler ServerMessage;

        protected virtual void OnServerStarting(CancelEventArgs e)
        {
            ServerStarting?.Invoke(this, e);
        }

        protected virtual void OnServerStoping(CancelEventArgs e)
        {
            ServerStoping?.Invoke(this, e);
        }

        protected virtual void OnServerStarted(EventArgs e)
        {
            ServerStarted?.Invoke(this, e);
        }

        protected virtual void OnServerStoped(EventArgs e)
        {
            ServerStoped?.Invoke(this, e);
        }

        protected virtual void OnServerMessage(ServerMessageEventArgs e)
        {
            // Off the owner's thread the call re-posts itself asynchronously and returns, so the
            // caller never waits for handlers; the re-posted call then finds InvokeRequired false
            // and raises the event.
            if (OwnerForm?.InvokeRequired ?? false)
            {
                OwnerForm.BeginInvoke(new Action<ServerMessageEventArgs>(OnServerMessage), e);
                return;
            }
            ServerMessage?.Invoke(this, e);
        }

        public delegate void ReceivedEventHandler(object sender, ReceiveSession e);

        public event ReceivedEventHandler Received;

        /// <summary>
        /// Raised once per complete message, after the next read on that client has already been
        /// started; the ReceiveSession carries the header, body and client that ReturnMessage
        /// needs.
        /// </summary>
        protected virtual void OnReceived(ReceiveSession rs)
        {
            if (OwnerForm?.InvokeRequired ?? false)
            {
                OwnerForm.BeginInvoke(new Action<ReceiveSession>(OnReceived), rs);
                return;
            }
            Received?.Invoke(this, rs);
        }

        #endregion

        #region 构造函数

        public SocketServer() { }

        #endregion

        #region 客户端连接回调函数

        /// <summary>
        /// Completes one pending accept and then queues another; the listener's ServerSession
        /// arrives as AsyncState. An ObjectDisposedException from EndAccept is reported as server
        /// shutdown and ends the accept chain, while any other failure closes that client and still
        /// re-arms the accept.
        /// </summary>
        protected void AcceptCallback(IAsyncResult iar)
        {
            if (!Started || Socket == null)
            {
                return;
            }
            var ss = iar.AsyncState as ServerSession;
            if (ss==null)
            {
                return;
            }
            if (ss == null||ss.Socket==null)
            {
                return;
            }

            Socket csocket = null;
            // The session is created and registered before EndAccept so that the catch below can
            // close and remove it through CloseClientSocket even when the accept itself fails.
            var cs=new ClientSession();
            lock (clients)//接收与断开在不同线程
            clients.Add(cs.ID, cs);
            try
            {
                csocket = ss.Socket.EndAccept(iar);

                cs.Server = ss;
                cs.Socket = csocket;
                // A failure reading the remote endpoint is only a Debug message; the client is
                // still kept and started.
                try
                {
                    cs.IPEndPoint = (IPEndPoint)csocket.RemoteEndPoint;
                }
                catch (Exception ex)
                {
                    var dmessage=new ServerMessageEventArgs()
                    { Type = ServerMessageType.Debug,Code = "CNS-D-001", Message ="客户端IP异常", Exception = ex, Client = cs, Server = ss };
                    OnServerMessage(dmessage);
                }
               
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Trace,Code = "CNS-T-000", Message = $"客户端 {cs} 已连接", Client = cs, Server = ss };
                OnServerMessage(message);

                // Receiving starts on a thread-pool thread so this callback can go straight on to
                // re-arming the accept.
                ThreadPool.QueueUserWorkItem(OnClientConnected, cs);
            }
            catch (ObjectDisposedException ode)
            {
                OnServerDownError(ss, ode);
                return;
            }
            catch (Exception ex)
            {
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Error, Code = "CNS-E-000", Message = "客户端已关闭", Exception = ex, Client = cs, Server = ss };
                OnServerMessage(message);
                CloseClientSocket(cs);

            }

            // Re-arms the accept, retrying up to _repeated times one second apart. With _repeated
            // at 3 and three failing BeginAccept calls, about three seconds pass, CNS-E-002 is
            // reported and StopCore shuts the whole server down. A failure seen after the server
            // has stopped just returns.
            int repeated = 0;
            while (repeated<_repeated)
            {
                try
                {
                    ss.Socket.BeginAccept(new AsyncCallback(AcceptCallback), ss);
                }
                catch (Exception ex)
                {
                    if (!Started || ss.Socket == null) return;//服务已停止
                    repeated++;
                    var message = new ServerMessageEventArgs()
                    { Type = ServerMessageType.Error,Code = "CNS-E-001", Message = "服务启动失败，尝试重启( "+ repeated.ToString()+" / "+ _repeated.ToString()+" )", Exception = ex, Server = ss };
                    OnServerMessage(message);
                    Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            if (repeated>=_repeated)
            {
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Error,Code = "CNS-E-002", Message = "服务尝试重启失败", Server = ss };
                OnServerMessage(message);

                this.StopCore();
            }
        }
        
        /// <summary>
        /// Begins one message by reading exactly Model.HeadLength header bytes into a fresh
        /// ReceiveSession; it is called once per client after connect and again after every
        /// completed message. This first header read has no timeout watch, so a client idling
        /// between messages is not dropped; later partial reads are watched.
        /// </summary>
        protected virtual void StartReceive(ClientSession cs)
        {
            if (!cs.Socket.Connected)
            {
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Trace,Code = "CNS-T-002", Message = $"客户端 {cs} 已关闭", Client = cs, Server = cs.Server };
                OnServerMessage(message);
                return;
            }
            int headLen = Model.HeadLength;
            // A model reporting a header length below 1 only raises an error message; no receive
            // is started for the client.
            if (headLen<1)
            {
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Error,Code = "CNS-E-003", Message = Model.GetType().ToString()+".HeadLength<1", Client = cs, Server = cs.Server };
                OnServerMessage(message);
                return;
            }

            var rs = new ReceiveSession()
            {
                ServerSocket=this,
                Client = cs,
                Offset = 0,
                Size = headLen,
            };
            try
            {
                rs.HeadBytes = new byte[headLen];
                cs.Socket.BeginReceive(rs.HeadBytes, rs.Offset, rs.Size, SocketFlags.None, new AsyncCallback(HeadReceiveCallback), rs);
            }
            catch (Exception ex)
            {
                OnClientDown(rs, ex);
            }
        }

        /// <summary>
        /// Handles each chunk of header bytes. EndReceive returning 0 means the peer ended the
        /// stream: after some header bytes it is reported as a timeout, otherwise as a plain
        /// disconnect, and both close the client. An ObjectDisposedException means the socket was
        /// already closed, so it returns quietly.
        /// </summary>
        protected virtual void HeadReceiveCallback(IAsyncResult ar)
        {
            if (!Started || Socket == null)
            {
                return;
            }
            var rs = ar.AsyncState as ReceiveSession;
            if (rs==null)
            {
                return;
            }
            if (rs.Client == null || rs.Client.Socket == null)
            {
                return;
            }
            try
            {
                int read = rs.Client.Socket.EndReceive(ar);
                if (read == 0)
                {
                    if (rs.Offset > 0)//接收过,设置了超时的情况下出现
                    {
                        OnClientTimeout(rs);
                    }
                    else
                    {
                        OnClientDown(rs);
                    }
                    return;
                }
                rs.Offset += read;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException se)
            {
                OnClientDown(rs, se);
                return;
            }
            catch (Exception ex)
            {
                // Unexpected errors keep the client open and start a new header read, abandoning
                // the partial header.
                OnReceiveException(rs, ex, true);
                return;
            }

            // Short reads loop back here with the remaining count. Example: HeadLength 8 and a
            // first read of 5 bytes leave Offset 5, so the next read asks for 3 bytes at offset 5,
            // now under the ReceiveTimeout watch.
            if (rs.Offset < rs.Size)
            {
                try
                {
                    rs.Client.Socket.BeginReceiveByTimeout(rs.HeadBytes, rs.Offset, rs.Size - rs.Offset, SocketFlags.None, new AsyncCallback(HeadReceiveCallback), new AsyncCallback(HeadReceiveCallbackTimeout), ReceiveTimeout, rs);
                }
                catch (Exception ex)
                {
                    OnClientDown(rs, ex);
                }
                return;
            }
            try
            {
                // The model validates the complete header; a rejected header closes the client
                // before the warning is raised.
                if (!Model.CheckHead(rs))
                {
                    var message = new ServerMessageEventArgs()
                    { Type = ServerMessageType.Warning, Code = "CNS-W-000", Message = "接收的数据头格式不正确", Client = rs.Client, Server = rs.Client.Server };
                    CloseClientSocket(rs);
                    OnServerMessage(message);
                    return;
                }

                // Character-framed mode: after the header, the body is read one byte at a time
                // with blocking Receive calls on this callback thread until the stop character,
                // each byte bounded by Socket.ReceiveTimeout.
                if (Model.FormatType == CommandFormatType.StartStopChar)
                {
                    var sb = new StringBuilder();
                    bool isEscapeC = false;
                    var bytes = new List<byte>();
                    try
                    {
                        while (true)
                        {
                            var single = new byte[1];
                            rs.Client.Socket.ReceiveTimeout = ReceiveTimeout;//超时时间

                            if (rs.Client.Socket.Receive(single, 0, 1, SocketFlags.None) == 0)
                            {
                                OnClientDown(rs);
                                return;
                            }
                            Char[] cs = Encoding.ASCII.GetChars(single);
                            // The escape character is dropped and the byte after it is kept
                            // literally, even if it is the stop or escape character. Example:
                            // bytes A, escape, stop, B, stop give the content A, stop, B. Bytes
                            // are compared after ASCII decoding, which turns any byte above 0x7F
                            // into '?', while ContentBytes keeps the raw byte.
                            if (!isEscapeC)
                            {
                                if (cs[0] == Model.EscapeChar)
                                {
                                    isEscapeC = true;
                                    continue;
                                }
                                if (cs[0] == Model.StopChar)
                                {
                                    break;
                                }
                            }
                            isEscapeC = false;

                            bytes.AddRange(single);
                            sb.Append(cs[0]);
                        }
                        rs.ContentBytes = bytes.ToArray();
                        rs.Content = sb.ToString();

                        StartReceive(rs.Client);
                        OnReceived(rs);
                    }
                    catch (Exception ex)
                    {
                        // A blocking receive that exceeds ReceiveTimeout throws a SocketException
                        // and lands here, so it is reported as a disconnect with exception and the
                        // client is closed.
                        OnClientDown(rs, ex);
                    }
                    return;
                }

                // Length-framed mode: the model derives the body length from the header. A
                // positive length starts a watched read of exactly that many bytes, a negative one
                // rejects the header and closes the client, and zero means a header-only message
                // delivered at once with no body set here.
                int contentLen = Model.GetContentLength(rs);
                if (contentLen > 0)
                {
                    rs.Offset = 0;
                    rs.Size = contentLen;
                    try
                    {
                        rs.ContentBytes = new byte[contentLen];
                        rs.Client.Socket.BeginReceiveByTimeout(rs.ContentBytes, rs.Offset, rs.Size, SocketFlags.None, new AsyncCallback(ContentReceiveCallback), new AsyncCallback(ContentReceiveCallbackTimeout), ReceiveTimeout, rs);

                    }
                    catch (Exception ex)
                    {
                        OnClientDown(rs, ex);
                    }
                }
                else if (contentLen < 0)
                {
                    var message = new ServerMessageEventArgs()
                    { Type = ServerMessageType.Warning, Code = "CNS-W-001", Message = "接收的数据头格式不正确(文本长度)", Client = rs.Client, Server = rs.Client.Server };
                    CloseClientSocket(rs);
                    OnServerMessage(message);
                    return;
                }
                else//==0
                {
                    //重启监听
                    this.StartReceive(rs.Client);
                    OnReceived(rs);
                }
            }
            catch (Exception ex)
            {
                // Errors from the model or from starting the next read close the client rather
                // than restarting its read.
                OnReceiveException(rs, ex);
            }
        }

        /// <summary>
        /// Called by the timeout watch when a header read is still pending after ReceiveTimeout; it
        /// closes the client, since the watch itself does not cancel the pending receive.
        /// </summary>
        protected virtual void HeadReceiveCallbackTimeout(IAsyncResult ar)
        {
            if (!Started || Socket == null)
            {
                return;
            }
            var rs = ar.AsyncState as ReceiveSession;
            if (rs == null)
            {
                return;
            }
            if (rs.Client == null || rs.Client.Socket == null)
            {
                return;
            }
            OnReceiveTimeout(rs, true);
        }

        /// <summary>
        /// Same chunk loop as the header, filling ContentBytes until Offset reaches Size and then
        /// letting the model turn the bytes into Content. Example: a body length of 10 arriving as
        /// 6 and then 4 bytes completes on the second callback, with the second read asking for 4
        /// bytes at offset 6.
        /// </summary>
        protected virtual void ContentReceiveCallback(IAsyncResult ar)
        {
            if (!Started || Socket== null)
            {
                return;
            }
            var rs = ar.AsyncState as ReceiveSession;
            if (rs==null)
            {
                return;
            }
            if (rs.Client == null || rs.Client.Socket == null)
            {
                return;
            }

            try
            {
                int read = rs.Client.Socket.EndReceive(ar);
                if (read == 0)
                {
                    if (rs.Offset > 0)//接收过,设置了超时的情况下出现
                    {
                        OnClientTimeout(rs);
                    }
                    else
                    {
                        OnClientDown(rs);
                    }
                    return;
                }
                rs.Offset += read;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException se)
            {
                OnClientDown(rs, se);
                return;
            }
            catch (Exception ex)
            {
                OnReceiveException(rs, ex, true);
                return;
            }
            if (rs.Offset < rs.Size)
            {
                try
                {
                    rs.Client.Socket.BeginReceiveByTimeout(rs.ContentBytes, rs.Offset, rs.Size - rs.Offset, SocketFlags.None, new AsyncCallback(ContentReceiveCallback), new AsyncCallback(ContentReceiveCallbackTimeout), ReceiveTimeout, rs);
                }
                catch (Exception ex)
                {
                    OnClientDown(rs, ex);
                }
                return;
            }
            // The next header read starts before Received is raised, so a slow handler does not
            // delay reading from this client.
            rs.Content = Model.ToContentFromReceive(rs.ContentBytes);
    
            //重启监听
            this.StartReceive(rs.Client);
            OnReceived(rs);
        }

        /// <summary>
        /// Timeout counterpart for body reads; closes the client with a message naming the body
        /// part.
        /// </summary>
        protected virtual void ContentReceiveCallbackTimeout(IAsyncResult ar)
        {
            if (!Started || Socket == null)
            {
                return;
            }
            var rs = ar.AsyncState as ReceiveSession;
            if (rs == null)
            {
                return;
            }
            if (rs.Client == null || rs.Client.Socket == null)
            {
                return;
            }
            OnReceiveTimeout(rs, false);
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Runs on the thread-pool thread queued by AcceptCallback; reports the client as ready,
        /// then starts its first header read.
        /// </summary>
        protected virtual void OnClientConnected(object state)
        {
            var cs = state as ClientSession;
            if (cs == null)
            {
                return;
            }
            var message = new ServerMessageEventArgs()
            {Type= ServerMessageType.Trace,Code= "CNS-T-001", Message = $"客户端 {cs} 已准备", Client = cs, Server = cs.Server };
            OnServerMessage(message);

            //开始接收数据
            this.StartReceive(cs);
        }

        /// <summary>
        /// With restart the client stays open and a new header read begins, abandoning the current
        /// message; without it the client is closed and removed from clients.
        /// </summary>
        protected virtual void OnReceiveException(ReceiveSession rs,Exception ex,bool restart=false)
        {
            if (restart)
            {
                this.StartReceive(rs.Client);
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Error, Code = "CNS-E-004", Message =$"服务端接收异常，重启客户端 {rs.Client} 连接",Exception=ex, Client = rs.Client, Server = rs.Client.Server };
                OnServerMessage(message);
            }
            else
            {
                var message = new ServerMessageEventArgs()
                { Type = ServerMessageType.Error, Code = "CNS-E-005", Message = $"服务端接收异常，关闭客户端 {rs.Client} 连接", Exception = ex, Client = rs.Client, Server = rs.Client.Server };
                CloseClientSocket(rs);
                OnServerMessage(message);
            }
        }

        /// <summary>
        /// The client socket is closed and removed from clients before the Trace message is raised;
        /// code CNS-T-004 and the exception are used when an exception caused the disconnect,
        /// CNS-T-003 otherwise.
        /// </summary>
        protected virtual void OnClientDown(ReceiveSession rs,Exception ex=null)
        {
            var message = new ServerMessageEventArgs()
            { Type = ServerMessageType.Trace, Client = rs.Client, Server = rs.Client.Server };
            if (ex==null)
            {
                message.Code = "CNS-T-003";
                message.Message = $"客户端 {rs.Client} 已下线";
            }
            else
            {
                message.Code = "CNS-T-004";
                message.Message = $"客户端 {rs.Client} 已下线(异常)";
                message.Exception = ex;
            }
            CloseClientSocket(rs);
            OnServerMessage(message);
        }

        /// <summary>
        /// Closes the socket, clears the session and removes it from clients under the lock; used
        /// by AcceptCallback's failure path and by the ReceiveSession overload.
        /// </summary>
        private void CloseClientSocket(ClientSession cs)
        {
            cs?.Socket?.Close();
            cs?.Clear();
            lock (clients)
            clients.Remove(cs.ID);
        }

        private void CloseClientSocket(ReceiveSession rs)
        {
            CloseClientSocket(rs.Client);
        }

        /// <summary>
        /// Used when the peer ends the stream after part of a header or body has already arrived.
        /// </summary>
        protected virtual void OnClientTimeout(ReceiveSession rs)
        {
            var message = new ServerMessageEventArgs()
            { Type = ServerMessageType.Trace, Code = "CNS-T-005", Message = $"客户端 {rs.Client} 发送超时", Client = rs.Client, Server = rs.Client.Server };
            CloseClientSocket(rs);
            OnServerMessage(message);
        }
        /// <summary>
        /// 接收超时
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="isHead"></param>
        protected virtual void OnReceiveTimeout(ReceiveSession rs,bool isHead)
        {
            var message = new ServerMessageEventArgs()
            { Type = ServerMessageType.Trace, Code = "CNS-T-006", Message = $"接收客户端 {rs.Client} {(isHead?"报文头":"报文内容")}超时", Client = rs.Client, Server = rs.Client.Server };
            CloseClientSocket(rs);
            OnServerMessage(message);
        }

        /// <summary>
        /// Reached when EndAccept meets a disposed listener, as after StopCore has closed it;
        /// reported only at Debug level.
        /// </summary>
        protected virtual void OnServerDownError(ServerSession ss,Exception ex)
        {
            var message = new ServerMessageEventArgs()
            { Type = ServerMessageType.Debug,Code = "CNS-D-000", Message = "服务端已关闭", Exception=ex, Server = ss };
            OnServerMessage(message);
        }
        #endregion

        #region 向回客户端发送命令

        /// <summary>
        /// 发送响应消息
        /// </summary>
        internal protected virtual void ReturnMessage(ReceiveSession rs, string message)
        {
            // Encodes the reply through the model and sends it synchronously on the caller's
            // thread under SendTimeout; a null or empty encoding sends nothing. Send errors are
            // only reported and leave the client open, with a SocketException worded as a send
            // timeout.
            if (rs.Client == null || rs.Client.Socket == null)
            {
                return;
            }
            byte[] sendData = Model.ToSendFromCommand(message);
            if (sendData == null || sendData.Length == 0)
            {
                return;
            }
            try
            {
                rs.Client.Socket.SendTimeout = this.SendTimeout;
                rs.Client.Socket.Send(sendData);
            }
            catch (SocketException sex)
            {
                var smessage = new ServerMessageEventArgs()
                { Type = ServerMessageType.Trace, Code = "CNS-T-007", Message = $"发送客户端 {rs.Client} [{message}] 超时",Client = rs.Client, Server = rs.Client?.Server, Exception = sex };
                OnServerMessage(smessage);
            }
            catch (Exception ex)
            {
                var smessage = new ServerMessageEventArgs()
                { Type = ServerMessageType.Trace, Code = "CNS-T-008", Message = $"发送客户端 {rs.Client} [{message}] 异常", Client = rs.Client, Server = rs.Client?.Server, Exception = ex };
                OnServerMessage(smessage);
            }
        }

        #endregion

        #region 启停服务

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="port">服务监听端口</param>
        public virtual void Start(int port)
        {
            // Listens on all local addresses with the default backlog of 100.
            Start(port, null);
        }

        public virtual void Start(int port, int backlog)
        {
            Start(port, null, backlog);
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="port">服务监听端口</param>
        /// <param name="backlog">可挂在的请求数</param>
        public virtual void Start(int port, IPAddress ipAddress, int backlog = 100)
        {
            // A second Start while running does nothing. The socket is created, bound and
            // listening before the first BeginAccept, and ServerSession is published only after
            // Started is set. Bind or Listen failures, such as a port already in use, propagate to
            // the caller with Started still false.
            if (!Started)
            {
                var ea = new CancelEventArgs();
                OnServerStarting(ea);
                if (ea.Cancel)
                {
                    return;
                }

                // A null address means IPAddress.Any, so every local interface is bound.
                IPEndPoint ipep = new IPEndPoint(ipAddress??IPAddress.Any, port);

                ServerSession ss = new ServerSession()
                {
                    IPEndPoint = ipep,
                    Backlog = backlog
                };

                CreateSocket();

                Socket.Bind(ipep);
                Socket.Listen(ss.Backlog);
                ss.Socket = Socket;

                Socket.BeginAccept(new AsyncCallback(AcceptCallback), ss);
                Started = true;

                this.ServerSession = ss;
                OnServerStarted(EventArgs.Empty);
            }
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public virtual void Stop()
        {
            // Does nothing when not started; otherwise a ServerStoping handler may cancel before
            // StopCore runs.
            if (Started)
            {
                var ea = new CancelEventArgs();
                OnServerStoping(ea);
                if (ea.Cancel)
                {
                    return;
                }
                StopCore();
            }
        }

        /// <summary>
        /// Tears the server down without raising ServerStoping, so AcceptCallback can call it after
        /// failed retries and Dispose can call it unconditionally. Started is cleared before the
        /// sockets are closed, so callbacks that complete because of the close see a stopped server
        /// and return.
        /// </summary>
        protected virtual void StopCore()
        {
            this.ServerSession?.Clear();
            this.ServerSession = null;

            Started = false;
            this.Close();
            Socket = null;

            lock (clients)
            {
                // Iterates a copy of the values while closing every client socket and clearing its
                // session, then empties the dictionary.
                foreach (var row in new List<ClientSession>(clients.Values))
                {
                    row.Socket?.Close();
                    row.Clear();
                }
                clients.Clear();
            }

            OnServerStoped(EventArgs.Empty);
        }

        /// <summary>
        /// Errors from StopCore are swallowed so that base.Dispose always runs.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                StopCore();
            }
            catch
            {
            }
            base.Dispose();
        }

        #endregion

    }

    /// <summary>
    /// PLC通讯服务类
    /// </summary>
    /// <typeparam name="TServerModel">服务模型，包括报文编解码格式</typeparam>
    public class SocketServer<TServerModel> : SocketServer where TServerModel : IServerModel, new()
    {
        /// <summary>
        /// Exposes the typed model to the base class, which takes header length, framing,
        /// validation and encoding from it.
        /// </summary>
        public override IServerModel Model { get { return ServerModel; } }

        public TServerModel ServerModel { get; protected set; }

        /// <summary>
        /// With newModel true a fresh TServerModel is constructed; otherwise it comes from
        /// ServerModel.CreateModel. Either way the socket timeouts are copied from the model once,
        /// here.
        /// </summary>
        public SocketServer(bool newModel = false)
        {
            if (newModel)
            {
                ServerModel = new TServerModel();
            }
            else
            {
                ServerModel = Curtain.Net.Sockets.PLC.Model.ServerModel.CreateModel<TServerModel>();
            }
            ReceiveTimeout = ServerModel.ReceiveTimeout;
            SendTimeout = ServerModel.SendTimeout;
        }

        /// <summary>
        /// A null model is rejected with NullReferenceException before any property is set.
        /// </summary>
        public SocketServer(TServerModel model)
        {
            if (model == null)
            {
                throw new NullReferenceException("ServerSocket TServerModel");
            }
            ServerModel = model;
            ReceiveTimeout = ServerModel.ReceiveTimeout;
            SendTimeout = ServerModel.SendTimeout;
        }
    }

}
