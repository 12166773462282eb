/*
 * Wraps one System.Net.Sockets.Socket and a write lock as the base for PLC clients, with a create,
 * connect, disconnect, close and dispose lifecycle plus fixed-length send and receive helpers. The
 * helpers report failure through PLCResult instead of throwing. Whenever a socket call fails they
 * close the socket and set Socket to null, so the next Connect builds a fresh one through
 * CreateSocket. The Begin variants still block the caller: they start the asynchronous operation,
 * then wait on a SocketAsyncState until a callback has moved every byte or recorded an error.
 */
using Curtain.Net.Sockets.PLC.ThreadLock;
using System;
using System.Net.Sockets;

namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// PLC Socket基类，不直接支持与PLC通讯。
    /// </summary>
    public abstract class PLCSocket : IDisposable
    {
        #region 字段，属性
        /// <summary>
        /// 是否已经释放过了，只是重新使用，重置状态。
        /// </summary>
        public bool IsDispose { get; protected set; }

        /// <summary>
        /// 核心套接字。
        /// </summary>
        public Socket Socket { get; protected set; }

        /// <summary>
        /// 线程锁。用于线程占用Socket发送数据后的等待套接字返回期间使用。
        /// </summary>
        public ThreadLock.IThreadLock ThreadLock { get; protected set; } = new ReaderWriterThreadLock();
        #endregion

        #region 构造函数
        /// <summary>
        /// 创建PLCSocket。
        /// </summary>
        public PLCSocket() { }

        /// <summary>
        /// 根据已存在的Socket创建PLCSocket。
        /// </summary>
        /// <param name="socket">已存在的Socket。</param>
        public PLCSocket(Socket socket) => Socket = socket;
        #endregion

        #region 虚函数
        /// <summary>
        /// 创建Socket。
        /// </summary>
        /// <param name="addressFamily">套接字的地址簇。</param>
        /// <param name="socketType">套接字的类型。</param>
        /// <param name="protocolType">套接字的协议类型。</param> 
        public virtual void CreateSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
        {
            // A previous socket is disposed before it is replaced, and any exception from that is
            // swallowed, so a broken old socket cannot stop a new one from being created.
            if (Socket != null)
            {
                try
                {
                    Socket.Dispose();
                }
                catch { }
            }
            // Clears the flag that Dispose sets, so a disposed instance can be used again by
            // creating a new socket.
            if (IsDispose)
            {
                IsDispose = false;
            }
            // Dispose sets ThreadLock to null, so a reused instance gets a new lock here before
            // callers such as DoCommand try to lock it.
            if (ThreadLock == null)
            {
                ThreadLock = new ReaderWriterThreadLock();
            }
            Socket = new Socket(addressFamily, socketType, protocolType);
        }

        /// <summary>
        /// 默认方式创建一个Socket对象，如果继承类没有重写该方法则使用CreateSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)创建Socket对象。
        /// </summary>
        public virtual void CreateSocket() => CreateSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        /// <summary>
        /// 连接指定主机和端口，如果没有创建Socket将先调用CreateSocket()。
        /// </summary>
        /// <param name="host">主机名。</param>
        /// <param name="port">端口。</param>
        public virtual void Connect(string host, int port)
        {
            // Lazily creates the socket through the overridable CreateSocket(), which defaults to
            // IPv4 TCP. This is also how a socket that was nulled after an error gets rebuilt.
            if (Socket == null)
            {
                CreateSocket();
            }
            // An already connected socket is left as it is, so Connect can be called before every
            // command. OnSocketConnect runs only after a new connection succeeds; a failing
            // Socket.Connect throws to the caller without running it.
            if (!Socket.Connected)
            {
                Socket.Connect(host, port);
                OnSocketConnect();
            }
        }

        /// <summary>
        /// 连接成功时触发。
        /// </summary>
        public virtual void OnSocketConnect() { }

        /// <summary>
        /// 断开，不关闭Socket，允许Connect继续连接。
        /// </summary>
        public virtual void Disconnect()
        {
            if (Socket == null)
            {
                return;
            }
            if (Socket.Connected)
            {
                try
                {
                    // Disconnect(true) keeps the socket reusable, so the same Socket object can be
                    // connected again later.
                    Socket.Disconnect(true);
                }
                catch
                {
                    // If the graceful disconnect throws, the socket is closed and dropped, so the
                    // next Connect creates a new one.
                    Close();//强制关闭Socket
                    Socket = null;//直接释放掉Socket
                }
            }
        }

        /// <summary>
        /// 关闭Socket并释放连接到远程客户端的TCP/IP连接。
        /// </summary>
        /// <returns>是否成功关闭TCP/IP连接。</returns>
        public virtual bool Close()
        {
            // Having no socket counts as already closed.
            if (Socket == null)
            {
                return true;
            }

            try
            {
                // Socket becomes null only when Close succeeds. If Close throws, the old socket
                // stays in place and false is returned.
                Socket.Close();
                Socket = null;
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// 释放Socket资源
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                // The socket is disposed and dropped before the lock. If any step throws, the
                // remaining steps are skipped silently, but the finally block still sets
                // IsDispose.
                Socket?.Dispose();
                Socket = null;
                // After this ThreadLock is null, which is why CreateSocket creates a new one on
                // reuse.
                ThreadLock.Dispose();
                ThreadLock = null;
            }
            catch { }
            finally
            {
                IsDispose = true;//设置是否已经释放过了标志
            }
        }
        #endregion

        #region 内部调用
        /// <summary>
        /// 同步发送一个字节数组。
        /// </summary>
        /// <param name="data">发送的字节数组。</param>
        internal protected virtual PLCResult Send(byte[] data)
        {
            // The result is only changed on a failure path, so a send that raises no exception
            // returns it as constructed.
            var result = new PLCResult();

            // The three guards return a failed result without touching the socket: empty data, no
            // socket, or a socket that is not connected.
            if (data == null || data.Length == 0)
            {
                result.Successed = false;
                result.Message = "c:send no command";
                return result;
            }
            if (Socket == null)
            {
                result.Successed = false;
                result.Message = "c:send no socket";
                return result;
            }
            if (!Socket.Connected)
            {
                result.Successed = false;
                result.Message = "c:send no connected";
                return result;
            }

            // Socket.Send blocks the caller and honours any SendTimeout set beforehand. On an
            // exception the socket is closed and nulled, so the next Connect starts over.
            try
            {
                //同步发送数据字节数组到PLC
                Socket.Send(data);
            }
            catch (Exception exc)
            {
                result.Successed = false;
                result.Message = "c:send " + exc.Message;
                result.MessageDetail = exc.ToString();
                Socket?.Close();
                Socket = null;
            }

            return result;
        }

        /// <summary>
        /// 异步发送一个字节数组。
        /// </summary>
        /// <param name="data">发送的字节数组。</param>
        internal protected virtual PLCResult BeginSend(byte[] data)
        {
            var result = new PLCResult();

            if (data == null || data.Length == 0)
            {
                result.Successed = false;
                result.Message = "c:begin send no command";
                return result;
            }
            if (Socket == null)
            {
                result.Successed = false;
                result.Message = "c:begin send no socket";
                return result;
            }
            if (!Socket.Connected)
            {
                result.Successed = false;
                result.Message = "c:begin send no connected";
                return result;
            }
            // The state carries the buffer, the running offset and the shared result between this
            // method and SendCallBack, which resumes partial sends.
            SocketAsyncState state = new SocketAsyncState();
            try
            {
                state.Data = data;
                state.Size = data.Length;
                state.Result = result;
                //开始异步发送数据字节数组到会话Socket
                Socket.BeginSend(state.Data, state.Offset, state.Size, SocketFlags.None, SendCallBack, state);
            }
            catch (Exception ex)
            {
                // If BeginSend itself throws, the state is closed and nulled, so the wait below is
                // skipped and the failure is returned at once.
                result.Successed = false;
                result.Message = "c:begin send " + ex.Message;
                result.MessageDetail = ex.ToString();
                state?.Close();
                state = null;
                Socket?.Close();
                Socket = null;
            }
            // Blocks this thread until SendCallBack calls Set on the state, either after the last
            // byte or after an error.
            state?.WaitOne();
            state?.Close();
            state = null;

            return result;
        }

        /// <summary>
        /// Completes one asynchronous send and starts another for whatever is left. For example,
        /// with Size 100, if EndSend reports 60 bytes, Offset becomes 60 and a send of the
        /// remaining 40 starts there; once Offset reaches Size, the waiting caller is released.
        /// </summary>
        void SendCallBack(IAsyncResult iar)
        {
            SocketAsyncState state = iar.AsyncState as SocketAsyncState;
            if (state != null)
            {
                try
                {
                    state.Offset += Socket.EndSend(iar);
                    if (state.Offset < state.Size)
                    {
                        Socket.BeginSend(state.Data, state.Offset, state.Size - state.Offset, SocketFlags.None, SendCallBack, state);
                    }
                    else
                    {
                        state.Set();
                    }
                }
                catch (Exception exc)
                {
                    // The error is written into the shared result before Set, so BeginSend returns
                    // the failure to its caller.
                    state.Result.Successed = false;
                    state.Result.Message = "c:send callback " + exc.Message;
                    state.Result.MessageDetail = exc.ToString();
                    Socket?.Close();
                    Socket = null;
                    state.Set();
                }
            }
        }

        /// <summary>
        /// 同步从PLC接收固定长度的字节数组。
        /// </summary>
        /// <param name="length">接收的长度。</param>
        /// <returns>返回接收的字节数组。</returns>
        protected virtual PLCResult<byte[]> Receive(int length)
        {
            // The buffer is allocated before the checks, so even a failed result carries a byte
            // array of the requested length. A negative length throws here, from the array
            // allocation, instead of producing a result.
            var result = new PLCResult<byte[]>(new byte[length]);

            // Zero length is treated as an error rather than as an empty successful read.
            if (length == 0)
            {
                result.Successed = false;
                result.Message = "c:receive no length";
                return result;
            }
            if (Socket == null)
            {
                result.Successed = false;
                result.Message = "c:receive no socket";
                return result;
            }
            if (!Socket.Connected)
            {
                result.Successed = false;
                result.Message = "c:receive no connected";
                return result;
            }

            try
            {
                //同步将来自PLC（客户端）Socket的内容输入到Data字节数组。  
                int offset = 0;
                // Socket.Receive may return fewer bytes than asked for, so the loop keeps filling
                // the rest of the buffer until exactly length bytes have arrived. For example,
                // asking for 20 and getting 12 then 8 ends with offset 20.
                while (offset < length)
                {
                    int read = Socket.Receive(result.Data, offset, length - offset, SocketFlags.None);
                    // A return of zero means the remote side closed the connection. The socket is
                    // dropped and the loop stops, leaving the buffer only partly filled.
                    if (read <= 0)
                    {
                        result.Successed = false;
                        result.Message = "c:receive other socket has closed";
                        Socket.Close();
                        Socket = null;
                        break;
                    }
                    offset += read;
                }
            }
            catch (Exception exc)
            {
                // An expired ReceiveTimeout surfaces here as an exception, and the socket is
                // closed and nulled like on any other failure.
                result.Successed = false;
                result.Message = "c:receive " + exc.Message;
                result.MessageDetail = exc.ToString();
                Socket?.Close();
                Socket = null;
            }

            return result;
        }

        /// <summary>
        /// 异步从PLC接收固定长度的字节数组。
        /// </summary>
        /// <param name="length">接收的长度。</param>
        /// <returns>返回接收的字节数组。</returns>
        protected virtual PLCResult<byte[]> BeginReceive(int length)
        {
            var result = new PLCResult<byte[]>(new byte[length]);

            if (length == 0)
            {
                result.Successed = false;
                result.Message = "c:begin receive no length";
                return result;
            }
            if (Socket == null)
            {
                result.Successed = false;
                result.Message = "c:begin receive no socket";
                return result;
            }
            if (!Socket.Connected)
            {
                result.Successed = false;
                result.Message = "c:begin receive no connected";
                return result;
            }
            SocketAsyncState state = new SocketAsyncState();
            try
            {
                // The callbacks fill result.Data directly, so the bytes are already in the result
                // when the wait ends.
                state.Data = result.Data;
                state.Size = length;
                state.Result = result;
                //开始异步将来自PLC（客户端）Socket的内容输入到Data字节数组。
                Socket.BeginReceive(state.Data, state.Offset, state.Size, SocketFlags.None, ReceiveCallback, state);
            }
            catch (Exception ex)
            {
                result.Successed = false;
                result.Message = "c:begin receive " + ex.Message;
                result.MessageDetail = ex.ToString();
                state?.Close();
                state = null;
                Socket?.Close();
                Socket = null;
            }
            // Waits until ReceiveCallback signals completion or failure. The wait is skipped when
            // starting the receive already failed.
            state?.WaitOne();
            state?.Close();
            state = null;

            return result;
        }

        /// <summary>
        /// Mirrors SendCallBack for receives. A positive count advances Offset, and if bytes are
        /// still missing, another receive is started for Size minus Offset. A count of zero marks
        /// the result failed because the remote side closed, drops the socket and releases the
        /// waiter.
        /// </summary>
        private void ReceiveCallback(IAsyncResult iar)
        {
            SocketAsyncState state = iar.AsyncState as SocketAsyncState;
            if (state != null)
            {
                try
                {
                    int read = Socket.EndReceive(iar);
                    if (read > 0)
                    {
                        state.Offset += read;
                        if (state.Offset < state.Size)
                        {
                            Socket.BeginReceive(state.Data, state.Offset, state.Size - state.Offset, SocketFlags.None, ReceiveCallback, state);
                        }
                        else
                        {
                            state.Set();
                        }
                    }
                    else
                    {
                        state.Result.Successed = false;
                        state.Result.Message = "c:receive callback other socket has closed";
                        Socket.Close();
                        Socket = null;
                        state.Set();
                    }
                }
                catch (Exception exc)
                {
                    // Set is called on every path that ends the operation, including errors;
                    // without it BeginReceive would stay blocked.
                    state.Result.Successed = false;
                    state.Result.Message = "c:receive callback " + exc.Message;
                    state.Result.MessageDetail = exc.ToString();
                    Socket?.Close();
                    Socket = null;
                    state.Set();
                }

            }
        }
        #endregion
    }
}
