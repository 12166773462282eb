using Curtain.Net.Sockets.PLC.Model.Melsec;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Curtain.Net.Sockets.PLC.Model
{
    public abstract class ClientModel : IClientModel, ISocketModel
    {
        #region 字段
        /// <summary>
        /// 客户端模型工厂
        /// </summary>
        private static readonly Dictionary<Type, IClientModel> _factory = new Dictionary<Type, IClientModel>();
        #endregion

        #region 静态方法
        /// <summary>
        /// 创建一个可操作通讯数据的模型。
        /// </summary>
        /// <typeparam name="T">IClientModel的实现类</typeparam>
        /// <returns></returns>
        public static T CreateModel<T>() where T : IClientModel, new()
        {
            Type type = typeof(T);
            lock (_factory)//多个线程同时创建客户端
            if (_factory.ContainsKey(type))
            {
                return (T)_factory[type];
            }
            else
            {
                T model = new T();
                _factory.Add(type, model);
                return model;
            }
        }
        #endregion

        #region 通讯相关属性
        /// <summary>
        /// 接收超时，默认3000毫秒
        /// </summary>
        public virtual int ReceiveTimeout { get { return 3000; } }

        /// <summary>
        /// 发送超时，默认3000毫秒
        /// </summary>
        public virtual int SendTimeout { get { return 3000; } }

        /// <summary>
        /// 头长度
        /// </summary>
        public virtual int HeadLength { get { return 0; } }  
        #endregion

        #region 通讯相关方法
        /// <summary>
        /// 连接成功时执行
        /// </summary>
        /// <param name="socket">触发连接成功的Socket</param>
        public virtual void OnSocketConnect(PLCSocket socket)
        {
           
        }

        /// <summary>
        /// 获取要接收数据的长度
        /// </summary>
        /// <param name="m">命令</param>
        /// <returns>返回要响应数据的长度，包含除去头的命令数据和内容数据的字节长度之和</returns>
        public virtual int GetContentLength(PLCMessage m) => 0;

        /// <summary>
        /// 检查响应头
        /// </summary>
        /// <param name="m">请求的数据</param>
        /// <returns></returns>
        public virtual bool CheckHead(PLCMessage m) => false;

        /// <summary>
        /// 将PLCSocket命令转换为字节数组
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public virtual byte[] ToSendFromCommand(string command) => null;

        /// <summary>
        /// 将响应数据接收的字节数组转换为字符串
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public virtual string ToResponseFromReceive(byte[] receive) => null; 
        #endregion

        #region PLC操作
        /// <summary>
        /// 读取后将字节数组Content转换为对应类型的数值
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="plc_m"></param>
        /// <returns></returns>
        public virtual void SetReadValueFromBytes<TValue>(PLCMessage<TValue> plc_m, Encoding encoding) => throw new NotSupportedException(typeof(TValue).Name);

        /// <summary>
        /// 创建读取命令参数
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code">操作类型代号</param>
        /// <param name="number">数据代表的唯一号码</param>
        /// <param name="length">读取长度</param>
        /// <returns></returns>
        public virtual PLCMessage<TValue> GetReadMessage<TValue>(char code, int number, int length = 1) => GetReadMessage<TValue>(code.ToString(), number.ToString(), length);
        /// <summary>
        /// 创建读取命令参数
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code">操作类型代号</param>
        /// <param name="number">数据代表的唯一号码</param>
        /// <param name="length">读取长度</param>
        /// <returns></returns>
        public virtual PLCMessage<TValue> GetReadMessage<TValue>(string code, string number, int length = 1) => throw new NotSupportedException($"[{typeof(TValue).Name}][{code}{number}][{length}]");

        /// <summary>
        /// 创建读取命令参数
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code">操作类型代号和数据代表的唯一号码</param>
        /// <param name="length">读取长度</param>
        /// <returns></returns>
        public virtual PLCMessage<TValue> GetReadMessage<TValue>(string code, int length = 1)
        {
            var regex = new Regex("([a-zA-Z]+)([^a-zA-Z]+)");
            var matches = regex.Matches(code);
            if (matches.Count > 0)
            {
                return GetReadMessage<TValue>(matches[0].Groups[1].Value, matches[0].Groups[2].Value, length);
            }
            throw new NotSupportedException($"[{typeof(TValue).Name}][{code}][{length}]");
        }

        /// <summary>
        /// 创建写入命令参数
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code">操作类型代号</param>
        /// <param name="number">数据代表的唯一号码</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">写入长度</param>
        /// <returns></returns>
        public virtual PLCMessage<TValue> GetWriteMessage<TValue>(char code, int number, TValue value, int length = 0) => GetWriteMessage<TValue>(code.ToString(), number.ToString(), value, length);

        /// <summary>
        /// 创建写入命令参数
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code">操作类型代号</param>
        /// <param name="number">数据代表的唯一号码</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">写入长度</param>
        /// <returns></returns>

        public virtual PLCMessage<TValue> GetWriteMessage<TValue>(string code, string number, TValue value, int length = 0) => throw new NotSupportedException($"[{typeof(TValue).Name}][{code}{number}][{value}]");

        /// <summary>
        /// 创建写入命令参数
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="code">操作类型代号和数据代表的唯一号码</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">写入长度</param>
        /// <returns></returns>

        public virtual PLCMessage<TValue> GetWriteMessage<TValue>(string code, TValue value, int length = 0)
        {
            var regex = new Regex("([a-zA-Z]+)([^a-zA-Z]+)");
            var matches = regex.Matches(code);
            if (matches.Count > 0)
            {
                return GetWriteMessage<TValue>(matches[0].Groups[1].Value, matches[0].Groups[2].Value, value, length);
            }
            throw new NotSupportedException(typeof(TValue).Name + $"[{code}]");
        }
        /// <summary>
        /// 创建写入命令参数
        /// </summary>
        /// <param name="code">操作类型代号和数据代表的唯一号码</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">写入长度</param>
        /// <returns></returns>
        public virtual PLCMessage<string> GetWriteMessage(char code, int number, string value, Encoding encoding, int length = 0) => GetWriteMessage(code.ToString(), number.ToString(), value, encoding, length);

        /// <summary>
        /// 创建写入命令参数
        /// </summary>
        /// <param name="code">操作类型代号</param>
        /// <param name="number">数据代表的唯一号码</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">写入长度</param>
        /// <returns></returns>
        public virtual PLCMessage<string> GetWriteMessage(string code, string number, string value, Encoding encoding, int length = 0) => throw new NotSupportedException($"[{encoding.EncodingName}][{code}{number}][{value}]");

        /// <summary>
        /// 创建写入命令参数
        /// </summary>
        /// <param name="code">操作类型代号和数据代表的唯一号码</param>
        /// <param name="value">要写入的数据</param>
        /// <param name="length">写入长度</param>
        /// <returns></returns>

        public virtual PLCMessage<string> GetWriteMessage(string code, string value, Encoding encoding, int length = 0)
        {
            var regex = new Regex("([a-zA-Z]+)([^a-zA-Z]+)");
            var matches = regex.Matches(code);
            if (matches.Count > 0)
            {
                return GetWriteMessage(matches[0].Groups[1].Value, matches[0].Groups[2].Value, value,encoding, length);
            }
            throw new NotSupportedException($"[{encoding.EncodingName}][{code}][{value}]");
        }

        /// <summary>
        /// 创建发送命令参数
        /// </summary>
        /// <param name="value">要发送的数据</param>
        /// <returns></returns>
        public virtual PLCMessage<string> GetSendMessage(string value) => throw new NotSupportedException(); public virtual PLCMessage<string> GetSendMessage(string value, Encoding encoding) => throw new NotSupportedException();
        #endregion
    }
}
