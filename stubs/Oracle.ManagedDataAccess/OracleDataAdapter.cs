// Stands in for Oracle.ManagedDataAccess.Client.OracleDataAdapter (ODP.NET managed driver): Fill through the
// select command's OracleDataReader (DbDataAdapter does the work).
namespace Oracle.ManagedDataAccess.Client
{
    using System.Data.Common;

    /// <summary>
    /// 填充 DataSet / DataTable 的数据适配器
    /// </summary>
    public sealed class OracleDataAdapter : DbDataAdapter
    {
    }
}
