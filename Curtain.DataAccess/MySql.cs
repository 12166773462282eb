/*
 * Implements MySQL data access on top of the DataAccess base class. It builds connections from a
 * format string, converts the shared CDAParameter model into MySqlParameter objects, and runs
 * commands through MySQLHelper. Every Execute method follows the same path: open the connection,
 * convert the parameters (which may rewrite the SQL text), and call the helper with the current
 * transaction if there is one, or the bare connection if not. On success it logs a readable
 * script; on failure it wraps the exception with that same script, so the message shows the
 * statement with its values inlined. Static helpers also build LIMIT paging clauses and map
 * between DataType and MySqlDbType in both directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using System.Data.Common;
using Curtain.DataAccess.SqlHelpers;
using System.Text;

namespace Curtain.DataAccess
{
    /// <summary>
    /// Summary description for MySql数据库操作类。
    /// </summary>
    public class MySql : DataAccess, IDataAccess
    {
        #region Static Fields and Constants

        /// <summary>
        /// 数据库连接格式字符串。
        /// </summary>
        public const string DefaultConnectionFormatString = "Server={0};Port={1};Database={2};UserID={3};Password={4};"; 

        /// <summary>
        /// Backing field for ConnectionFormatString; null means no override has been set, so the
        /// getter falls back to the default.
        /// </summary>
        private static string _connectionFormatString = null;
        /// <summary>
        /// Shared by every instance because it is static. Assigning null restores
        /// DefaultConnectionFormatString. A custom format must keep the placeholders {0} to {4} in
        /// the order server, port, database, user id, password, because the five-argument
        /// constructor fills them in that order.
        /// </summary>
        public static string ConnectionFormatString
        {
            get
            {
                if (_connectionFormatString == null)
                {
                    return DefaultConnectionFormatString;
                }
                return _connectionFormatString;
            }
            set
            {
                _connectionFormatString = value;
            }
        }

        /// <summary>
        /// SQL 参数前缀。
        /// </summary>
        public const char Parameter_Prefix = '@';

        #endregion Static Fields and Constants

        #region Properties and Indexers

        /// <summary>
        /// Typed view of the base Connection; the as-cast yields null when there is no connection
        /// or it is not a MySqlConnection.
        /// </summary>
        public MySqlConnection MySqlConnection
        {
            get { return Connection as MySqlConnection; }
        }
        /// <summary>
        /// Typed view of the base Transaction. Each Execute method checks it for null to decide
        /// whether the command runs inside the transaction or directly on the connection.
        /// </summary>
        public MySqlTransaction MySqlTransaction
        {
            get { return Transaction as MySqlTransaction; }
        }

        /// <summary>
        /// 数据库版本。
        /// </summary>
        public static MySqlVersion Version { get; set; } 

        #endregion Properties and Indexers

        #region Constructors and Destructors

        public MySql()
            : base()
        {
        }
        public MySql(string connectionString)
            : base(connectionString)
        {
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public MySql(string server,string port, string database, string userid, string password)
            : base()
        {
            // Each of the five parts must be non-empty. Empty strings are rejected with
            // ArgumentNullException just like null, so a blank password cannot be used through
            // this constructor.
            if (server == null || server.Length == 0)
            {
                throw new ArgumentNullException("server");
            }
            if (port == null || port.Length == 0)
            {
                throw new ArgumentNullException("port");
            }
            if (database == null || database.Length == 0)
            {
                throw new ArgumentNullException("database");
            }
            if (userid == null || userid.Length == 0)
            {
                throw new ArgumentNullException("userid");
            }
            if (password == null || password.Length == 0)
            {
                throw new ArgumentNullException("password");
            }
            // The format is applied once, here. Example: with the default format, ("localhost",
            // "3306", "db", "u", "p") yields
            // Server=localhost;Port=3306;Database=db;UserID=u;Password=p;.
            this.ConnectionString = string.Format(ConnectionFormatString, server,port, database, userid,password);
        }
        
        #endregion Constructors and Destructors

        #region Methods
        
        /// <summary>
        /// Tags this instance as MySQL and sets '@' as the parameter prefix the base class works
        /// with; ToSqlParameters uses the same constant.
        /// </summary>
        protected override void InitDataBase()
        {
            DataBaseType = DataBaseType.MySql;
            ParameterPrefix = Parameter_Prefix;
        }

        /// <summary>
        /// Creates a fresh, unopened MySqlConnection from the current ConnectionString on every
        /// call; opening is left to the caller.
        /// </summary>
        protected override DbConnection GetNewConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Runs a statement that returns no rows and returns the affected-row count from
        /// MySQLHelper. numRows starts at -1, but when no exception occurs one of the two branches
        /// always overwrites it.
        /// </summary>
        public override int ExecuteNonQuery(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Open and parameter conversion sit outside the try block, so exceptions from them
            // reach the caller unwrapped rather than as CDASQLException or CDANonSQLException.
            Open(false);
            string sql = commandText;
            // sql is passed by reference and may come back rewritten for Text commands; the
            // rewritten text, not commandText, is what gets executed.
            MySqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                int numRows = -1;
                // With no active transaction the command runs on the connection alone; otherwise
                // it goes through the transaction overload so it takes part in that transaction.
                if (MySqlTransaction == null)
                {
                    numRows = MySQLHelper.ExecuteNonQuery(MySqlConnection, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                else
                {
                    numRows = MySQLHelper.ExecuteNonQuery(MySqlTransaction, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                // Logged only after success, so a failing statement is reported through the
                // exception message instead of the debug output. The ?? turns a null script into
                // an empty string.
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                return numRows;
            }
            catch (MySqlException err)
            {
                // MySqlException must be caught before Exception; the reverse order does not
                // compile. Provider errors become CDASQLException and any other failure in the try
                // block becomes CDANonSQLException. Both keep the original as the inner exception
                // and carry the inlined script after a header line.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MySqlException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(sb.ToString(), err);
            }
            catch (Exception err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(sb.ToString(), err);
            }
        }

        /// <summary>
        /// Same flow as ExecuteNonQuery, returning a DataSet and then optionally renaming its
        /// tables by position.
        /// </summary>
        public override DataSet ExecuteDataset(string commandText, CommandType commandType, string[] tableNames, params CDAParameter[] parameters)
        {
            Open(false);
            string sql = commandText;
            MySqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                DataSet dataset = null;
                if (MySqlTransaction == null)
                {
                    dataset = MySQLHelper.ExecuteDataset(MySqlConnection, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                else
                {
                    dataset = MySQLHelper.ExecuteDataset(MySqlTransaction, this.CommandTimeout, commandType, sql, sqlParameters);

                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                // Renaming is skipped when no names are given, when the helper returned null, or
                // when the set has no tables.
                if (tableNames != null && tableNames.Length > 0 && dataset != null && dataset.Tables.Count > 0)
                {
                    // Only as many tables as both lists cover are renamed. Example: three tables
                    // and names {"a", null, "c", "d"} give length 3. Table 0 becomes a, table 1
                    // keeps its name because its entry is null, table 2 becomes c, and d is
                    // ignored.
                    int length = Math.Min(dataset.Tables.Count, tableNames.Length);
                    for (int i = 0; i < length; i++)
                    {
                        var tableName = tableNames[i];
                        if (tableName != null && tableName.Length > 0)
                            dataset.Tables[i].TableName = tableNames[i];
                    }
                }
                return dataset;
            }
            catch (MySqlException err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MySqlException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(sb.ToString(), err);
            }
            catch (Exception err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(sb.ToString(), err);
            }
        }

        /// <summary>
        /// Single-table variant of ExecuteDataset; tableName is applied only when it is non-empty
        /// and a table came back.
        /// </summary>
        public override DataTable ExecuteDatatable(string commandText, CommandType commandType, string tableName, params CDAParameter[] parameters)
        {
            Open(false);
            string sql = commandText;
            MySqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                DataTable dataTable = null;
                if (MySqlTransaction == null)
                {
                    dataTable = MySQLHelper.ExecuteDatatable(MySqlConnection, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                else
                {
                    dataTable = MySQLHelper.ExecuteDatatable(MySqlTransaction, this.CommandTimeout, commandType, sql, sqlParameters);

                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                if (tableName != null && tableName.Length > 0  && dataTable != null)
                    dataTable.TableName = tableName;
                return dataTable;
            }
            catch (MySqlException err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MySqlException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(sb.ToString(), err);
            }
            catch (Exception err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(sb.ToString(), err);
            }
        }

        /// <summary>
        /// The reader is returned without being read or closed here, so consuming and disposing it
        /// is left to the caller, and the connection opened above stays in use while it is read.
        /// </summary>
        public override DbDataReader ExecuteReader(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            Open(false);
            string sql = commandText;
            MySqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                MySqlDataReader dr = null;
                if (MySqlTransaction == null)
                {
                    dr = MySQLHelper.ExecuteReader(MySqlConnection, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                else
                {
                    dr = MySQLHelper.ExecuteReader(MySqlTransaction, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                return dr;
            }
            catch (MySqlException err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MySqlException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(sb.ToString(), err);
            }
            catch (Exception err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(sb.ToString(), err);
            }
        }

        /// <summary>
        /// Returns the first column of the first row as produced by MySQLHelper.ExecuteScalar,
        /// passed through without conversion.
        /// </summary>
        public override object ExecuteScalar(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            Open(false);
            string sql = commandText;
            MySqlParameter[] sqlParameters = ToSqlParameters(commandType, parameters, ref sql);
            try
            {
                object obj = null;
                if (MySqlTransaction == null)
                {
                    obj = MySQLHelper.ExecuteScalar(MySqlConnection, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                else
                {
                    obj = MySQLHelper.ExecuteScalar(MySqlTransaction, this.CommandTimeout, commandType, sql, sqlParameters);
                }
                ToolHelper.WriteLine_Debug(this, GetCommandTextWithParameters(commandType, commandText, sql, parameters) ?? "");
                return obj;
            }
            catch (MySqlException err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("MySqlException 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDASQLException(sb.ToString(), err);
            }
            catch (Exception err)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Exception 对应的脚本为：");
                sb.Append(GetCommandTextWithParameters(commandType, commandText, sql, parameters));
                throw new CDANonSQLException(sb.ToString(), err);
            }
        }

        /// <summary>
        /// Assembles a plain select statement from its pieces and appends the paging clause. where
        /// and orderby are added only when they contain non-whitespace text, and every piece is
        /// concatenated exactly as given. Example: (20, 10, "id", "t", "x&gt;1", "id") gives select
        /// id from t where x&gt;1 order by id limit 20,10.
        /// </summary>
        public override string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby)
        {
            string sql = "select " + select + " from " + from;
            if (!string.IsNullOrWhiteSpace(where))
                sql += " where " + where;
            if (!string.IsNullOrWhiteSpace(orderby))
                sql += " order by " + orderby;
            return GetSelectPageBeginSql(begin, size, sql);
        }

        /// <summary>
        /// Uses MySQL's LIMIT offset,count form, so begin is the number of rows skipped and size is
        /// the most rows returned. Example: begin 0 with size 10 returns the first ten rows; begin
        /// 20 starts at the twenty-first row.
        /// </summary>
        public override string GetSelectPageBeginSql(int begin, int size, string sql)
        {
            return string.Format("{0} limit {1},{2}", sql, begin, size);
        }

        /// <summary>
        /// LAST_INSERT_ID() is tracked per connection in MySQL, so this returns the intended value
        /// only when it runs on the same connection as the insert. It passes an empty parameter
        /// array to an ExecuteScalar overload that takes no CommandType.
        /// </summary>
        public override object GetLastInsertID()
        {
            return ExecuteScalar("select LAST_INSERT_ID()", new CDAParameter[0]);
        }

        /// <summary>
        /// Builds the human-readable script used in debug output and exception messages. Text
        /// commands get their values inlined, stored procedures get an EXEC script, and other
        /// command types return commandText unchanged. Nothing it returns is executed.
        /// </summary>
        public static string GetCommandTextWithParameters(CommandType commandType, string commandText, string sql, params CDAParameter[] parameters)
        {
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
        /// The output is the executed sql on the first line, then one log line per parameter, then
        /// commandText with each parameter name replaced by a literal. With no parameters it
        /// returns sql alone.
        /// </summary>
        public static string GetSqlTextWithParameters(string commandText, string sql, params CDAParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
                return sql;
            StringBuilder sqlTextSB = new StringBuilder();
            sqlTextSB.AppendLine(sql);
            foreach (var parameter in parameters)
            {
                sqlTextSB.AppendLine(parameter.ToLogString());
                // Only parameters that already carry a DbParameter, which ToSqlParameter assigns,
                // are substituted; the others appear only in their log lines.
                if (parameter.DbParameter != null)
                {
                    // The text searched for follows the parameter's naming mode: the CDA name, the
                    // Db name, or otherwise ParameterName.
                    string name = parameter.ParameterName;
                    if (parameter.ParameterType == SQLParameterType.CDA)
                        name = parameter.CDAParameterName;
                    else if (parameter.ParameterType == SQLParameterType.Db)
                        name = parameter.DbParameterName;
                    // Numbers are inserted bare, date and time values in single quotes, and
                    // everything else, including binary, GUID and unlisted types, as N'...'; null
                    // and DBNull become NULL. Replacement is plain text substitution of every
                    // occurrence. Example: @age with Int32 30 becomes 30, and @code with NVarChar
                    // abc becomes N'abc'.
                    switch (parameter.DataType)
                    {
                        case DataType.None:
                        case DataType.Int8:
                        case DataType.Int16:
                        case DataType.Int32:
                        case DataType.Int64:

                        case DataType.Decimal:

                        case DataType.Money:

                        case DataType.Float:

                        case DataType.Double:
                            commandText = commandText.Replace(name, parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : parameter.Value.ToString());
                            break;
                        case DataType.Char:
                        case DataType.NChar:
                        case DataType.VarChar:
                        case DataType.NVarChar:
                        case DataType.Text:
                        case DataType.NText:
                        case DataType.Json:
                            commandText = commandText.Replace(name, parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                            break;
                        case DataType.Binary:
                        case DataType.Image:
                        case DataType.Geometry:
                            commandText = commandText.Replace(name, parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                            break;
                        case DataType.DateTime:
                        case DataType.Date:
                        case DataType.Time:
                        case DataType.TimeStamp:
                            // Values are rendered with ToString, so dates appear in the current
                            // culture's format rather than a fixed SQL format.
                            commandText = commandText.Replace(name, parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "'" + parameter.Value.ToString() + "'");
                            break;
                        case DataType.GUID:
                        case DataType.Enum:
                        case DataType.Set:
                            commandText = commandText.Replace(name, parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                            break;
                        default:
                            commandText = commandText.Replace(name, parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'");
                            break;
                    }
                }
            }
            // The substituted text is built from commandText, while the first line shows sql as
            // executed, so both forms appear when they differ.
            sqlTextSB.Append(commandText);
            return sqlTextSB.ToString();
        }

        /// <summary>
        /// Renders a stored-procedure call as a readable script for logs and exceptions. After the
        /// procedure name and one log line per parameter come a DECLARE, an EXEC of [spName], one
        /// comma-terminated name = value line per converted parameter, and a final SELECT of the
        /// return value. It is never executed; without parameters only spName is returned.
        /// </summary>
        public static string GetStoredProcedureWithParameters(string spName, params CDAParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
                return spName;
            StringBuilder sqlTextSB = new StringBuilder();
            sqlTextSB.AppendLine(spName);
            StringBuilder spSB = new StringBuilder();
            spSB.AppendLine("DECLARE @return_value int");
            spSB.AppendLine("EXEC    @return_value = [" + spName + "]");
            foreach (var parameter in parameters)
            {
                sqlTextSB.AppendLine(parameter.ToLogString());
                if (parameter.DbParameter != null)
                {
                    // Always uses DbParameterName, unlike the text variant, which follows the
                    // parameter's naming mode.
                    string name = parameter.DbParameterName;
                    // Literal formatting matches GetSqlTextWithParameters: bare numbers, quoted
                    // dates, N'...' for the rest, and NULL for null or DBNull.
                    switch (parameter.DataType)
                    {
                        case DataType.None:
                        case DataType.Int8:
                        case DataType.Int16:
                        case DataType.Int32:
                        case DataType.Int64:

                        case DataType.Decimal:

                        case DataType.Money:

                        case DataType.Float:

                        case DataType.Double:
                            spSB.AppendLine("        " + name + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : parameter.Value.ToString()) + ",");
                            break;
                        case DataType.Char:
                        case DataType.NChar:
                        case DataType.VarChar:
                        case DataType.NVarChar:
                        case DataType.Text:
                        case DataType.NText:
                        case DataType.Json:
                            spSB.AppendLine("        " + name + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                            break;
                        case DataType.Binary:
                        case DataType.Image:
                        case DataType.Geometry:
                            spSB.AppendLine("        " + name + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                            break;
                        case DataType.DateTime:
                        case DataType.Date:
                        case DataType.Time:
                        case DataType.TimeStamp:
                            spSB.AppendLine("        " + name + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "'" + parameter.Value.ToString() + "'") + ",");
                            break;
                        case DataType.GUID:
                        case DataType.Enum:
                        case DataType.Set:
                            spSB.AppendLine("        " + name + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                            break;
                        default:
                            spSB.AppendLine("        " + name + " = " + (parameter.Value == null || parameter.Value == DBNull.Value ? "NULL" : "N'" + parameter.Value.ToString() + "'") + ",");
                            break;
                    }
                }
            }
            spSB.Append("SELECT  'Return Value' = @return_value");
            sqlTextSB.Append(spSB);
            return sqlTextSB.ToString();
        }
        /// <summary>
        /// Converts CDAParameters for execution. It returns null, not an empty array, when there is
        /// nothing to send: either the input is null or empty, or every parameter was skipped.
        /// Parameters without a ParameterName are skipped.
        /// </summary>
        public static MySqlParameter[] ToSqlParameters(CommandType commandType, CDAParameter[] parameters, ref string sql)
        {
            if (parameters == null || parameters.Length == 0)
                return null;
            var sqlParameters = new List<MySqlParameter>();
            foreach (var parameter in parameters)
            {
                if (!string.IsNullOrEmpty(parameter.ParameterName))
                {
                    // For Text commands SetParameterName may rewrite sql by reference, and when it
                    // returns false the parameter is left out of the result. Other command types
                    // only have the name set and always keep the parameter.
                    if (commandType == CommandType.Text)
                    {
                        if (!DataAccess.SetParameterName(parameter, Parameter_Prefix, ref sql))
                            continue;
                    }
                    else
                    {
                        DataAccess.SetParameterName(parameter, Parameter_Prefix);
                    }
                    sqlParameters.Add(ToSqlParameter(parameter));
                }
            }
            if (sqlParameters.Count == 0)
                return null;
            return sqlParameters.ToArray();
        }

        /// <summary>
        /// Converts one CDAParameter and records the result on it. A parameter that already holds a
        /// MySqlParameter gets that same object back, so repeated calls reuse one provider
        /// parameter.
        /// </summary>
        public static MySqlParameter ToSqlParameter(CDAParameter parameter)
        {
            if (parameter.DbParameter is MySqlParameter)
                return parameter.DbParameter as MySqlParameter;
            var sqlParameter = new MySqlParameter();
            sqlParameter.ParameterName = parameter.DbParameterName;
            // With DataType None the MySqlDbType is not assigned here. Whatever type the
            // MySqlParameter reports afterwards is copied back into DataType, so this call changes
            // the input parameter.
            if (parameter.DataType != DataType.None)
            {
                sqlParameter.MySqlDbType = ToDBType(parameter.DataType);
            }
            sqlParameter.Value = parameter.Value;
            sqlParameter.Size = parameter.Size;
            sqlParameter.Direction = parameter.Direction;
            // Storing DbParameter here is what lets GetSqlTextWithParameters and
            // GetStoredProcedureWithParameters inline this parameter's value.
            parameter.DbParameter = sqlParameter;
            parameter.DbDataType = sqlParameter.MySqlDbType;
            if (parameter.DataType == DataType.None)
                parameter.DataType = ToDataType(sqlParameter.MySqlDbType);
            return sqlParameter;
        }

        /// <summary>
        /// Maps the shared DataType onto MySqlDbType. Several values collapse onto one: Money and
        /// Decimal both give Decimal, Char and NChar give String, VarChar and NVarChar give
        /// VarChar, and Binary and Image give LongBlob. Unlisted values throw
        /// NotSupportedException.
        /// </summary>
        public static MySqlDbType ToDBType(DataType dataType)
        {
            switch (dataType)
            {
                // None yields -1 cast to MySqlDbType; ToSqlParameter never calls this for None.
                case DataType.None:
                    return (MySqlDbType)(-1);
                case DataType.Int8:
                    return MySqlDbType.Byte;
                case DataType.Int16:
                    return MySqlDbType.Int16;
                case DataType.Int32:
                    return MySqlDbType.Int32;
                case DataType.Int64:
                    return MySqlDbType.Int64;

                case DataType.Decimal:
                    return MySqlDbType.Decimal;
                case DataType.Money:
                    return MySqlDbType.Decimal;

                case DataType.Float:
                    return MySqlDbType.Float;
                case DataType.Double:
                    return MySqlDbType.Double;

                case DataType.Char:
                    return MySqlDbType.String;
                case DataType.NChar:
                    return MySqlDbType.String;
                case DataType.VarChar:
                    return MySqlDbType.VarChar;
                case DataType.NVarChar:
                    return MySqlDbType.VarChar;
                case DataType.Text:
                    return MySqlDbType.Text;
                case DataType.NText:
                    return MySqlDbType.LongText;

                case DataType.Binary:
                    return MySqlDbType.LongBlob;
                case DataType.Image:
                    return MySqlDbType.LongBlob;

                case DataType.DateTime:
                    return MySqlDbType.DateTime;
                case DataType.Date:
                    return MySqlDbType.Date;
                case DataType.Time:
                    return MySqlDbType.Time;
                case DataType.TimeStamp:
                    return MySqlDbType.Timestamp;

                case DataType.GUID:
                    return MySqlDbType.Guid;
                case DataType.Enum:
                    return MySqlDbType.Enum;
                case DataType.Set:
                    return MySqlDbType.Set;

                case DataType.Json:
                    return MySqlDbType.JSON;

                case DataType.Geometry:
                    return MySqlDbType.Geometry;

                default:
                    throw new NotSupportedException("MySqlDbType not support " + dataType.ToString());
            }
        }

        /// <summary>
        /// Reverse mapping, but not an exact inverse of ToDBType. Example: Char maps to String and
        /// comes back as NChar, Money comes back as Decimal, and Image as Binary. Any MySqlDbType
        /// without a case falls back to VarChar instead of throwing.
        /// </summary>
        public static DataType ToDataType(MySqlDbType dbType)
        {
            switch (dbType)
            {
                case MySqlDbType.Byte:
                    return DataType.Int8;
                case MySqlDbType.Int16:
                    return DataType.Int16;
                case MySqlDbType.Int32:
                    return DataType.Int32;
                case MySqlDbType.Int64:
                    return DataType.Int64;

                case MySqlDbType.Decimal:
                    return DataType.Decimal;

                case MySqlDbType.Float:
                    return DataType.Float;
                case MySqlDbType.Double:
                    return DataType.Double;

                case MySqlDbType.String:
                    return DataType.NChar;
                case MySqlDbType.VarChar:
                    return DataType.NVarChar;
                case MySqlDbType.Text:
                    return DataType.Text;
                case MySqlDbType.LongText:
                    return DataType.NText;

                case MySqlDbType.LongBlob:
                    return DataType.Binary;

                case MySqlDbType.DateTime:
                    return DataType.DateTime;
                case MySqlDbType.Date:
                    return DataType.Date;
                case MySqlDbType.Time:
                    return DataType.Time;
                case MySqlDbType.Timestamp:
                    return DataType.TimeStamp;

                case MySqlDbType.Guid:
                    return DataType.GUID;
                case MySqlDbType.Enum:
                    return DataType.Enum;
                case MySqlDbType.Set:
                    return DataType.Set;

                case MySqlDbType.JSON:
                    return DataType.Json;

                case MySqlDbType.Geometry:
                    return DataType.Geometry;

                default:
                    return DataType.VarChar;
            }
        }
        #endregion Methods
    }
}
