/*
 * Connects the shared DataAccess base to SQL Server. It sets the database type and the '@'
 * parameter prefix, builds SqlConnection objects from a connection string, and runs text or
 * stored-procedure commands through SqlHelper. Every Execute method takes the same path: open the
 * connection, convert CDAParameter values to SqlParameter (rewriting placeholder names in text
 * SQL), and call SqlHelper on the active transaction if there is one, otherwise on the connection.
 * It then logs a readable copy of the command, or wraps a failure in CDASQLException or
 * CDANonSQLException carrying that copy. The static Version property picks between two paging SQL
 * forms, and static helpers map DataType to SqlDbType and back.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Curtain.DataAccess.SqlHelpers;

namespace Curtain.DataAccess
{
    /// <summary>
    /// SqlServer访问
    /// </summary>
    public class SQLServer : DataAccess
    {
        /// <summary>
        /// 参数化字符串起始字符
        /// </summary>
        public const char Parameter_Prefix = '@';
        /// <summary>
        /// 默认SQLServer连接文本模版
        /// </summary>
        public const string DefaultConnectionFormatString = "Server={0};Database={1};User ID={2};Password={3};";

        /// <summary>
        /// The static constructor is empty. Both static values keep their field defaults: the
        /// template backing field starts null and Version starts at default(SQLServerVersion).
        /// </summary>
        static SQLServer()
        {
        }

        /// <summary>
        /// Null means no custom template has been set, and the getter then falls back to
        /// DefaultConnectionFormatString. The field is static, so one setting applies to every
        /// SQLServer instance in the process.
        /// </summary>
        private static string _connectionFormatString;
        /// <summary>
        /// 默认SQLServer连接文本模版
        /// </summary>
        public static string ConnectionFormatString
        {
            get
            {
                if (_connectionFormatString == null)
                    return DefaultConnectionFormatString;
                else
                    return _connectionFormatString;
            }
            set
            {
                // Assigning null restores the default template on the next read. This class reads
                // the template only in the four-argument constructor, so a change affects only
                // objects built that way afterwards, not existing instances.
                _connectionFormatString = value;
            }
        }

        /// <summary>
        /// sql连接
        /// </summary>
        public SqlConnection SqlConnection
        {
            // Gives a typed view of the base connection. Because 'as' yields null instead of
            // throwing, this is null when the base holds no connection or holds one of another
            // type.
            get { return base.Connection as SqlConnection; }
        }
        /// <summary>
        /// sql事务
        /// </summary>
        public SqlTransaction SqlTransaction
        {
            // Null when no transaction is active. Each Execute method checks this for null to
            // choose between the connection overload and the transaction overload of SqlHelper.
            get { return base.Transaction as SqlTransaction; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public static SQLServerVersion Version{ get; set; }

        /// <summary>
        /// Passes no connection string to the base, so ConnectionString has to be assigned before
        /// the first connection is made.
        /// </summary>
        public SQLServer() : base() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public SQLServer(string connectionString) : 
            base(connectionString)
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="server">服务器</param>
        /// <param name="database">数据库</param>
        /// <param name="userid">用户编号</param>
        /// <param name="password">密码</param>
        public SQLServer(string server, string database, string userid, string password)
        {
            // Each of the four values must be non-null and non-empty. Both cases throw
            // ArgumentNullException naming the argument, even an empty string. Whitespace-only
            // values pass these checks.
            if (server == null || server.Length == 0)
                throw new ArgumentNullException("server");
            if (database == null || database.Length == 0)
                throw new ArgumentNullException("database");
            if (userid == null || userid.Length == 0)
                throw new ArgumentNullException("userid");
            if (password == null || password.Length == 0)
                throw new ArgumentNullException("password");

            // Fills template slots {0} to {3} in order: server, database, user id, password. With
            // the default template, ("db1", "Sales", "u", "p") gives
            // "Server=db1;Database=Sales;User ID=u;Password=p;".
            ConnectionString = string.Format(ConnectionFormatString, server, database, userid, password);
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        protected override void InitDataBase()
        {
            // Records the provider kind and its '@' prefix on the base object so that shared code
            // can tell which database and placeholder prefix this instance uses.
            this.DataBaseType = DataBaseType.SQLServer;
            this.ParameterPrefix = SQLServer.Parameter_Prefix;
        }

        /// <summary>
        /// 创建新连接
        /// </summary>
        protected override DbConnection GetNewConnection()
        {
            // Each call returns a fresh SqlConnection built from the current ConnectionString. It
            // is not opened here, so opening and reuse are handled by the caller.
            return new SqlConnection(ConnectionString);
        }
        /// <summary>
        /// 保存事务状态
        /// </summary>
        /// <param name="savepointName">保存点名称</param>
        public override void SavePoint(string savepointName)
        {
            try
            {
                // Needs an active transaction. If SqlTransaction is null, the Save call throws
                // NullReferenceException, which the catch below rewraps like any other failure.
                ToolHelper.WriteLine_Debug(this, "save transaction point [" + savepointName + "]");
                // SqlTransaction.Save marks a named point inside the current transaction.
                // Rollback(savepointName) below can return to it without ending the transaction.
                this.SqlTransaction.Save(savepointName);
                ToolHelper.WriteLine_Debug(this, "[" + savepointName + "] is saved");
            }
            catch (Exception ex)
            {
                // Every failure here, including a SqlException from the server, becomes
                // CDANonSQLException. The Execute methods instead keep SqlException separate as
                // CDASQLException.
                throw new CDANonSQLException("在事务中创建保存点[" + savepointName + "]时出现异常。", ex);
            }
        }

        /// <summary>
        /// 回滚事务到指定状态
        /// </summary>
        /// <param name="savepointName">保存点名称</param>
        public override void Rollback(string savepointName)
        {
            try
            {
                ToolHelper.WriteLine_Debug(this, "rollback to savepoint[" + savepointName + "]");
                // Undoes only the work done after the named savepoint; the transaction itself
                // stays open. The name has to match one given to SavePoint in the same
                // transaction, otherwise the resulting error is wrapped below.
                this.SqlTransaction.Rollback(savepointName);
                ToolHelper.WriteLine_Debug(this, "savepoint[" + savepointName + "] is rollbacked");
            }
            catch (Exception ex)
            {
                throw new CDANonSQLException("回滚数据库事物[" + savepointName + "]时出现异常。", ex);
            }
        }

        /// <summary>
        /// 执行指定语句。对于查询返回{-1}
        /// </summary>
        /// <param name="commandText">脚本文本</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandType">脚本类型(目前仅支持){Text|StoredProcedure}</param>
        /// <returns>成功返回影响的行数</returns>
        /// <remarks>执行前将判断执行数据库连接状态。如果连接没有打开,该方法将打开数据库连接</remarks>
        public override int ExecuteNonQuery(String commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Opening and parameter conversion run before the try block. A failure in either
            // reaches the caller as thrown, not wrapped in a CDA exception with script text.
            this.Open(false);

            // newSql starts as the caller's text and may be rewritten by ToSqlParameters.
            // commandText stays unchanged so the log and error messages can show both forms.
            string newSql = commandText;
            // Returns null when no parameter survives conversion. A NotSupportedException from
            // ToDBType, for an unmapped DataType, escapes here unwrapped.
            SqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref newSql);
            try
            {
                // -1 is only a starting value; both branches below replace it with the helper's
                // result before it is returned.
                int returnValue = -1;
                // SQL Server requires a command on a connection with a pending transaction to be
                // enlisted in it, so the transaction overload is used whenever one exists.
                if (this.SqlTransaction == null)
                {
                    returnValue = SqlHelper.ExecuteNonQuery(this.SqlConnection, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                else
                {
                    returnValue = SqlHelper.ExecuteNonQuery(this.SqlTransaction, this.CommandTimeout, commandType, newSql, sqlParameters);
                }

                // Logged only after the command succeeds. The ?? guard covers a null from the
                // formatter, for example when the command text itself was null and there are no
                // parameters.
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, newSql, parameters) ?? "");
                return returnValue;
            }
            catch (SqlException sqlException)
            {
                // A SqlException gets its own wrapper type so callers can tell server errors from
                // other failures. The message starts with a label line followed by the formatted
                // script.
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("SqlException 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDASQLException(builder.ToString(), sqlException);
            }
            catch (Exception ex)
            {
                // Any other exception raised inside the try, such as one from SqlHelper, is
                // wrapped as CDANonSQLException with the same script text.
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Exception 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDANonSQLException(builder.ToString(), ex);
            }
        }
        /// <summary>
        /// 执行查询，并返回查询所返回的数据集
        /// </summary>
        /// <param name="commandText">脚本文本</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandType">脚本类型(目前仅支持){Text|StoredProcedure}</param>
        /// <param name="tableNames">表别名</param>
        /// <returns>成功返回数据集对象</returns>
        /// <remarks>
        /// 执行前将判断执行数据库连接状态。如果连接没有打开,该方法将打开数据库连接
        /// 对于带有参数的Sql语句建议使用带参数的公共函数进行处理
        /// </remarks>
        public override DataSet ExecuteDataset(String commandText, CommandType commandType, String[] tableNames, params CDAParameter[] parameters)
        {
            // Same open, convert and dispatch sequence as ExecuteNonQuery; only the helper call
            // and the optional table renaming differ.
            this.Open(false);

            string newSql = commandText;
            SqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref newSql);
            try
            {
                DataSet returnValue = null;
                if (this.SqlTransaction == null)
                {
                    returnValue = SqlHelper.ExecuteDataset(this.SqlConnection, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                else
                {
                    returnValue = SqlHelper.ExecuteDataset(this.SqlTransaction, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, newSql, parameters) ?? "");

                // Renaming is skipped when no names are given, the helper returned null, or the
                // DataSet has no tables.
                if (tableNames != null && tableNames.Length > 0 && returnValue != null && returnValue.Tables.Count > 0)
                {
                    // Only positions covered by both arrays are renamed. With 3 result tables and
                    // names {"A", null}, length is 2: table 0 becomes A, table 1 keeps its default
                    // name because its entry is null, and table 2 is untouched.
                    int length = Math.Min(returnValue.Tables.Count, tableNames.Length);
                    for (int i = 0; i < length; i++)
                    {
                        string tableName = tableNames[i];
                        // A null or empty entry leaves that table's name as the helper set it.
                        if (tableName != null && tableName.Length > 0)
                        {
                            returnValue.Tables[i].TableName = tableNames[i];
                        }
                    }
                }

                return returnValue;
            }
            catch (SqlException sqlException)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("SqlException 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDASQLException(builder.ToString(), sqlException);
            }
            catch (Exception ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Exception 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDANonSQLException(builder.ToString(), ex);
            }
        }
        /// <summary>
        /// 执行查询，并返回查询所返回的数据表
        /// </summary>
        /// <param name="commandText">脚本文本</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandType">脚本类型(目前仅支持){Text|StoredProcedure}</param>
        /// <param name="tableName">表别名</param>
        /// <returns>成功返回数据表对象</returns>
        public override DataTable ExecuteDatatable(String commandText, CommandType commandType, String tableName, params CDAParameter[] parameters)
        {
            // Same pattern as ExecuteDataset, but for a single table and a single optional name.
            this.Open(false);

            string newSql = commandText;
            SqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref newSql);
            try
            {
                DataTable returnValue = null;
                if (this.SqlTransaction == null)
                {
                    returnValue = SqlHelper.ExecuteDatatable(this.SqlConnection, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                else
                {
                    returnValue = SqlHelper.ExecuteDatatable(this.SqlTransaction, this.CommandTimeout, commandType, newSql, sqlParameters);
                }

                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, newSql, parameters) ?? "");

                // A null or empty tableName keeps the helper's table name. The returnValue check
                // prevents a rename on a null result.
                if (tableName != null && tableName.Length > 0 && returnValue != null)
                {
                    returnValue.TableName = tableName;
                }

                return returnValue;
            }
            catch (SqlException sqlException)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("SqlException 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDASQLException(builder.ToString(), sqlException);
            }
            catch (Exception ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Exception 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDANonSQLException(builder.ToString(), ex);
            }
        }
        //execute reader
        /// <summary>
        /// 执行查询，并返回查询结果集
        /// </summary>
        /// <param name="commandText">脚本文本</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandType">脚本类型(目前仅支持){Text|StoredProcedure}</param>
        /// <returns>数据查询器</returns>
        /// <remarks>
        /// 执行后DataReader必须关闭
        /// 对于带有参数的Sql语句建议使用带参数的公共函数进行处理
        /// 执行前将判断执行数据库连接状态。如果连接没有打开,该方法将打开数据库连接
        /// </remarks>
        public override DbDataReader ExecuteReader(String commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // The reader is returned still open on this object's connection, and reading and
            // closing it fall to the caller. While it is open, the same connection may not accept
            // other commands unless the connection string enables multiple active result sets.
            this.Open(false);

            string newSql = commandText;
            SqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref newSql);
            try
            {
                SqlDataReader returnValue = null;
                if (this.SqlTransaction == null)
                {
                    returnValue = SqlHelper.ExecuteReader(this.SqlConnection, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                else
                {
                    returnValue = SqlHelper.ExecuteReader(this.SqlTransaction, this.CommandTimeout, commandType, newSql, sqlParameters);
                }

                // Logging happens as soon as the reader exists, before any rows are read. Errors
                // raised later while reading are therefore not wrapped by this method.
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, newSql, parameters) ?? "");
                return returnValue;
            }
            catch (SqlException sqlException)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("SqlException 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDASQLException(builder.ToString(), sqlException);
            }
            catch (Exception ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Exception 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDANonSQLException(builder.ToString(), ex);
            }
        }

        //execute scalar
        /// <summary>
        /// 执行查询，并返回查询所返回的结果集中第一行的第一列。忽略额外的列和行
        /// </summary>
        /// <param name="commandText">脚本文本</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandType">脚本类型(目前仅支持){Text|StoredProcedure}</param>
        /// <returns>成功返回{object}，否则{null}</returns>
        /// <remarks>
        /// 对于带有参数的Sql语句建议使用带参数的公共函数进行处理
        /// 执行前将判断执行数据库连接状态。如果连接没有打开,该方法将打开数据库连接
        /// </remarks>
        public override Object ExecuteScalar(String commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Follows the same pattern as the other Execute methods. The result is whatever
            // SqlHelper.ExecuteScalar returns, with no conversion here.
            this.Open(false);
            string newSql = commandText;
            SqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref newSql);
            try
            {
                object returnValue = null;
                if (this.SqlTransaction == null)
                {
                    returnValue = SqlHelper.ExecuteScalar(this.SqlConnection, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                else
                {
                    returnValue = SqlHelper.ExecuteScalar(this.SqlTransaction, this.CommandTimeout, commandType, newSql, sqlParameters);
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, newSql, parameters) ?? "");
                return returnValue;
            }
            catch (SqlException sqlException)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("SqlException 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDASQLException(builder.ToString(), sqlException);
            }
            catch (Exception ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Exception 对应的脚本为：");
                builder.Append(GetCommandTextWithParameters(commandType, commandText, newSql, parameters));
                throw new CDANonSQLException(builder.ToString(), ex);
            }
        }
        /// <summary>
        /// 获取分页开始的sql语句
        /// </summary>
        /// <param name="begin">起始位置</param>
        /// <param name="size">数量</param>
        /// <param name="select">查询语句</param>
        /// <param name="from">查询来源</param>
        /// <param name="where">查询过滤条件</param>
        /// <param name="orderby">排序字段集合</param>
        /// <returns>返回带分页的脚本语句</returns>
        public override string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby)
        {
            // Builds the inner query, then hands it to the three-argument overload for the
            // row-range part. On older versions it stops early for the first page.
            string sql;
            // Version is static, so one setting decides the paging form for every instance. 2012
            // and later get a full select with an order by clause, ready for offset/fetch.
            if (Version >= SQLServerVersion.v2012)
            {
                // The select, from, where and orderby fragments are joined as given;
                // whitespace-only where counts as absent, so no empty where clause is emitted.
                sql = "select " + select + " from " + from;
                if (!string.IsNullOrWhiteSpace(where))
                {
                    sql += " where " + where;
                }

                if (!string.IsNullOrWhiteSpace(orderby))
                {
                    sql += " order by " + orderby;
                }
                else
                {
                    // offset/fetch 须有排序
                    sql += " order by (select null)";
                }
            }
            else
            {
                // For older versions the text built here omits the leading "select" keyword,
                // because the format strings below add it together with the top clause and the
                // rowno column.
                if (string.IsNullOrWhiteSpace(where))
                {
                    sql = select + " from " + from;
                }
                else
                {
                    sql = select + " from " + from + " where " + where;
                }

                if (string.IsNullOrWhiteSpace(orderby))
                {
                    // Example: begin 20, size 10, select "id, name", from "T", no where and no
                    // orderby give "select top 30 row_number() over(order by (select null)) as
                    // rowno, id, name from T".
                    sql = string.Format("select top {0} row_number() over(order by (select null)) as rowno, {1}", begin + size, sql);
                }
                else
                {
                    // With orderby "id", the same inputs give "select top 30 row_number()
                    // over(order by id) as rowno, id, name from T order by id". The one ordering
                    // both numbers the rows and picks which rows fall in the top set.
                    sql = string.Format("select top {0} row_number() over(order by {1}) as rowno, {2} order by {3}", begin + size, orderby, sql, orderby);
                }
                // For the first page the top clause already limits the rows to size, so no outer
                // wrapper is added. The result still carries the extra rowno column.
                if (begin == 0)
                {
                    return sql;
                }
            }

            // From here, 2012+ queries get an offset/fetch suffix and older queries are wrapped in
            // an outer select that filters on rowno.
            return GetSelectPageBeginSql(begin, size, sql);
        }
        /// <summary>
        /// 获取分页开始的sql语句
        /// </summary>
        /// <param name="begin">起始位置</param>
        /// <param name="size">数量</param>
        /// <param name="sql">查询脚本</param>
        /// <returns>返回带分页的脚本语句</returns>
        public override string GetSelectPageBeginSql(int begin, int size, string sql)
        {
            // On 2012+ the sql must already end with an order by clause, because SQL Server
            // accepts offset/fetch only after one. The six-argument overload ensures this.
            if (Version >= SQLServerVersion.v2012)
            {
                // Example: begin 20 and size 10 append " offset 20 rows fetch next 10 rows only",
                // which selects the 21st to 30th rows of the ordering.
                return sql + string.Format(" offset {0} rows fetch next {1} rows only", begin, size);
            }
            else
            {
                // For older versions the sql must expose a rowno column counted from 1, as the
                // six-argument overload produces. Begin 20, size 10 keeps rows with rowno above 20
                // and takes 10 of them.
                if (begin > 0)
                {
                    return string.Format("select top {0} t_source.* from ({1}) t_source where rowno > {2}", size, sql, begin);
                }
                else
                {
                    // With begin 0 or below, the rowno filter is dropped and the first size rows
                    // of the subquery are taken.
                    return string.Format("select top {0} t_source.* from ({1}) t_source", size, sql);
                }
            }
        }


        /// <summary>
        /// 获取最后插入所在行的主键
        /// </summary>
        /// <returns>最后插入所在行的主键值</returns>
        public override object GetLastInsertID()
        {
            // @@IDENTITY gives the last identity value created in the current session, in any
            // table. The query must run on the same connection session as the insert to see its
            // value, and yields DBNull when none was created.
            return this.ExecuteScalar("select @@IDENTITY");
        }

        /// <summary>
        /// 替换脚本中的参数值
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandText">脚本内容</param>
        /// <param name="sql">插入参数占位符的脚本语句</param>
        /// <param name="parameters">参数集</param>
        /// <returns>替换后的脚本</returns>
        public static string GetCommandTextWithParameters(CommandType commandType, string commandText, string sql, params CDAParameter[] parameters)
        {
            // Within this class the result goes only to debug logging and exception messages;
            // execution uses newSql and the SqlParameter array. Text commands get the rewritten
            // SQL plus a substituted copy, stored procedures get an EXEC script, and other command
            // types get commandText unchanged.
            switch (commandType)
            {
                case CommandType.Text:
                    {
                        return GetSqlTextWithParameters(commandText, sql, parameters);
                    }
                case CommandType.StoredProcedure:
                    {
                        return GetStoredProcedureWithParameters(commandText, parameters);
                    }
            }

            return commandText;
        }

        /// <summary>
        /// 替换脚本中的参数值
        /// </summary>
        /// <param name="commandText">脚本内容</param>
        /// <param name="sql">插入参数占位符的脚本语句</param>
        /// <param name="parameters">参数集</param>
        /// <returns>替换后的脚本</returns>
        public static string GetSqlTextWithParameters(string commandText, string sql, params CDAParameter[] parameters)
        {
            // With no parameters only the rewritten sql is returned, without the parameter lines
            // or the substituted copy.
            if (parameters == null || parameters.Length == 0)
            {
                return sql;
            }

            // The output has three parts: the rewritten sql, one ToLogString line per parameter,
            // then commandText with parameter names replaced by literal values.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(sql);
            foreach (var parameter in parameters)
            {
                builder.AppendLine(parameter.ToLogString());
                // A parameter with no DbParameter is still listed but not substituted. This
                // includes those ToSqlParameters skipped for lacking a name or being rejected by
                // SetParameterName.
                if (parameter.DbParameter == null)
                {
                    continue;
                }
                // ParameterType decides which name is searched in commandText: CDA uses
                // CDAParameterName, Db uses DbParameterName, and any other type keeps
                // ParameterName.
                string parameterName = parameter.ParameterName;
                if (parameter.ParameterType == SQLParameterType.CDA)
                {
                    parameterName = parameter.CDAParameterName;
                }
                else if (parameter.ParameterType == SQLParameterType.Db)
                {
                    parameterName = parameter.DbParameterName;
                }

                // The numeric DataType value picks the literal form. Below 140 the value is bare,
                // 140–159 or Date gets N'…', 160–169 gets N'…', 170–179 gets '…', and anything
                // higher gets N'…'. Replace changes every occurrence of the name in the text.
                int intDataType = (int)parameter.DataType;
                if (intDataType < 140)
                {//基本类型
                    // In this band the value is inserted as ToString gives it, so 5 for @id turns
                    // "where id=@id" into "where id=5". In every band a null or DBNull value
                    // becomes NULL.
                    commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : parameter.Value.ToString());
                }
                else if (intDataType < 160 || intDataType == (int)DataType.Date)
                {//日期时间类型，date包含在时间时间类型中
                    // Date is matched by its value as well, so it gets this N'…' form wherever its
                    // number lies.
                    commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                }
                else if (intDataType < 170)
                {//二进制
                    commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                }
                else if (intDataType < 180)
                {//字符型
                    // This is the only band that writes a plain '…' literal without the N prefix.
                    commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "'" + parameter.Value.ToString() + "'");
                }
                else
                {//其它类型
                    commandText = commandText.Replace(parameterName, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                }
            }
            // The substituted commandText is the last part, after the parameter log lines.
            builder.Append(commandText);

            return builder.ToString();
        }

        /// <summary>
        /// 获取存储过程的脚本（包含参数）
        /// </summary>
        /// <param name="spName">存储过程名称</param>
        /// <param name="parameters">参数集</param>
        /// <returns>替换后的脚本</returns>
        public static string GetStoredProcedureWithParameters(string spName, params CDAParameter[] parameters)
        {
            // With no parameters only the procedure name is returned, not an EXEC script.
            if (parameters == null || parameters.Length == 0)
            {
                return spName;
            }

            // Two builders are used: this one holds the name and the per-parameter log lines, and
            // builderForSp holds an EXEC script that is appended at the end.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(spName);

            StringBuilder builderForSp = new StringBuilder();
            builderForSp.AppendLine("DECLARE @return_value int");
            // The procedure's return code is captured in @return_value, and the name is placed
            // inside a single pair of square brackets exactly as given.
            builderForSp.AppendLine("EXEC    @return_value = [" + spName + "]");

            foreach (var parameter in parameters)
            {
                builder.AppendLine(parameter.ToLogString());
                if (parameter.DbParameter == null)
                {
                    continue;
                }
                // This method always uses DbParameterName, whatever the ParameterType, unlike
                // GetSqlTextWithParameters.
                string parameterName = parameter.DbParameterName;
                int intDataType = (int)parameter.DataType;
                if (intDataType < 140)
                {//基本类型
                    // Example: DbParameterName @n with value 3 in this band produces the line "
                    // @n = 3,". The literal forms per band match GetSqlTextWithParameters.
                    builderForSp.AppendLine("        " + parameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : parameter.Value.ToString()) + ",");
                }
                else if (intDataType < 160 || intDataType == (int)DataType.Date)
                {//日期时间类型，date包含在时间时间类型中
                    builderForSp.AppendLine("        " + parameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                }
                else if (intDataType < 170)
                {//二进制
                    builderForSp.AppendLine("        " + parameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                }
                else if (intDataType < 180)
                {//字符型
                    builderForSp.AppendLine("        " + parameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "'" + parameter.Value.ToString() + "'") + ",");
                }
                else
                {//其它类型
                    builderForSp.AppendLine("        " + parameterName + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                }
            }

            // The script ends by selecting the captured return code under the column name 'Return
            // Value'.
            builderForSp.Append("SELECT  'Return Value' = @return_value");

            // The log lines come first, then the whole EXEC script.
            builder.Append(builderForSp);
            return builder.ToString();
        }

        /// <summary>
        /// 转换为命令参数集
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="parameters">参数集</param>
        /// <param name="sql">需要替换的sql文本</param>
        /// <returns>返回转换后的参数集</returns>
        /// <remarks>根据commandType和sql文本进行SqlParameter进行识别处理</remarks>
        public static SqlParameter[] ToSqlParameters(CommandType commandType, CDAParameter[] parameters, ref string sql)
        {
            // Returns null, not an empty array, when there is nothing to convert, and the
            // SqlHelper calls receive that null.
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }
            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            foreach (var parameter in parameters)
            {
                // Parameters without a name are dropped silently and never converted.
                if (string.IsNullOrEmpty(parameter.ParameterName)) continue;

                // For text commands, SetParameterName gets sql by ref and a false result drops the
                // parameter. For other command types the overload without sql is called, its
                // result is ignored, and the parameter is always kept.
                if (commandType == CommandType.Text)
                {
                    if (!SetParameterName(parameter, SQLServer.Parameter_Prefix, ref sql)) continue;
                }
                else
                {
                    SetParameterName(parameter, SQLServer.Parameter_Prefix);
                }

                // Conversion comes after the naming step. ToSqlParameter takes the SqlParameter
                // name from DbParameterName.
                sqlParameters.Add(ToSqlParameter(parameter));
            }
            // If every parameter was skipped, null is returned just as for empty input.
            return sqlParameters.Count == 0 ? null : sqlParameters.ToArray();
        }

        /// <summary>
        /// 转换为命令参数
        /// </summary>
        /// <param name="parameter">参数值</param>
        /// <returns>返回转换后的参数</returns>
        public static SqlParameter ToSqlParameter(CDAParameter parameter)
        {
            // A parameter that was already converted returns its cached SqlParameter. Values set
            // on the CDAParameter after the first conversion are not copied again.
            SqlParameter sqlParameter = parameter.DbParameter as SqlParameter;
            if (sqlParameter != null)
            {
                return sqlParameter;
            }

            sqlParameter = new SqlParameter();
            sqlParameter.ParameterName = parameter.DbParameterName;
            // For DataType.None, SqlDbType is left unset, so SqlParameter infers it from Value
            // when Value is assigned below. This is why ToDBType is never called with None here.
            if (parameter.DataType != DataType.None)
            {
                sqlParameter.SqlDbType = ToDBType(parameter.DataType);
            }
            sqlParameter.Value = parameter.Value;
            // Size and Direction are copied as given. A Size of 0 lets SqlClient take the size
            // from the value for variable-length types.
            sqlParameter.Size = parameter.Size;
            sqlParameter.Direction = parameter.Direction;

            // The new SqlParameter is cached on the CDAParameter. Both the reuse check above and
            // the DbParameter null checks in the log formatters depend on it.
            parameter.DbParameter = sqlParameter;
            // Read after Value is assigned, so an inferred type is what gets recorded. For None,
            // DataType is then back-filled: a string value infers NVarChar and records
            // DataType.NVarChar.
            parameter.DbDataType = sqlParameter.SqlDbType;
            if (parameter.DataType == DataType.None)
            {
                parameter.DataType = ToDataType(sqlParameter.SqlDbType);
            }

            return sqlParameter;
        }

        /// <summary>
        /// 转换为数据库类型
        /// </summary>
        /// <param name="dataType">CDA数据类型</param>
        /// <returns>返回SQLServer Db类型</returns>
        public static SqlDbType ToDBType(DataType dataType)
        {
            // Maps each listed DataType to one SqlDbType. Any other value throws
            // NotSupportedException, which escapes ToSqlParameters before the execute try blocks.
            switch (dataType)
            {
                case DataType.None:
                    {
                        // None becomes -1 cast to SqlDbType, a value outside its named members.
                        // ToDataType maps it back to VarChar through its default branch.
                        return (SqlDbType)(-1);
                    }
                case DataType.Boolean:
                    {
                        return SqlDbType.Bit;
                    }
                case DataType.Int8:
                    {
                        return SqlDbType.TinyInt;
                    }
                case DataType.Int16:
                    {
                        return SqlDbType.SmallInt;
                    }
                case DataType.Int32:
                    {
                        return SqlDbType.Int;
                    }
                case DataType.Int64:
                    {
                        return SqlDbType.BigInt;
                    }
                case DataType.Decimal:
                    {
                        return SqlDbType.Decimal;
                    }
                case DataType.Money:
                    {
                        return SqlDbType.Money;
                    }
                // Float maps to Real and Double maps to Float, because SQL Server's real is single
                // precision and its float is double precision.
                case DataType.Float:
                    {
                        return SqlDbType.Real;
                    }
                case DataType.Double:
                    {
                        return SqlDbType.Float;
                    }
                case DataType.Char:
                    {
                        return SqlDbType.Char;
                    }
                case DataType.NChar:
                    {
                        return SqlDbType.NChar;
                    }
                case DataType.VarChar:
                    {
                        return SqlDbType.VarChar;
                    }
                case DataType.NVarChar:
                    {
                        return SqlDbType.NVarChar;
                    }
                case DataType.Text:
                    {
                        return SqlDbType.Text;
                    }
                case DataType.NText:
                    {
                        return SqlDbType.NText;
                    }
                // Binary maps to variable-length VarBinary, not to fixed-length Binary.
                case DataType.Binary:
                    {
                        return SqlDbType.VarBinary;
                    }
                case DataType.Image:
                    {
                        return SqlDbType.Image;
                    }
                case DataType.DateTime:
                    {
                        return SqlDbType.DateTime;
                    }
                case DataType.Date:
                    {
                        return SqlDbType.Date;
                    }
                case DataType.Time:
                    {
                        return SqlDbType.Time;
                    }
                // TimeStamp maps to DateTime2, a date-and-time type, not to SQL Server's
                // rowversion type.
                case DataType.TimeStamp:
                    {
                        return SqlDbType.DateTime2;
                    }
                case DataType.GUID:
                    {
                        return SqlDbType.UniqueIdentifier;
                    }
                case DataType.Xml:
                    {
                        return SqlDbType.Xml;
                    }

                default:
                    {
                        throw new NotSupportedException("SqlDbType not support " + dataType.ToString());
                    }
            }

        }

        /// <summary>
        /// 转换为CDA数据类型
        /// </summary>
        /// <param name="dbType">SQLServer Db类型</param>
        /// <returns>返回CDA数据类型</returns>
        public static DataType ToDataType(SqlDbType dbType)
        {
            // The inverse of ToDBType, except that Image comes back as Binary, so Image does not
            // round-trip. Unlisted SqlDbType values, including the -1 from ToDBType(None), fall to
            // VarChar instead of throwing.
            switch (dbType)
            {
                case SqlDbType.Bit:
                    {
                        return DataType.Boolean;
                    }
                case SqlDbType.TinyInt:
                    {
                        return DataType.Int8;
                    }
                case SqlDbType.SmallInt:
                    {
                        return DataType.Int16;
                    }
                case SqlDbType.Int:
                    {
                        return DataType.Int32;
                    }
                case SqlDbType.BigInt:
                    {
                        return DataType.Int64;
                    }
                case SqlDbType.Decimal:
                    {
                        return DataType.Decimal;
                    }
                case SqlDbType.Money:
                    {
                        return DataType.Money;
                    }
                case SqlDbType.Float:
                    {
                        // Mirrors ToDBType: SqlDbType.Float (double precision) becomes Double and
                        // Real becomes Float.
                        return DataType.Double;
                    }
                case SqlDbType.Real:
                    {
                        return DataType.Float;
                    }
                case SqlDbType.Char:
                    {
                        return DataType.Char;
                    }
                case SqlDbType.NChar:
                    {
                        return DataType.NChar;
                    }
                case SqlDbType.VarChar:
                    {
                        return DataType.VarChar;
                    }
                case SqlDbType.NVarChar:
                    {
                        return DataType.NVarChar;
                    }
                case SqlDbType.Text:
                    {
                        return DataType.Text;
                    }
                case SqlDbType.NText:
                    {
                        return DataType.NText;
                    }
                case SqlDbType.VarBinary:
                    {
                        return DataType.Binary;
                    }
                case SqlDbType.Image:
                    {
                        return DataType.Binary;
                    }
                case SqlDbType.DateTime:
                    {
                        return DataType.DateTime;
                    }
                case SqlDbType.Date:
                    {
                        return DataType.Date;
                    }
                case SqlDbType.Time:
                    {
                        return DataType.Time;
                    }
                case SqlDbType.DateTime2:
                    {
                        return DataType.TimeStamp;
                    }
                case SqlDbType.UniqueIdentifier:
                    {
                        return DataType.GUID;
                    }
                case SqlDbType.Xml:
                    {
                        return DataType.Xml;
                    }

                default:
                    {
                        // The default VarChar covers types with no listed mapping, such as Variant
                        // or Structured, so this method never throws.
                        return DataType.VarChar;
                    }
            }

        }
    }
}
