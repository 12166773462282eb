/*
 * Adapts the shared DataAccess base to PostgreSQL through Npgsql. Every Execute* method follows
 * the same path. It opens the connection, then rewrites the SQL and converts CDAParameter values
 * into NpgsqlParameter objects with ToSqlParameters. It runs the command on the current
 * transaction when there is one and on the bare connection otherwise. It then logs the command
 * with its parameter values inlined. Any failure is wrapped in CDASQLException or
 * CDANonSQLException, with the same rendered script in the message. Static helpers map between the
 * library's DataType enum and NpgsqlDbType and turn parameters into SQL literal text for logs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Npgsql;
using NpgsqlTypes;

namespace Curtain.DataAccess
{
    public class PostgreSQL : DataAccess, IDataAccess, IDataAccessBase, IDisposable
    {
        #region 构造函数
        /// <summary>
        /// Placeholders are positional: {0} server, {1} port, {2} database, {3} user id, {4}
        /// password, in the order the five-argument constructor passes them.
        /// </summary>
        public const string DefaultConnectionFormatString = @"Host={0};Port={1};Database={2};Username={3};Password={4}";
        private static string _connectionFormatString = null;
        /// <summary>
        /// Static, so a custom format set here applies to every PostgreSQL instance built
        /// afterwards with the five-argument constructor.
        /// </summary>
        public static string ConnectionFormatString
        {
            get
            {
                // Assigning null restores the default format, because the getter falls back
                // whenever the backing field is null.
                if (_connectionFormatString == null)
                    return DefaultConnectionFormatString;
                else
                    return _connectionFormatString;
            }
            set
            {
                _connectionFormatString = value;
            }
        }
        public PostgreSQL()
            : base()
        {

        }
        public PostgreSQL(string connectionString)
            : base(connectionString)
        {

        }
        /// <summary>
        /// Builds the connection string from separate parts instead of taking it whole. Each part
        /// is required, and an empty string is rejected exactly like null, each with
        /// ArgumentNullException naming the part.
        /// </summary>
        public PostgreSQL(string server, string port, string database, string userid, string password)
            : this()
        {
            if (server == null || server.Length == 0)
                throw new ArgumentNullException("server");
            if (port == null || port.Length == 0)
                throw new ArgumentNullException("port");
            if (database == null || database.Length == 0)
                throw new ArgumentNullException("database");
            if (userid == null || userid.Length == 0)
                throw new ArgumentNullException("userid");
            if (password == null || password.Length == 0)
                throw new ArgumentNullException("password");

            // For example, server "localhost" and port "5432" with the default format give
            // "Host=localhost;Port=5432;..." followed by the database, user and password entries.
            this.ConnectionString = string.Format(ConnectionFormatString, server, port, database, userid, password);
        }

        /// <summary>
        /// Tags the instance as PostgreSQL and makes '@' the parameter prefix that ToSqlParameters
        /// later uses when renaming parameters.
        /// </summary>
        protected override void InitDataBase()
        {
            base.DataBaseType = DataBaseType.PostgreSQL;
            this.ParameterPrefix = PostgreSQL.Parameter_Prefix;
        }

        public static PostgreSQLVersion Version { get; set; }
        #endregion

        #region Connection Transaction属性
        /// <summary>
        /// Both casts use "as", so they yield null when no connection or transaction exists yet or
        /// when it is not an Npgsql object; the Execute* methods rely on a null transaction to
        /// choose the connection path.
        /// </summary>
        public NpgsqlConnection NpgsqlConnection { get { return this.Connection as NpgsqlConnection; } }
        public NpgsqlTransaction NpgsqlTransaction { get { return this.Transaction as NpgsqlTransaction; } }
        #endregion

        #region 重载抽象方法
        /// <summary>
        /// Returns a new, unopened connection built from the current ConnectionString on each call.
        /// </summary>
        protected override DbConnection GetNewConnection()
        {
            return new NpgsqlConnection(this.ConnectionString);
        }
        #endregion

        #region SavePoint方法
        /// <summary>
        /// Needs an open Npgsql transaction. Without one the Save call on a null reference throws,
        /// and that error, like any other, is rethrown as CDANonSQLException carrying the savepoint
        /// name.
        /// </summary>
        public override void SavePoint(string savepointName)
        {
            try
            {
                ToolHelper.WriteLine_Debug(this, "save transaction point [" + savepointName + "]");
                this.NpgsqlTransaction.Save(savepointName);
                ToolHelper.WriteLine_Debug(this, "[" + savepointName + "] is saved");
            }
            catch (System.Exception ex)
            {
                throw new CDANonSQLException("在事务中创建保存点[" + savepointName + "]时出现异常。", ex);
            }
        }
        #endregion

        #region Rollback方法
        /// <summary>
        /// Rolls back only to the named savepoint, leaving the transaction itself open; failures
        /// are wrapped the same way as in SavePoint.
        /// </summary>
        public override void Rollback(string savepointName)
        {
            try
            {
                ToolHelper.WriteLine_Debug(this, "rollback to savepoint[" + savepointName + "]");
                this.NpgsqlTransaction.Rollback(savepointName);
                ToolHelper.WriteLine_Debug(this, "savepoint[" + savepointName + "] is rollbacked");
            }
            catch (System.Exception ex)
            {
                throw new CDANonSQLException("回滚数据库事物[" + savepointName + "]时出现异常。", ex);
            }
        }
        #endregion

        #region ExecteNonQuery方法
        /// <summary>
        /// Returns whatever count the helper reports for the statement, and -1 stays the initial
        /// value until the helper call replaces it.
        /// </summary>
        public override int ExecuteNonQuery(string commandText, System.Data.CommandType commandType, params CDAParameter[] parameters)
        {
            // The connection is opened before parameter conversion so that the connection or
            // transaction checked below is already in place.
            this.Open(false);
            string newCmdText = commandText;
            // Runs outside the try block, so errors raised while converting parameters, such as
            // NotSupportedException for an unmapped DataType, reach the caller unwrapped.
            // newCmdText starts as the caller's text and may come back rewritten with renamed
            // parameters.
            NpgsqlParameter[] sqlparameters = ToSqlParameters(commandType, parameters, ref newCmdText);
            try
            {
                int result = -1;
                // A command on an open transaction must be bound to it, so the transaction
                // overload is used whenever one exists.
                if (this.NpgsqlTransaction == null)
                    result = SqlHelpers.NpgsqlHelper.ExecuteNonQuery(this.NpgsqlConnection, CommandTimeout, commandType, newCmdText, sqlparameters);
                else
                    result = SqlHelpers.NpgsqlHelper.ExecuteNonQuery(this.NpgsqlTransaction, CommandTimeout, commandType, newCmdText, sqlparameters);
                // Logging happens only after success; on failure the same script text goes into
                // the exception message instead. The ?? guard keeps the debug writer from
                // receiving null.
                ToolHelper.WriteLine_Debug(this, PostgreSQL.GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters) ?? "");
                return result;
            }
            catch (NpgsqlException sqlex)
            {
                // Npgsql errors become CDASQLException and everything else becomes
                // CDANonSQLException, letting callers tell server-side failures apart from others.
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("NpgsqlException 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDASQLException(logstr.ToString(), sqlex);
            }
            catch (System.Exception ex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("Exception 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDANonSQLException(logstr.ToString(), ex);
            }
        }
        #endregion

        #region ExecuteDataset方法
        /// <summary>
        /// Same execution path as ExecuteNonQuery, with optional names for the returned tables.
        /// </summary>
        public override DataSet ExecuteDataset(string commandText, CommandType commandType, string[] tableNames, params CDAParameter[] parameters)
        {
            this.Open(false);
            string newCmdText = commandText;
            NpgsqlParameter[] sqlparameters = ToSqlParameters(commandType, parameters, ref newCmdText);
            try
            {
                DataSet result = null;
                if (this.NpgsqlTransaction == null)
                    result = SqlHelpers.NpgsqlHelper.ExecuteDataset(this.NpgsqlConnection, CommandTimeout, commandType, newCmdText, sqlparameters);
                else
                    result = SqlHelpers.NpgsqlHelper.ExecuteDataset(this.NpgsqlTransaction, CommandTimeout, commandType, newCmdText, sqlparameters);
                ToolHelper.WriteLine_Debug(this, PostgreSQL.GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters) ?? "");
                // Renaming runs only when names were supplied and at least one table came back.
                if (tableNames != null && tableNames.Length > 0 && result != null && result.Tables.Count > 0)
                {
                    // Names pair with tables by position and extras on either side are ignored.
                    // With three tables and names ["a", null], only table 0 becomes "a"; table 1
                    // keeps its default name because null and empty names are skipped, and table 2
                    // is never reached.
                    int len = Math.Min(result.Tables.Count, tableNames.Length);
                    for (int i = 0; i < len; i++)
                    {
                        if (tableNames[i] != null && tableNames[i].Length > 0)
                            result.Tables[i].TableName = tableNames[i];
                    }
                }
                return result;
            }
            catch (NpgsqlException sqlex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("NpgsqlException 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDASQLException(logstr.ToString(), sqlex);
            }
            catch (System.Exception ex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("Exception 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDANonSQLException(logstr.ToString(), ex);
            }
        }
        #endregion

        #region ExecuteDatatable方法
        /// <summary>
        /// Same execution path as ExecuteDataset, for a single table.
        /// </summary>
        public override DataTable ExecuteDatatable(string commandText, CommandType commandType, string tableName, params CDAParameter[] parameters)
        {
            this.Open(false);
            string newCmdText = commandText;
            NpgsqlParameter[] sqlparameters = ToSqlParameters(commandType, parameters, ref newCmdText);
            try
            {
                DataTable result = null;
                if (this.NpgsqlTransaction == null)
                    result = SqlHelpers.NpgsqlHelper.ExecuteDatatable(this.NpgsqlConnection, CommandTimeout, commandType, newCmdText, sqlparameters);
                else
                    result = SqlHelpers.NpgsqlHelper.ExecuteDatatable(this.NpgsqlTransaction, CommandTimeout, commandType, newCmdText, sqlparameters);
                ToolHelper.WriteLine_Debug(this, PostgreSQL.GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters) ?? "");
                // A null or empty name leaves the table name that the helper assigned.
                if (tableName != null && tableName.Length > 0 && result != null)
                    result.TableName = tableName;
                return result;
            }
            catch (NpgsqlException sqlex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("NpgsqlException 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDASQLException(logstr.ToString(), sqlex);
            }
            catch (System.Exception ex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("Exception 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDANonSQLException(logstr.ToString(), ex);
            }
        }
        #endregion

        #region ExecuteReader方法
        /// <summary>
        /// The reader is returned still open, so the caller must dispose it; the debug log is
        /// written once the reader has been created, before any rows are read.
        /// </summary>
        public override DbDataReader ExecuteReader(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            this.Open(false);
            string newCmdText = commandText;
            NpgsqlParameter[] sqlparameters = ToSqlParameters(commandType, parameters, ref newCmdText);
            try
            {
                NpgsqlDataReader result = null;
                if (this.NpgsqlTransaction == null)
                    result = SqlHelpers.NpgsqlHelper.ExecuteReader(this.NpgsqlConnection, CommandTimeout, commandType, newCmdText, sqlparameters);
                else
                    result = SqlHelpers.NpgsqlHelper.ExecuteReader(this.NpgsqlTransaction, CommandTimeout, commandType, newCmdText, sqlparameters);
                ToolHelper.WriteLine_Debug(this, PostgreSQL.GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters) ?? "");
                return result;
            }
            catch (NpgsqlException sqlex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("NpgsqlException 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDASQLException(logstr.ToString(), sqlex);
            }
            catch (System.Exception ex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("Exception 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDANonSQLException(logstr.ToString(), ex);
            }
        }
        #endregion

        #region ExecuteScalar方法
        /// <summary>
        /// Returns the helper's scalar result unchanged, which can be null or DBNull when the query
        /// yields no value.
        /// </summary>
        public override object ExecuteScalar(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            this.Open(false);
            string newCmdText = commandText;
            NpgsqlParameter[] sqlparameters = ToSqlParameters(commandType, parameters, ref newCmdText);
            try
            {
                object result = null;
                if (this.NpgsqlTransaction == null)
                    result = SqlHelpers.NpgsqlHelper.ExecuteScalar(this.NpgsqlConnection, CommandTimeout, commandType, newCmdText, sqlparameters);
                else
                    result = SqlHelpers.NpgsqlHelper.ExecuteScalar(this.NpgsqlTransaction, CommandTimeout, commandType, newCmdText, sqlparameters);
                ToolHelper.WriteLine_Debug(this, PostgreSQL.GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters) ?? "");
                return result;
            }
            catch (NpgsqlException sqlex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("NpgsqlException 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDASQLException(logstr.ToString(), sqlex);
            }
            catch (System.Exception ex)
            {
                StringBuilder logstr = new StringBuilder();
                logstr.AppendLine("Exception 对应的脚本为：");
                logstr.Append(GetCommandTextWithParameters(commandType, commandText, newCmdText, parameters));
                throw new CDANonSQLException(logstr.ToString(), ex);
            }
        }
        #endregion

        #region GetSelectPageSql方法
        /// <summary>
        /// Builds a plain SELECT and adds WHERE and ORDER BY only when those parts are not blank.
        /// All parts are inserted verbatim, so they must already be valid SQL.
        /// </summary>
        public override string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby)
        {
            string sql = $"select {select} from {from}";
            if (!string.IsNullOrWhiteSpace(where))
            {
                sql = $"{sql} where {where}";
            }
            if (!string.IsNullOrWhiteSpace(orderby))
            {
                sql = $"{sql} order by {orderby}";
            }
            return GetSelectPageBeginSql(begin, size, sql);
        }

        /// <summary>
        /// begin is a zero-based row offset, not a page number. For example, begin 20 and size 10
        /// give "... limit 10 offset 20", which is rows 21 to 30.
        /// </summary>
        public override string GetSelectPageBeginSql(int begin, int size, string sql)
        {
            return string.Format("{0} limit {1} offset {2}", sql, size, begin);
        }

        public override object GetSequenceNextval(string seq_name)
        {
            // Doubling single quotes keeps the sequence name inside its SQL string literal, so a
            // name such as o'x becomes 'o''x'. A null name becomes an empty literal.
            return this.ExecuteScalar("select nextval('" + (seq_name ?? "").Replace("'", "''") + "')");
        }

        public override object GetSequenceCurrval(string seq_name)
        {
            // currval only has a value once nextval has run for that sequence in the same database
            // session.
            return this.ExecuteScalar("select currval('" + (seq_name ?? "").Replace("'", "''") + "')");
        }

        public override object GetLastInsertID()
        {
            // lastval returns the latest value any sequence produced in this session, so it
            // reflects an insert only when that insert drew from a sequence.
            return this.ExecuteScalar("select lastval()");
        }
        #endregion

        #region 静态函数
        /// <summary>
        /// Produces human-readable text for logs and exception messages. Text commands get
        /// parameter values substituted in, stored procedures get the name plus one line per
        /// parameter, and every other command type returns commandText unchanged.
        /// </summary>
        public static string GetCommandTextWithParameters(CommandType commandType, string commandText, string sql, params CDAParameter[] parameters)
        {
            switch (commandType)
            {
                case CommandType.Text:
                    return GetSqlTextWithParameters(commandText, sql, parameters);

                case CommandType.StoredProcedure:
                    return GetStoredProcedureWithParameters(commandText, parameters);
            }

            return commandText;
        }

        /// <summary>
        /// Renders a parameter value as SQL literal text for display only; the result is never sent
        /// to the server.
        /// </summary>
        protected static string GetValueString(CDAParameter p)
        {
            // Both null and DBNull print as the keyword NULL.
            if (p.Value == null || object.Equals(p.Value, DBNull.Value))
            {
                return "NULL";
            }

            // Branches on the numeric value of the DataType enum. Code 0 skips straight to the
            // checks on the value's runtime type below.
            int typeCode = (int)p.DataType;
            string result = p.Value.ToString();
            if (typeCode != 0)
            {
                // Nonzero codes below 140 print the raw ToString text without quotes.
                if (typeCode < 140)
                    return result;
                // Codes 140 to 169, and DataType.GUID wherever it sits, print inside single
                // quotes.
                if (typeCode < 170 || typeCode == (int)DataType.GUID)
                    return "'" + result + "'";
                // Codes 170 to 179 print with the NpgsqlDbType name in front of the quoted text,
                // and DateTime values are first formatted as yyyy-MM-dd HH:mm:ss.
                if (typeCode < 180)
                {
                    if (p.Value is DateTime)
                        result = (p.Value as DateTime?)?.ToString("yyyy-MM-dd HH:mm:ss");
                    return p.DbDataType + "'" + result + "'";
                }
            }
            // Reached for code 0 and for codes of 180 and above other than GUID, where the value's
            // runtime type decides the format.
            if (p.Value is DateTime)
            {
                return $"{p.DbDataType}'{(p.Value as DateTime?)?.ToString("yyyy-MM-dd HH:mm:ss")}'";
            }
            // Arrays print as a quoted brace list, so an int array of 1, 2 and 3 prints as
            // '{1,2,3}'.
            if (p.Value is Array)
            {
                System.Text.StringBuilder arrstr = new StringBuilder("'{");
                foreach (var item in p.Value as Array)
                {
                    // The builder starts with the two characters '{, so a comma is added only
                    // before the second and later items.
                    if (arrstr.Length > 2)
                        arrstr.Append(",");
                    arrstr.Append(item);
                }
                arrstr.Append("}'");
                return arrstr.ToString();
            }
            return result;
        }

        /// <summary>
        /// Output order: the executed SQL, then one log line per parameter, then the caller's
        /// original text with values substituted. With no parameters, only the executed SQL is
        /// returned.
        /// </summary>
        public static string GetSqlTextWithParameters(string commandText, string sql, params CDAParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
            {
                return sql;
            }
            StringBuilder logstr = new StringBuilder();
            logstr.AppendLine(sql);
            foreach (CDAParameter p in parameters)
            {
                logstr.AppendLine(p.ToLogString());
                // Only parameters that ToSqlParameter has already converted, and so carry a
                // DbParameter, have their values inlined.
                if (p.DbParameter != null)
                {
                    // The name to replace depends on the parameter's naming mode, so it matches
                    // the placeholder spelling used in the original command text.
                    string pname = p.ParameterName;
                    if (p.ParameterType == SQLParameterType.CDA)
                        pname = p.CDAParameterName;
                    else if (p.ParameterType == SQLParameterType.Db)
                        pname = p.DbParameterName;
                    // This is a plain text replace, so every occurrence of the name in the text is
                    // replaced.
                    commandText = commandText.Replace(pname, GetValueString(p));

                }
            }
            logstr.Append(commandText);
            return logstr.ToString();
        }

        /// <summary>
        /// Stored procedures have no text to substitute into, so the result is just the procedure
        /// name followed by each parameter's log line.
        /// </summary>
        public static string GetStoredProcedureWithParameters(string spName, params CDAParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
            {
                return spName;
            }
            StringBuilder logstr = new StringBuilder();
            logstr.AppendLine(spName);
            StringBuilder pstr = new StringBuilder();
            foreach (CDAParameter p in parameters)
            {
                logstr.AppendLine(p.ToLogString());
            }
            logstr.Append(pstr);
            return logstr.ToString();
        }
        #endregion

        #region ToSqlParameter
        /// <summary>
        /// Prefix passed to DataAccess.SetParameterName when parameter names are normalised.
        /// </summary>
        public const char Parameter_Prefix = '@';
        /// <summary>
        /// Converts parameters in input order and may rewrite sql through the ref argument. It
        /// returns null, never an empty array, when nothing was given or nothing survived
        /// conversion.
        /// </summary>
        public static NpgsqlParameter[] ToSqlParameters(CommandType commandType, CDAParameter[] parameters, ref string sql)
        {
            if (parameters == null || parameters.Length == 0)
                return null;

            List<NpgsqlParameter> plist = new List<NpgsqlParameter>();
            for (int i = 0; i < parameters.Length; i++)
            {
                CDAParameter p = parameters[i];
                // A parameter with no name is dropped entirely and never reaches the command.
                if (string.IsNullOrEmpty(p.ParameterName))
                {

                }
                else
                {
                    // Only text commands carry placeholders to rewrite. For other command types
                    // the name is normalised without touching sql.
                    if (commandType == CommandType.Text)
                    {
                        // When SetParameterName reports false for a text command, that parameter
                        // is left out of the result.
                        if (!DataAccess.SetParameterName(p, Parameter_Prefix, ref sql))
                            continue;
                    }
                    else
                        DataAccess.SetParameterName(p, Parameter_Prefix);
                    plist.Add(ToSqlParameter(p));
                }
            }
            // An empty list becomes null, matching the case where no parameters were given at all.
            if (plist.Count != 0)
                return plist.ToArray();
            return null;
        }

        /// <summary>
        /// Converts a parameter at most once. The resulting NpgsqlParameter is stored back on the
        /// CDAParameter, so later calls return that same object, and DataType and DbDataType are
        /// filled in for logging.
        /// </summary>
        public static NpgsqlParameter ToSqlParameter(CDAParameter parameter)
        {
            // An existing DbParameter of a different provider type fails this cast, and a fresh
            // Npgsql parameter is then built over it.
            NpgsqlParameter sqlparam = parameter.DbParameter as NpgsqlParameter;
            if (sqlparam != null)
                return sqlparam;

            sqlparam = new NpgsqlParameter();
            sqlparam.ParameterName = parameter.DbParameterName;
            // For None and Array no NpgsqlDbType is set here, leaving the type to whatever Npgsql
            // reports for the parameter.
            if (parameter.DataType != DataType.None && parameter.DataType != DataType.Array)
                sqlparam.NpgsqlDbType = ToDBType(parameter.DataType);
            sqlparam.Value = parameter.Value;
            sqlparam.Size = parameter.Size;
            sqlparam.Direction = parameter.Direction;
            // Setting DbParameter here also enables value substitution in
            // GetSqlTextWithParameters.
            parameter.DbParameter = sqlparam;
            // Npgsql's Array flag is the sign bit of NpgsqlDbType, so a negative value marks an
            // array type. The recorded DbDataType is then plain Array, without the element type.
            if (sqlparam.NpgsqlDbType < 0)
            {
                parameter.DbDataType = NpgsqlDbType.Array;
                if (parameter.DataType == DataType.None)
                    parameter.DataType = DataType.Array;
            }
            else
            {
                // When the caller gave no DataType, one is derived back from the Npgsql type, so a
                // Varchar parameter ends up marked NVarChar.
                parameter.DbDataType = sqlparam.NpgsqlDbType;
                if (parameter.DataType == DataType.None)
                    parameter.DataType = ToDataType(sqlparam.NpgsqlDbType);
            }
            return sqlparam;
        }

        /// <summary>
        /// Maps the library's DataType onto the closest PostgreSQL type. Several inputs share one
        /// target: both char kinds map to Char, both varchar kinds to Varchar, both text kinds to
        /// Text, Binary and Image to Bytea, and DateTime and TimeStamp to Timestamp.
        /// </summary>
        public static NpgsqlDbType ToDBType(DataType dataType)
        {
            switch (dataType)
            {
                // -1 is not a named NpgsqlDbType member, and being negative it would read as an
                // array type in ToSqlParameter; that path itself never calls this method with
                // None.
                case DataType.None:
                    return (NpgsqlDbType)(-1);

                case DataType.Boolean:
                    return NpgsqlDbType.Boolean;

                // PostgreSQL has no one-byte integer type, so Int8 widens to Smallint, the same as
                // Int16.
                case DataType.Int8:
                    return NpgsqlDbType.Smallint;

                case DataType.Int16:
                    return NpgsqlDbType.Smallint;

                case DataType.Int32:
                    return NpgsqlDbType.Integer;

                case DataType.Int64:
                    return NpgsqlDbType.Bigint;

                case DataType.Decimal:
                    return NpgsqlDbType.Numeric;

                case DataType.Money:
                    return NpgsqlDbType.Money;

                case DataType.Float:
                    return NpgsqlDbType.Real;

                case DataType.Double:
                    return NpgsqlDbType.Double;

                case DataType.Char:
                    return NpgsqlDbType.Char;

                case DataType.NChar:
                    return NpgsqlDbType.Char;

                case DataType.VarChar:
                    return NpgsqlDbType.Varchar;

                case DataType.NVarChar:
                    return NpgsqlDbType.Varchar;

                case DataType.Text:
                    return NpgsqlDbType.Text;

                case DataType.NText:
                    return NpgsqlDbType.Text;

                case DataType.Binary:
                    return NpgsqlDbType.Bytea;

                case DataType.Image:
                    return NpgsqlDbType.Bytea;

                case DataType.DateTime:
                    return NpgsqlDbType.Timestamp;

                case DataType.Date:
                    return NpgsqlDbType.Date;

                case DataType.Time:
                    return NpgsqlDbType.Time;

                case DataType.TimeStamp:
                    return NpgsqlDbType.Timestamp;

                case DataType.TimeSpan:
                    return NpgsqlDbType.Interval;

                case DataType.GUID:
                    return NpgsqlDbType.Uuid;

                case DataType.Cursor:
                    return NpgsqlDbType.Refcursor;

                case DataType.Xml:
                    return NpgsqlDbType.Xml;

                case DataType.Json:
                    return NpgsqlDbType.Json;

                case DataType.Jsonb:
                    return NpgsqlDbType.Jsonb;

                case DataType.Hstore:
                    return NpgsqlDbType.Hstore;

                case DataType.Array:
                    return NpgsqlDbType.Array;

                case DataType.Point:
                    return NpgsqlDbType.Point;

                case DataType.Line:
                    return NpgsqlDbType.Line;

                case DataType.LSeg:
                    return NpgsqlDbType.LSeg;

                case DataType.Box:
                    return NpgsqlDbType.Box;

                case DataType.Path:
                    return NpgsqlDbType.Path;

                case DataType.Polygon:
                    return NpgsqlDbType.Polygon;

                case DataType.Circle:
                    return NpgsqlDbType.Circle;

                case DataType.Inet:
                    return NpgsqlDbType.Inet;

                case DataType.MacAddr:
                    return NpgsqlDbType.MacAddr;

                case DataType.Name:
                    return NpgsqlDbType.Name;

                case DataType.Oidvector:
                    return NpgsqlDbType.Oidvector;

                // DataType members not listed above throw, and because this happens during
                // parameter conversion the error reaches callers of the Execute* methods
                // unwrapped.
                default:
                    throw new NotSupportedException("NpgsqlDbType not support " + dataType.ToString());
            }
        }

        /// <summary>
        /// The reverse mapping picks a single DataType for each Npgsql type, so it does not undo
        /// ToDBType. For example, Int8 goes to Smallint and comes back as Int16, and VarChar comes
        /// back as NVarChar.
        /// </summary>
        public static DataType ToDataType(NpgsqlDbType dbType)
        {
            switch (dbType) { 
                case NpgsqlDbType.Boolean:
                    return DataType.Boolean;

                case NpgsqlDbType.Smallint:
                    return DataType.Int16;

                case NpgsqlDbType.Integer:
                    return DataType.Int32;

                case NpgsqlDbType.Bigint:
                    return DataType.Int64;

                case NpgsqlDbType.Numeric:
                    return DataType.Decimal;

                case NpgsqlDbType.Money:
                    return DataType.Money;

                case NpgsqlDbType.Real:
                    return DataType.Float;

                case NpgsqlDbType.Double:
                    return DataType.Double;

                // Char, Varchar and Text come back as the N-prefixed kinds, the ones that always
                // print quoted in GetValueString.
                case NpgsqlDbType.Char:
                    return DataType.NChar;

                case NpgsqlDbType.Varchar:
                    return DataType.NVarChar;

                case NpgsqlDbType.Text:
                    return DataType.NText;

                case NpgsqlDbType.Bytea:
                    return DataType.Binary;

                case NpgsqlDbType.Interval:
                    return DataType.TimeSpan;
             
                case NpgsqlDbType.Date:
                    return DataType.Date;
               
                case NpgsqlDbType.Time:
                    return DataType.Time;

                // Timestamp comes back as TimeStamp, never as DateTime.
                case NpgsqlDbType.Timestamp:
                    return DataType.TimeStamp;

                case NpgsqlDbType.Uuid:
                    return DataType.GUID;

                case NpgsqlDbType.Refcursor:
                    return DataType.Cursor;

                case NpgsqlDbType.Xml:
                    return DataType.Xml;

                case NpgsqlDbType.Json:
                    return DataType.Json;

                case NpgsqlDbType.Jsonb:
                    return DataType.Jsonb;

                case NpgsqlDbType.Hstore:
                    return DataType.Hstore;

                case NpgsqlDbType.Array:
                    return DataType.Array;

                case NpgsqlDbType.Point:
                    return DataType.Point;

                case NpgsqlDbType.Line:
                    return DataType.Line;

                case NpgsqlDbType.LSeg:
                    return DataType.LSeg;

                case NpgsqlDbType.Box:
                    return DataType.Box;

                case NpgsqlDbType.Path:
                    return DataType.Path;

                case NpgsqlDbType.Polygon:
                    return DataType.Polygon;

                case NpgsqlDbType.Circle:
                    return DataType.Circle;

                case NpgsqlDbType.Inet:
                    return DataType.Inet;

                case NpgsqlDbType.MacAddr:
                    return DataType.MacAddr;

                case NpgsqlDbType.Name:
                    return DataType.Name;

                case NpgsqlDbType.Oidvector:
                    return DataType.Oidvector;

                // Unmapped Npgsql types, including array types combined with an element type,
                // yield None rather than throwing.
                default:
                    return DataType.None;
            }
        }
        #endregion
    }
}
