using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using ALVITIA.EvbeRel.WebMes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Curtain.Tests.WebMes
{
    /// <summary>
    /// JsonClient、SoapClient、XmlClient 对本机 127.0.0.1 上的 HttpListener (回显收到的请求)
    /// </summary>
    public sealed class ClientTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;

        public ClientTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// /json 以 JSON 回显；?WSDL 答命名空间；/soap 以 SOAP 回显方法与参数 (Clear 无返回值)；其余以 XML 回显
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                HttpListenerRequest q = c.Request;
                string body = new StreamReader(q.InputStream, Encoding.UTF8).ReadToEnd();
                string path = q.Url.AbsolutePath, answer;
                if (path == "/json")
                {
                    answer = new JObject { ["method"] = q.HttpMethod, ["query"] = q.Url.Query, ["body"] = body, ["auth"] = q.Headers["Authorization"], ["type"] = q.ContentType }.ToString();
                }
                else if (q.Url.Query == "?WSDL")
                {
                    answer = "<definitions xmlns=\"http://schemas.xmlsoap.org/wsdl/\" targetNamespace=\"http://t005.test/\" />";
                }
                else if (path == "/soap")
                {
                    XElement call = XElement.Parse(body).Elements().First().Elements().First();
                    XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
                    answer = new XElement(soap + "Envelope", new XElement(soap + "Body", call.Name.LocalName == "Clear" ? new XElement("ClearResponse") : new XElement("R", new XElement("Result",
                        new XElement("action", q.Headers["SOAPAction"]),
                        new XElement("call", call.Name.LocalName + ":" + string.Join(",", call.Elements().Select(e => e.Name.LocalName + "=" + e.Value))))))).ToString();
                }
                else
                {
                    answer = new XElement("echo", new XAttribute("method", q.HttpMethod), new XAttribute("path", path), new XAttribute("query", q.Url.Query), new XAttribute("type", q.ContentType ?? ""), body).ToString();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }

        [Fact]
        public void JsonGetSendsEncodedParameters()
        {
            JObject echo = JObject.Parse(JsonClient.Get(url + "json", new Hashtable { { "q", "a b&c" } }));
            Assert.Equal("GET", (string)echo["method"]);
            Assert.Equal("?q=a+b%26c", (string)echo["query"]);
        }

        [Theory]
        [InlineData("POST")]
        [InlineData("PUT")]
        [InlineData("DELETE")]
        public void JsonSendsBodyWithDoubleQuotes(string method)
        {
            string data = "{'params':[{'LN':'1','PN':'甲'}]}";
            string answer = method == "POST" ? JsonClient.Post(url + "json", data) : method == "PUT" ? JsonClient.Put(url + "json", data) : JsonClient.Delete(url + "json", data);
            JObject echo = JObject.Parse(answer);
            Assert.Equal(method, (string)echo["method"]);
            Assert.Equal("{\"params\":[{\"LN\":\"1\",\"PN\":\"甲\"}]}", (string)echo["body"]);
            Assert.Equal("application/json;charset=UTF-8", (string)echo["type"]);
        }

        [Fact]
        public void JsonPostData2SendsBasicAuthAndReturnsErrorMessage()
        {
            JObject echo = JObject.Parse(JsonClient.PostData2(url + "json", "{'a':1}", "PATCH", "user:密码"));
            Assert.Equal("PATCH", (string)echo["method"]);
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:密码")), (string)echo["auth"]);
            // 服务端无应答时返回异常信息而不抛出
            string dead = "http://127.0.0.1:1/";
            Assert.Equal(Assert.ThrowsAny<System.Net.WebException>(() => JsonClient.Post(dead, "{}")).Message, JsonClient.PostData2(dead, "{}", "POST", "u:p"));
        }

        [Fact]
        public void SoapClientPostsXml()
        {
            XmlDocument doc = SoapClient.Post(url + "svc", "<x>1</x>", null);
            Assert.Equal("POST", doc.DocumentElement.GetAttribute("method"));
            Assert.Equal("text/xml;charset=utf-8", doc.DocumentElement.GetAttribute("type"));
            Assert.Equal("<x>1</x>", doc.DocumentElement.InnerText);
        }

        [Fact]
        public void XmlClientPostsAndGets()
        {
            XmlElement post = XmlClient.Post(url + "svc", "Add", new Hashtable { { "name", "t 5" } }).DocumentElement;
            Assert.Equal("/svc/Add", post.GetAttribute("path"));
            Assert.Equal("name=t+5", post.InnerText);
            Assert.Equal("a=1", XmlClient.Post(url + "svc", "a=1").DocumentElement.InnerText);
            XmlElement get = XmlClient.Get(url + "svc", "Find", new Hashtable { { "id", "7" } }).DocumentElement;
            Assert.Equal("GET", get.GetAttribute("method"));
            Assert.Equal("/svc/Find", get.GetAttribute("path"));
            Assert.Equal("?id=7", get.GetAttribute("query"));
        }

        [Fact]
        public void XmlClientSoapCallsByWsdlNamespace()
        {
            XmlDocument doc = XmlClient.Soap(url + "soap", "Add", new Hashtable { { "a", 2 } });
            Assert.Equal("root", doc.DocumentElement.Name);
            Assert.Equal("\"http://t005.test/Add\"", doc.DocumentElement["action"].InnerText);
            Assert.Equal("Add:a=2", doc.DocumentElement["call"].InnerText);
            // 无返回值的方法：应答元素没有子节点
            Assert.Equal("", XmlClient.Soap(url + "soap", "Clear", new Hashtable()).DocumentElement.InnerXml);
        }
    }
}
