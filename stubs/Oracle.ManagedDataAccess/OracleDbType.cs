// Stands in for Oracle.ManagedDataAccess.Client.OracleDbType (ODP.NET managed driver): the members
// Curtain.DataAccess's Oracle provider uses, each handed on to an NpgsqlDbType (PostgreSQL stands in for Oracle).
namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// Oracle 数据类型
    /// </summary>
    public enum OracleDbType
    {
        Blob,
        Char,
        Date,
        Decimal,
        Double,
        Int16,
        Int32,
        Int64,
        NChar,
        NVarchar2,
        RefCursor,
        Single,
        TimeStamp,
        Varchar2,
        XmlType,
    }
}
