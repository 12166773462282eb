using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;

using Curtain.DataAccess.Core;
using MySql.Data.MySqlClient;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace Curtain.DataAccess.SqlHelpers
{
    /// <summary>
    /// PostgreSQL (Npgsql) 执行帮助类
    /// </summary>
    internal sealed class NpgsqlHelper : DbHelper<NpgsqlConnection, NpgsqlTransaction, NpgsqlParameter, NpgsqlDataReader, NpgsqlDataAdapter, NoCommandSetup>
    {
        private NpgsqlHelper() { }
    }

    /// <summary>
    /// MySql / MariaDB 执行帮助类
    /// </summary>
    internal sealed class MySQLHelper : DbHelper<MySqlConnection, MySqlTransaction, MySqlParameter, MySqlDataReader, MySqlDataAdapter, NoCommandSetup>
    {
        private MySQLHelper() { }
    }

    /// <summary>
    /// SQLite 执行帮助类
    /// </summary>
    internal sealed class SQLiteHelper : DbHelper<SQLiteConnection, SQLiteTransaction, SQLiteParameter, SQLiteDataReader, SQLiteDataAdapter, NoCommandSetup>
    {
        private SQLiteHelper() { }
    }

    /// <summary>
    /// SQL Server 执行帮助类
    /// </summary>
    internal sealed class SqlHelper : DbHelper<SqlConnection, SqlTransaction, SqlParameter, SqlDataReader, SqlDataAdapter, NoCommandSetup>
    {
        private SqlHelper() { }
    }

    /// <summary>
    /// Oracle 执行帮助类
    /// </summary>
    internal sealed class OracleHelper : DbHelper<OracleConnection, OracleTransaction, OracleParameter, OracleDataReader, OracleDataAdapter, OracleHelper.BindByNameSetup>
    {
        private OracleHelper() { }

        /// <summary>
        /// 语句中的 :name 参数按名称绑定
        /// </summary>
        internal struct BindByNameSetup : ICommandSetup
        {
            public void Setup(DbCommand command)
            {
                ((OracleCommand)command).BindByName = true;
            }
        }
    }
}
