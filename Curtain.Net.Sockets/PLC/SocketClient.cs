/*
 * Couples a PLCSocket to a client model of type TClientModel. The model decides how commands are
 * encoded, how long the response head is, whether that head is valid, how many content bytes
 * follow, and how bytes become text and values. DoCommand runs one exchange: it fills CommandBytes
 * from Command if needed, connects, takes the write lock, sends, then receives the head and the
 * content in two fixed-length reads. It finally marks the result failed if the message reports a
 * PLC error, while DoCommandOneWay stops after the send. The Read, ReadValue, Write and Send
 * overloads ask the model to build a PLCMessage and pass it through one of these two methods;
 * typed reads then let the model turn the received bytes into a value.
 */
using Curtain.Net.Sockets.PLC.Model;
using System;
using System.Text;

namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// Socket客户端，用于和服务器连接
    /// </summary>
    /// <typeparam name="TClientModel"></typeparam>
    public class SocketClient<TClientModel> : PLCSocket where TClientModel : IClientModel, new()
    {
        #region 字段，属性
        /// <summary>
        /// 读取客户端Socket超时（毫秒）
        /// </summary>
        public int ReceiveTimeout { get; set; }

        /// <summary>
        /// 写入客户端Socket超时（毫秒）
        /// </summary>
        public int SendTimeout { get; set; }

        /// <summary>
        /// 主机名
        /// </summary>
        public string Host { get; protected set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; protected set; }

        /// <summary>
        /// 处理通讯数据的模型
        /// </summary>
        public TClientModel PLCModel { get; protected set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 创建Socket客户端，并使用ClientModel.CreateModel<TClientModel>()创建对应的数据处理模型对象
        /// </summary>
        /// <param name="newModel">重新创建一个新的模型</param>
        public SocketClient(bool newModel = false)
        {
            // By default the model comes from ClientModel.CreateModel, which keeps one instance
            // per model type for the whole process, so all clients of that type share it. Passing
            // true gives this client its own instance.
            if (newModel)
            {
                PLCModel = new TClientModel();
            }
            else
            {
                PLCModel = ClientModel.CreateModel<TClientModel>();
            }
            // Timeouts are copied once from the model. Later changes on the client do not touch
            // the model, and the client values are applied to the socket before each send and each
            // receive.
            ReceiveTimeout = PLCModel.ReceiveTimeout;
            SendTimeout = PLCModel.SendTimeout;
        }

        /// <summary>
        /// 根据指定的模型创建Socket客户端
        /// </summary>
        /// <param name="model">指定的数据处理模型对象</param>
        /// <exception cref="System.NullReferenceException"></exception>
        public SocketClient(TClientModel model)
        {
            // A null model is rejected here because every command path calls into PLCModel.
            if (model == null)
            {
                throw new System.NullReferenceException("ClientSocket TPLCModel");
            }
            PLCModel = model;
            ReceiveTimeout = PLCModel.ReceiveTimeout;
            SendTimeout = PLCModel.SendTimeout;
        }

        /// <summary>
        /// 根据主机和端口，并使用ClientModel.CreateModel<TClientModel>()创建对应的数据处理模型对象
        /// </summary>
        /// <param name="host">要连接的主机名</param>
        /// <param name="port">要连接的端口</param>
        /// <param name="newModel">重新创建一个新的模型</param>
        public SocketClient(string host, int port, bool newModel = false) : this(newModel)
        {
            // The chained constructor has already chosen the model. Host and port are only stored;
            // no connection is made until Connect or a command runs.
            Host = host;
            Port = port;
        }

        /// <summary>
        /// 根据主机和端口，并根据指定的模型创建Socket客户端
        /// </summary>
        /// <param name="host">要连接的主机名</param>
        /// <param name="port">要连接的端口</param>
        /// <param name="model">指定的数据处理模型对象</param>
        /// <exception cref="System.NullReferenceException"></exception>
        public SocketClient(string host, int port, TClientModel model) : this(model)
        {
            Host = host;
            Port = port;
        }
        #endregion

        #region 虚函数
        /// <summary>
        /// 连接远程PLC
        /// </summary>
        public virtual void Connect() => base.Connect(Host, Port);
        /// <summary>
        /// 连接指定主机和端口，如果没有创建Socket将先调用CreateSocket()
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public override void Connect(string host, int port)
        {
            // The new endpoint is stored, and Connect() then passes it to base.Connect explicitly,
            // so this override is not re-entered. Because base.Connect does nothing on an already
            // connected socket, a new host only takes effect once the socket is disconnected or
            // dropped.
            Host = host;
            Port = port;
            Connect();
        }
        /// <summary>
        /// 连接成功时执行
        /// </summary>
        public override void OnSocketConnect() => PLCModel.OnSocketConnect(this);

        /// <summary>
        /// 使用客户端的读写超时设置发送数据
        /// </summary>
        /// <returns>返回发送数据的结果</returns>
        protected virtual PLCResult SendByClient(byte[] data)
        {
            // Applies this client's timeout to the socket just before sending, so a value changed
            // on the client takes effect on the next command. The socket must already exist, which
            // the command methods ensure by calling Connect first.
            Socket.SendTimeout = SendTimeout;
            return Send(data);
        }

        /// <summary>
        ///  使用客户端的读写超时设置接收数据
        /// </summary>
        /// <returns></returns>
        protected virtual PLCResult<byte[]> ReceiveByClient(int length)
        {
            // Socket.Receive honours this timeout and throws when it expires, which Receive turns
            // into a failed result.
            Socket.ReceiveTimeout = ReceiveTimeout;
            return Receive(length);
        }

        /// <summary>
        /// 执行命令，并根据命令的头，接收数据
        /// </summary>
        /// <param name="plc_m"></param>
        /// <returns>返回发送和接收最后状态信息</returns>
        public virtual PLCResult<PLCMessage> DoCommandOneWay(PLCMessage plc_m)
        {
            // The result wraps the same PLCMessage instance that is passed in, so everything
            // filled into result.Data below is also visible through plc_m.
            var result = new PLCResult<PLCMessage>(plc_m);

            if (plc_m == null)
            {
                result.Successed = false;
                result.Message = "c:do command oneway no plc message";
                return result;
            }
            // Host and Port are stamped on the message before any other check, so they are set
            // even when the command then fails.
            plc_m.Host = Host;
            plc_m.Port = Port;
            try
            {
                // CommandBytes that are already present are sent unchanged. Only when they are
                // missing is Command encoded by the model, and a message with neither fails
                // without connecting.
                if (plc_m.CommandBytes == null || plc_m.CommandBytes.Length == 0)
                {
                    if (string.IsNullOrEmpty(plc_m.Command))
                    {
                        result.Successed = false;
                        result.Message = "c:do command oneway no command";
                        return result;
                    }
                    else
                    {
                        plc_m.CommandBytes = PLCModel.ToSendFromCommand(plc_m.Command);
                    }
                }
                // Here the lock is taken before connecting, so both connecting and sending happen
                // while it is held. Lock(-1) waits without a time limit, and its return value is
                // not checked.
                ThreadLock?.Lock(-1);

                Connect();

                //发送命令数据
                var resultSend = SendByClient(result.Data.CommandBytes);
                // A failed send ends the command through SetValue, and nothing further runs. When
                // the send failed with an exception, the socket has already been dropped, so the
                // next command reconnects.
                if (!resultSend.Successed)
                {
                    result.SetValue(resultSend);
                    return result;
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the model or from Connect become a failed result instead of
                // propagating to the caller.
                result.Successed = false;
                result.Message = "c:do command oneway " + exc.Message;
                result.MessageDetail = exc.ToString();
            }
            finally
            {
                // The finally block releases the lock on every exit from the try, including the
                // early returns above.
                if (ThreadLock != null && ThreadLock.Locked)
                {
                    ThreadLock.Unlock();
                }
            }
            return result;
        }

        /// <summary>
        /// 执行命令，并根据命令的头，接收数据
        /// </summary>
        /// <param name="plc_m"></param>
        /// <returns>返回发送和接收最后状态信息</returns>
        public virtual PLCResult<PLCMessage> DoCommand(PLCMessage plc_m)
        {
            var result = new PLCResult<PLCMessage>(plc_m);

            if (plc_m == null)
            {
                result.Successed = false;
                result.Message = "c:do command no plc message";
                return result;
            }
            plc_m.Host = Host;
            plc_m.Port = Port;
            try
            {
                if (plc_m.CommandBytes == null || plc_m.CommandBytes.Length == 0)
                {
                    if (string.IsNullOrEmpty(plc_m.Command))
                    {
                        result.Successed = false;
                        result.Message = "c:do command no command";
                        return result;
                    }
                    else
                    {
                        plc_m.CommandBytes = PLCModel.ToSendFromCommand(plc_m.Command);
                    }
                }
                // Unlike DoCommandOneWay, this method connects before taking the lock, so only the
                // send and the receives run while the lock is held.
                Connect();

                // Holding the write lock from the send until the whole response is read keeps
                // another thread's request from interleaving its bytes with this exchange on the
                // shared socket.
                ThreadLock?.Lock(-1);

                //发送命令数据
                var resultSend = SendByClient(result.Data.CommandBytes);
                if (!resultSend.Successed)
                {
                    result.SetValue(resultSend);
                    return result;
                }

                //获取HeadBytes字节数组长度，读取命令头
                int headLength = PLCModel.HeadLength;
                // A model whose HeadLength is below one expects no response, so the command ends
                // right after the send. The ClientModel base returns 0 here.
                if (headLength < 1)
                {
                    return result;
                }

                // Exactly HeadLength bytes are read. The bytes and their text are stored, and the
                // text is copied into Message, before the success check, so a failed read still
                // leaves whatever arrived on the message.
                var resultHeadBytes = ReceiveByClient(headLength);
                result.Data.HeadBytes = resultHeadBytes.Data;
                result.Data.Head = PLCModel.ToResponseFromReceive(resultHeadBytes.Data);
                result.Message = result.Data.Head;
                if (!resultHeadBytes.Successed)
                {
                    result.SetValue(resultHeadBytes);
                    return result;
                }
                // CheckHead gets plc_m, the same object whose HeadBytes and Head were just set, so
                // the model validates the received head through it. The ClientModel base always
                // returns false.
                if (!PLCModel.CheckHead(plc_m))
                {
                    result.Successed = false;
                    result.Message = "c:do command response head error";
                    return result;
                }

                //通过头获取内容所占的字节数，接收数据是否读取
                int contentLength = PLCModel.GetContentLength(result.Data);
                // The model derives from the message how many bytes follow the head. Zero or less
                // means the response ends with the head; for example, a result of 4 makes the next
                // call read exactly 4 more bytes.
                if (contentLength > 0)
                {
                    var resultContentBytes = ReceiveByClient(contentLength);
                    // Content bytes and text are stored before the success check, and the text
                    // also goes into MessageDetail.
                    result.Data.ContentBytes = resultContentBytes.Data;
                    result.Data.Content = PLCModel.ToResponseFromReceive(resultContentBytes.Data);
                    result.MessageDetail = result.Data.Content;
                    if (!resultContentBytes.Successed)
                    {
                        result.SetValue(resultContentBytes);
                        return result;
                    }
                }
                // An exchange that completed on the wire still fails when the message reports
                // PLCError. The received head and content stay in the result.
                if (result.Data.PLCError)
                {
                    result.Successed = false;
                }
            }
            catch (Exception exc)
            {
                result.Successed = false;
                result.Message = "c:do command " + exc.Message;
                result.MessageDetail = exc.ToString();
            }
            finally
            {
                if (ThreadLock != null && ThreadLock.Locked)
                {
                    ThreadLock.Unlock();
                }
            }
            return result;
        }

        /// <summary>
        /// 执行命令，并根据命令的头，接收数据
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage> DoCommand(System.Func<PLCMessage> func) => DoCommand(func.Invoke());

        /// <summary>
        /// 发送读取操作命令
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage> Read(char code, int number, int length = 1)
            => DoCommand(PLCModel.GetReadMessage<object>(code, number, length));

        /// <summary>
        /// 发送读取操作命令
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage> Read(string code, string number, int length = 1)
            => DoCommand(PLCModel.GetReadMessage<object>(code, number, length));

        /// <summary>
        /// 发送读取操作命令
        /// </summary>
        /// <param name="code"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage> Read(string code, int length = 1)
            => DoCommand(PLCModel.GetReadMessage<object>(code, length));

        /// <summary>
        /// 发送读取操作命令，并等到响应值
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<TValue> Read<TValue>(char code, int number, int length = 1)
        {
            // GetReadMessage<TValue> builds a PLCMessage<TValue>, and DoCommand keeps that
            // instance in result.Data, so the cast below recovers it. SetReadValueFromBytes then
            // lets the model convert the received bytes into message.Value, with no encoding for
            // non-string reads.
            var result = DoCommand(PLCModel.GetReadMessage<TValue>(code, number, length));
            if (result.Successed)
            {
                var message = (PLCMessage<TValue>)result.Data;
                PLCModel.SetReadValueFromBytes(message, null);
                return new PLCResult<TValue>(result, message.Value);
            }
            // On failure the model is not asked for a value, and only the outcome of DoCommand is
            // passed on.
            return new PLCResult<TValue>(result);
        }

        /// <summary>
        /// 发送读取操作命令，并等到响应值
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<TValue> Read<TValue>(string code, string number, int length = 1)
        {
            var result = DoCommand(PLCModel.GetReadMessage<TValue>(code, number, length));
            if (result.Successed)
            {
                var message = (PLCMessage<TValue>)result.Data;
                PLCModel.SetReadValueFromBytes(message, null);
                return new PLCResult<TValue>(result, message.Value);
            }
            return new PLCResult<TValue>(result);
        }

        /// <summary>
        /// 发送读取操作命令，并等到响应值
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="encoding"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<string> ReadString(string code, string number, Encoding encoding, int length = 1)
        {
            // Strings are read like other types, except that the caller's encoding is handed to
            // the model for decoding the bytes.
            var result = DoCommand(PLCModel.GetReadMessage<string>(code, number, length));
            if (result.Successed)
            {
                var message = (PLCMessage<string>)result.Data;
                PLCModel.SetReadValueFromBytes(message, encoding);
                return new PLCResult<string>(result, message.Value);
            }
            return new PLCResult<string>(result);
        }

        /// <summary>
        /// 发送读取操作命令，并等到响应值
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<TValue> Read<TValue>(string code, int length = 1)
        {
            // Here code carries the letters and the number together. The ClientModel base splits
            // them with its regular expression before building the command, so "D100" becomes "D"
            // and "100", and text without that pattern throws NotSupportedException.
            var result = DoCommand(PLCModel.GetReadMessage<TValue>(code, length));
            if (result.Successed)
            {
                var message = (PLCMessage<TValue>)result.Data;
                PLCModel.SetReadValueFromBytes(message, null);
                return new PLCResult<TValue>(result, message.Value);
            }
            return new PLCResult<TValue>(result);
        }

        /// <summary>
        /// 发送读取操作命令，并等到响应
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage<TValue>> ReadValue<TValue>(char code, int number, int length = 1)
        {
            // Unlike Read<TValue>, this returns the whole message, with its head and content, even
            // when DoCommand failed. The value is only filled in on success.
            var result = DoCommand(PLCModel.GetReadMessage<TValue>(code, number, length));
            if (result.Successed)
            {
                PLCModel.SetReadValueFromBytes((PLCMessage<TValue>)result.Data, null);
            }
            return new PLCResult<PLCMessage<TValue>>(result, (PLCMessage<TValue>)result.Data);
        }

        /// <summary>
        /// 发送读取操作命令，并等到响应
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage<TValue>> ReadValue<TValue>(string code, string number, int length = 1)
        {
            var result = DoCommand(PLCModel.GetReadMessage<TValue>(code, number, length));
            if (result.Successed)
            {
                PLCModel.SetReadValueFromBytes((PLCMessage<TValue>)result.Data, null);
            }
            return new PLCResult<PLCMessage<TValue>>(result, (PLCMessage<TValue>)result.Data);
        }

        /// <summary>
        /// 发送读取操作命令，并等到响应
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage<TValue>> ReadValue<TValue>(string code, int length = 1)
        {
            var result = DoCommand(PLCModel.GetReadMessage<TValue>(code, length));
            if (result.Successed)
            {
                PLCModel.SetReadValueFromBytes((PLCMessage<TValue>)result.Data, null);
            }
            return new PLCResult<PLCMessage<TValue>>(result, (PLCMessage<TValue>)result.Data);
        }

        /// <summary>
        /// 发送写入操作命令
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>

        public virtual PLCResult Write<TValue>(char code, int number, TValue value, int length = 0)
            => DoCommand(PLCModel.GetWriteMessage<TValue>(code, number, value, length));

        /// <summary>
        /// 发送写入操作命令
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>

        public virtual PLCResult Write<TValue>(string code, string number, TValue value, int length = 0)
            => DoCommand(PLCModel.GetWriteMessage(code, number, value, length));

        /// <summary>
        /// 发送写入操作命令
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code"></param>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>

        public virtual PLCResult Write<TValue>(string code, TValue value, int length = 0)
            => DoCommand(PLCModel.GetWriteMessage(code, value, length));

        /// <summary>
        /// 发送写入操作命令
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>

        public virtual PLCResult Write(char code, int number, string value, Encoding encoding, int length = 0)
            => DoCommand(PLCModel.GetWriteMessage(code, number, value, encoding, length));

        /// <summary>
        /// 发送写入操作命令
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>

        public virtual PLCResult Write(string code, string number, string value, Encoding encoding, int length = 0)
            => DoCommand(PLCModel.GetWriteMessage(code, number, value, encoding, length));

        /// <summary>
        /// 发送写入操作命令
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>

        public virtual PLCResult Write(string code, string value, Encoding encoding, int length = 0)
            => DoCommand(PLCModel.GetWriteMessage(code, value, encoding, length));

        /// <summary>
        /// 发送字符串消息
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual PLCResult Send(string value)
            => DoCommandOneWay(PLCModel.GetSendMessage(value));
        /// <summary>
        /// 发送并返回已处理过的消息
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual PLCResult<PLCMessage> SendByResult(string value)
            => DoCommand(PLCModel.GetSendMessage(value));
        #endregion
    }
}
