// Stands in for Oracle.ManagedDataAccess.Client.OracleCommand (ODP.NET managed driver): runs the Oracle SQL on
// PostgreSQL through an NpgsqlCommand. Bind variables ":name" become Npgsql parameters, bound by name when
// BindByName is set and by position otherwise, as Oracle binds them; a stored procedure is called as a PostgreSQL
// function ("select * from name(...)") whose result row fills the output parameters. Errors of PostgreSQL and of
// the connection come out as OracleException.
namespace Oracle.ManagedDataAccess.Client
{
    using Npgsql;
    using NpgsqlTypes;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// 数据库命令
    /// </summary>
    public sealed class OracleCommand : DbCommand
    {
        private OracleConnection _connection;
        private string _commandText = string.Empty;

        public OracleCommand()
        {
        }

        /// <summary>
        /// 为 true 时按名称绑定参数，否则按位置绑定
        /// </summary>
        public bool BindByName { get; set; }

        public override string CommandText
        {
            get => _commandText;
            set => _commandText = value ?? string.Empty;
        }

        public override int CommandTimeout { get; set; } = 0;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OracleConnection Connection
        {
            get => _connection;
            set => _connection = value;
        }

        public new OracleTransaction Transaction { get; set; }

        public new OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        protected override DbConnection DbConnection
        {
            get => _connection;
            set => _connection = (OracleConnection)value;
        }

        protected override DbParameterCollection DbParameterCollection => Parameters;

        protected override DbTransaction DbTransaction
        {
            get => Transaction;
            set => Transaction = (OracleTransaction)value;
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new OracleParameter();

        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                using (var reader = ExecuteReader())
                {
                    FillOutput(reader);
                }
                return -1;
            }
            using (var command = ToNpgsql())
            {
                return Run(() => command.ExecuteNonQuery());
            }
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                object result = reader.Read() ? reader.GetValue(0) : null;
                if (CommandType == CommandType.StoredProcedure)
                {
                    FillOutput(reader);
                }
                return result;
            }
        }

        public new OracleDataReader ExecuteReader() => (OracleDataReader)ExecuteDbDataReader(CommandBehavior.Default);

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var command = ToNpgsql();
            return new OracleDataReader(command, Run(() => command.ExecuteReader(behavior)));
        }

        /// <summary>
        /// 运行 Npgsql 的调用，把其异常转为 OracleException
        /// </summary>
        internal static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (NpgsqlException ex)
            {
                throw new OracleException(ex);
            }
        }

        /// <summary>
        /// 以存储过程结果的第一行填充输出参数：列名与参数名相同者优先，其余按顺序
        /// </summary>
        private void FillOutput(OracleDataReader reader)
        {
            if (reader.FieldCount == 0 || (!reader.HasRead && !reader.Read()))
            {
                return;
            }
            var used = new bool[reader.FieldCount];
            var rest = new List<OracleParameter>();
            foreach (OracleParameter p in Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                {
                    continue;
                }
                int i = Ordinal(reader, p.BareName);
                if (i < 0 || used[i])
                {
                    rest.Add(p);
                    continue;
                }
                used[i] = true;
                p.Value = reader.GetValue(i);
            }
            int next = 0;
            foreach (var p in rest)
            {
                while (next < used.Length && used[next])
                {
                    next++;
                }
                if (next < used.Length)
                {
                    used[next] = true;
                    p.Value = reader.GetValue(next);
                }
            }
        }

        private static int Ordinal(DbDataReader reader, string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 生成对应的 NpgsqlCommand：参数 i 以 @p{i} 传入
        /// </summary>
        private NpgsqlCommand ToNpgsql()
        {
            if (_connection?.Inner == null || _connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection must be open for this operation");
            }
            var used = new HashSet<int>();
            string sql = CommandType == CommandType.StoredProcedure ? CallText(used) : BindText(used);

            var command = new NpgsqlCommand(sql, _connection.Inner, Transaction?.Inner);
            command.CommandTimeout = CommandTimeout;
            foreach (int i in used)
            {
                var p = Parameters[i];
                var np = new NpgsqlParameter { ParameterName = "p" + i, Value = p.Value ?? DBNull.Value };
                if (p.NpgsqlDbType.HasValue)
                {
                    np.NpgsqlDbType = p.NpgsqlDbType.Value;
                    if (np.NpgsqlDbType == NpgsqlDbType.Unknown && !(np.Value is DBNull))
                    {
                        np.Value = Convert.ToString(np.Value, CultureInfo.InvariantCulture);
                    }
                }
                command.Parameters.Add(np);
            }
            return command;
        }

        /// <summary>
        /// 存储过程调用：select * from name(输入参数)
        /// </summary>
        private string CallText(HashSet<int> used)
        {
            var sb = new StringBuilder("select * from ").Append(_commandText).Append('(');
            for (int i = 0; i < Parameters.Count; i++)
            {
                var p = Parameters[i];
                if (p.Direction != ParameterDirection.Input && p.Direction != ParameterDirection.InputOutput)
                {
                    continue;
                }
                if (used.Count > 0)
                {
                    sb.Append(", ");
                }
                if (BindByName)
                {
                    sb.Append(p.BareName).Append(" => ");
                }
                sb.Append("@p").Append(i);
                used.Add(i);
            }
            return sb.Append(')').ToString();
        }

        /// <summary>
        /// 把 SQL 中的绑定变量 :name 换为 @p{i}，跳过字符串、带引号的标识符、注释与 :: 转换
        /// </summary>
        private string BindText(HashSet<int> used)
        {
            string s = _commandText;
            var sb = new StringBuilder(s.Length);
            int position = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'' || c == '"')
                {
                    int end = s.IndexOf(c, i + 1);
                    end = end < 0 ? s.Length - 1 : end;
                    sb.Append(s, i, end - i + 1);
                    i = end;
                }
                else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
                {
                    int end = s.IndexOf('\n', i);
                    end = end < 0 ? s.Length - 1 : end;
                    sb.Append(s, i, end - i + 1);
                    i = end;
                }
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? s.Length - 1 : end + 1;
                    sb.Append(s, i, end - i + 1);
                    i = end;
                }
                else if (c == ':' && (i == 0 || s[i - 1] != ':') && i + 1 < s.Length && IsNameChar(s[i + 1]))
                {
                    int end = i + 1;
                    while (end < s.Length && IsNameChar(s[end]))
                    {
                        end++;
                    }
                    string name = s.Substring(i + 1, end - i - 1);
                    int index = BindByName ? IndexOfName(name) : position++;
                    if (index < 0 || index >= Parameters.Count)
                    {
                        throw new OracleException("ORA-01008: not all variables bound (:" + name + ")", null);
                    }
                    used.Add(index);
                    sb.Append("@p").Append(index);
                    i = end - 1;
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';

        private int IndexOfName(string name)
        {
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (string.Equals(Parameters[i].BareName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
