using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Curtain.DataAccess;
using Npgsql;

namespace Curtain.Tests.WebMes
{
    /// <summary>
    /// 进程内的 HttpContext (带 Session) 与 webmes 库：首次使用时执行 Oracle 内置函数 SQL 与 005 的表结构/初始数据
    /// </summary>
    internal static class TestWeb
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("CURTAIN_WEBMES_PG")
            ?? "Server=127.0.0.1;Port=5432;Database=webmes;User Id=curtain;Password=curtain;";

        private static readonly Lazy<bool> schema = new Lazy<bool>(() =>
        {
            string dir = Repo();
            Exec(File.ReadAllText(Path.Combine(dir, "stubs/Oracle.ManagedDataAccess/builtins.sql")));
            Exec(File.ReadAllText(Path.Combine(dir, "ALVITIA.EvbeRel.WebMes/sql/webmes.sql")));
            return true;
        });

        /// <summary>
        /// 仓库根目录 (由本文件编译时的位置)
        /// </summary>
        public static string Repo([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../../.."));
        }

        /// <summary>
        /// webmes 库的数据访问对象
        /// </summary>
        public static Curtain.DataAccess.DataAccess Open()
        {
            _ = schema.Value;
            return Curtain.DataAccess.DataAccess.CreateByString(DataBaseType.PostgreSQL, ConnectionString);
        }

        /// <summary>
        /// 设置 DataAccess 的进程默认数据源为 webmes (站点启动时所做)
        /// </summary>
        public static void UseWebMes()
        {
            _ = schema.Value;
            Curtain.DataAccess.DataAccess.DefaultDataBaseType = DataBaseType.PostgreSQL;
            Curtain.DataAccess.DataAccess.DefaultConnectionString = ConnectionString;
        }

        public static void Exec(string sql)
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public static string Scalar(string sql)
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                conn.Open();
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// 新的 HttpContext.Current：请求 mes.ashx?query (body 非空时为 POST)，带空 Session
        /// </summary>
        public static HttpContext Context(string query = "", string body = null)
        {
            _ = System.Diagnostics.Trace.UseGlobalLock; // 在有 HttpContext 前读入 Trace 配置 (站点外无 Web 配置可读)
            HttpContext context = new HttpContext(new Worker(query, body));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("t005", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            return HttpContext.Current = context;
        }

        private sealed class Worker : SimpleWorkerRequest
        {
            private readonly byte[] body;

            public Worker(string query, string body) : base("mes.ashx", query, new StringWriter())
            {
                this.body = body == null ? null : Encoding.UTF8.GetBytes(body);
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }

            public override string GetFilePath() { return "/mes.ashx"; }

            public override string GetAppPath() { return "/"; }

            public override string GetAppPathTranslated() { return AppDomain.CurrentDomain.BaseDirectory; }

            public override string MapPath(string path) { return AppDomain.CurrentDomain.BaseDirectory; }

            public override byte[] GetPreloadedEntityBody() { return body; }

            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                if (body != null && index == HeaderContentType) return "application/json; charset=utf-8";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }
    }
}
