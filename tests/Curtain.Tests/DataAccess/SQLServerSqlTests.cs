using System.Data;
using Curtain.DataAccess;
using Xunit;

namespace Curtain.Tests.DataAccess
{
    /// <summary>
    /// No SQL Server runs here: the SQL text and the type mapping the SQL Server provider produces.
    /// </summary>
    public class SQLServerSqlTests
    {
        [Theory]
        [InlineData(DataType.Float, SqlDbType.Real)]
        [InlineData(DataType.Double, SqlDbType.Float)]
        [InlineData(DataType.TimeStamp, SqlDbType.DateTime2)]
        public void TypeMapping_BothWays(DataType dataType, SqlDbType sqlDbType)
        {
            Assert.Equal(sqlDbType, SQLServer.ToDBType(dataType));
            Assert.Equal(dataType, SQLServer.ToDataType(sqlDbType));
        }

        [Theory]
        [InlineData(SQLServerVersion.v2012, "a", "select a, b from t where a > 1 order by a offset 10 rows fetch next 5 rows only")]
        [InlineData(SQLServerVersion.v2008, "a", "select top 5 t_source.* from (select top 15 row_number() over(order by a) as rowno, a, b from t where a > 1 order by a) t_source where rowno > 10")]
        // no order given: SQL Server still needs one for offset/fetch and row_number()
        [InlineData(SQLServerVersion.v2012, "", "select a, b from t where a > 1 order by (select null) offset 10 rows fetch next 5 rows only")]
        [InlineData(SQLServerVersion.v2008, "", "select top 5 t_source.* from (select top 15 row_number() over(order by (select null)) as rowno, a, b from t where a > 1) t_source where rowno > 10")]
        public void PagingSql_ByVersion(SQLServerVersion version, string orderby, string expected)
        {
            SQLServerVersion old = SQLServer.Version;
            try
            {
                SQLServer.Version = version;
                Assert.Equal(expected, new SQLServer().GetSelectPageBeginSql(10, 5, "a, b", "t", "a > 1", orderby));
            }
            finally
            {
                SQLServer.Version = old;
            }
        }
    }
}
