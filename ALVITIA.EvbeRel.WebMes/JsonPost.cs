/*
 * Reads the raw body of the current ASP.NET request as a string, and as a side effect marks the
 * current response as UTF-8 JSON.
 */
using System;
using System.Text;

using System.IO;
using System.Web;
using Newtonsoft.Json;

namespace ALVITIA.EvbeRel.WebMes
{
    /// <summary>
    /// json用于web开发中用于与服务端交互数据的格式。
    /// 一般服务端的web service接口提供json格式的数据，客户端接收json格式的数据进行业务逻辑的处理
    /// </summary>
    public static class JsonPost
    {
        /// <summary>
        /// Post获取Json参数
        /// </summary>
        /// <returns></returns>
        public static String Parameter()
        {
            HttpContext.Current.Response.ContentType = "application/json";

            HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;

            Stream stream = HttpContext.Current.Request.InputStream;

            Encoding encoding = HttpContext.Current.Request.ContentEncoding;

            // The body is decoded with the encoding the request declares and is read from the
            // stream's current position to its end.
            StreamReader streamReader = new StreamReader(stream, encoding);

            return streamReader.ReadToEnd();
        }
    }
}
