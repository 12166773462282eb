/*
 * Provides an obsolete static facade over DataAccess. It keeps no state and forwards every
 * property and method to the matching DataAccess static member. Setting a property here changes
 * the DataAccess value, and the forwarded getters read it back, so settings made through either
 * class govern later creation through both. Each creation overload maps to one DataAccess entry
 * point: Create, CreateByString or CreateByParameters.
 */
using System;
using System.Data.Common;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 创建数据库访问类或数据库参数对象的工厂类
    /// </summary>
    [Obsolete("DataAccessFactory is Obsolete, Please Use DataAccess")]
    public static class DataAccessFactory
    {
        /// <summary>
        /// 配置名称
        /// </summary>
        public static string ConfigName
        {
            get { return DataAccess.ConfigName; }
            // Writes straight through to DataAccess, so the change also affects callers that use
            // DataAccess directly.
            set { DataAccess.ConfigName = value; }
        }

        /// <summary>
        /// 配置文件的路径，为空时使用默认路径
        /// </summary>
        public static string ConfigPath
        {
            get { return DataAccess.ConfigPath; }
            // Same write-through as ConfigName; no value is cached in this class.
            set { DataAccess.ConfigPath = value; }
        }

        /// <summary>
        /// 默认数据库类型未设置时使用的默认值
        /// </summary>
        public static DataBaseType DefaultDataBaseType
        {
            get { return DataAccess.DefaultDataBaseType; }
            // Read and written on DataAccess, so this and DataAccess.DefaultDataBaseType always
            // agree.
            set { DataAccess.DefaultDataBaseType = value; }
        }

        /// <summary>
        /// 建立数据库连接的完整字符串
        /// </summary>
        public static string DefaultConnectionString
        {
            get { return DataAccess.DefaultConnectionString; }
            // Forwarded to DataAccess.DefaultConnectionString with no checks here on empty or null
            // values.
            set { DataAccess.DefaultConnectionString = value; }
        }

        /// <summary>
        /// 建立数据库连接的各种参数,
        /// </summary>
        /// <remarks>
        /// SQLpara:
        /// Server,Database,(User ID,Password,)(Integrated Security)
        /// AccessPara:
        /// Data Source,
        /// PostgreSQLpara:
        /// Server,Port,User ID,Password,Database,
        /// MySQLpara:
        /// Server,Database,User ID,Password,
        /// </remarks>
        public static string DefaultConnectionParameters
        {
            get { return DataAccess.DefaultConnectionParameters; }
            // The remarks list the expected keys for each database type, but this class only
            // forwards the string and does not parse it.
            set { DataAccess.DefaultConnectionParameters = value; }
        }

        /// <summary>
        /// 命令参数类型
        /// </summary>
        public static SQLParameterType DefaultParameterType
        {
            get { return DataAccess.DefaultParameterType; }
            // Forwarded to DataAccess.DefaultParameterType unchanged.
            set { DataAccess.DefaultParameterType = value; }
        }

        /// <summary>
        /// Empty static constructor; this class needs no type initialization of its own.
        /// </summary>
        static DataAccessFactory()
        {
        }

        /// <summary>
        /// 根据默认值创建一个访问类
        /// </summary>
        /// <returns></returns>
        public static IDataAccess CreateDataAccess()
        {
            // Whatever defaults are set on DataAccess when this runs decide the result.
            return DataAccess.Create();
        }

        /// <summary>
        /// 根据 key 创建一个访问类
        /// </summary>
        /// <returns></returns>
        public static IDataAccess CreateDataAccess(string key)
        {
            // Resolution of key is done entirely by DataAccess.Create(string).
            return DataAccess.Create(key);
        }

        /// <summary>
        /// 添加命名连接
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dataBaseType">数据库类型</param>
        /// <param name="connectionParameters"></param>
        /// <returns></returns>
        public static bool AddConnectionParameter(string key, DataBaseType dataBaseType, params string[] connectionParameters)
        {
            // Passes the params array on as a single array, so DataAccess receives the same
            // elements the caller supplied, and its bool result is returned unchanged.
            return DataAccess.AddConnectionParameter(key, dataBaseType, connectionParameters);
        }

        /// <summary>
        /// 根据指定的数据库类型及默认参数创建一个访问类
        /// </summary>
        /// <param name="databaseType">数据库类型</param>
        /// <returns></returns>
        public static IDataAccess CreateDataAccess(DataBaseType databaseType)
        {
            // A call with only a database type binds here rather than to the params overload,
            // because C# prefers the non-expanded form.
            return DataAccess.Create(databaseType);
        }

        /// <summary>
        /// 根据指定的数据库类型及连接参数创建一个访问类
        /// </summary>
        /// <param name="databaseType">数据库类型</param>
        /// <param name="connectionParameters">连接参数</param>
        /// <returns></returns>
        public static IDataAccess CreateDataAccess(DataBaseType databaseType, params string[] connectionParameters)
        {
            // Forwards to DataAccess.Create, not to CreateByParameters, unlike
            // CreateDataAccessByParameters below.
            return DataAccess.Create(databaseType, connectionParameters);
        }

        /// <summary>
        /// 根据指定的数据库类型及连接字符串创建一个访问类
        /// </summary>
        /// <param name="databaseType"></param>
        /// <returns></returns>
        public static IDataAccess CreateDataAccessByString(DataBaseType databaseType, string connectionString)
        {
            // Connection string is passed through untouched to DataAccess.CreateByString.
            return DataAccess.CreateByString(databaseType, connectionString);
        }

        /// <summary>
        /// 根据指定的数据库类型及连接参数创建一个访问类
        /// </summary>
        /// <param name="databaseType"></param>
        /// <param name="connectionParameters"></param>
        /// <returns></returns>
        public static IDataAccess CreateDataAccessByParameters(DataBaseType databaseType, params string[] connectionParameters)
        {
            // Forwards to DataAccess.CreateByParameters, a different entry point from the params
            // overload of CreateDataAccess.
            return DataAccess.CreateByParameters(databaseType, connectionParameters);
        }

        /// <summary>
        /// 根据服务器类型和连接参数生成连接字符串。
        /// </summary>
        /// <param name="databaseType">服务器类型</param>
        /// <param name="connectionParams">连接参数</param>
        /// <returns>连接字符串</returns>
        public static string GetConnectionString(DataBaseType databaseType, params string[] connectionParams)
        {
            // Building the string is left to DataAccess.GetConnectionString; this method adds
            // nothing.
            return DataAccess.GetConnectionString(databaseType, connectionParams);
        }
    }
}
