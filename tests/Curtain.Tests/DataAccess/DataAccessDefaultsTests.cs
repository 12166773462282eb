using System.Data;
using Curtain.DataAccess;
using Xunit;
using DA = Curtain.DataAccess.DataAccess;

namespace Curtain.Tests.DataAccess
{
    /// <summary>
    /// DataAccess.Create() from the process defaults. The defaults are process-wide: every test that sets or
    /// relies on them belongs to this collection.
    /// </summary>
    [Collection("Curtain.DataAccess defaults")]
    public class DataAccessDefaultsTests
    {
        [Theory]
        [InlineData(DataBaseType.PostgreSQL, false)]
        [InlineData(DataBaseType.MySql, false)]
        [InlineData(DataBaseType.SQLite, false)]
        [InlineData(DataBaseType.PostgreSQL, true)]
        [InlineData(DataBaseType.MySql, true)]
        [InlineData(DataBaseType.SQLite, true)] // no password: the file alone
        public void Create_FromProcessDefaults(DataBaseType type, bool byParts)
        {
            DataBaseType oldType = DA.DefaultDataBaseType;
            string oldString = DA.DefaultConnectionString, oldParts = DA.DefaultConnectionParameters;
            try
            {
                DA.DefaultDataBaseType = type;
                if (byParts)
                    DA.DefaultConnectionParameters = string.Join(";", TestDb.Parts(type));
                else
                    DA.DefaultConnectionString = TestDb.ConnectionString(type);

                using (DA da = DA.Create())
                {
                    Assert.Equal(ConnectionState.Closed, da.ConnState); // not opened before the first command
                    Assert.Equal(type, da.DataBaseType);
                    Assert.Equal(7, da.ExecuteScalar<int>("select 3 + 4"));
                }
            }
            finally
            {
                DA.DefaultDataBaseType = oldType;
                if (oldParts != null)
                    DA.DefaultConnectionParameters = oldParts;
                else
                    DA.DefaultConnectionString = oldString;
            }
        }
    }
}
