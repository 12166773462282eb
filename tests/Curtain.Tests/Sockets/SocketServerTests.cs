using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Curtain.Net.Sockets.PLC;
using Curtain.Net.Sockets.PLC.Model;
using Curtain.Net.Sockets.PLC.Model.Melsec;
using Xunit;

namespace Curtain.Tests.Sockets
{
    /// <summary>
    /// 004's SocketServer with SimpleSocketServerModel (start/stop-character framing) on 127.0.0.1:15003-15005.
    /// </summary>
    public class SocketServerTests
    {
        private static SocketServer<SimpleSocketServerModel> NewServer()
        {
            var server = new SocketServer<SimpleSocketServerModel>(true);
            server.ServerModel.FormatType = CommandFormatType.StartStopChar;
            return server;
        }

        private static SocketClient<SimpleSocketClientModel> Connect(int port)
        {
            var client = new SocketClient<SimpleSocketClientModel>("127.0.0.1", port);
            client.Connect();
            return client;
        }

        [Fact]
        public void SimpleClient_SendAndSendByResult_ServerAnswersWithReturnMessage()
        {
            var server = NewServer();
            var received = new List<string>();
            var got = new AutoResetEvent(false);
            server.Received += (sender, rs) =>
            {
                received.Add(rs.Content);
                if (rs.Content.StartsWith("?"))
                {
                    rs.ReturnMessage(rs.Content.Substring(1).ToUpper() + "!");
                }
                got.Set();
            };
            var down = new ManualResetEvent(false);
            server.ServerMessage += (s, e) => { if (e.Code == "CNS-T-003") down.Set(); };
            server.Start(15003, IPAddress.Loopback);
            try
            {
                var client = new SocketClient<SimpleSocketClientModel>("127.0.0.1", 15003);
                var sent = client.Send("PING");
                Assert.True(got.WaitOne(5000));
                var answer = client.SendByResult("?abc");
                client.Close();
                Assert.True(down.WaitOne(5000)); // the server has let the client go before it stops

                Assert.True(sent.Successed, sent.Message);
                Assert.True(answer.Successed, answer.Message);
                Assert.Equal("ABC!", answer.Data.Head);
                Assert.Equal(new[] { "PING", "?abc" }, received);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void Server_RaisesStartStopAndClientMessages()
        {
            var server = NewServer();
            var events = new List<string>();
            var ready = new ManualResetEvent(false);
            server.ServerStarting += (s, e) => events.Add("Starting");
            server.ServerStarted += (s, e) => events.Add("Started");
            server.ServerStoping += (s, e) => events.Add("Stoping");
            server.ServerStoped += (s, e) => events.Add("Stoped");
            server.ServerMessage += (s, e) =>
            {
                lock (events) events.Add(e.Code);
                if (e.Code == "CNS-T-001" || e.Code == "CNS-T-003") ready.Set();
            };

            server.Start(15004, IPAddress.Loopback);
            var client = Connect(15004);
            Assert.True(ready.WaitOne(5000));
            ready.Reset();
            client.Close(); // the server reports the client down before it stops
            Assert.True(ready.WaitOne(5000));
            server.Stop();

            Assert.Equal(new[] { "Starting", "Started", "CNS-T-000", "CNS-T-001", "CNS-T-003", "Stoping", "Stoped" }, events);
            Assert.False(server.Started);
        }

        [Fact]
        public void OwnerForm_ServerMessagesRunOnTheFormThread()
        {
            Form form = null;
            int formThread = 0, eventThread = 0;
            var shown = new ManualResetEvent(false);
            var got = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                form = new Form();
                form.Shown += (s, e) => shown.Set();
                formThread = Thread.CurrentThread.ManagedThreadId;
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(10000));

            var server = NewServer();
            server.OwnerForm = form;
            server.ServerMessage += (s, e) =>
            {
                eventThread = Thread.CurrentThread.ManagedThreadId;
                got.Set();
            };
            server.Start(15005, IPAddress.Loopback);
            var client = Connect(15005);
            Assert.True(got.WaitOne(5000));
            server.Stop();
            client.Close();
            form.Invoke(new MethodInvoker(form.Close));
            ui.Join(5000);

            Assert.Equal(formThread, eventThread);
        }

        public class RaceModel<T> : SimpleSocketServerModel { }

        [Fact]
        public void ServerModel_OneATypeFromManyThreadsAtOnce()
        {
            MethodInfo create = typeof(ServerModel).GetMethod("CreateModel");
            Type arg = typeof(int);
            for (int n = 0; n < 100; n++, arg = arg.MakeArrayType())
            {
                MethodInfo make = create.MakeGenericMethod(typeof(RaceModel<>).MakeGenericType(arg)); // a type not asked for yet
                var models = new object[4];
                Exception error = null;
                var start = new Barrier(4);
                var threads = Enumerable.Range(0, 4).Select(i => new Thread(() =>
                {
                    start.SignalAndWait();
                    try { models[i] = make.Invoke(null, null); }
                    catch (Exception ex) { error = ex; }
                })).ToList();
                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());
                Assert.Null(error);
                Assert.All(models, m => Assert.Same(models[0], m));
            }
        }
    }
}
