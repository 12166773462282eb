// Stands in for Oracle.ManagedDataAccess.Client.OracleException (ODP.NET managed driver): an error of the
// database server or of the connection, here wrapping the NpgsqlException/PostgresException of PostgreSQL.
namespace Oracle.ManagedDataAccess.Client
{
    using Npgsql;
    using System;
    using System.Data.Common;

    /// <summary>
    /// 数据库返回的错误
    /// </summary>
    public sealed class OracleException : DbException
    {
        internal OracleException(NpgsqlException inner)
            : base(inner is PostgresException pg ? pg.SqlState + ": " + pg.MessageText : inner.Message, inner)
        {
        }

        internal OracleException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
