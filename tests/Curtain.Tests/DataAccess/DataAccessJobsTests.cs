using System.Data;
using System.Linq;
using Curtain.DataAccess;
using Xunit;
using DA = Curtain.DataAccess.DataAccess;

namespace Curtain.Tests.DataAccess
{
    /// <summary>
    /// The jobs of Curtain.DataAccess on PostgreSQL, MariaDB and SQLite (all on t002_item, so one class).
    /// </summary>
    /// <remarks>DataAccess.AddConnectionParameter writes a process-wide dictionary: with the defaults' collection.</remarks>
    [Collection("Curtain.DataAccess defaults")]
    public class DataAccessJobsTests
    {
        public class Item
        {
            public object id { get; set; }
            public string name { get; set; }
            public int qty { get; set; }
        }

        private static DataTable ItemTable(params int[] quantities)
        {
            var table = new DataTable("t002_item");
            table.Columns.Add("id", typeof(long));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("qty", typeof(int));
            foreach (int qty in quantities)
            {
                table.Rows.Add(0L, "n" + qty, qty);
            }
            return table;
        }

        private static int[] Quantities(IDataAccess da)
        {
            return da.ExecuteDatatable("select qty from t002_item order by qty").Rows.Cast<DataRow>()
                .Select(r => System.Convert.ToInt32(r[0])).ToArray();
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void Create_ByConnectionStringPartsAndKey(DataBaseType type)
        {
            DA.AddConnectionParameter("t002_" + type, type, DA.GetConnectionString(type, TestDb.Parts(type)));
            var created = new[]
            {
                DA.Create(type, TestDb.ConnectionString(type)),
                DA.Create(type, TestDb.Parts(type)),
                DA.Create("t002_" + type),
            };
            foreach (var da in created)
            {
                using (da)
                {
                    Assert.Equal(type, da.DataBaseType);
                    Assert.Equal(7, da.ExecuteScalar<int>("select 3 + 4"));
                }
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void Execute_WithNamedParameters(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                Assert.Equal(1, da.ExecuteNonQuery("insert into t002_item (name, qty) values (@NAME@, @QTY@)",
                    new CDAParameter("NAME", "bolt"), new CDAParameter("QTY", 5)));
                var qty = new CDAParameter("QTY", 5);

                Assert.Equal("bolt", da.ExecuteDatatable("select name from t002_item where qty = @QTY@", qty).Rows[0][0]);
                Assert.Single(da.ExecuteDataset("select name from t002_item where qty = @QTY@", qty).Tables[0].Rows);
                using (var reader = da.ExecuteReader("select name from t002_item where qty = @QTY@", qty))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("bolt", reader.GetString(0));
                }
                Assert.Equal(1, da.ExecuteScalar<int>("select count(*) from t002_item where name = @NAME@", new CDAParameter("NAME", "bolt")));
                // SQL NULL, as no value at all
                Assert.Null(da.ExecuteScalar<int?>("select max(qty) from t002_item where qty > @QTY@", qty));
                Assert.Null(da.ExecuteScalar<string>("select max(name) from t002_item where qty > @QTY@", qty));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL, "create or replace function t002_twice(p_in int, out p_out int) as $$ begin p_out := p_in * 2; end $$ language plpgsql")]
        [InlineData(DataBaseType.MySql, "create or replace procedure t002_twice(in p_in int, out p_out int) set p_out = p_in * 2")]
        public void StoredProcedure_FillsOutputParameter(DataBaseType type, string create)
        {
            using (var da = DA.CreateByString(type, TestDb.ConnectionString(type)))
            {
                da.ExecuteNonQuery(create);
                var output = new CDAParameter("p_out", DataType.Int32, ParameterDirection.Output);
                da.ExecuteSPNonQuery("t002_twice", new CDAParameter("p_in", 21, DataType.Int32), output);
                Assert.Equal(42, System.Convert.ToInt32(output.Value));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void Transaction_RollbackAndCommit(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                da.BeginTransaction();
                TestDb.AddItems(da, 1);
                da.Rollback();
                TestDb.AddItems(da, 2);
                da.BeginTransaction();
                TestDb.AddItems(da, 3);
                da.Commit();
                TestDb.AddItems(da, 4);
                Assert.Equal(new[] { 2, 3, 4 }, Quantities(da));
            }
        }

        [Fact]
        public void Transaction_RollbackToSavePoint_PostgreSQL()
        {
            using (var da = TestDb.WithItems(DataBaseType.PostgreSQL))
            {
                da.BeginTransaction();
                TestDb.AddItems(da, 1);
                da.SavePoint("t002_sp");
                TestDb.AddItems(da, 2);
                da.Rollback("t002_sp");
                da.Commit();
                Assert.Equal(new[] { 1 }, Quantities(da));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void InsertUpdateAndInsertSelect_FromSqlStrParameters(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                Assert.Equal(1, da.Insert("t002_item", CDASqlStrParameter.ForInsert("name", "bolt"), CDASqlStrParameter.ForInsert("qty", 3)));
                Assert.Equal(1, da.Update("t002_item", CDASqlStrParameter.ForUpdate("qty", 4), CDASqlStrParameter.ForUpdateWhere("name", "bolt")));
                Assert.Equal(1, da.InsertSelect("t002_item", "SELECT Name, Qty * @TIMES@ AS qty\nFROM t002_item WHERE Name = @NAME@",
                    new CDASqlStrParameter("TIMES", 10), new CDASqlStrParameter("NAME", "bolt")));
                Assert.Equal(new[] { 4, 40 }, Quantities(da));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void Foreach_FromDataTable(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                Assert.Equal(2, da.InsertForeach(ItemTable(1, 2), CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null)));
                DataTable keyed = ItemTable(3);
                Assert.Equal(1, da.InsertForeachRefKey("id", keyed, CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null)));
                Assert.Equal(3L, System.Convert.ToInt64(keyed.Rows[0]["id"]));

                DataTable changes = ItemTable(10, 20);
                changes.Rows[0]["name"] = "n1";
                changes.Rows[1]["name"] = "n3";
                Assert.Equal(2, da.UpdateForeach(changes, CDASqlStrParameter.ForUpdate("qty", null), CDASqlStrParameter.ForUpdateWhere("name", null)));
                Assert.Equal(new[] { 2, 10, 20 }, Quantities(da));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void Foreach_FromObjects(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                var items = new[] { new Item { name = "a", qty = 1 }, new Item { name = "b", qty = 2 } };
                Assert.Equal(2, da.InsertForeach("t002_item", items, CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null)));
                var keyed = new[] { new Item { name = "c", qty = 3 } };
                Assert.Equal(1, da.InsertForeachRefKey("t002_item", "id", keyed, CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null)));
                Assert.Equal(3L, System.Convert.ToInt64(keyed[0].id));

                items[1].qty = 20;
                Assert.Equal(2, da.UpdateForeach("t002_item", items, CDASqlStrParameter.ForUpdate("qty", null), CDASqlStrParameter.ForUpdateWhere("name", null)));
                Assert.Equal(new[] { 1, 3, 20 }, Quantities(da));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void SelectPages_ReturnPageAndTotalRows(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                TestDb.AddItems(da, 5, 4, 3, 2, 1, 0);
                DataTable page = da.SelectPages(2, 2, out int rows, "name, qty", "t002_item", "qty > @MIN@", "qty", new CDAParameter("MIN", 0));
                Assert.Equal(5, rows);
                Assert.Equal(new[] { "n3", "n4" }, page.Rows.Cast<DataRow>().Select(r => r["name"]).ToArray());

                page = da.SelectPageBegin(4, 3, out rows, "select name from t002_item where qty > @MIN@ order by qty", new CDAParameter("MIN", 0));
                Assert.Equal(5, rows);
                Assert.Equal("n5", Assert.Single(page.Rows.Cast<DataRow>())["name"]);
            }
        }

        [Fact]
        public void Sequences_PostgreSQL()
        {
            using (var da = TestDb.WithItems(DataBaseType.PostgreSQL))
            {
                da.ExecuteNonQuery("drop sequence if exists t002_seq; create sequence t002_seq start 100");
                Assert.Equal(100L, da.GetSequenceNextval("t002_seq"));
                Assert.Equal(100L, da.GetSequenceCurrval("t002_seq"));

                DataTable keyed = ItemTable(7);
                da.InsertForeachRefKey("id", "t002_seq", keyed, CDASqlStrParameter.ForInsert("id", null),
                    CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null));
                Assert.Equal(101L, keyed.Rows[0]["id"]);
                Assert.Equal(7, da.ExecuteScalar<int>("select qty from t002_item where id = 101"));
            }
        }

        [Theory]
        [InlineData(DataBaseType.PostgreSQL)]
        [InlineData(DataBaseType.MySql)]
        [InlineData(DataBaseType.SQLite)]
        public void BadStatement_RaisesCDASQLExceptionWithSqlAndValues(DataBaseType type)
        {
            using (var da = TestDb.WithItems(type))
            {
                var ex = Assert.Throws<CDASQLException>(() => da.ExecuteNonQuery(
                    "insert into t002_missing (name) values (@NAME@)", new CDAParameter("NAME", "washer")));
                Assert.Contains("insert into t002_missing (name) values (", ex.Message);
                Assert.Contains("'washer')", ex.Message);
            }
        }
    }
}
