/*
 * Runs SQL against an SQLite database on top of the shared DataAccess base and builds readable log
 * text for each command. Every Execute method follows the same path: open the connection, turn
 * CDAParameter values into SQLiteParameter objects while the SQL text is passed by reference for
 * renaming, then run through SQLiteHelper on either the bare connection or the current
 * transaction. Errors come back wrapped in CDASQLException or CDANonSQLException, with the command
 * text and its parameter values written in. The class also builds LIMIT/OFFSET paging SQL, reads
 * the last inserted rowid and changes the database password. ConnectionFormatString and Version
 * are static, so every instance shares them.
 */
using System;

using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;

using Curtain.DataAccess.SqlHelpers;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 访问 SQLite 数据库
    /// </summary>
    public class SQLite : DataAccess, IDataAccess
    {
        /// <summary>
        /// 默认的链接格式字符串
        /// </summary>
        /// <value>The connection format string.</value>
        public const string DefaultConnectionFormatString = @"Data Source={0};Version=3;Password={1};";

        /// <summary>
        /// 参数前坠
        /// </summary>
        public const char Parameter_Prefix = '@';

        /// <summary>
        /// 连接字符串格式
        /// </summary>
        private static string _connectionFormatString;
        /// <summary>
        /// 连接字符串格式
        /// </summary>
        public static string ConnectionFormatString
        {
            get
            {
                // Falls back to the default whenever no custom value has been stored.
                return _connectionFormatString == null ? DefaultConnectionFormatString : _connectionFormatString;
            }
            set
            {
                // Assigning null restores DefaultConnectionFormatString through the getter.
                // Instances built earlier keep the connection string they already hold.
                _connectionFormatString = value;
            }
        }

        /// <summary>
        /// 当前数据库链接 Connection
        /// </summary>
        /// <value>The sq lite connection.</value>
        public SQLiteConnection SQLiteConnection
        {
            get
            {
                // The as-cast gives null when the base Connection is not an SQLiteConnection or
                // has not been created yet.
                return Connection as SQLiteConnection;
            }
        }

        /// <summary>
        /// 当前数据库链接 Transaction
        /// </summary>
        /// <value>The sq lite transaction.</value>
        public SQLiteTransaction SQLiteTransaction
        {
            get
            {
                // Null here means no transaction is open. Every Execute method tests this to
                // choose between the connection overload and the transaction overload of
                // SQLiteHelper.
                return Transaction as SQLiteTransaction;
            }
        }

        /// <summary>
        /// SQLite 数据库版本
        /// </summary>
        /// <value>The version.</value>
        public static SQLiteVersion Version { get; set; }

        /// <summary>
        /// 初始化 <see cref="T:Curtain.DataAccess.SQLite"/> class.
        /// </summary>
        public SQLite() { }

        /// <summary>
        /// 初始化 <see cref="T:Curtain.DataAccess.SQLite"/> class.
        /// </summary>
        /// <param name="connectionString">数据库连接字符串.</param>
        public SQLite(string connectionString) : base(connectionString)
        { }

        /// <summary>
        /// 初始化 <see cref="T:Curtain.DataAccess.SQLite"/> class.
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="password">password</param>
        public SQLite(string source, string password)
        {
            // An empty source throws ArgumentNullException as well, not only a null one.
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source");
            }
            // With no password, the password clause is cut from the format first. With the default
            // format, source "app.db" gives "Data Source=app.db;Version=3;".
            if (string.IsNullOrEmpty(password))
            {
                ConnectionString = string.Format(ConnectionFormatString.Replace("Password={1};", ""), source);
            }
            else
            {
                // With the default format, source "app.db" and password "pw" give "Data
                // Source=app.db;Version=3;Password=pw;".
                ConnectionString = string.Format(ConnectionFormatString, source, password);
            }
        }

        /// <summary>
        /// 初始化 DataBase
        /// </summary>
        protected override void InitDataBase()
        {
            // Overrides the base hook that sets the database kind and the parameter prefix, which
            // here is '@'.
            DataBaseType = DataBaseType.SQLite;
            ParameterPrefix = Parameter_Prefix;
        }

        /// <summary>
        /// 取得新的链接
        /// </summary>
        /// <returns>The new connection.</returns>
        protected override DbConnection GetNewConnection()
        {
            // Returns a new, unopened connection built from the current ConnectionString. Opening
            // it is left to the base class's Open.
            return new SQLiteConnection(ConnectionString);
        }

        #region 执行相关

        #region ExecuteNonQuery

        /// <summary>
        /// 执行 SQL 脚本
        /// </summary>
        /// <returns>The non query.</returns>
        /// <param name="commandText">Command text.</param>
        /// <param name="commandType">Command type.</param>
        /// <param name="parameters">Parameters.</param>
        public override int ExecuteNonQuery(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Open and parameter conversion run before the try block. Their exceptions, such as
            // the NotSupportedException from ToDBType, therefore reach the caller without the CDA
            // wrapper.
            Open(false);
            string sql = commandText;
            // sql starts as a copy of commandText and may be rewritten through the ref argument.
            // Both versions are kept so the log can show the executed text and the original text
            // with values filled in.
            SQLiteParameter[] SQLiteParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                int rowsAffected = -1;
                // When a transaction is open, the command must be enlisted in it. Otherwise it
                // would run outside the transaction that the caller expects to commit or roll
                // back.
                if (SQLiteTransaction == null)
                {
                    rowsAffected = SQLiteHelper.ExecuteNonQuery(SQLiteConnection,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                else
                {
                    rowsAffected = SQLiteHelper.ExecuteNonQuery(SQLiteTransaction,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                // The debug line is written only after success. On failure the same text goes into
                // the exception message instead. The ?? "" keeps a null result from reaching the
                // writer.
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                return rowsAffected;
            }
            catch (SQLiteException sqlex)
            {
                // SQLiteException is caught before the general Exception, so provider errors
                // become CDASQLException. Anything else becomes CDANonSQLException. Both carry the
                // original as the inner exception.
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("SQLiteException 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(strBuilder.ToString(), sqlex);
            }
            catch (Exception ex)
            {
                // Catches non-provider failures raised inside the try, including errors from the
                // log-text building itself.
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("Exception 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(strBuilder.ToString(), ex);
            }
        }

        #endregion

        #region ExecuteDataset

        /// <summary>
        /// 执行 SQL 脚本
        /// </summary>
        /// <returns>The dataset.</returns>
        /// <param name="commandText">Command text.</param>
        /// <param name="commandType">Command type.</param>
        /// <param name="tableNames">Table names.</param>
        /// <param name="parameters">Parameters.</param>
        public override DataSet ExecuteDataset(string commandText, CommandType commandType, string[] tableNames, params CDAParameter[] parameters)
        {
            // Uses the same open, convert, run and wrap sequence as ExecuteNonQuery. The only
            // difference is that the result is a DataSet whose tables may be renamed.
            Open(false);
            string sql = commandText;
            SQLiteParameter[] SQLiteParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                DataSet ds = null;
                if (SQLiteTransaction == null)
                {
                    ds = SQLiteHelper.ExecuteDataset(SQLiteConnection,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                else
                {
                    ds = SQLiteHelper.ExecuteDataset(SQLiteTransaction,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                // A null or empty tableNames leaves the names that SQLiteHelper assigned.
                if (tableNames != null && tableNames.Length > 0)
                {
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Names are matched to tables by position, up to the shorter count. For
                        // example, with 3 tables and names {"a", null}, only table 0 becomes "a".
                        // Table 1 is skipped because its name is null, and table 2 is untouched.
                        int len = Math.Min(ds.Tables.Count, tableNames.Length);
                        for (int i = 0; i < len; i++)
                        {
                            string tableName = tableNames[i];
                            // A null or empty name at a given position keeps that table's existing
                            // name, so callers can rename only some of the tables.
                            if (!string.IsNullOrEmpty(tableName))
                            {
                                ds.Tables[i].TableName = tableNames[i];
                            }
                        }
                    }
                }
                return ds;
            }
            catch (SQLiteException sqlex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("SQLiteException 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(strBuilder.ToString(), sqlex);
            }
            catch (Exception ex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("Exception 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(strBuilder.ToString(), ex);
            }
        }

        #endregion

        #region ExecuteDatatable

        /// <summary>
        /// 执行 SQL 脚本
        /// </summary>
        /// <returns>The dataset.</returns>
        /// <param name="commandText">Command text.</param>
        /// <param name="commandType">Command type.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="parameters">Parameters.</param>
        public override DataTable ExecuteDatatable(string commandText, CommandType commandType, string tableName, params CDAParameter[] parameters)
        {
            Open(false);
            string sql = commandText;
            SQLiteParameter[] SQLiteParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                // Same sequence as ExecuteDataset, with a single table.
                DataTable dt = null;
                if (SQLiteTransaction == null)
                {
                    dt = SQLiteHelper.ExecuteDatatable(SQLiteConnection,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                else
                {
                    dt = SQLiteHelper.ExecuteDatatable(SQLiteTransaction,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                // The table is renamed only when a non-empty name is given and a table actually
                // came back.
                if (!string.IsNullOrEmpty(tableName))
                {
                    if (dt != null)
                    {
                        dt.TableName = tableName;
                    }
                }
                return dt;
            }
            catch (SQLiteException sqlex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("SQLiteException 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(strBuilder.ToString(), sqlex);
            }
            catch (Exception ex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("Exception 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(strBuilder.ToString(), ex);
            }
        }

        #endregion

        #region ExecuteReader

        /// <summary>
        /// 执行 SQL 脚本
        /// </summary>
        /// <returns>The dataset.</returns>
        /// <param name="commandText">Command text.</param>
        /// <param name="commandType">Command type.</param>
        /// <param name="parameters">Parameters.</param>
        public override DbDataReader ExecuteReader(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // The reader is handed to the caller, who owns it. The try block only covers creating
            // it, so errors during later reads are not wrapped here.
            Open(false);
            string sql = commandText;
            SQLiteParameter[] SQLiteParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                // Like the other Execute methods, the reader runs inside the current transaction
                // when one is open.
                SQLiteDataReader reader = null;
                if (SQLiteTransaction == null)
                {
                    reader = SQLiteHelper.ExecuteReader(SQLiteConnection,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                else
                {
                    reader = SQLiteHelper.ExecuteReader(SQLiteTransaction,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                return reader;
            }
            catch (SQLiteException sqlex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("SQLiteException 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(strBuilder.ToString(), sqlex);
            }
            catch (Exception ex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("Exception 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(strBuilder.ToString(), ex);
            }
        }

        #endregion

        #region ExecuteScalar

        /// <summary>
        /// 执行 SQL 脚本
        /// </summary>
        /// <returns>The scalar.</returns>
        /// <param name="commandText">Command text.</param>
        /// <param name="commandType">Command type.</param>
        /// <param name="parameters">Parameters.</param>
        public override object ExecuteScalar(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Same sequence as the other Execute methods. The single value from SQLiteHelper is
            // returned unchanged.
            Open(false);
            string sql = commandText;
            SQLiteParameter[] SQLiteParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                object obj = null;
                if (SQLiteTransaction == null)
                {
                    obj = SQLiteHelper.ExecuteScalar(SQLiteConnection,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                else
                {
                    obj = SQLiteHelper.ExecuteScalar(SQLiteTransaction,
                        CommandTimeout,
                        commandType,
                        sql,
                        SQLiteParameters
                        );
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                return obj;
            }
            catch (SQLiteException sqlex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("SQLiteException 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(strBuilder.ToString(), sqlex);
            }
            catch (Exception ex)
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("Exception 对应的脚本为：");
                strBuilder.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(strBuilder.ToString(), ex);
            }
        }

        #endregion

        #endregion

        #region SQL 语句


        /// <summary>
        /// 取得分页的 Sql 语句
        /// </summary>
        /// <returns>The select page begin sql.</returns>
        /// <param name="begin">Begin.</param>
        /// <param name="size">Size.</param>
        /// <param name="select">Select.</param>
        /// <param name="from">From.</param>
        /// <param name="where">Where.</param>
        /// <param name="orderby">Orderby.</param>
        public override string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby)
        {
            // Adds SQLite's built-in rowid as a column named rowno in front of the caller's select
            // list. Every fragment is inserted exactly as given.
            string sql = "select rowid as rowno, " + select + " from " + from;

            // A null or whitespace-only where or orderby leaves out its clause entirely rather
            // than producing an empty "where".
            if (!string.IsNullOrWhiteSpace(where))
            {
                sql += " where " + where;
            }

            if (!string.IsNullOrWhiteSpace(orderby))
            {
                sql += " order by " + orderby;
            }

            // The assembled query is passed to the overload below, which adds the paging clause.
            return GetSelectPageBeginSql(begin, size, sql);
        }

        /// <summary>
        /// 取得分页的 Sql 语句
        /// </summary>
        /// <returns>The select page begin sql.</returns>
        /// <param name="begin">Begin.</param>
        /// <param name="size">Size.</param>
        /// <param name="sql">Sql.</param>
        public override string GetSelectPageBeginSql(int begin, int size, string sql)
        {
            // begin is the number of rows to skip and size is the number of rows to return. For
            // example, begin 20, size 10 and "select * from t" give "select * from t limit 10
            // offset 20", which is rows 21 to 30.
            return $"{sql} limit {size} offset {begin}";
        }

        /// <summary>
        /// 取得插入最后一行 sql
        /// </summary>
        /// <returns>The last insert ID.</returns>
        public override object GetLastInsertID()
        {
            // SQLite's last_insert_rowid() reports the rowid of the most recent insert on the same
            // database connection. The call must therefore run on the connection that did the
            // insert.
            return ExecuteScalar("select last_insert_rowid()");
        }

        #endregion

        #region Sql 操作 函数

        /// <summary>
        /// 将Parameters值替换进入Command,返回带参数的脚本
        /// </summary>
        /// <returns>The command text with parameters.</returns>
        /// <param name="commandType">Command type.</param>
        /// <param name="commandText">Command text.</param>
        /// <param name="sql">Sql.</param>
        /// <param name="parameters">Parameters.</param>
        public static string GetCommandTextWithParameters(CommandType commandType, string commandText, string sql, params CDAParameter[] parameters)
        {
            // Picks the log format by command type. This is called after a successful run and in
            // both catch blocks.
            switch (commandType)
            {
                case CommandType.Text:
                    return GetSqlTextWithParameters(commandText, sql, parameters);
                case CommandType.StoredProcedure:
                    return GetStoredProcedureWithParameters(commandText, parameters);
                default:
                    // Any other command type is logged as the original text with no parameter
                    // values.
                    return commandText;
            }
        }

        /// <summary>
        /// 获取执行带参数的 Sql 脚本 Text
        /// </summary>
        /// <returns>The sql text with parameters.</returns>
        /// <param name="commandText">Command text.</param>
        /// <param name="sql">Sql.</param>
        /// <param name="parameters">Parameters.</param>
        public static string GetSqlTextWithParameters(string commandText, string sql, params CDAParameter[] parameters)
        {
            // With no parameters, the possibly rewritten sql is returned alone, with no values
            // section.
            if (parameters == null || parameters.Length == 0)
            {
                return sql;
            }

            StringBuilder strBuilder = new StringBuilder();

            // The output is built in order: first the executed sql, then one log line per
            // parameter, then commandText with every parameter name replaced by a literal value.
            strBuilder.AppendLine(sql);

            foreach (CDAParameter parameter in parameters)
            {
                strBuilder.AppendLine(parameter.ToLogString());
                // Only parameters that already hold a DbParameter get a literal substituted.
                // ToSqlParameter attaches one, so parameters that were skipped during conversion
                // appear only in the log lines.
                if (parameter.DbParameter != null)
                {
                    // The name searched for in commandText depends on ParameterType: the CDA-style
                    // name for CDA parameters, the provider name for Db parameters, and otherwise
                    // ParameterName.
                    string name = parameter.ParameterName;
                    if (parameter.ParameterType == SQLParameterType.CDA)
                    {
                        name = parameter.CDAParameterName;
                    }
                    else if (parameter.ParameterType == SQLParameterType.Db)
                    {
                        name = parameter.DbParameterName;
                    }

                    // The numeric value of DataType decides how a value is written. Below 140 it
                    // is written bare. From 140 up to 160, and for GUID, it is written as N'...'.
                    // Up to 170 it is also N'...'. Up to 180 it is written as '...'. Anything
                    // higher is written as N'...'.
                    int dataType = (int)parameter.DataType;
                    if (dataType < 140)
                    {
                        // A null or DBNull value is written as NULL in every branch. Otherwise the
                        // value's ToString() is placed as is, so a value of 5 replaces the name
                        // with 5.
                        commandText = commandText.Replace(name, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : parameter.Value.ToString());
                    }
                    else if (dataType < 160 || dataType == (int)DataType.GUID)
                    {
                        // The value is wrapped in N'...'. For example, the text abc becomes
                        // N'abc'. Quotes inside the value are not doubled.
                        commandText = commandText.Replace(name, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                    }
                    else if (dataType < 170)
                    {
                        commandText = commandText.Replace(name, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                    }
                    else if (dataType < 180)
                    {
                        // This range gets plain single quotes with no N prefix.
                        commandText = commandText.Replace(name, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "'" + parameter.Value.ToString() + "'");
                    }
                    else
                    {
                        commandText = commandText.Replace(name, (parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                    }
                }
            }

            // commandText is a local copy, so the replacements affect only this log text and never
            // the SQL that was run.
            strBuilder.Append(commandText);

            return strBuilder.ToString();
        }

        /// <summary>
        /// 获取执行带参数的 Sql 脚本 StoredProcedure
        /// </summary>
        /// <returns>The stored procedure with parameters.</returns>
        /// <param name="spName">Sp name.</param>
        /// <param name="parameters">Parameters.</param>
        public static string GetStoredProcedureWithParameters(string spName, params CDAParameter[] parameters)
        {
            // With no parameters, only the procedure name is logged.
            if (parameters == null || parameters.Length == 0)
            {
                return spName;
            }

            StringBuilder strBuilder = new StringBuilder();

            strBuilder.AppendLine(spName);

            StringBuilder strBuilderText = new StringBuilder();
            // The values section is written as a DECLARE/EXEC script that names the procedure in
            // square brackets. It is appended after the per-parameter log lines.
            strBuilderText.AppendLine("DECLARE @return_value int");
            strBuilderText.AppendLine("EXEC    @return_value = [" + spName + "]");

            foreach (CDAParameter parameter in parameters)
            {
                strBuilder.AppendLine(parameter.ToLogString());
                if (parameter.DbParameter != null)
                {
                    // Unlike the text form, this always uses the provider parameter name, whatever
                    // the ParameterType is.
                    string name = parameter.DbParameterName;

                    int dataType = (int)parameter.DataType;
                    if (dataType < 140)
                    {
                        // Each parameter becomes an indented "name = value," line, quoted by the
                        // same DataType ranges as GetSqlTextWithParameters. For example, a
                        // bare-range parameter @x with value 5 gives "        @x = 5,".
                        strBuilderText.AppendLine("        " + name + " = " + ((parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : parameter.Value.ToString()) + ",");
                    }
                    else if (dataType < 160 || dataType == (int)DataType.GUID)
                    {
                        strBuilderText.AppendLine("        " + name + " = " + ((parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                    }
                    else if (dataType < 170)
                    {
                        strBuilderText.AppendLine("        " + name + " = " + ((parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                    }
                    else if (dataType < 180)
                    {
                        strBuilderText.AppendLine("        " + name + " = " + ((parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "'" + parameter.Value.ToString() + "'") + ",");
                    }
                    else
                    {
                        strBuilderText.AppendLine("        " + name + " = " + ((parameter.Value == null || parameter.Value == DBNull.Value) ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                    }
                }
            }

            // The script ends with a select of the captured return value.
            strBuilderText.Append("SELECT  'Return Value' = @return_value");

            strBuilder.Append(strBuilderText);

            return strBuilder.ToString();
        }

        #endregion

        #region 转换参数

        /// <summary>
        /// 将内部参数类型转换为 SQLiteParameter
        /// </summary>
        /// <param name="commandType">Command type.</param>
        /// <param name="parameters">Parameters.</param>
        public static SQLiteParameter[] ToSqlParameters(CommandType commandType, CDAParameter[] parameters, ref string sql)
        {
            // Returns null rather than an empty array when there is nothing to convert.
            // SQLiteHelper receives that null as its parameter list.
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }
            else
            {
                List<SQLiteParameter> SQLiteParameterList = new List<SQLiteParameter>();
                foreach (CDAParameter parameter in parameters)
                {
                    // Parameters with a null or empty ParameterName are dropped silently and never
                    // sent to SQLite.
                    if (!string.IsNullOrEmpty(parameter.ParameterName))
                    {
                        // For text commands, SetParameterName may rewrite sql through ref. The
                        // parameter is kept only when that call returns true.
                        if (commandType == CommandType.Text)
                        {
                            if (SetParameterName(parameter, Parameter_Prefix, ref sql))
                            {
                                SQLiteParameterList.Add(ToSqlParameter(parameter));
                            }
                        }
                        else
                        {
                            // For stored procedures and other types, the name is set without
                            // touching sql, and the parameter is always added.
                            SetParameterName(parameter, Parameter_Prefix);
                            SQLiteParameterList.Add(ToSqlParameter(parameter));
                        }
                    }
                }

                // Also returns null when every parameter was skipped, so callers see the same
                // result as for an empty input.
                return (SQLiteParameterList.Count == 0) ? null : SQLiteParameterList.ToArray();
            }
        }

        #endregion

        #region 转换类型

        /// <summary>
        /// 转换为 SqlParemeter
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public static SQLiteParameter ToSqlParameter(CDAParameter parameter)
        {
            // A parameter that already holds a SQLiteParameter is returned as is. Its value, size
            // and direction stay as they were when it was first built, and repeated calls give the
            // same object.
            if (parameter.DbParameter is SQLiteParameter)
            {
                return parameter.DbParameter as SQLiteParameter;
            }
            else
            {
                // Uses the provider-side name, which the earlier SetParameterName call is expected
                // to have set.
                SQLiteParameter dbParameter = new SQLiteParameter()
                {
                    ParameterName = parameter.DbParameterName
                };

                // DbType is set only for a known DataType. With None, the provider's own DbType is
                // left in place after the value is assigned.
                if (parameter.DataType != DataType.None)
                {
                    dbParameter.DbType = ToDBType(parameter.DataType);
                }
                // Value, Size and Direction are copied once here. Later changes to the
                // CDAParameter do not reach this object because of the reuse check above.
                dbParameter.Value = parameter.Value;
                dbParameter.Size = parameter.Size;
                dbParameter.Direction = parameter.Direction;


                // Stores the new provider parameter and its DbType back on the CDAParameter.
                // GetSqlTextWithParameters depends on DbParameter being set before it substitutes
                // a value.
                parameter.DbParameter = dbParameter;
                parameter.DbDataType = dbParameter.DbType;
                // A None DataType is filled in from the DbType the provider reports. The log
                // formatting then has a DataType to sort the value by.
                if (parameter.DataType == DataType.None)
                {
                    parameter.DataType = ToDataType(dbParameter.DbType);
                }

                return dbParameter;
            }
        }

        /// <summary>
        /// 转换为 DbType
        /// </summary>
        /// <returns>The DB type.</returns>
        /// <param name="dataType">Data type.</param>
        public static System.Data.DbType ToDBType(DataType dataType)
        {
            // Maps the library's DataType to the closest System.Data.DbType. Several types share a
            // target, so the mapping cannot always be reversed. For example, Text maps to
            // AnsiString, and ToDataType turns that back into VarChar.
            switch (dataType)
            {
                // Returns an out-of-range DbType of -1 instead of throwing. ToSqlParameter never
                // takes this path because it skips None.
                case DataType.None:
                    return (System.Data.DbType)(-1);
                case DataType.Boolean:
                    return System.Data.DbType.Boolean;
                case DataType.Int8:
                    return System.Data.DbType.SByte;
                case DataType.Int16:
                    return System.Data.DbType.Int16;
                case DataType.Int32:
                    return System.Data.DbType.Int32;
                case DataType.Int64:
                    return System.Data.DbType.Int64;
                case DataType.Decimal:
                    return System.Data.DbType.Decimal;
                case DataType.Money:
                    return System.Data.DbType.Currency;
                case DataType.Float:
                    return System.Data.DbType.Single;
                case DataType.Double:
                    return System.Data.DbType.Double;
                case DataType.Char:
                    return System.Data.DbType.AnsiStringFixedLength;
                case DataType.NChar:
                    return System.Data.DbType.StringFixedLength;
                case DataType.VarChar:
                    return System.Data.DbType.AnsiString;
                case DataType.NVarChar:
                    return System.Data.DbType.String;
                // Text and NText map to the same DbTypes as VarChar and NVarChar.
                case DataType.Text:
                    return System.Data.DbType.AnsiString;
                case DataType.NText:
                    return System.Data.DbType.String;
                case DataType.Binary:
                    return System.Data.DbType.Binary;
                case DataType.DateTime:
                    return System.Data.DbType.DateTime;
                case DataType.Date:
                    return System.Data.DbType.Date;
                case DataType.Time:
                    return System.Data.DbType.Time;
                case DataType.TimeStamp:
                    return System.Data.DbType.DateTime2;
                case DataType.GUID:
                    return System.Data.DbType.Guid;
                case DataType.Xml:
                    return System.Data.DbType.Xml;
                case DataType.Image:
                    // Image and every DataType not listed above throw NotSupportedException. This
                    // happens inside ToSqlParameters, before the Execute methods' try blocks.
                    throw new NotSupportedException("SQLiteDbType not support " + dataType.ToString());
                default:
                    throw new NotSupportedException("SQLiteDbType not support " + dataType.ToString());
            }
        }

        /// <summary>
        /// 转换为 DataType
        /// </summary>
        /// <returns>The data type.</returns>
        /// <param name="dbType">Property type.</param>
        public static DataType ToDataType(System.Data.DbType dbType)
        {
            // Reverses ToDBType for the DbTypes it produces. Each DataType returned here maps back
            // to the same DbType.
            switch (dbType)
            {
                case System.Data.DbType.Boolean:
                    return DataType.Boolean;
                case System.Data.DbType.SByte:
                    return DataType.Int8;
                case System.Data.DbType.Int16:
                    return DataType.Int16;
                case System.Data.DbType.Int32:
                    return DataType.Int32;
                case System.Data.DbType.Int64:
                    return DataType.Int64;
                case System.Data.DbType.Decimal:
                    return DataType.Decimal;
                case System.Data.DbType.Currency:
                    return DataType.Money;
                case System.Data.DbType.Single:
                    return DataType.Float;
                case System.Data.DbType.Double:
                    return DataType.Double;
                case System.Data.DbType.AnsiStringFixedLength:
                    return DataType.Char;
                case System.Data.DbType.StringFixedLength:
                    return DataType.NChar;
                case System.Data.DbType.AnsiString:
                    return DataType.VarChar;
                case System.Data.DbType.String:
                    return DataType.NVarChar;
                case System.Data.DbType.Binary:
                    return DataType.Binary;
                case System.Data.DbType.DateTime:
                    return DataType.DateTime;
                case System.Data.DbType.Date:
                    return DataType.Date;
                case System.Data.DbType.Time:
                    return DataType.Time;
                case System.Data.DbType.DateTime2:
                    return DataType.TimeStamp;
                case System.Data.DbType.Guid:
                    return DataType.GUID;
                case System.Data.DbType.Xml:
                    return DataType.Xml;
                default:
                    // Any unlisted DbType falls back to VarChar. For example, DbType.UInt32
                    // becomes VarChar, which affects only how GetSqlTextWithParameters quotes the
                    // value.
                    return DataType.VarChar;
            }
        }

        #endregion

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="newPassword">New password.</param>
        public void ChangePassword(string newPassword)
        {
            // The connection is opened first because SQLiteConnection.ChangePassword acts on an
            // open database. The new password is applied to the file behind the current
            // ConnectionString.
            Open(false);
            SQLiteConnection.ChangePassword(newPassword);
        }
    }

}
