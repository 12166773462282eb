/*
 * Posts a SOAP XML payload with the given credentials, waits at most 30 seconds, and parses the
 * reply into an XmlDocument.
 */
using System.Text;

using System.IO;
using System.Net;
using System.Xml;

namespace ALVITIA.EvbeRel.WebMes
{
    public static class SoapClient
    {
        /// <summary>
        /// 发送Soap请求
        /// </summary>
        /// <param name="postData"></param>
        /// <returns></returns>
        public static XmlDocument Post(string url, string postData,NetworkCredential credential)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            request.ContentType = "text/xml;charset=utf-8";
            request.Accept = "text/xml";

            request.Method = "POST";
            // A null credential sends the request without credentials.
            request.Credentials = credential;
            // The 30000 ms limit bounds the waits on GetRequestStream and GetResponse, and expiry
            // throws WebException.
            request.Timeout = 30000;

            byte[] data = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(postData);
            request.ContentLength = data.Length;

            Stream stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();

            HttpWebResponse response = request.GetResponse() as HttpWebResponse;

            StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
            string val = reader.ReadToEnd();
            reader.Close();
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the reply are not fetched. A
            // body that is not well-formed XML makes LoadXml throw XmlException.
            doc.XmlResolver = null;
            doc.LoadXml(val);

            return doc;
        }
    }
}
