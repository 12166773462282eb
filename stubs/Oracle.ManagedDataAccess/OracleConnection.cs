// Stands in for Oracle.ManagedDataAccess.Client.OracleConnection (ODP.NET managed driver): takes the TNS connection
// string of Curtain.DataAccess.Oracle ("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=p))
// (CONNECT_DATA=(SERVICE_NAME=s)));User Id=u;Password=w;") and opens an NpgsqlConnection to PostgreSQL instead,
// the SERVICE_NAME (or SID) naming the PostgreSQL database. builtins.sql creates the Oracle built-ins there.
namespace Oracle.ManagedDataAccess.Client
{
    using Npgsql;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 数据库连接
    /// </summary>
    public sealed class OracleConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private string _dataSource = string.Empty;
        private string _database = string.Empty;

        public OracleConnection()
        {
        }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal NpgsqlConnection Inner { get; private set; }

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                _connectionString = value ?? string.Empty;
                Inner?.Dispose();
                Inner = null;
            }
        }

        public override string Database => _database;

        public override string DataSource => _dataSource;

        public override string ServerVersion => Inner?.ServerVersion;

        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            if (Inner == null)
            {
                Inner = new NpgsqlConnection(ToNpgsql(_connectionString));
            }
            OracleCommand.Run(() => { Inner.Open(); return 0; });
        }

        public override void Close() => Inner?.Close();

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (Inner == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            return new OracleTransaction(this, OracleCommand.Run(() => Inner.BeginTransaction(isolationLevel)));
        }

        protected override DbCommand CreateDbCommand() => new OracleCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner?.Dispose();
                Inner = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 把 Oracle 的连接串（Data Source 为 TNS 描述）译为 Npgsql 的连接串
        /// </summary>
        private string ToNpgsql(string connectionString)
        {
            var parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int depth = 0, start = 0;
            for (int i = 0; i <= connectionString.Length; i++)
            {
                char c = i < connectionString.Length ? connectionString[i] : ';';
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ';' && depth == 0)
                {
                    string part = connectionString.Substring(start, i - start);
                    int eq = part.IndexOf('=');
                    if (eq > 0)
                    {
                        parts[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
                    }
                    start = i + 1;
                }
            }

            parts.TryGetValue("Data Source", out _dataSource);
            _dataSource = _dataSource ?? string.Empty;
            string Tns(string key)
            {
                var m = Regex.Match(_dataSource, @"\(\s*" + key + @"\s*=\s*([^)]*?)\s*\)", RegexOptions.IgnoreCase);
                return m.Success ? m.Groups[1].Value : null;
            }
            _database = Tns("SERVICE_NAME") ?? Tns("SID") ?? string.Empty;

            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = Tns("HOST"),
                Database = _database,
            };
            string port = Tns("PORT");
            if (port != null)
            {
                builder.Port = int.Parse(port);
            }
            if (parts.TryGetValue("User Id", out string user))
            {
                builder.Username = user;
            }
            if (parts.TryGetValue("Password", out string password))
            {
                builder.Password = password;
            }
            return builder.ConnectionString;
        }
    }
}
