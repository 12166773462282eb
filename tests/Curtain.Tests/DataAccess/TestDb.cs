using System;
using System.IO;
using Curtain.DataAccess;
using MySql.Data.MySqlClient;
using Npgsql;

namespace Curtain.Tests.DataAccess
{
    /// <summary>
    /// The servers of the 002 tests (environment variables with defaults on 127.0.0.1) and their table t002_item.
    /// </summary>
    internal static class TestDb
    {
        public static readonly string SQLiteFile = Path.Combine(Path.GetTempPath(), "t002_curtain.db");

        public static string ConnectionString(DataBaseType type)
        {
            switch (type)
            {
                case DataBaseType.PostgreSQL:
                    return Environment.GetEnvironmentVariable("CURTAIN_PG") ?? "Server=127.0.0.1;Port=5432;Database=curtain;User Id=curtain;Password=curtain;";
                case DataBaseType.MySql:
                    return Environment.GetEnvironmentVariable("CURTAIN_MYSQL") ?? "Server=127.0.0.1;Port=3306;Database=curtain;Uid=curtain;Pwd=curtain;";
                default:
                    return "Data Source=" + SQLiteFile + ";Version=3;";
            }
        }

        /// <summary>The connection parts the provider's constructor takes.</summary>
        public static string[] Parts(DataBaseType type)
        {
            switch (type)
            {
                case DataBaseType.PostgreSQL:
                    var pg = new NpgsqlConnectionStringBuilder(ConnectionString(type));
                    return new[] { pg.Host, pg.Port.ToString(), pg.Database, pg.Username, pg.Password };
                case DataBaseType.MySql:
                    var my = new MySqlConnectionStringBuilder(ConnectionString(type));
                    return new[] { my.Server, my.Port.ToString(), my.Database, my.UserID, my.Password };
                default:
                    return new[] { SQLiteFile, "" };
            }
        }

        /// <summary>Opens a data access object on a fresh, empty t002_item (id, name, qty).</summary>
        public static Curtain.DataAccess.DataAccess WithItems(DataBaseType type)
        {
            var da = Curtain.DataAccess.DataAccess.CreateByString(type, ConnectionString(type));
            string id = type == DataBaseType.PostgreSQL ? "id serial primary key"
                : type == DataBaseType.MySql ? "id bigint auto_increment primary key" : "id integer primary key autoincrement";
            da.ExecuteNonQuery("drop table if exists t002_item");
            da.ExecuteNonQuery("create table t002_item (" + id + ", name varchar(50), qty int)");
            return da;
        }

        public static void AddItems(IDataAccess da, params int[] quantities)
        {
            foreach (int qty in quantities)
            {
                da.ExecuteNonQuery("insert into t002_item (name, qty) values (@NAME@, @QTY@)",
                    new CDAParameter("NAME", "n" + qty), new CDAParameter("QTY", qty));
            }
        }
    }
}
