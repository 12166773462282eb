// Stands in for the PLCs the project talks to, on 127.0.0.1 only: a Siemens S7-1200 / S7-200 Smart on port 102
// (S7ServerModel) and a Melsec PLC answering the A-compatible 1E frame in ASCII on a port of the caller's choice
// (MelsecA1EServerModel), both served by 004's own SocketServer<TServerModel>.
// As a program: mono stubs/PlcStandIn/bin/Debug/net48/PlcStandIn.exe [melsecPort]   (Ctrl+C stops it)
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Curtain.Net.Sockets.PLC;
using Curtain.Net.Sockets.PLC.Model;

namespace Curtain.Stubs
{
    /// <summary>
    /// PLC 替身：启动 S7 和 Melsec A1E 服务
    /// </summary>
    public static class PlcStandIn
    {
        /// <summary>
        /// S7 的端口（ISO-on-TCP）
        /// </summary>
        public const int S7Port = 102;

        private static readonly object sync = new object();
        private static SocketServer<S7ServerModel> s7;

        /// <summary>
        /// 在 127.0.0.1:102 启动 S7 替身（只启动一次），返回运行中的服务
        /// </summary>
        public static SocketServer<S7ServerModel> StartS7()
        {
            lock (sync)
            {
                if (s7 == null || !s7.Started)
                {
                    var model = new S7ServerModel();
                    s7 = Start(model, S7Port, model.Answer);
                }
                return s7;
            }
        }

        /// <summary>
        /// 在 127.0.0.1 的指定端口启动一个 Melsec A1E ASCII 替身（每次一个新的服务和存储）
        /// </summary>
        public static SocketServer<MelsecA1EServerModel> StartMelsec(int port)
        {
            var model = new MelsecA1EServerModel();
            return Start(model, port, model.Answer);
        }

        private static SocketServer<TModel> Start<TModel>(TModel model, int port, Func<ReceiveSession, string> answer) where TModel : IServerModel, new()
        {
            var server = new StandInServer<TModel>(model);
            server.Received += (sender, rs) =>
            {
                string reply;
                try
                {
                    reply = answer(rs);
                }
                catch (Exception)
                {
                    reply = null;//报文无法解析：不应答
                }
                if (reply != null)
                {
                    rs.ReturnMessage(reply);
                }
            };
            server.Start(port, IPAddress.Loopback);
            return server;
        }

        /// <summary>
        /// 端口可在上次运行的连接未完全关闭时立即重新使用
        /// </summary>
        private class StandInServer<TModel> : SocketServer<TModel> where TModel : IServerModel, new()
        {
            public StandInServer(TModel model) : base(model) { }

            public override void CreateSocket()
            {
                base.CreateSocket();
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            }
        }

        /// <summary>
        /// 作为程序运行：S7 在 102 端口，参数给出端口时再启动 Melsec
        /// </summary>
        public static void Main(string[] args)
        {
            StartS7();
            Console.WriteLine($"S7 PLC stand-in on 127.0.0.1:{S7Port}");
            if (args.Length > 0)
            {
                StartMelsec(int.Parse(args[0]));
                Console.WriteLine($"Melsec A1E ASCII PLC stand-in on 127.0.0.1:{args[0]}");
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
