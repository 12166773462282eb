// Stands in for Oracle.ManagedDataAccess.Client.OracleTransaction (ODP.NET managed driver): commit, rollback and
// named savepoints (Save / Rollback(name)), handed on to an NpgsqlTransaction.
namespace Oracle.ManagedDataAccess.Client
{
    using Npgsql;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// 数据库事务
    /// </summary>
    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection _connection;

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        internal NpgsqlTransaction Inner { get; }

        protected override DbConnection DbConnection => _connection;

        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

        public override void Commit() => OracleCommand.Run(() => { Inner.Commit(); return 0; });

        public override void Rollback() => OracleCommand.Run(() => { Inner.Rollback(); return 0; });

        /// <summary>
        /// 创建保存点
        /// </summary>
        public void Save(string savepointName) => OracleCommand.Run(() => { Inner.Save(savepointName); return 0; });

        /// <summary>
        /// 回滚到保存点
        /// </summary>
        public void Rollback(string savepointName) => OracleCommand.Run(() => { Inner.Rollback(savepointName); return 0; });

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
