/*
 * Calls HTTP and SOAP web services and returns their replies as XmlDocument. Post and Get send
 * form-encoded parameters and parse the whole response body as XML. Soap builds a SOAP 1.1
 * envelope and posts it with a SOAPAction header. It returns only the inner content of the result
 * element under soap:Body, wrapped in a root element. The service namespace is read from the WSDL
 * on the first Soap call for a URL and cached in a static table, so later calls to that URL skip
 * the WSDL request.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;
using System.Net;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;
using System.Web;

namespace ALVITIA.EvbeRel.WebMes
{
    /// <summary>
    /// C#调用webservice
    /// </summary>
    public static class XmlClient
    {
        /// <summary>
        /// Maps a service URL to its target namespace. QuerySoapWebService writes the entries, and
        /// nothing removes them.
        /// </summary>
        private static Hashtable _xmlNamespaces = new Hashtable();//缓存webservice的命名空间的哈希表
        /// <summary>
        /// 通过xml发送http请求到指定的地址
        /// </summary>
        /// <param name="URL">url地址</param>
        /// <param name="MethodName">方法名称</param>
        /// <param name="Pars">参数字符串</param>
        /// <param name="credentials">http认证信息, 没有则传NULL</param>
        /// <returns></returns>
        public static XmlDocument Post(string URL, string MethodName, Hashtable Pars, NetworkCredential credentials = null)
        {
            // The method name becomes a path segment: ".../Service.asmx" and "GetUser" give
            // ".../Service.asmx/GetUser".
            HttpWebRequest request = WebRequest.Create(URL + "/" + MethodName) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // Without explicit credentials, the process's default credentials are sent.
            if (credentials != null) { request.Credentials = credentials; }
            else { request.Credentials = CredentialCache.DefaultCredentials; }
            // 30 seconds here, whereas Get and the SOAP path get 10 seconds from SetWebRequest.
            request.Timeout = 30 * 1000;

            //写入Post数据流
            byte[] buffer = EncodePars(Pars);
            WriteRequestData(request, buffer);

            // GetResponse throws WebException for an error status, and LoadXml throws if the body
            // is not well-formed XML.
            return ReadXmlResponse(request.GetResponse());
        }

        /// <summary>
        /// 通过xml发送http请求到指定的地址
        /// </summary>
        /// <param name="URL">url地址</param>
        /// <param name="Str">参数字符串</param>
        /// <param name="credentials">http认证信息, 没有则传NULL</param>
        /// <returns></returns>
        public static XmlDocument Post(string URL, string Str, NetworkCredential credentials = null)
        {
            // Str is sent as-is, so the caller must form-encode it; the URL is used unchanged.
            HttpWebRequest request = WebRequest.Create(URL) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            if (credentials != null) { request.Credentials = credentials; }
            else { request.Credentials = CredentialCache.DefaultCredentials; }
            request.Timeout = 30 * 1000;

            //写入Post数据流
            byte[] buffer = EncodePars(Str);
            WriteRequestData(request, buffer);

            return ReadXmlResponse(request.GetResponse());
        }

        /// <summary>
        /// 通过xml发送http请求到指定的地址
        /// </summary>
        /// <param name="URL">url地址</param>
        /// <param name="MethodName">方法名称</param>
        /// <param name="Pars">参数字符串</param>
        /// <returns></returns>
        public static XmlDocument Get(string URL, string MethodName, Hashtable Pars)
        {
            // The parameters go into the query string, encoded by ParsToString; a GET sends no
            // body.
            HttpWebRequest request = WebRequest.Create(URL + "/" + MethodName + "?" + ParsToString(Pars)) as HttpWebRequest;
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            SetWebRequest(request);

            return ReadXmlResponse(request.GetResponse());
        }

        /// <summary>
        /// 调用webservice的方法
        /// </summary>
        /// <param name="URL">url地址，类似与：http://192.168.1.23/WebService/Service.asmx</param>
        /// <param name="MethodName">方法名称</param>
        /// <param name="Pars">哈系表，内存包含的参数和参数值</param>
        /// <returns>返回的Xml文档</returns>
        public static XmlDocument Soap(string URL, string MethodName, Hashtable Pars)
        {
            // On a cache miss GetNamespace makes an extra WSDL request, and QuerySoapWebService
            // then stores the result.
            if (_xmlNamespaces.ContainsKey(URL)) //缓存已有直接调用
            {
                return QuerySoapWebService(URL, MethodName, Pars, _xmlNamespaces[URL].ToString());
            }
            else
            {
                return QuerySoapWebService(URL, MethodName, Pars, GetNamespace(URL));
            }
        }

        #region 私有方法
        /// <summary>
        /// soap接口
        /// </summary>
        /// <param name="URL">url地址，类似与：http://192.168.1.23/WebService/Service.asmx</param>
        /// <param name="MethodName">方法名称</param>
        /// <param name="Pars">哈系表，内存包含的参数和参数值</param>
        /// <param name="XmlNs">命名空间</param>
        /// <returns>返回的Xml文档</returns>
        private static XmlDocument QuerySoapWebService(string URL, string MethodName, Hashtable Pars, string XmlNs)
        {
            // Storing the namespace on every call is also what fills the cache on the miss path.
            _xmlNamespaces[URL] = XmlNs;
            HttpWebRequest request = WebRequest.Create(URL) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + XmlNs + (XmlNs.EndsWith("/") ? "" : "/") + MethodName + "\"");
            SetWebRequest(request);
            byte[] data = EncodeParsToSoap(Pars, XmlNs, MethodName);
            WriteRequestData(request, data);
            string strResult = "";
            XmlDocument retXmlDoc = new XmlDocument(); //请求返回结果的XmlDocument对象
            // A null resolver stops the parser from fetching external DTDs or entities.
            retXmlDoc.XmlResolver = null;
            XmlDocument responseDoc = ReadXmlResponse(request.GetResponse());//返回请求的结果

            //获取HttpWebResponse返回的SOAP信息中的Body部分
            XmlNamespaceManager Xns = new XmlNamespaceManager(responseDoc.NameTable);
            Xns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            // The path takes the first child of the first element in Body. For
            // <AddResponse><AddResult>5</AddResult></AddResponse>, the InnerXml is "5". When there
            // is no such node, strResult is null and the document becomes an empty <root></root>.
            strResult = responseDoc.SelectSingleNode("//soap:Body/*/*", Xns)?.InnerXml; // 无返回值的方法没有子节点

            //解析获取的信息
            retXmlDoc.LoadXml("<root>" + strResult + "</root>");

            // Inserted before the root, so OuterXml starts with an XML declaration.
            AddDeclaration(retXmlDoc);

            return retXmlDoc;
        }
        /// <summary>
        /// 获取服务URL的命名空间
        /// </summary>
        /// <param name="URL">服务的URL</param>
        /// <returns>返回命名空间如http://***
        /// </returns>
        private static string GetNamespace(string URL)
        {
            // Uses the first targetNamespace attribute in document order. If the WSDL has none,
            // .Value throws NullReferenceException.
            HttpWebRequest request = WebRequest.Create(URL + "?WSDL") as HttpWebRequest;
            SetWebRequest(request);
            StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sr.ReadToEnd());
            sr.Close();
            return doc.SelectSingleNode("//@targetNamespace").Value;
        }
        /// <summary>
        /// 将请求参数转化为 Soap字符串
        /// </summary>
        /// <param name="Pars">参数</param>
        /// <param name="XmlNs">命名空间</param>
        /// <param name="MethodName">方法名称</param>
        /// <returns>转化为 Soap</returns>
        private static byte[] EncodeParsToSoap(Hashtable Pars, string XmlNs, string MethodName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The envelope declares the xsi, xsd and soap prefixes; the Body element is created in
            // the soap namespace so it is written with the soap prefix.
            xmlDoc.LoadXml("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"></soap:Envelope>");
            AddDeclaration(xmlDoc);
            XmlElement soapBody = xmlDoc.CreateElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            // The method element has no namespace of its own. The xmlns attribute set on it makes
            // it and its namespace-less parameter children parse under the service namespace once
            // serialized.
            XmlElement soapMethod = xmlDoc.CreateElement(MethodName);
            soapMethod.SetAttribute("xmlns", XmlNs);
            // Hashtable enumeration order is unspecified, so the parameter elements may not follow
            // insertion order. A key that is not a string throws InvalidCastException.
            foreach (string k in Pars.Keys)
            {
                XmlElement soapPar = xmlDoc.CreateElement(k);
                soapPar.InnerXml = ObjectToSoapXml(Pars[k]);
                soapMethod.AppendChild(soapPar);
            }
            soapBody.AppendChild(soapMethod);
            xmlDoc.DocumentElement.AppendChild(soapBody);
            return Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
        }
        /// <summary>
        /// 将Object转成字符串
        /// </summary>
        /// <param name="o">对象</param>
        /// <returns>Xml字符串</returns>
        private static string ObjectToSoapXml(object o)
        {
            // XmlSerializer wraps the value in a root element, and only that element's inner XML
            // is used. An int 5 serializes as <int>5</int>, so "5" is embedded; a complex object
            // contributes its child elements. A null value throws at GetType.
            XmlSerializer mySerializer = new XmlSerializer(o.GetType());
            MemoryStream ms = new MemoryStream();
            mySerializer.Serialize(ms, o);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(ms.ToArray()));
            if (doc.DocumentElement != null)
            {
                return doc.DocumentElement.InnerXml;
            }
            else
            {
                return o.ToString();
            }
        }
        /// <summary>
        /// 设置Soap请求头部
        /// </summary>
        /// <param name="request">请求头部属性</param>
        private static void SetWebRequest(HttpWebRequest request)
        {
            // These settings replace any credentials already set on the request, and set a
            // 10-second timeout.
            request.Credentials = CredentialCache.DefaultCredentials;
            request.Timeout = 10000;
        }

        /// <summary>
        /// 将请求的数据写入请求头部
        /// </summary>
        /// <param name="request">请求</param>
        /// <param name="data">写入的数据</param>
        private static void WriteRequestData(HttpWebRequest request, byte[] data)
        {
            // ContentLength is set before the stream is opened, and closing the stream completes
            // the body before GetResponse is called.
            request.ContentLength = data.Length;
            Stream writer = request.GetRequestStream();
            writer.Write(data, 0, data.Length);
            writer.Close();
        }

        /// <summary>
        /// 将参数转成二进制字符串流
        /// </summary>
        /// <param name="Pars">参数</param>
        /// <returns>二进制字符</returns>
        private static byte[] EncodePars(Hashtable Pars)
        {
            // UTF-8 matches the charset declared in the content type of the Post methods.
            return Encoding.GetEncoding("UTF-8").GetBytes(ParsToString(Pars));
        }

        /// <summary>
        /// 将参数转成二进制字符串流
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        private static byte[] EncodePars(string Str)
        {
            return Encoding.GetEncoding("UTF-8").GetBytes(Str);
        }

        /// <summary>
        /// 将参数转为http字符串提交的xml格式
        /// </summary>
        /// <param name="Pars">参数</param>
        /// <returns>http字符串</returns>
        private static string ParsToString(Hashtable Pars)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string k in Pars.Keys)
            {
                if (sb.Length > 0) { sb.Append("&"); }
                // Keys and values are URL-encoded, so {"name": "a b"} becomes "name=a+b". A null
                // value throws at ToString.
                sb.Append(HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(Pars[k].ToString()));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 以Xml方式读取返回的http报文
        /// </summary>
        /// <param name="response">webresponse请求返回的报文</param>
        /// <returns>报文中的内容转化为Xml格式</returns>
        private static XmlDocument ReadXmlResponse(WebResponse response)
        {
            // The whole body is decoded as UTF-8, whatever charset the response declares.
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            String retXml = sr.ReadToEnd();
            sr.Close();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(retXml);

            return doc;
        }

        /// <summary>
        /// 向Xml文档头部添加version=1.0; encoding="utf-8"编码标志
        /// </summary>
        /// <param name="doc">xmlDiument对象</param>
        private static void AddDeclaration(XmlDocument doc)
        {
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.InsertBefore(dec, doc.DocumentElement);
        }

        #endregion
    }
}
