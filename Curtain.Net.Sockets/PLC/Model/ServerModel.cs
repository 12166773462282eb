using Curtain.Net.Sockets.PLC.Model.Melsec;
using System;
using System.Collections.Generic;
using System.Text;

namespace Curtain.Net.Sockets.PLC.Model
{
    public abstract class ServerModel : IServerModel, ISocketModel
    {
        #region 字段
        /// <summary>
        /// 服务端模型工厂
        /// </summary>
        private static readonly Dictionary<Type, IServerModel> _factory = new Dictionary<Type, IServerModel>();
        #endregion

        #region 静态方法
        /// <summary>
        /// 创建一个可操作通讯数据的模型。
        /// </summary>
        /// <typeparam name="T">IServerModel的实现类</typeparam>
        /// <returns></returns>
        public static T CreateModel<T>() where T : IServerModel, new()
        {
            Type type = typeof(T);
            lock (_factory)//多个线程同时创建服务端
            if (_factory.ContainsKey(type))
            {
                return (T)_factory[type];
            }
            else
            {
                T serverModel = new T();
                _factory.Add(type, serverModel);
                return serverModel;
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

        #region 命令头

        /// <summary>
        /// 命令格式类型
        /// </summary>
        public virtual CommandFormatType FormatType { get; set; } = CommandFormatType.PLCCommand;

        /// <summary>
        /// 命令开始字符
        /// </summary>
        public virtual char StartChar { get; set; } = '@';

        /// <summary>
        /// 命令结束字符
        /// </summary>
        public virtual char StopChar { get; set; } = '$';

        /// <summary>
        /// 命令转义字符，用来转义Start和Stop字符
        /// </summary>
        public virtual char EscapeChar { get; set; } = '\\';

        /// <summary>
        /// 头长度
        /// </summary>
        public abstract int HeadLength { get; } 
        #endregion 
        #endregion

        #region 通讯相关方法

        /// <summary>
        /// 获取要接收数据的长度
        /// </summary>
        /// <param name="rs">接收会话</param>
        /// <returns>返回除去头的命令字节数组的长度</returns>
        public virtual int GetContentLength(ReceiveSession rs) => -1;

        /// <summary>
        /// 检查响应头
        /// </summary>
        /// <param name="rs">接收会话</param>
        /// <returns></returns>
        public virtual bool CheckHead(ReceiveSession rs) => false;

        /// <summary>
        /// 检查字符头
        /// </summary>
        /// <param name="headBytes">头字节数组</param>
        /// <returns></returns>
        public virtual bool CheckHeadChar(byte[] headBytes) => Encoding.ASCII.GetChars(headBytes)[0] == StartChar;

        /// <summary>
        /// 将响应数据接收的字节数组转换为字符串
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public virtual string ToCommandFromReceive(byte[] receive) => null;

        /// <summary>
        /// 将响应头接收的字节数组转换为字符串
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public virtual string ToHeadFromReceive(byte[] receive) => null;

        /// <summary>
        /// 将响应内容接收的字节数组转换为字符串
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public virtual string ToContentFromReceive(byte[] receive) => null;

        /// <summary>
        /// 根据PLC命令生成用于发送的数据
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public virtual byte[] ToSendFromCommand(string command) => null;
        #endregion
    }
}
