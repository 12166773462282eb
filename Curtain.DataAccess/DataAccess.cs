/*
 * Abstract base for provider-specific data access objects, combining process-wide connection
 * defaults, factory methods and SQL builders. Static defaults (database type, a connection string
 * or semicolon-separated parameters) and a keyed parameter registry feed Create(), which picks the
 * Oracle, PostgreSQL, SQLServer, MySql or SQLite subclass. Static builders turn CDASqlStrParameter
 * lists into INSERT and UPDATE text for a given prefix character, and instance wrappers pass this
 * object's ParameterPrefix and run the text through ExecuteNonQuery. The batch methods resolve
 * parameter names once, build the SQL once, then refill the same parameter objects for every row.
 * Sequence, last-ID and page-SQL hooks are virtual and return null or throw here.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using Curtain.DataAccess.Core;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 数据访问对象
    /// </summary>
    public abstract class DataAccess : DataAccessBase, IDataAccess
    {
        /// <summary>
        /// SqlParameter 前置符号
        /// </summary>
        public const string BaseParameterPrefix = "@";

        /// <summary>
        /// SqlParameter 后置符号
        /// </summary>
        public const string BaseParameterSuffix = "@";

        public DataAccess() { }

        public DataAccess(string connectionString)
            : base(connectionString)
        {
        }

        #region NUGET

        /// <summary>
        /// 获取或设置 默认参数类型
        /// </summary>
        public static SQLParameterType DefaultParameterType { get; set; } = SQLParameterType.CDA;

        #endregion NUGET

        #region 连接配置

        /// <summary>
        /// Default configuration file name. GetAbsolutePath resolves it against the application
        /// base directory to give INI_PATH.
        /// </summary>
        private const string INI_NAME = "DataAccess.ini";

        /// <summary>
        /// Absolute configuration path, computed at type initialisation and rewritten by the
        /// ConfigName and ConfigPath setters. Clearing either setting restores it to the INI_NAME
        /// default, which is why it is a mutable static rather than a constant.
        /// </summary>
        private static string INI_PATH = GetAbsolutePath(INI_NAME);

        /// <summary>
        /// _configName and _configPath start out pointing at the default file. Both public setters
        /// keep these two fields and INI_PATH in step.
        /// </summary>
        private static string _configName = INI_NAME;
        /// <summary>
        /// Copies INI_PATH at type initialisation. This works only because static initialisers run
        /// in textual order and INI_PATH is declared above.
        /// </summary>
        private static string _configPath = INI_PATH;
        /// <summary>
        /// None means no type is configured. Create() returns null while this is None, and the
        /// DefaultDataBaseType setter ignores None.
        /// </summary>
        private static DataBaseType _defaultDataBaseType = DataBaseType.None;
        /// <summary>
        /// _defaultConnectionString and _defaultConnectionParameters are alternatives: each public
        /// setter clears the other, so the properties leave at most one of them set. Create() may
        /// later fill this field from the parameters to cache the string it built.
        /// </summary>
        private static string _defaultConnectionString = null;
        private static string _defaultConnectionParameters = null;

        /// <summary>
        /// 连接串配置文件名称
        /// </summary>
        public static string ConfigName
        {
            get { return _configName; }
            set
            {
                // A blank name nulls both the name and the path, so both getters then return null.
                // INI_PATH goes back to DataAccess.ini in the application base directory.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _configName = null;
                    _configPath = null;
                    INI_PATH = GetAbsolutePath(INI_NAME);
                }
                else
                {
                    _configName = value;
                    // A relative name is combined with AppDomain.CurrentDomain.BaseDirectory, so
                    // "db.ini" becomes db.ini in that directory. An absolute name passes through
                    // unchanged, because Path.Combine keeps a rooted second argument.
                    _configPath = GetAbsolutePath(_configName);

                    // INI_PATH follows the configured path, so the new file replaces the default.
                    INI_PATH = _configPath;
                }
            }
        }

        /// <summary>
        /// 获取或配置默认配置文件路径
        /// </summary>
        public static string ConfigPath
        {
            get
            {
                return _configPath;
            }
            set
            {
                // Same clearing rule as ConfigName: a blank path nulls both fields and restores
                // INI_PATH to the default file.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _configName = null;
                    _configPath = null;
                    INI_PATH = GetAbsolutePath(INI_NAME);
                }
                else
                {
                    // Unlike ConfigName, the path is stored as given, without resolving it against
                    // the base directory. A relative value therefore stays relative.
                    _configPath = value;
                    // The name is derived from the path, so "cfg/db.ini" gives "db.ini" and
                    // ConfigName stays consistent with ConfigPath.
                    _configName = System.IO.Path.GetFileName(_configPath);

                    INI_PATH = _configPath;
                }
            }
        }

        /// <summary>
        /// 获取或配置数据源的类型
        /// </summary>
        public static DataBaseType DefaultDataBaseType
        {
            get
            {
                return _defaultDataBaseType;
            }
            set
            {
                // Assigning None is silently ignored. Once a real type has been set, it can be
                // switched to another type but never cleared back to None.
                if (value == DataBaseType.None) return;

                _defaultDataBaseType = value;
            }
        }

        /// <summary>
        /// 获取或配置连接字符串
        /// </summary>
        public static string DefaultConnectionString
        {
            get
            {
                return _defaultConnectionString;
            }
            set
            {
                // Setting a string discards any stored parameters, so Create() will build from
                // this string.
                _defaultConnectionString = value;
                _defaultConnectionParameters = null;
            }
        }

        /// <summary>
        /// 获取或配置连接字符串处理数据源
        /// </summary>
        public static string DefaultConnectionParameters
        {
            get
            {
                return _defaultConnectionParameters;
            }
            set
            {
                // Setting parameters discards the string. Create() will split these on semicolons
                // and then cache the connection string built from them.
                _defaultConnectionString = null;
                _defaultConnectionParameters = value;
            }
        }

        /// <summary>
        /// Separator used to split DefaultConnectionParameters, for example "host;;user;pwd;db".
        /// </summary>
        private const char SEMICOLON_CHAR = ';';

        #endregion 连接配置

        #region 创建对象

        #region Create 重载

        /// <summary>
        /// 【推荐】自动创建数据访问对象
        ///     优先连接字符串 >> 连接参数 >> 数据源类型
        /// </summary>
        /// <returns></returns>
        public static DataAccess Create()
        {
            // Without a database type nothing can be built, so null is returned even when a string
            // or parameters are set.
            if (_defaultDataBaseType == Curtain.DataAccess.DataBaseType.None)
                return null;

            // First priority: an explicit connection string goes straight to the matching
            // subclass.
            if (string.IsNullOrWhiteSpace(_defaultConnectionString) == false)
                return CreateByString(_defaultDataBaseType, _defaultConnectionString);

            if (string.IsNullOrWhiteSpace(_defaultConnectionParameters) == false)
            {
                // TrimEnd removes every trailing semicolon, so they add no empty last entry, while
                // empty entries in the middle keep their positions. For example,
                // "host;;user;pwd;db;" gives ["host","","user","pwd","db"], the five entries
                // Oracle or PostgreSQL need.
                string[] connectionParameters = _defaultConnectionParameters.TrimEnd(SEMICOLON_CHAR).Split(SEMICOLON_CHAR);
                // Goes directly to CreateByParameters, so even a single entry is treated as a
                // parameter list and not as a connection string. SQLite accepts one entry, and the
                // other types throw on a wrong count.
                DataAccess da = CreateByParameters(_defaultDataBaseType, connectionParameters);

                // Caches the built string by writing the field directly, bypassing the property
                // setter so the parameters are kept. Every later Create() then takes the string
                // branch above and skips the parsing.
                _defaultConnectionString = da.ConnectionString;

                return da;
            }
            // Last priority: a type-only object with no connection details.
            return Create(_defaultDataBaseType);
        }

        /// <summary>
        /// 【推荐】通过已添加的连接参数key 构建数据访问对象
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static DataAccess Create(string key)
        {
            // A blank key falls back to the process-wide defaults through Create().
            if (string.IsNullOrWhiteSpace(key))
                return Create();

            // An unknown key, or a registry that has never been filled, gives null rather than an
            // exception.
            if (_paras == null || _paras.ContainsKey(key) == false)
                return null;

            ConnectionParameterEntity parameterEntity = _paras[key];
            // Routed through Create(type, params): a single registered entry is used as a whole
            // connection string, and two or more as separate parts.
            return Create(parameterEntity.DataBaseType, parameterEntity.ConnectionParameters);
        }

        /// <summary>
        /// Keyed connection settings used by Create(string). The dictionary stays null until the
        /// first successful AddConnectionParameter.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, ConnectionParameterEntity> _paras = null;

        /// <summary>
        /// 添加连接参数与字符串的数据源类型映射
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dataBaseType"></param>
        /// <param name="connectionParameters"></param>
        /// <returns></returns>
        public static bool AddConnectionParameter(string key, DataBaseType dataBaseType, params string[] connectionParameters)
        {
            // Invalid input is reported by returning false rather than by throwing, and the
            // registry is left untouched.
            if (string.IsNullOrWhiteSpace(key))
                return false;

            if (dataBaseType == DataBaseType.None)
                return false;

            if (connectionParameters == null || connectionParameters.Length == 0)
                return false;

            // The first add creates the dictionary and falls through to Add below. A repeated key
            // updates the stored entity in place and returns true, so re-adding a key overwrites
            // it instead of failing the way Dictionary.Add would.
            if (_paras == null)
                _paras = new System.Collections.Generic.Dictionary<string, ConnectionParameterEntity>();
            else if (_paras.ContainsKey(key))
            {
                ConnectionParameterEntity parameterEntity = _paras[key];
                parameterEntity.DataBaseType = dataBaseType;
                parameterEntity.ConnectionParameters = connectionParameters;

                return true;
            }
            _paras.Add(key, new ConnectionParameterEntity() { DataBaseType = dataBaseType, ConnectionParameters = connectionParameters });

            return true;
        }

        /// <summary>
        /// 按数据源类型构建数据对象(不推荐)
        /// 1、不应该全参的方式基础连接信息
        /// 2、如密码，应该加密方式字符保存在配置文件中
        /// </summary>
        /// <param name="databaseType"></param>
        /// <returns></returns>
        public static DataAccess Create(DataBaseType databaseType)
        {
            // Type-only construction: the subclass is created without connection details. None
            // gives null, and an enum value not listed throws NotSupportedException.
            switch (databaseType)
            {
                case DataBaseType.None: // None
                    return null;

                case DataBaseType.Oracle: // Oracle
                    return new Oracle();

                case DataBaseType.PostgreSQL: // PostgreSQL
                    return new PostgreSQL();

                case DataBaseType.SQLServer: // SQLServer
                    return new SQLServer();

                case DataBaseType.MySql: // MySql
                    return new MySql();

                case DataBaseType.SQLite: // SQLite
                    return new SQLite();

                default:
                    throw new NotSupportedException(databaseType.ToString());
            }
        }

        /// <summary>
        /// 自动判断 connectionParameters 调用 CreateByString 或者 CreateByParameters，
        /// 满足如下情况
        /// 1、长度为1时，调用字符串创建方法
        /// 2、其它调用参数创建方法
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionParameters">[PostgreSQL][Oracle] [host,,user,password,database_name] [SQLServer][MySQL] [server,database_name,user,password]</param>
        /// <returns></returns>
        public static DataAccess Create(DataBaseType databaseType, params string[] connectionParameters)
        {
            // Null or empty input throws. Otherwise the length alone decides the path: one entry
            // is a whole connection string, and two or more are parts for CreateByParameters. For
            // example, SQLite with ["data.db"] goes through CreateByString, not through the SQLite
            // parts constructor.
            if (connectionParameters == null || connectionParameters.Length == 0)
                throw new ArgumentNullException("connectionParameters");
            else if (connectionParameters.Length == 1)
                return CreateByString(databaseType, connectionParameters[0]);

            return CreateByParameters(databaseType, connectionParameters);
        }

        /// <summary>
        /// 使用连接串构建数据对象(推荐)
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static DataAccess CreateByString(DataBaseType databaseType, string connectionString)
        {
            // Only null or empty input throws. A whitespace-only string is passed on to the
            // subclass constructor.
            if (connectionString == null || connectionString.Length == 0)
                throw new ArgumentNullException("connectionString");

            switch (databaseType)
            {
                // None gives null here. In CreateByParameters, None reaches the default branch and
                // throws instead.
                case DataBaseType.None: // None
                    return null;

                case DataBaseType.Oracle: // Oracle
                    return new Oracle(connectionString);

                case DataBaseType.PostgreSQL: // PostgreSQL
                    return new PostgreSQL(connectionString);

                case DataBaseType.SQLServer: // SQLServer
                    return new SQLServer(connectionString);

                case DataBaseType.MySql: // MySql
                    return new MySql(connectionString);

                case DataBaseType.SQLite: // SQLite
                    return new SQLite(connectionString);

                default:
                    throw new NotSupportedException(databaseType.ToString());
            }
        }

        /// <summary>
        /// 使用连接参数构建数据对象(推荐)
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionParameters">[PostgreSQL][Oracle] [host,,user,password,database_name] [SQLServer][MySQL] [server,database_name,user,password]</param>
        /// <returns></returns>
        public static DataAccess CreateByParameters(DataBaseType databaseType, params string[] connectionParameters)
        {
            // Each provider needs an exact part count. Oracle, PostgreSQL and MySql take five
            // parts in order, and SQLServer takes four. A wrong count throws ArgumentNullException
            // naming connectionParameters, not ArgumentException.
            if (connectionParameters == null || connectionParameters.Length == 0)
                throw new ArgumentNullException("connectionParameters");

            switch (databaseType)
            {
                case DataBaseType.Oracle: // Oracle
                    if (connectionParameters.Length != 5)
                        throw new ArgumentNullException("connectionParameters");
                    return new Oracle(connectionParameters[0], connectionParameters[1], connectionParameters[2], connectionParameters[3], connectionParameters[4]);

                case DataBaseType.PostgreSQL: // PostgreSQL
                    if (connectionParameters.Length != 5)
                        throw new ArgumentNullException("connectionParameters");
                    return new PostgreSQL(connectionParameters[0], connectionParameters[1], connectionParameters[2], connectionParameters[3], connectionParameters[4]);

                case DataBaseType.SQLServer: // SQLServer
                    if (connectionParameters.Length != 4)
                        throw new ArgumentNullException("connectionParameters");
                    return new SQLServer(connectionParameters[0], connectionParameters[1], connectionParameters[2], connectionParameters[3]);

                case DataBaseType.MySql: // MySql
                    if (connectionParameters.Length != 5)
                        throw new ArgumentNullException("connectionParameters");
                    return new MySql(connectionParameters[0], connectionParameters[1], connectionParameters[2], connectionParameters[3], connectionParameters[4]);

                // SQLite takes one or two parts, and a missing second part is passed as null. Zero
                // parts was already rejected above, so index 0 always exists.
                case DataBaseType.SQLite: // SQLite
                    if (connectionParameters.Length > 2)
                        throw new ArgumentNullException("connectionParameters");
                    return new SQLite(connectionParameters[0], connectionParameters.Length == 2 ? connectionParameters[1] : null);

                // None is not handled in this switch, so it lands here and throws
                // NotSupportedException.
                default:
                    throw new NotSupportedException(databaseType.ToString());
            }
        }

        #endregion Create 重载

        #endregion 创建对象

        #region 连接字符串

        /// <summary>
        /// [PostgreSQL][Oracle] [host,,user,password,database_name] [SQLServer][MySQL] [server,database_name,user,password]
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionParams">[PostgreSQL][Oracle] [host,,user,password,database_name] [SQLServer][MySQL] [server,database_name,user,password]</param>
        /// <returns></returns>
        public static string GetConnectionString(DataBaseType databaseType, params string[] connectionParams)
        {
            // Builds the string without creating an object for the server types, by filling each
            // class's ConnectionFormatString with the parts in order. The part counts match
            // CreateByParameters, and a null array throws ArgumentNullException in every branch.
            switch (databaseType)
            {
                case DataBaseType.Oracle:
                    if (connectionParams == null || connectionParams.Length != 5)
                        throw new ArgumentNullException("connectionParams");

                    return string.Format(Oracle.ConnectionFormatString, connectionParams[0], connectionParams[1], connectionParams[2], connectionParams[3], connectionParams[4]);

                case DataBaseType.PostgreSQL:
                    if (connectionParams == null || connectionParams.Length != 5)
                        throw new ArgumentNullException("connectionParams");

                    return string.Format(PostgreSQL.ConnectionFormatString, connectionParams[0], connectionParams[1], connectionParams[2], connectionParams[3], connectionParams[4]);

                case DataBaseType.SQLServer:
                    if (connectionParams == null || connectionParams.Length != 4)
                        throw new ArgumentNullException("connectionParams");

                    return string.Format(SQLServer.ConnectionFormatString, connectionParams[0], connectionParams[1], connectionParams[2], connectionParams[3]);

                case DataBaseType.MySql:
                    if (connectionParams == null || connectionParams.Length != 5)
                        throw new ArgumentNullException("connectionParams");

                    return string.Format(MySql.ConnectionFormatString, connectionParams[0], connectionParams[1], connectionParams[2], connectionParams[3], connectionParams[4]);

                // There is no format string for SQLite here. A temporary SQLite object is built
                // from one or two parts just to read back its ConnectionString.
                case DataBaseType.SQLite:
                    if (connectionParams == null || connectionParams.Length == 0 || connectionParams.Length > 2)
                        throw new ArgumentNullException("connectionParams");

                    return new SQLite(connectionParams[0], connectionParams.Length == 2 ? connectionParams[1] : null).ConnectionString;

                default:
                    // None and unlisted types throw NotSupportedException with no message.
                    throw new NotSupportedException();
            }
        }

        #endregion 连接字符串

        #region 插入

        #region InsertSelect

        /// <summary>
        /// 获取插入sql
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="selectSql"></param>
        /// <returns></returns>
        public string GetInsertSelectSqlStr(string table_name, string selectSql)
        {
            // The original text is kept for the final statement and only a lower-cased copy is
            // parsed. The derived column list therefore comes out in lower case, while the
            // appended SELECT keeps its casing.
            string sourceSql = selectSql;
            selectSql = selectSql.ToLower();
            StringBuilder sbFieldSql = new StringBuilder("(");

            // Each whitespace character is replaced one-for-one by a space only to find the first
            // " from ". A FROM that starts a new line or follows a tab is still found, and the
            // index still lines up with selectSql. With no " from ", IndexOf gives -1 and the
            // Substring below throws ArgumentOutOfRangeException.
            int count = Regex.Replace(selectSql, @"\s", " ").IndexOf(" from "); // from 可在新行开始

            // Takes the text before FROM, strips a leading select keyword, removes line breaks and
            // splits on commas, giving one piece per selected expression.
            var ss = Regex.Replace(selectSql.Substring(0, count), @"^\s*select\b", "").Replace("\r\n", "").Replace("\n", "").Split(',');
            foreach (string s in ss)
            {
                // Empty pieces, such as one left by a trailing comma, are skipped without adding a
                // separator.
                if (string.IsNullOrWhiteSpace(s))
                    continue;
                if (sbFieldSql.Length > 1)
                    sbFieldSql.Append(",");

                // The target column is the alias after the last " as ", else the part after the
                // last dot, else the trimmed expression. For example, "select t.id, u.name as nm
                // from x" gives (id, nm). A match only counts past position 0.
                int index_as = s.LastIndexOf(" as ");
                if (index_as > 0)
                {
                    sbFieldSql.AppendLine(s.Substring(index_as + 4).Trim());
                }
                else
                {
                    int index_point = s.LastIndexOf('.');
                    if (index_point > 0)
                    {
                        sbFieldSql.AppendLine(s.Substring(index_point + 1).Trim());
                    }
                    else
                    {
                        sbFieldSql.AppendLine(s.Trim());
                    }
                }
            }

            // Result: "insert into TABLE", the parenthesised column list with one name per line,
            // then the untouched SELECT. The SELECT's columns must line up by position with the
            // derived names.
            StringBuilder sbSql = new StringBuilder("insert into ");
            sbSql.AppendLine(table_name);
            sbSql.Append(sbFieldSql);
            sbSql.AppendLine(@")");
            sbSql.Append(sourceSql);

            return sbSql.ToString();
        }

        /// <summary>
        /// 插入 Select
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="selectSql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertSelect(string table_name, string selectSql, params CDASqlStrParameter[] parameters)
        {
            // The parameters go to ExecuteNonQuery unchanged; no names are resolved on this path.
            return ExecuteNonQuery(GetInsertSelectSqlStr(table_name, selectSql), parameters);
        }

        #endregion InsertSelect

        #region Insert

        /// <summary>
        /// 取生成插入SQL语句
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static string GetInsertSqlStr(string table_name, char prefix, params CDASqlStrParameter[] parameters)
        {
            // Two parallel lists are built, one of columns and one of values, so the n-th column
            // always pairs with the n-th value.
            StringBuilder sbFieldSql = new StringBuilder("(");
            StringBuilder sbParamSql = new StringBuilder("(");

            foreach (var item in parameters)
            {
                // An item without a column name adds neither a column nor a value.
                if (string.IsNullOrWhiteSpace(item.DbColumnName))
                    continue;

                if (sbFieldSql.Length > 1)
                    sbFieldSql.Append(",");
                sbFieldSql.AppendLine(item.DbColumnName);

                /* -- */

                if (sbParamSql.Length > 1)
                    sbParamSql.Append(",");

                // An Expression is copied verbatim as the value, with no bound parameter.
                // Otherwise the parameter name is resolved and written in the form the item asks
                // for.
                if (string.IsNullOrWhiteSpace(item.Expression))
                {
                    // Fills DbParameterName, SourceName and CDAParameterName. This does nothing if
                    // SourceName is already set, so repeated builds keep the first resolution.
                    SetParameterName(item, prefix);

                    // Db items get the provider name, such as ":name" with prefix ':'. Every other
                    // type gets the "@name@" form.
                    if (item.ParameterType == SQLParameterType.Db)
                        sbParamSql.AppendLine(item.DbParameterName);
                    else
                        sbParamSql.AppendLine(item.CDAParameterName);
                }
                else
                {
                    sbParamSql.AppendLine(item.Expression);
                }
            }

            // Final shape: "insert into TABLE (cols) values (vals)", with each column and each
            // value on its own line.
            StringBuilder sbSql = new StringBuilder("insert into ");
            sbSql.AppendLine(table_name);
            sbSql.Append(sbFieldSql);
            sbSql.AppendLine(@") values");
            sbSql.Append(sbParamSql);
            sbSql.Append(@")");

            return sbSql.ToString();
        }

        /// <summary>
        /// 取生成插入SQL语句
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string GetInsertSqlStr(string table_name, params CDASqlStrParameter[] parameters)
        {
            // Instance form of the builder, using this object's ParameterPrefix.
            return GetInsertSqlStr(table_name, ParameterPrefix, parameters);
        }

        /// <summary>
        /// 插入数据库
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int Insert(string table_name, params CDASqlStrParameter[] parameters)
        {
            // Builds the SQL and executes it with the same parameter array, whose names were
            // resolved during the build.
            return ExecuteNonQuery(GetInsertSqlStr(table_name, parameters), parameters);
        }

        #endregion Insert

        #region Insert Foreach

        #region 插入数据集

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeach(System.Data.DataView data, params CDASqlStrParameter[] parameters)
        {
            // Parameters are required, but null or empty data simply inserts nothing and returns
            // 0.
            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (data == null || data.Count == 0)
                return 0;

            // Column checks and the target table name come from the underlying DataTable, while
            // the rows come from the view. Only rows the view exposes, in its sort order, are
            // inserted, into the table named by DataTable.TableName.
            DataTable table = data.Table;

            // Validation pass before any database work: each named parameter is resolved, and its
            // SourceName must be a column. A bad name therefore throws ArgumentException before
            // the first insert rather than partway through the batch.
            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            // Built once, because the names are fixed after the pass above; the same text serves
            // every row.
            string sql = GetInsertSqlStr(table.TableName, parameters);

            // The same parameter objects are refilled for each row, so after return they hold the
            // last row's values. Parameters without a name keep whatever Value they already had.
            foreach (DataRowView rowView in data)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = rowView[item.SourceName];
                }
                // The result is the sum of the affected-row counts reported for each statement.
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="key_name">主键名</param>
        /// <param name="seq_name">序列名</param>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeachRefKey(string key_name, string seq_name, System.Data.DataView data, params CDASqlStrParameter[] parameters)
        {
            // Key and sequence names are required. A missing key column throws before any insert,
            // just like the parameter checks.
            if (string.IsNullOrWhiteSpace(key_name))
                throw new ArgumentNullException("key_name");

            if (string.IsNullOrWhiteSpace(seq_name))
                throw new ArgumentNullException("seq_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (data == null || data.Count == 0)
                return 0;

            DataTable table = data.Table;
            if (table.Columns.Contains(key_name) == false)
                throw new ArgumentException("数据源中不存在列名[" + key_name + "]");

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table.TableName, parameters);

            foreach (DataRowView rowView in data)
            {
                // The next sequence value is written into the row before the parameters are read.
                // A parameter whose source is key_name therefore sends the new key, and the
                // caller's data keeps it afterwards. The base GetSequenceNextval returns null, so
                // a derived type must override it to get a real key.
                rowView[key_name] = GetSequenceNextval(seq_name);

                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = rowView[item.SourceName];
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="key_name"></param>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeachRefKey(string key_name, System.Data.DataView data, params CDASqlStrParameter[] parameters)
        {
            // Variant for database-generated keys: the key is not sent, and it is read back after
            // each insert.
            if (string.IsNullOrWhiteSpace(key_name))
                throw new ArgumentNullException("key_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (data == null || data.Count == 0)
                return 0;

            DataTable table = data.Table;
            if (table.Columns.Contains(key_name) == false)
                throw new ArgumentException("数据源中不存在列名[" + key_name + "]");

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table.TableName, parameters);

            foreach (DataRowView rowView in data)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = rowView[item.SourceName];
                }

                ret += ExecuteNonQuery(sql, parameters);

                // Read only after this row's insert, so the ID belongs to this row; it is written
                // into the row's key column. If an insert throws, the rows processed before it
                // already carry their keys.
                rowView[key_name] = GetLastInsertID();
            }
            return ret;
        }

        #endregion 插入数据集

        #region DataTable

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="table"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeach(DataTable table, params CDASqlStrParameter[] parameters)
        {
            // Same flow as the DataView overload, except that every row in table.Rows is used and
            // no view filter applies.
            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (table == null || table.Rows.Count == 0)
                return 0;

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table.TableName, parameters);

            foreach (DataRow row in table.Rows)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = row[item.SourceName];
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="key_name">主键名</param>
        /// <param name="seq_name">序列名</param>
        /// <param name="table"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeachRefKey(string key_name, string seq_name, System.Data.DataTable table, params CDASqlStrParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(key_name))
                throw new ArgumentNullException("key_name");

            if (string.IsNullOrWhiteSpace(seq_name))
                throw new ArgumentNullException("seq_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (table == null || table.Rows.Count == 0)
                return 0;

            if (table.Columns.Contains(key_name) == false)
                throw new ArgumentException("数据源中不存在列名[" + key_name + "]");

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table.TableName, parameters);

            foreach (DataRow row in table.Rows)
            {
                // As in the DataView overload, the key is written first so that a parameter
                // sourced from key_name carries the new sequence value.
                row[key_name] = GetSequenceNextval(seq_name);

                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = row[item.SourceName];
                }

                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="key_name"></param>
        /// <param name="table"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeachRefKey(string key_name, System.Data.DataTable table, params CDASqlStrParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(key_name))
                throw new ArgumentNullException("key_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (table == null || table.Rows.Count == 0)
                return 0;

            if (table.Columns.Contains(key_name) == false)
                throw new ArgumentException("数据源中不存在列名[" + key_name + "]");

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table.TableName, parameters);

            foreach (DataRow row in table.Rows)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = row[item.SourceName];
                }

                ret += ExecuteNonQuery(sql, parameters);

                // The ID is written back only after the insert has run, as in the DataView
                // overload.
                row[key_name] = GetLastInsertID();
            }
            return ret;
        }

        #endregion DataTable

        #region Collection

        #region 插入集合

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名是与子项对象的属性名一致
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table_name"></param>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeach<T>(string table_name, T[] data, params CDASqlStrParameter[] parameters)
        {
            // Unlike the data-table overloads there is no DataTable name to read, so table_name is
            // required.
            if (string.IsNullOrWhiteSpace(table_name))
                throw new ArgumentNullException("table_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (data == null || data.Length == 0)
                return 0;

            // Properties are looked up on typeof(T), the compile-time element type. A property
            // that exists only on a runtime subtype is not found and triggers ArgumentException.
            // Name matching is exact and case-sensitive against public properties.
            Type type = typeof(T);
            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (type.GetProperty(item.SourceName) == null)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table_name, parameters);

            foreach (T row in data)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    // Each value is read by reflection, once per row and parameter.
                    item.Value = type.GetProperty(item.SourceName).GetValue(row, null);
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名是与子项对象的属性名一致
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table_name"></param>
        /// <param name="key_name"></param>
        /// <param name="seq_name"></param>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeachRefKey<T>(string table_name, string key_name, string seq_name, T[] data, params CDASqlStrParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(table_name))
                throw new ArgumentNullException("table_name");

            if (string.IsNullOrWhiteSpace(key_name))
                throw new ArgumentNullException("key_name");

            if (string.IsNullOrWhiteSpace(seq_name))
                throw new ArgumentNullException("seq_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (data == null || data.Length == 0)
                return 0;

            Type type = typeof(T);
            if (type.GetProperty(key_name) == null)
                throw new ArgumentException("数据源中不存在列名[" + key_name + "]");

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (type.GetProperty(item.SourceName) == null)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table_name, parameters);

            foreach (T row in data)
            {
                // Stores the sequence value through the key property before the parameters are
                // read, so a parameter sourced from key_name sends it. SetValue throws if the
                // property has no setter or the value's type does not fit.
                type.GetProperty(key_name).SetValue(row, GetSequenceNextval(seq_name), null);

                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = type.GetProperty(item.SourceName).GetValue(row, null);
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项插入数据库，并返回插入的数量，
        /// 插入SQL语句由参数提供，是一个简单单表插入语句，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table_name"></param>
        /// <param name="key_name"></param>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int InsertForeachRefKey<T>(string table_name, string key_name, T[] data, params CDASqlStrParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(table_name))
                throw new ArgumentNullException("table_name");

            if (string.IsNullOrWhiteSpace(key_name))
                throw new ArgumentNullException("key_name");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            if (data == null || data.Length == 0)
                return 0;

            Type type = typeof(T);
            if (type.GetProperty(key_name) == null)
                throw new ArgumentException("数据源中不存在列名[" + key_name + "]");

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (type.GetProperty(item.SourceName) == null)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetInsertSqlStr(table_name, parameters);

            foreach (T row in data)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrWhiteSpace(item.ParameterName))
                        continue;

                    item.Value = type.GetProperty(item.SourceName).GetValue(row, null);
                }

                ret += ExecuteNonQuery(sql, parameters);

                // Stores GetLastInsertID in the key property after each insert, giving the
                // caller's objects their generated keys.
                type.GetProperty(key_name).SetValue(row, GetLastInsertID(), null);
            }
            return ret;
        }

        #endregion 插入集合

        #endregion Collection

        #region 获取序列及最后插入的号

        /// <summary>
        /// 获取序列的下个值
        /// </summary>
        /// <param name="seq_name"></param>
        /// <returns></returns>
        public virtual object GetSequenceNextval(string seq_name)
        {
            // The base returns null; a derived type overrides it to supply a real sequence value.
            // The RefKey overloads that take seq_name store this value in each row's key.
            return null;
        }

        /// <summary>
        /// 获取序列的当前值
        /// </summary>
        /// <param name="seq_name"></param>
        /// <returns></returns>
        public virtual object GetSequenceCurrval(string seq_name)
        {
            // The base returns null; a derived type overrides it to read the sequence's current
            // value.
            return null;
        }

        /// <summary>
        /// 获取最后插入的自增ID
        /// </summary>
        /// <returns></returns>
        public virtual object GetLastInsertID()
        {
            // The base returns null. The RefKey overloads without seq_name write this value into
            // each row after its insert.
            return null;
        }

        #endregion 获取序列及最后插入的号

        #endregion Insert Foreach

        #endregion 插入

        #region 更新数据

        #region Update

        /// <summary>
        /// 取生成更新SQL语句
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public static string GetUpdateSqlStr(string table_name, char prefix, params CDASqlStrParameter[] parameters)
        {
            // SET items and WHERE items are gathered separately, so parameters may arrive in any
            // order. WhereType None sends an item to SET, and any other value sends it to WHERE.
            StringBuilder updateSetBuilder = new StringBuilder();
            StringBuilder conditionBuilder = new StringBuilder();

            foreach (var item in parameters)
            {
                if (item.WhereType == WhereType.None)
                {
                    // The first SET item gets a leading space, and each later one a line break and
                    // a comma.
                    if (updateSetBuilder.Length > 0)
                    {
                        updateSetBuilder.AppendLine();
                        updateSetBuilder.Append(",");
                    }
                    else
                    {
                        updateSetBuilder.Append(" ");
                    }
                    SetUpdateSWSqlStr(updateSetBuilder, item, prefix);
                }
                else /* Where */
                {
                    // The first condition opens WHERE on a new line, and each later one is joined
                    // by "or" or "and" taken from its own WhereType, so the first item's WhereType
                    // never picks a joiner. Conditions are not bracketed, so SQL and/or precedence
                    // applies. For example, [name:None, id:And, code:Or] with ':' gives "update t
                    // set name = :name where id = :id or code = :code".
                    if (conditionBuilder.Length > 0)
                    {
                        conditionBuilder.AppendLine();

                        if (item.WhereType == WhereType.Or)
                            conditionBuilder.Append("   or ");
                        else
                            conditionBuilder.Append("  and ");
                    }
                    else
                    {
                        conditionBuilder.AppendLine();
                        conditionBuilder.Append("where ");
                    }
                    SetUpdateSWSqlStr(conditionBuilder, item, prefix);
                }
            }

            // With no WHERE items the statement has no condition, so it updates every row of the
            // table.
            StringBuilder sbSql = new StringBuilder("update ");
            sbSql.Append(table_name);
            sbSql.AppendLine(" set");
            sbSql.Append(updateSetBuilder);
            sbSql.Append(conditionBuilder);

            return sbSql.ToString();
        }

        /// <summary>
        /// Writes one SET assignment or one WHERE condition. A parameter item always becomes
        /// "column = parameter", so a parameterised condition can only test equality. An expression
        /// item gives "column = expression", or the bare expression when no column is named, for
        /// example "age &gt; 18" as a whole condition.
        /// </summary>
        private static void SetUpdateSWSqlStr(StringBuilder sbSql, CDASqlStrParameter item, char prefix)
        {
            if (string.IsNullOrWhiteSpace(item.Expression)) /* Param */
            {
                SetParameterName(item, prefix);

                // Db chooses the provider name, such as ":id"; every other type uses the "@id@"
                // form.
                if (item.ParameterType == SQLParameterType.Db)
                    sbSql.Append(item.DbColumnName + " = " + item.DbParameterName);
                else
                    sbSql.Append(item.DbColumnName + " = " + item.CDAParameterName);
            }
            else /* Expression */
            {
                if (string.IsNullOrWhiteSpace(item.DbColumnName))
                    sbSql.Append(item.Expression);
                else
                    sbSql.Append(item.DbColumnName + " = " + item.Expression);
            }
        }

        /// <summary>
        /// 获取生成更新SQL语句
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string GetUpdateSqlStr(string table_name, params CDASqlStrParameter[] parameters)
        {
            // Instance form of the builder, using this object's ParameterPrefix.
            return GetUpdateSqlStr(table_name, ParameterPrefix, parameters);
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="table_name"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int Update(string table_name, params CDASqlStrParameter[] parameters)
        {
            // Builds and runs a single UPDATE with the given parameter values.
            return ExecuteNonQuery(GetUpdateSqlStr(table_name, parameters), parameters);
        }

        #endregion Update

        #region Update Foreach

        /// <summary>
        /// 将集合中子项更新数据库，并返回更新的数量，
        /// 更新SQL语句由参数提供，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int UpdateForeach(System.Data.DataView data, params CDASqlStrParameter[] parameters)
        {
            // Unlike InsertForeach and UpdateForeach(DataTable), a null or empty view throws
            // ArgumentNullException here instead of returning 0. This check runs before the
            // parameter check.
            if (data == null || data.Count == 0)
                throw new ArgumentNullException("data");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            DataTable tableSource = data.Table;

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (tableSource.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetUpdateSqlStr(tableSource.TableName, parameters);

            // WHERE parameters are refilled for each row as well, so each row updates the records
            // matched by its own key values.
            foreach (DataRowView rowView in data)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrEmpty(item.ParameterName))
                        continue;

                    // A row that matches no record adds 0 to the total.
                    item.Value = rowView[item.SourceName];
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项更新数据库，并返回更新的数量，
        /// 更新SQL语句由参数提供，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <param name="table"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int UpdateForeach(DataTable table, params CDASqlStrParameter[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            // An empty or null table returns 0 without touching the database.
            if (table == null || table.Rows.Count == 0)
                return 0;

            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (table.Columns.Contains(item.SourceName) == false)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetUpdateSqlStr(table.TableName, parameters);

            foreach (DataRow row in table.Rows)
            {
                foreach (var item in parameters)
                {
                    if (string.IsNullOrEmpty(item.ParameterName))
                        continue;

                    item.Value = row[item.SourceName];
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        /// <summary>
        /// 将集合中子项更新数据库，并返回更新的数量，
        /// 更新SQL语句由参数提供，
        /// 参数的源列名与数据集中表的列名必须一致
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table_name"></param>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int UpdateForeach<T>(string table_name, T[] data, params CDASqlStrParameter[] parameters)
        {
            // A null or empty array throws. table_name is not checked and goes straight into the
            // SQL.
            if (data == null || data.Length == 0)
                throw new ArgumentNullException("data");

            if (parameters == null || parameters.Length == 0)
                throw new ArgumentNullException("parameters");

            Type type = typeof(T);
            foreach (var item in parameters)
            {
                if (string.IsNullOrEmpty(item.ParameterName))
                    continue;

                SetParameterName(item, ParameterPrefix);

                if (type.GetProperty(item.SourceName) == null)
                    throw new ArgumentException("数据源中不存在列名[" + item.SourceName + "]");
            }

            int ret = 0;
            string sql = GetUpdateSqlStr(table_name, parameters);

            foreach (T item in data)
            {
                foreach (var param in parameters)
                {
                    if (string.IsNullOrEmpty(param.ParameterName))
                        continue;

                    // Values are read through the compile-time type's properties, as in the
                    // generic insert overloads.
                    param.Value = type.GetProperty(param.SourceName).GetValue(item, null);
                }
                ret += ExecuteNonQuery(sql, parameters);
            }
            return ret;
        }

        #endregion Update Foreach

        #endregion 更新数据

        #region 分页

        #region Begin SqlOrderBy SqlParameter

        /// <summary>
        /// [开始行 - 行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="begin">开始行</param>
        /// <param name="size">每页大小，3表示3行</param>
        /// <param name="rows">总行数，返回</param>
        /// <param name="select">要查询的字段列表 col1,col2,col3</param>
        /// <param name="from">查询表名称</param>
        /// <param name="where">查询条件</param>
        /// <param name="orderby">排序条件</param>
        /// <param name="parameters">参数</param>
        /// <returns></returns>
        public virtual DataTable SelectPageBegin(int begin, int size, out int rows, string select, string from, string where, string orderby, params CDAParameter[] parameters)
        {
            // rows = 0 tells SelectPageCore to run the count query and report the total through
            // rows.
            rows = 0;
            return SelectPageCore(begin, size, ref rows, select, from, where, orderby, parameters);
        }

        /// <summary>
        /// [页码 - 行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="rows"></param>
        /// <param name="select"></param>
        /// <param name="from"></param>
        /// <param name="where"></param>
        /// <param name="orderby"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual DataTable SelectPages(int page, int size, out int rows, string select, string from, string where, string orderby, params CDAParameter[] parameters)
        {
            rows = 0;
            // Page numbers are 1-based, so page 3 with size 20 starts at row 40. Page 0 or less
            // gives a negative start, which SelectPageCore clamps to 0.
            return SelectPageCore((page - 1) * size, size, ref rows, select, from, where, orderby, parameters);
        }

        /// <summary>
        /// [不返回总行数] [页码 - 行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="select"></param>
        /// <param name="from"></param>
        /// <param name="where"></param>
        /// <param name="orderby"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual DataTable SelectPages(int page, int size, string select, string from, string where, string orderby, params CDAParameter[] parameters)
        {
            // rows = -1 skips the count query. An empty or past-the-end page then comes back as
            // whatever ExecuteDatatable returns, not as null.
            int rows = -1;
            return SelectPageCore((page - 1) * size, size, ref rows, select, from, where, orderby, parameters);
        }

        /// <summary>
        /// rows works as a flag on entry: 0 means count first, and any other value is kept and the
        /// count is skipped, so a caller who already knows the total can pass it in. Returns null
        /// when the count is null, DBNull or zero, or when begin is at or past the total, for
        /// example 45 rows with begin 60.
        /// </summary>
        public virtual DataTable SelectPageCore(int begin, int size, ref int rows, string select, string from, string where, string orderby, params CDAParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(select))
                throw new ArgumentNullException("select");

            if (string.IsNullOrWhiteSpace(from))
                throw new ArgumentNullException("from");

            // begin is clamped to 0 or more and size to at least 1, so a size of 0 fetches one
            // row.
            begin = Math.Max(begin, 0); //开始行  
            size = Math.Max(size, 1);   //行数

            /* 1、计算总数 */
            if (rows == 0)
            {
                string countSql = GetSelectPagesCountSql(select, from, where, orderby);

                // The same parameters serve both the count and the page query, since both use the
                // same where text.
                object countObj = ExecuteScalar(countSql, parameters);
                if (countObj == null || countObj == DBNull.Value)
                    return null;

                /* 3、无数据 */
                rows = Convert.ToInt32(countObj);
                if (rows == 0 || begin >= rows)
                    return null;
            }

            /* 5、获取数据 */
            string commandText = GetSelectPageBeginSql(begin, size, select, from, where, orderby);
            // The provider-specific page SQL comes from GetSelectPageBeginSql, which the base only
            // throws from.
            return ExecuteDatatable(commandText, parameters);
        }

        /// <summary>
        /// 获取总行数的SQL 要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="from">查询表名称</param>
        /// <param name="where">查询条件</param>
        /// <returns></returns>
        public virtual string GetSelectPagesCountSql(string from, string where)
        {
            // Count for a table and condition only; the select list and ordering play no part in a
            // count.
            return GetSelectPagesCountSql(null, from, where, null);
        }

        /// <summary>
        /// 获取总行数的SQL 要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="select">要查询的字段列表 col1,col2,col3</param>
        /// <param name="from">查询表名称</param>
        /// <param name="where">查询条件</param>
        /// <param name="orderby">排序条件</param>
        /// <returns></returns>
        public virtual string GetSelectPagesCountSql(string select, string from, string where, string orderby)
        {
            // The base ignores select and orderby. where must be the bare condition, since " where
            // " is added here; for example, "age > 18" with table users gives "select count(*)
            // from users where age > 18".
            if (string.IsNullOrWhiteSpace(where))
                return "select count(*) from " + from;

            return "select count(*) from " + from + " where " + where;
        }

        /// <summary>
        /// [开始行 - 行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="begin">开始行</param>
        /// <param name="size">行数</param>
        /// <param name="select">要查询的字段列表 col1,col2,col3</param>
        /// <param name="from">查询表名称</param>
        /// <param name="where">查询条件</param>
        /// <param name="orderby">排序条件</param>
        /// <returns></returns>
        public virtual string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby)
        {
            // The base throws NotImplementedException, so a derived type must override this before
            // SelectPageCore can return data.
            throw new NotImplementedException("GetSelectPageBeginSql");
        }

        /// <summary>
        /// [页码 - 每页行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="select"></param>
        /// <param name="from"></param>
        /// <param name="where"></param>
        /// <param name="orderby"></param>
        /// <returns></returns>
        public virtual string GetSelectPagesSql(int page, int size, string select, string from, string where, string orderby)
        {
            // Converts a 1-based page to a start row: page 2 with size 10 gives begin 10.
            return GetSelectPageBeginSql((page - 1) * size, size, select, from, where, orderby);
        }

        #endregion Begin SqlOrderBy SqlParameter

        #region Begin SqlParameter

        /// <summary>
        /// [开始行 - 行数] 分页查询
        /// </summary>
        /// <param name="begin">开始行</param>
        /// <param name="size">行数</param>
        /// <param name="rows">总行数，返回</param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual DataTable SelectPageBegin(int begin, int size, out int rows, string sql, params CDAParameter[] parameters)
        {
            rows = 0;
            // Raw-SQL variant: the whole query is wrapped instead of being assembled from parts.
            return SelectPageCore(begin, size, ref rows, sql, parameters);
        }

        /// <summary>
        /// [页码 - 行数] 分页查询
        /// </summary>
        /// <param name="page">指定页</param>
        /// <param name="size">行数</param>
        /// <param name="rows">总行数，返回</param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual DataTable SelectPages(int page, int size, out int rows, string sql, params CDAParameter[] parameters)
        {
            rows = 0;
            return SelectPageCore((page - 1) * size, size, ref rows, sql, parameters);
        }

        /// <summary>
        /// [不返回总行数] [页码 - 行数] 分页查询
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual DataTable SelectPages(int page, int size, string sql, params CDAParameter[] parameters)
        {
            int rows = -1;
            return SelectPageCore((page - 1) * size, size, ref rows, sql, parameters);
        }

        /// <summary>
        /// [开始行 - 行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="size"></param>
        /// <param name="rows"></param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual DataTable SelectPageCore(int begin, int size, ref int rows, string sql, params CDAParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(sql))
                throw new ArgumentNullException("sql");

            begin = Math.Max(begin, 0); //开始行  
            size = Math.Max(size, 1);   //行数

            /* 1、计算总数 */
            if (rows == 0)
            {
                // The count wraps the full query, so its joins, grouping and filters all count.
                string countSql = GetSelectPagesCountSql(sql);

                object countObj = ExecuteScalar(countSql, parameters);
                if (countObj == null || countObj == DBNull.Value)
                    return null;

                /* 3、无数据 */
                rows = Convert.ToInt32(countObj);
                if (rows == 0 || begin >= rows)
                    return null;
            }

            /* 5、获取数据 */
            string commandText = GetSelectPageBeginSql(begin, size, sql);
            return ExecuteDatatable(commandText, parameters);
        }

        /// <summary>
        /// 获取SQL的总行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public virtual string GetSelectPagesCountSql(string sql)
        {
            // For example, "select id from users" gives "select count(*) from (select id from
            // users) t_count". The alias names the derived table, which databases such as MySQL
            // and PostgreSQL require.
            return "select count(*) from (" + sql + ") t_count";
        }

        /// <summary>
        /// [开始行 - 行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="begin">开始行</param>
        /// <param name="size">行数</param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public virtual string GetSelectPageBeginSql(int begin, int size, string sql)
        {
            // Also throws in the base; a derived type must override it for raw-SQL paging.
            throw new NotImplementedException("GetSelectPageBeginSql");
        }

        /// <summary>
        /// [页码 - 每页行数] 分页查询，要求order by 字段的值是惟一的
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public virtual string GetSelectPagesSql(int page, int size, string sql)
        {
            // Same page-to-row conversion as the part-based overload.
            return GetSelectPageBeginSql((page - 1) * size, size, sql);
        }

        #endregion Begin SqlParameter

        #endregion 分页

        #region 参数名

        /// <summary>
        /// 设置 四种格式参数名
        ///     1、DataAccess.ParameterType 为 Db 时，应为 [dbparameter] 这种格式，Direct 格式
        ///     2、DataAccess.ParameterType 为 CDA 时， 应为 [@sourceName@] 这种格式，CDA 格式
        ///     3、以[@]为首尾时为Delay 格式，[@sourceName@]数据提供源列名，Delay 格式
        ///     4、以[{prefix}]为首时为Ignore 格式，传入的参数名 [{prefix}dbparameter]（数据库参数名），可无远程调用
        /// 依次设置 3
        ///             DbParameterName
        ///             SourceName
        ///             CDAParameterName
        /// </summary>
        /// <param name="p"></param>
        /// <param name="prefix"></param>
        public static void SetParameterName(CDAParameter p, char prefix)
        {
            // Nothing to resolve without a ParameterName, so all three derived names stay as they
            // are.
            if (string.IsNullOrEmpty(p.ParameterName))
                return;

            // Resolution happens once: an existing SourceName means the names were already set,
            // either by an earlier call or by the caller. Changing ParameterName afterwards has no
            // effect until SourceName is cleared.
            if (string.IsNullOrEmpty(p.SourceName) == false)
                return;

            string pname = p.ParameterName;
            // Branch order matters: with '@' as the prefix, "@id@" must hit this test first or it
            // would be taken as a provider name. For example, "@user_id@" with ':' gives
            // SourceName user_id, DbParameterName :user_id and CDAParameterName @user_id@. A lone
            // "@" passes this test, and the resulting negative length makes Substring throw.
            if (pname.StartsWith(BaseParameterPrefix) && pname.EndsWith(BaseParameterSuffix))
            {
                p.CDAParameterName = pname;

                int start = BaseParameterPrefix.Length;
                int length = pname.Length - BaseParameterSuffix.Length - start;
                p.SourceName = pname.Substring(start, length);
                p.DbParameterName = prefix + p.SourceName;
            }
            else if (pname[0] == prefix)
            {
                // Provider form, such as ":user_id": kept as the provider name, with the one
                // prefix character dropped to give the source name.
                p.DbParameterName = pname;
                p.SourceName = pname.Substring(1);
                p.CDAParameterName = BaseParameterPrefix + p.SourceName + BaseParameterSuffix;
            }
            else
            {
                // Plain form, such as "user_id": used as the source name, with the prefixed and
                // "@…@" forms built from it.
                p.SourceName = pname;
                p.DbParameterName = prefix + pname;
                p.CDAParameterName = BaseParameterPrefix + pname + BaseParameterSuffix;
            }
        }

        /// <summary>
        /// 设置 四种格式参数名
        ///     1、DataAccess.ParameterType 为 Db 时，应为 [dbparameter] 这种格式，Direct 格式
        ///     2、DataAccess.ParameterType 为 CDA 时， 应为 [@sourceName@] 这种格式，CDA 格式
        ///     3、以[@]为首尾时为Delay 格式，[@sourceName@]数据提供源列名，Delay 格式
        ///     4、以[{prefix}]为首时为Ignore 格式，传入的参数名 [{prefix}dbparameter]（数据库参数名），可无远程调用
        /// 依次设置 3
        ///             DbParameterName
        ///             SourceName
        ///             CDAParameterName
        /// </summary>
        /// <param name="p"></param>
        /// <param name="prefix"></param>
        /// <param name="sql">为 null 时，转化到此，成功，继续</param>
        /// <returns>为 false 时，转化失败</returns>
        public static bool SetParameterName(CDAParameter p, char prefix, ref string sql)
        {
            // Names are resolved first, because the rewrite below needs both CDAParameterName and
            // DbParameterName.
            SetParameterName(p, prefix);

            // Db items, and a null or empty sql, leave sql unchanged and return true.
            if (p.ParameterType != SQLParameterType.Db &&
                string.IsNullOrEmpty(sql) == false)
            {
                // A CDA item must appear in sql. Every occurrence, such as "@id@", becomes the
                // provider name, such as ":id"; if the placeholder is missing, sql is left
                // unchanged and false is returned.
                if (p.ParameterType == SQLParameterType.CDA)
                {
                    if (sql.Contains(p.CDAParameterName))
                        sql = sql.Replace(p.CDAParameterName, p.DbParameterName);
                    else
                        return false;
                }
                else if (p.ParameterType == SQLParameterType.Delay)
                {
                    // A Delay item is replaced when present, but a missing placeholder still
                    // returns true.
                    if (sql.Contains(p.CDAParameterName))
                        sql = sql.Replace(p.CDAParameterName, p.DbParameterName);
                }
            }
            // Any other parameter type also ends here with true.
            return true;
        }

        /// <summary>
        /// 设置 四种格式参数名
        ///     1、DataAccess.ParameterType 为 Db 时，应为 [dbparameter] 这种格式，Direct 格式
        ///     2、DataAccess.ParameterType 为 CDA 时， 应为 [@sourceName@] 这种格式，CDA 格式
        ///     3、以[@]为首尾时为Delay 格式，[@sourceName@]数据提供源列名，Delay 格式
        ///     4、以[{prefix}]为首时为Ignore 格式，传入的参数名 [{prefix}dbparameter]（数据库参数名），可无远程调用
        /// 依次设置 3
        ///             DbParameterName
        ///             SourceName
        ///             CDAParameterName
        /// </summary>
        /// <param name="p"></param>
        public virtual void SetParameterName(CDAParameter p)
        {
            // Resolves with this instance's ParameterPrefix.
            SetParameterName(p, ParameterPrefix);
        }

        /// <summary>
        /// 设置 四种格式参数名
        ///     1、DataAccess.ParameterType 为 Db 时，应为 [dbparameter] 这种格式，Direct 格式
        ///     2、DataAccess.ParameterType 为 CDA 时， 应为 [@sourceName@] 这种格式，CDA 格式
        ///     3、以[@]为首尾时为Delay 格式，[@sourceName@]数据提供源列名，Delay 格式
        ///     4、以[{prefix}]为首时为Ignore 格式，传入的参数名 [{prefix}dbparameter]（数据库参数名），可无远程调用
        /// 依次设置 3
        ///             DbParameterName
        ///             SourceName
        ///             CDAParameterName
        /// </summary>
        /// <param name="p"></param>
        /// <param name="sql">为 null 时，转化到此，成功，继续</param>
        /// <returns>为 false 时，转化失败</returns>
        public virtual bool SetParameterName(CDAParameter p, ref string sql)
        {
            // Rewrites sql using this instance's ParameterPrefix.
            return SetParameterName(p, ParameterPrefix, ref sql);
        }

        #endregion 参数名

        private static string GetAbsolutePath(string relativePath)
        {
            // Path.Combine returns relativePath unchanged when it is already rooted, so absolute
            // names pass through.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }
    }
}
