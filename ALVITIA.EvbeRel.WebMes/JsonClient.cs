/*
 * Sends HTTP requests with HttpWebRequest and returns each response body as a string decoded as
 * UTF-8. Get builds a query string from a Hashtable through ParaToString and sends a plain
 * request. Post, Put and Delete each pass their JSON body and verb to PostData, which writes the
 * body and reads the reply. PostData2 does the same with a Basic Authorization header, and it
 * turns any exception into its message text. The class holds no state, so each call stands alone.
 */
using System;
using System.Linq;
using System.Text;

using System.Data;
using System.IO;
using System.Net;
using System.Collections;
using System.Web;
using Newtonsoft.Json;

namespace ALVITIA.EvbeRel.WebMes
{
    /// <summary>
    /// json用于web开发中用于与服务端交互数据的格式。
    /// 一般服务端的web service接口提供json格式的数据，客户端接收json格式的数据进行业务逻辑的处理
    /// </summary>
    public static class JsonClient
    {
        /// <summary>
        /// 向服务端请求数据
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="para">参数  字典格式  可选</param>
        /// <returns> 返回Json格式的数据</returns>
        public static string Get(string url, Hashtable para = null)
        {
            // With para null the URL is used unchanged, but an empty Hashtable still adds a
            // trailing '?' because ParaToString returns an empty string.
            string strURL = url;

            if (para != null)
            {
                strURL = url + "?" + ParaToString(para);
            }

            HttpWebRequest request;

            request = (HttpWebRequest)WebRequest.Create(strURL);

            // GetResponse throws WebException for error statuses, and nothing here catches it, so
            // the exception reaches the caller.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            // The body is decoded as UTF-8 whatever charset the response declares.
            StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
            string content = reader.ReadToEnd();
            reader.Close();
            response.Close();
            return content;
        }

        /// <summary>
        /// 以Json格式向服务端提交数据
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="data">
        /// 参数 以datatable为例  格式如下：
        /// 新增:{"params":[{"LN":"1","PN":"A","QTY":"1"}]}
        /// 修改:{"params":[{"LN":"1","PN":"A","QTY":"1","PARAMNO":"2"}]}
        /// 删除:{"params":[{"LN":"1","PN":"A"}]}
        /// </param>
        /// <returns> http协议执行结果</returns>
        public static string Post(string url, string data)
        {
            return PostData(url, data, "POST");
        }

        /// <summary>
        /// 以Json格式向服务端修改数据
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="data">Json格式数据</param>
        /// <returns> http协议执行结果</returns>
        public static string Put(string url, string data)
        {
            return PostData(url, data, "PUT");
        }

        /// <summary>
        /// 以Json格式向服务端删除数据
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="data">Json格式数据</param>
        /// <returns> http协议执行结果</returns>
        public static string Delete(string url, string data)
        {
            return PostData(url, data, "DELETE");
        }

        /// <summary>
        /// 以Json格式向服务端提交数据实现数据的增删改查
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="data"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public static string PostData(string url, string data, string method)
        {
            // Every single quote in the payload becomes a double quote before encoding, including
            // any inside string values, so {'a':'1'} is sent as {"a":"1"}.
            data = data.Replace("'", "\"");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            byte[] postData;

            postData = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(data);

            request.Method = method;// 方法
            // ContentLength is the UTF-8 byte count, not the character count: a two-character
            // Chinese string gives 6.
            request.ContentLength = postData.Length;// 长度
            request.ContentType = "application/json;charset=UTF-8";// 设置参数个格式
            request.AllowAutoRedirect = true;// 允许HTTP重定向

            // The body must be written and the stream closed before GetResponse sends the request.
            Stream writer = request.GetRequestStream();

            writer.Write(postData, 0, postData.Length);
            writer.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
            string content = reader.ReadToEnd();
            reader.Close();
            response.Close();
            return content;
        }

        /// <summary>
        /// 以Json格式向服务端提交数据实现数据的增删改查
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="data"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public static string PostData2(string url, string data, string method,string anthInfo)
        {
            // Unlike PostData, this method catches every failure, from a null data to an error
            // status thrown by GetResponse, and returns its message where the response body would
            // be.
            try
            {
                data = data.Replace("'", "\"");

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                byte[] postData;

                postData = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(data);

                request.Method = method;// 方法
                request.ContentLength = postData.Length;// 长度
                request.ContentType = "application/json;charset=UTF-8";// 设置参数个格式
                request.AllowAutoRedirect = true;// 允许HTTP重定向

                //Basic认证：用户名和口令
                string Authorization = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(anthInfo));
                // anthInfo is Base64-encoded as given, so it must already be in the user:password
                // form that Basic authentication expects; for example "u:p" gives Basic dTpw.
                request.Headers.Add("Authorization", "Basic " + Authorization);

                Stream writer = request.GetRequestStream();

                writer.Write(postData, 0, postData.Length);
                writer.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string content = reader.ReadToEnd();
                reader.Close();
                response.Close();
                return content;
            }
            catch(Exception exp)
            {
                return exp.Message;
            }
        }
        /// <summary>
        /// 参数拼接为url格式
        /// </summary>
        /// <param name="para">参数</param>
        /// <returns>&拼接的参数</returns>
        public static string ParaToString(Hashtable para)
        {
            StringBuilder sb = new StringBuilder();
            // Each key is cast to string, so a non-string key throws InvalidCastException and a
            // null value throws on ToString. Pairs follow the Hashtable's enumeration order, which
            // is not insertion order.
            foreach (string k in para.Keys)
            {
                if (sb.Length > 0) { sb.Append("&"); }
                // Keys and values are URL-encoded separately, joined with '=', and the pairs
                // joined with '&', so a="1 2" and b="x&y" become a=1+2&b=x%26y.
                sb.Append(HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(para[k].ToString()));
            }
            return sb.ToString();
        }
    }
}
