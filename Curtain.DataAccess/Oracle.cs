/*
 * Adapts the shared DataAccess base to Oracle through the managed Oracle client. Each Execute
 * method runs the same steps. It opens the connection, converts CDAParameter objects into
 * OracleParameter instances with ToSqlParameters and ToSqlParameter, and may rewrite the SQL text
 * along the way. OracleHelper then runs the command on the current transaction if there is one, or
 * else on the plain connection. The command, with its parameter values written inline, goes to the
 * debug output on success, or into the message of a CDASQLException or CDANonSQLException on
 * failure. The class also builds ROWNUM paging SQL, reads sequence values and maps DataType to
 * OracleDbType and back, while the connection-string template is one static setting shared by all
 * instances.
 */
namespace Curtain.DataAccess
{
    using Curtain.DataAccess.SqlHelpers;
    using global::Oracle.ManagedDataAccess.Client;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text;

    /// <summary>
    /// Oracle数据源数据库操作类
    /// </summary>
    public class Oracle : DataAccess
    {
        #region const, static field
        /// <summary>
        /// 默认数据库连接字符串格式化模版
        /// </summary>
        public const string DefaultConnectionFormatString = "Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA=(SERVICE_NAME={2})));User Id={3};Password={4};";

        /// <summary>
        /// SQL参数前缀
        /// </summary>
        public const char Parameter_Prefix = ':';

        static Oracle()
        {
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// and assign connectionstring to current dataaccess instance
        /// </summary>
        /// <param name="connectionString">ConnectionString,for example; <seealso cref="DataAccess.ConnectionString"/></param>
        public Oracle(string connectionString)
            : base(connectionString)
        { }

        /// <summary>
        /// NEW a instance of Oracle
        /// </summary>
        public Oracle()
            : base()
        { }

        /// <summary>
        /// new a dataaccess instance based parameters
        /// </summary>
        /// <param name="server">server</param>
        /// <param name="port">port</param>
        /// <param name="database">database</param>
        /// <param name="userid">userid</param>
        /// <param name="password">password</param>
        public Oracle(string server, string port, string database, string userid, string password)
        {
            // IsNullOrEmpty rejects an empty string with the same ArgumentNullException as null,
            // but whitespace-only values pass all five checks.
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server");
            }
            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException("port");
            }
            if (string.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }
            if (string.IsNullOrEmpty(userid))
            {
                throw new ArgumentNullException("userid");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            // Reads the static ConnectionFormatString property rather than the constant, so a
            // template assigned earlier is used here. The arguments fill {0} to {4} in the order
            // server, port, database, userid, password.
            this.ConnectionString = string.Format(ConnectionFormatString, server, port, database, userid, password);
        }

        #endregion

        #region private static field

        /// <summary>
        /// Null here means the default template is in effect. Because the field is static, a change
        /// affects every instance built afterwards with the five-argument constructor, but not
        /// connection strings already formatted.
        /// </summary>
        private static string _connectionFormatString = null;

        /// <summary>
        /// 获取或修改数据库连接字符串格式化模版
        /// </summary>
        public static string ConnectionFormatString
        {
            get
            {
                // The getter falls back on every read while the field is null, so assigning null
                // through the setter restores DefaultConnectionFormatString.
                return _connectionFormatString == null ? DefaultConnectionFormatString : _connectionFormatString;
            }
            set
            {
                _connectionFormatString = value;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// 初始化数据库引擎类型
        /// </summary>
        protected override void InitDataBase()
        {
            // Stores the database kind and the ':' bind prefix on the base instance.
            // ToSqlParameters below uses the Parameter_Prefix constant directly rather than this
            // base property.
            this.DataBaseType = DataBaseType.Oracle;
            base.ParameterPrefix = Parameter_Prefix;
        }

        /// <summary>
        /// 使用数据库连接字符串产生一个数据库连接实例
        /// </summary>
        /// <returns></returns>
        protected override DbConnection GetNewConnection()
        {
            // Builds a new OracleConnection from the current ConnectionString on each call. The
            // OracleConnection constructor does not open the connection.
            return new OracleConnection(this.ConnectionString);
        }

        /// <summary>
        /// 在事务中创建保存点
        /// </summary>
        /// <param name="savepointName"></param>
        public override void SavePoint(string savepointName)
        {
            // A savepoint needs an active Oracle transaction. OracleTransaction is null when
            // Transaction is unset or not an OracleTransaction, and the NullReferenceException
            // from the call below is then wrapped like any other failure.
            try
            {
                ToolHelper.WriteLine_Debug(this, $"save transaction point [{savepointName}]");

                // The name given here is the one Rollback(string) must later receive to return to
                // this point.
                this.OracleTransaction.Save(savepointName);

                ToolHelper.WriteLine_Debug(this, $"[{savepointName}] is saved");
            }
            catch (Exception ex)
            {
                throw new CDANonSQLException($"在事务中创建保存点[{savepointName}]时出现异常。", ex);
            }
        }

        /// <summary>
        /// 回滚数据库事务
        /// </summary>
        /// <param name="savepointName"></param>
        public override void Rollback(string savepointName)
        {
            try
            {
                ToolHelper.WriteLine_Debug(this, $"rollback to savepoint[{savepointName}]");

                // Rolls back only the work done after the named savepoint. The transaction itself
                // stays open for more statements or a final commit or rollback.
                this.OracleTransaction.Rollback(savepointName);

                ToolHelper.WriteLine_Debug(this, $"savepoint[{savepointName}] is rollbacked");
            }
            catch (Exception ex)
            {
                throw new CDANonSQLException($"回滚数据库事物[{savepointName}]时出现异常。", ex);
            }
        }
        #endregion

        #region IDataAccess 成员

        /// <summary>
        /// 执行SQL语句或存储过程，并返回受影响的行数。
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override int ExecuteNonQuery(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // The connection is opened and the parameters are converted before the try block. An
            // exception from either, such as the NotSupportedException that ToDBType throws for
            // DataType.Time, therefore reaches the caller without the CDA wrapping.
            this.Open(false);
            string sqlText = commandText;
            // sqlText is passed by ref so that SetParameterName can rewrite it. The untouched
            // commandText is kept for the debug rendering. The result is null when no parameter
            // survives conversion.
            OracleParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sqlText);

            try
            {
                int result = -1;

                // With a transaction active, the overload that takes the transaction is used so
                // the statement runs inside it. Otherwise the overload that takes the connection
                // is used.
                if (this.OracleTransaction == null)
                {
                    result = OracleHelper.ExecuteNonQuery(this.OracleConnection, CommandTimeout, commandType, sqlText, sqlParameters);
                }
                else
                {
                    result = OracleHelper.ExecuteNonQuery(this.OracleTransaction, CommandTimeout, commandType, sqlText, sqlParameters);
                }

                // The rendered command is logged only after a successful run. On failure the same
                // rendering goes into the exception message instead.
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sqlText, parameters) ?? "");
                return result;
            }
            catch (OracleException ex)
            {
                // OracleException from the driver becomes CDASQLException, and any other exception
                // becomes CDANonSQLException. Both keep the original as the inner exception, and
                // their messages carry the command with parameter values written inline.
                var sb = new StringBuilder();
                sb.AppendLine("OracleException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDASQLException(sb.ToString(), ex);
            }
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDANonSQLException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// 执行SQL语句或存储过程，并返回一个 <see cref="DataSet"/> 。
        /// </summary>
        /// <param name="commandText">要执行的SQL语句或存储过程。</param>
        /// <param name="commandType">SQL命令的类型。</param>
        /// <param name="tableNames"></param>
        /// <param name="parameters">执行SQL命令所需的参数。</param>
        /// <returns>返回包含查询结果的 <see cref="DataSet"/> 。</returns>
        public override DataSet ExecuteDataset(string commandText, CommandType commandType, string[] tableNames, params CDAParameter[] parameters)
        {
            // Follows the same open, convert, dispatch, log and wrap steps as ExecuteNonQuery,
            // then renames the result tables.
            this.Open(false);
            string sqlText = commandText;
            OracleParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sqlText);

            try
            {
                DataSet result = null;

                if (this.OracleTransaction == null)
                {
                    result = OracleHelper.ExecuteDataset(this.OracleConnection, CommandTimeout, commandType, sqlText, sqlParameters);
                }
                else
                {
                    result = OracleHelper.ExecuteDataset(this.OracleTransaction, CommandTimeout, commandType, sqlText, sqlParameters);
                }

                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sqlText, parameters) ?? "");

                // Names are applied by position: tableNames[i] renames Tables[i] for i up to the
                // smaller of the two counts, and null or empty entries leave a table's name alone.
                // Example: with 3 tables and {"A", "", "C", "D"}, tables 0 and 2 become A and C,
                // table 1 keeps its generated name and "D" is ignored.
                if (tableNames != null && tableNames.Length > 0 && result != null && result.Tables.Count > 0)
                {
                    var max = Math.Min(result.Tables.Count, tableNames.Length);
                    for (int i = 0; i < max; i++)
                    {
                        string tableName = tableNames[i];
                        if (tableName != null && tableName.Length > 0)
                        {
                            result.Tables[i].TableName = tableNames[i];
                        }
                    }
                }
                return result;
            }
            catch (OracleException ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("OracleException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDASQLException(sb.ToString(), ex);
            }
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDANonSQLException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// 执行SQL语句或存储过程，并返回一个 <see cref="DataTable"/> 。
        /// </summary>
        /// <param name="commandText">要执行的SQL语句或存储过程。</param>
        /// <param name="commandType">SQL命令的类型。</param>
        /// <param name="tableName"></param>
        /// <param name="parameters">执行SQL命令所需的参数。</param>
        /// <returns>返回包含查询结果的 <see cref="DataTable"/> 。</returns>
        public override DataTable ExecuteDatatable(string commandText, CommandType commandType, string tableName, params CDAParameter[] parameters)
        {
            // Follows the same steps as ExecuteNonQuery and returns a single DataTable.
            this.Open(false);
            string sqlText = commandText;
            OracleParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sqlText);

            try
            {
                DataTable result = null;

                if (this.OracleTransaction == null)
                {
                    result = OracleHelper.ExecuteDatatable(this.OracleConnection, CommandTimeout, commandType, sqlText, sqlParameters);
                }
                else
                {
                    result = OracleHelper.ExecuteDatatable(this.OracleTransaction, CommandTimeout, commandType, sqlText, sqlParameters);
                }

                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sqlText, parameters) ?? "");

                // A null or empty tableName keeps whatever name the helper produced.
                if (tableName != null && tableName.Length > 0 && result != null)
                {
                    result.TableName = tableName;
                }

                return result;
            }
            catch (OracleException ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("OracleException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDASQLException(sb.ToString(), ex);
            }
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDANonSQLException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// 执行SQL语句或存储过程返回一个可用于遍历结果的 <see cref="IDataReader"/> 对象实例。
        /// </summary>
        /// <param name="commandText">要执行的SQL语句或存储过程。</param>
        /// <param name="commandType">SQL命令的类型。</param>
        /// <param name="parameters">执行SQL命令所需的参数。</param>
        /// <returns>返回可以用于遍历一个SQL查询结果的 <see cref="DbDataReader"/> 。</returns>
        public override DbDataReader ExecuteReader(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Follows the same steps as ExecuteNonQuery, but the result is an open reader.
            this.Open(false);
            string sqlText = commandText;
            OracleParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sqlText);

            try
            {
                OracleDataReader result = null;

                if (this.OracleTransaction == null)
                {
                    // The reader is returned without being closed here, so the caller owns it and
                    // must dispose it.
                    result = OracleHelper.ExecuteReader(this.OracleConnection, CommandTimeout, commandType, sqlText, sqlParameters);
                }
                else
                {
                    result = OracleHelper.ExecuteReader(this.OracleTransaction, CommandTimeout, commandType, sqlText, sqlParameters);
                }

                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sqlText, parameters) ?? "");
                return result;
            }
            catch (OracleException ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("OracleException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDASQLException(sb.ToString(), ex);
            }
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDANonSQLException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// 执行SQL语句或存储过程返回一个单一的数据库字段值。
        /// </summary>
        /// <param name="commandText">要执行的SQL语句或存储过程。</param>
        /// <param name="commandType">SQL命令的类型。</param>
        /// <param name="parameters">执行SQL命令所需的参数。</param>
        /// <returns>返回一个<see cref="System.Object"/> 对象。</returns>
        public override object ExecuteScalar(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Follows the same open, convert, dispatch, log and wrap steps as ExecuteNonQuery.
            this.Open(false);
            string sqlText = commandText;
            OracleParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sqlText);

            try
            {
                object result = null;

                if (this.OracleTransaction == null)
                {
                    result = OracleHelper.ExecuteScalar(this.OracleConnection, CommandTimeout, commandType, sqlText, sqlParameters);
                }
                else
                {
                    result = OracleHelper.ExecuteScalar(this.OracleTransaction, CommandTimeout, commandType, sqlText, sqlParameters);
                }

                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sqlText, parameters) ?? "");
                return result;
            }
            catch (OracleException ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("OracleException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDASQLException(sb.ToString(), ex);
            }
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sqlText, parameters));

                throw new CDANonSQLException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// 通过传入的参数，获取为分页查询的SQL
        /// </summary>
        /// <returns>分页查询的SQL</returns>
        public override string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby)
        {
            // end is the last row number to keep, and rows begin+1 through end are returned.
            // Example: begin=20 and size=10 give end=30, which selects rows 21 to 30.
            var end = begin + size;
            string sql;
            // With no ORDER BY, ROWNUM can filter the same query directly. When begin > 0, an
            // outer query drops the first rows through the rowno alias, because a ROWNUM > n test
            // inside the same query never matches in Oracle.
            if (string.IsNullOrWhiteSpace(orderby))
            {
                string rownumWhere;
                if (string.IsNullOrWhiteSpace(where))
                {
                    rownumWhere = $"rownum <= {end}";
                }
                else
                {
                    // The caller's condition is wrapped in parentheses so an OR inside it cannot
                    // bypass the limit. Example: "a=1 or b=2" becomes "(a=1 or b=2) and rownum <=
                    // 30".
                    rownumWhere = $"({where}) and rownum <= {end}";
                }

                // The result set gains a leading rowno column in front of the caller's select
                // list.
                sql = "select rownum as rowno, " + select + " from " + from + " where " + rownumWhere;
                if (begin > 0)
                {
                    sql = $"select * from ({sql}) t_end where t_end.rowno > {begin}";
                }

                return sql;
            }

            // Oracle assigns ROWNUM before ORDER BY within one query block. The sorted query is
            // therefore built whole first and then numbered from outside by the three-argument
            // overload.
            if (string.IsNullOrWhiteSpace(where))
            {
                sql = "select " + select + " from " + from + " order by " + orderby;
            }
            else
            {
                sql = "select " + select + " from " + from + " where " + where + " order by " + orderby;
            }
            return this.GetSelectPageBeginSql(begin, size, sql);
        }

        /// <summary>
        /// 通过传入的参数，获取为分页查询的SQL
        /// </summary>
        /// <returns></returns>
        public override string GetSelectPageBeginSql(int begin, int size, string sql)
        {
            // Wraps any complete query as t_source, numbers its rows and cuts them off at end.
            // When begin > 0 it nests once more to skip rows up to begin. Example: begin=0 and
            // size=10 give only "rownum <= 10", while begin=20 and size=10 keep rowno 21 to 30.
            var end = begin + size;
            if (begin > 0)
            {
                return $"select * from (select rownum as rowno, t_source.* from ({sql}) t_source where rownum <= {end}) t_end where t_end.rowno > {begin}";
            }
            return $"select rownum as rowno, t_source.* from ({sql}) t_source where rownum <= {end}";
        }

        /// <summary>
        /// 获取数据库序列当前值，Nextval，调用seq.nextval
        /// </summary>
        /// <returns>结果</returns>
        public override object GetSequenceNextval(string seq_name)
        {
            // Selecting from Oracle's one-row dual table returns exactly one value. Each call
            // advances the sequence.
            return this.ExecuteScalar("select " + seq_name + ".nextval from dual");
        }

        /// <summary>
        /// 获取数据库序列当前值，Currval，调用seq.currval
        /// </summary>
        /// <returns>结果</returns>
        public override object GetSequenceCurrval(string seq_name)
        {
            // Oracle defines currval only in a session that has already called nextval on that
            // sequence, and raises an error otherwise.
            return this.ExecuteScalar("select " + seq_name + ".currval from dual");
        }
        #endregion

        #region util

        /// <summary>
        /// get commandtext with parameters for debug
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="commandType"></param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetCommandTextWithParameters(CommandType commandType, string commandText, string sql, params CDAParameter[] parameters)
        {
            // Text commands have their parameter values written into the SQL. Stored procedures
            // are rendered as a call with named arguments. Any other command type is returned as
            // commandText unchanged.
            switch (commandType)
            {
                case CommandType.Text:
                    return GetSqlTextWithParameters(commandText, sql, parameters);
                case CommandType.StoredProcedure:
                    return GetStoredProcedureWithParameters(commandText, parameters);
                default:
                    return commandText;
            }
        }

        /// <summary>
        /// get SqlText With Parameters
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetSqlTextWithParameters(string commandText, string sql, params CDAParameter[] parameters)
        {
            // With no parameters, the possibly rewritten sql is returned. Otherwise the output is
            // the rewritten sql, one log line per parameter, and then commandText with each value
            // substituted as text.
            if (parameters == null || parameters.Length == 0)
            {
                return sql;
            }
            var sb = new StringBuilder();
            sb.AppendLine(sql);
            foreach (var parameter in parameters)
            {
                sb.AppendLine(parameter.ToLogString());
                // Only parameters that ToSqlParameter converted, which sets DbParameter, are
                // substituted. Parameters skipped during conversion are logged but stay as names
                // in the text.
                if (parameter.DbParameter != null)
                {
                    // The name searched for depends on ParameterType: CDA and Db select their
                    // matching name property, and any other type keeps ParameterName.
                    string parameterName = parameter.ParameterName;
                    if(parameter.ParameterType== SQLParameterType.CDA)
                    {
                        parameterName = parameter.CDAParameterName;
                    }
                    else if (parameter.ParameterType == SQLParameterType.Db)
                    {
                        parameterName = parameter.DbParameterName;
                    }

                    // The DataType value chooses the literal form. Below 140 the value is inserted
                    // bare; from 140 to 169, and for GUID, it is single-quoted. From 170 to 179 it
                    // is wrapped in to_date, and at 180 and above it is quoted again. A null or
                    // DBNull value renders as NULL in every branch.
                    int type = (int)parameter.DataType;

                    if (type < 140)
                    {
                        commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == System.DBNull.Value) ? "NULL" : parameter.Value.ToString());
                    }
                    else
                    {
                        if (type < 160 || type == (int)DataType.GUID)
                        {
                            commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == System.DBNull.Value) ? "NULL" : "'" + parameter.Value.ToString() + "'");
                        }
                        else
                        {
                            if (type < 170)
                            {
                                commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == System.DBNull.Value) ? "NULL" : "'" + parameter.Value.ToString() + "'");
                            }
                            else
                            {
                                if (type < 180)
                                {
                                    // A DateTime is formatted with a pattern that matches the
                                    // to_date mask. Any other value is inserted through ToString
                                    // unchanged inside the to_date call.
                                    if (parameter.Value is DateTime)
                                    {
                                        var time = (DateTime)parameter.Value;
                                        commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == System.DBNull.Value) ? "NULL" : "to_date('" + time.ToString("yyyy-MM-dd HH:mm:ss") + "', 'yyyy-mm-dd hh24:mi:ss')");
                                    }
                                    else
                                    {
                                        commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == System.DBNull.Value) ? "NULL" : "to_date('" + parameter.Value?.ToString() + "', 'yyyy-mm-dd hh24:mi:ss')");
                                    }
                                }
                                else
                                {
                                    commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == System.DBNull.Value) ? "NULL" : "'" + parameter.Value.ToString() + "'");
                                }
                            }
                        }
                    }
                }
            }
            sb.Append(commandText);
            return sb.ToString();
        }

        /// <summary>
        /// get storedprocedure with parameters
        /// </summary>
        /// <param name="spName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetStoredProcedureWithParameters(string spName, params CDAParameter[] parameters)
        {
            // Output is spName, one log line per parameter, and then a block that opens with
            // "spName(", has one "name => value," line per converted parameter and closes with
            // ");".
            if (parameters == null || parameters.Length == 0)
            {
                return spName;
            }
            var sb = new StringBuilder();
            sb.AppendLine(spName);

            var paraText = new StringBuilder();
            paraText.AppendLine(spName + "(");
            foreach (var p in parameters)
            {
                sb.AppendLine(p.ToLogString());
                if (p.DbParameter != null)
                {
                    // Uses the OracleParameter's own name, which ToSqlParameters set to SourceName
                    // for non-Text commands.
                    string parameterName = p.DbParameter.ParameterName;
                    string v = null;
                    // Uses the same ranges of DataType values and the same NULL rule as
                    // GetSqlTextWithParameters.
                    int type = (int)p.DataType;
                    if (type < 140)
                    {
                        v = (p.Value == null || p.Value == System.DBNull.Value) ? "NULL" : p.Value.ToString();
                    }
                    else
                    {
                        if (type < 160 || type == (int)DataType.GUID)
                        {
                            v = (p.Value == null || p.Value == System.DBNull.Value) ? "NULL" : "'" + p.Value.ToString() + "'";
                        }
                        else
                        {
                            if (type < 170)
                            {
                                v = (p.Value == null || p.Value == System.DBNull.Value) ? "NULL" : "'" + p.Value.ToString() + "'";
                            }
                            else
                            {
                                if (type < 180)
                                {
                                    if (p.Value is DateTime)
                                    {
                                        var time = (DateTime)p.Value;
                                        v = (p.Value == null || p.Value == System.DBNull.Value) ? "NULL" : "to_date('" + time.ToString("yyyy-MM-dd HH:mm:ss") + "', 'yyyy-mm-dd hh24:mi:ss')";
                                    }
                                    else
                                    {
                                        v = (p.Value == null || p.Value == System.DBNull.Value) ? "NULL" : "to_date('" + p.Value?.ToString() + "', 'yyyy-mm-dd hh24:mi:ss')";
                                    }
                                }
                                else
                                {
                                    v = (p.Value == null || p.Value == System.DBNull.Value) ? "NULL" : "'" + p.Value.ToString() + "'";
                                }
                            }
                        }
                    }

                    // Input parameters show their value, and InputOutput parameters show
                    // DbParameterName with the sent value in brackets. Output and every other
                    // direction show only DbParameterName.
                    if (p.Direction == ParameterDirection.Input)
                    {
                        paraText.AppendLine("        " + parameterName + " => " + v + ",");
                    }
                    else if (p.Direction == ParameterDirection.InputOutput)
                    {
                        paraText.AppendLine("        " + parameterName + " => " + p.DbParameterName + "[" + v + "],");
                    }
                    else if (p.Direction == ParameterDirection.Output)
                    {
                        paraText.AppendLine("        " + parameterName + " => " + p.DbParameterName + ",");
                    }
                    else
                    {
                        paraText.AppendLine("        " + parameterName + " => " + p.DbParameterName + ",");
                    }
                }
            }
            paraText.Append(");");
            sb.Append(paraText);
            return sb.ToString();
        }
        #endregion

        #region private method

        /// <summary>
        /// CDAParameter 转 SqlParameter
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="parameters"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        static OracleParameter[] ToSqlParameters(CommandType commandType, CDAParameter[] parameters, ref string sql)
        {
            // Returns null, not an empty array, both here and at the end when every parameter was
            // skipped, so the helpers receive null in both cases.
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }

            var list = new List<OracleParameter>();
            foreach (var c in parameters)
            {
                // Parameters without a name are dropped with no error.
                if (string.IsNullOrEmpty(c.ParameterName))
                {
                    continue;
                }

                if (commandType == CommandType.Text)
                {
                    // For Text commands, SetParameterName may rewrite sql, and a false return
                    // leaves this parameter out of the list.
                    if (!DataAccess.SetParameterName(c, Parameter_Prefix, ref sql))
                    {
                        continue;
                    }
                    list.Add(ToSqlParameter(c));
                }
                else
                {
                    // For other command types, the return value of SetParameterName is ignored,
                    // and the bound name is then overwritten with SourceName.
                    DataAccess.SetParameterName(c, Parameter_Prefix);

                    var p = ToSqlParameter(c);
                    p.ParameterName = c.SourceName;
                    list.Add(p);
                }
            }

            if (list.Count == 0)
            {
                return null;
            }

            return list.ToArray();
        }
        #endregion

        #region public method

        /// <summary>
        /// CDAParameter 转换为 SqlParameter
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static OracleParameter ToSqlParameter(CDAParameter parameter)
        {
            // An already converted CDAParameter gets back its stored OracleParameter as it is, and
            // none of its fields are set again here.
            if(parameter.DbParameter is OracleParameter)
            {
                return (OracleParameter)parameter.DbParameter;
            }
            var p = new OracleParameter()
            {
                ParameterName = parameter.DbParameterName
            };

            // With DataType.None, OracleDbType is left unset, so the driver can infer it from the
            // Value assigned below.
            if (parameter.DataType != DataType.None)
            {
                p.OracleDbType = ToDBType(parameter.DataType);
            }

            p.Value = parameter.Value;
            p.Size = parameter.Size;
            p.Direction = parameter.Direction;
            // Writes the result back into the CDAParameter. DbParameter keeps the OracleParameter
            // for later calls, and DbDataType records its OracleDbType.
            parameter.DbParameter = p;
            parameter.DbDataType = p.OracleDbType;

            // For None, the type the driver chose is mapped back so the debug renderers can pick a
            // literal form. Types without a mapping come back as VarChar.
            if (parameter.DataType == DataType.None)
            {
                parameter.DataType = ToDataType(p.OracleDbType);
            }

            return p;
        }

        /// <summary>
        /// Convert Curtain.DataAccess.DataType to Oracle.ManagedDataAccess.Client.OracleDbType
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static OracleDbType ToDBType(DataType dataType)
        {
            // Several DataTypes share one Oracle type: Int8 and Int16, Money and Decimal, Text and
            // GUID with VarChar, Image and Binary, Date and DateTime. A round trip through
            // ToDataType can therefore change the value, for example Money becomes Decimal and
            // then DataType.Decimal.
            switch (dataType)
            {
                case DataType.None:
                    // -1 is not a named OracleDbType member. ToSqlParameter never calls this
                    // method for None.
                    return (OracleDbType)(-1);
                case DataType.Int8:
                    return OracleDbType.Int16;
                case DataType.Int16:
                    return OracleDbType.Int16;
                case DataType.Int32:
                    return OracleDbType.Int32;
                case DataType.Int64:
                    return OracleDbType.Int64;
                case DataType.Decimal:
                    return OracleDbType.Decimal;
                case DataType.Money:
                    return OracleDbType.Decimal;
                case DataType.Float:
                    return OracleDbType.Single;
                case DataType.Double:
                    return OracleDbType.Double;
                case DataType.Char:
                    return OracleDbType.Char;
                case DataType.NChar:
                    return OracleDbType.NChar;
                case DataType.VarChar:
                    return OracleDbType.Varchar2;
                case DataType.NVarChar:
                    return OracleDbType.NVarchar2;
                case DataType.Text:
                    return OracleDbType.Varchar2;
                case DataType.NText:
                    return OracleDbType.NVarchar2;
                case DataType.Binary:
                    return OracleDbType.Blob;
                case DataType.Image:
                    return OracleDbType.Blob;
                case DataType.DateTime:
                    return OracleDbType.Date;
                case DataType.Date:
                    return OracleDbType.Date;
                case DataType.Time:
                    // Time, like any DataType not listed, throws NotSupportedException. When
                    // reached through ToSqlParameters, this happens before the try block of the
                    // Execute methods.
                    throw new NotSupportedException("OracleDbType not support " + dataType);
                case DataType.TimeStamp:
                    return OracleDbType.TimeStamp;
                case DataType.GUID:
                    return OracleDbType.Varchar2;
                case DataType.Cursor:
                    return OracleDbType.RefCursor;
                case DataType.Xml:
                    return OracleDbType.XmlType;
                default:
                    throw new NotSupportedException("OracleDbType not support " + dataType);
            }
        }

        /// <summary>
        /// Convert Oracle.ManagedDataAccess.Client.OracleDbType to Curtain.DataAccess.DataType
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static DataType ToDataType(OracleDbType dbType)
        {
            // Any OracleDbType not listed here maps to VarChar instead of throwing.
            switch (dbType)
            {
                case OracleDbType.Int16:
                    return DataType.Int16;
                case OracleDbType.Int32:
                    return DataType.Int32;
                case OracleDbType.Int64:
                    return DataType.Int64;
                case OracleDbType.Decimal:
                    return DataType.Decimal;
                case OracleDbType.Double:
                    return DataType.Double;
                case OracleDbType.Single:
                    return DataType.Float;
                case OracleDbType.Char:
                    return DataType.Char;
                case OracleDbType.NChar:
                    return DataType.NChar;
                case OracleDbType.Varchar2:
                    return DataType.VarChar;
                case OracleDbType.NVarchar2:
                    return DataType.NVarChar;
                case OracleDbType.Blob:
                    return DataType.Binary;
                case OracleDbType.Date:
                    return DataType.DateTime;
                case OracleDbType.TimeStamp:
                    return DataType.TimeStamp;
                case OracleDbType.RefCursor:
                    return DataType.Cursor;
                case OracleDbType.XmlType:
                    return DataType.Xml;
                default:
                    return DataType.VarChar;
            }
        }
        #endregion

        /// <summary>
        /// OracleConnection
        /// </summary>
        public OracleConnection OracleConnection
        {
            get
            {
                // The as cast yields null when there is no connection or the connection belongs to
                // another provider.
                return this.Connection as OracleConnection;
            }
        }

        /// <summary>
        /// OracleTransaction
        /// </summary>
        public OracleTransaction OracleTransaction
        {
            get
            {
                // A null result here is what sends every Execute method down its connection branch
                // rather than its transaction branch.
                return this.Transaction as OracleTransaction;
            }
        }

        /// <summary>
        /// Oracle 数据库版本selected by user，如果发现数据操作无异常而数据明显被错误修改或插入时，
        /// 可以尝试修改此属性以适用当前的 Oracle 版本。
        /// </summary>
        public static OracleVersion Version { get; set; }
    }
}
