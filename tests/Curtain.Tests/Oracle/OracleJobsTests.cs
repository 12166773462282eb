using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Curtain.DataAccess;
using Npgsql;
using Xunit;
using DA = Curtain.DataAccess.DataAccess;

namespace Curtain.Tests.Oracle
{
    /// <summary>
    /// The jobs of Curtain.DataAccess's Oracle provider, through the Oracle.ManagedDataAccess stand-in on PostgreSQL
    /// with the Oracle built-ins of stubs/Oracle.ManagedDataAccess/builtins.sql (all on table t002o_item, so one class).
    /// </summary>
    /// <remarks>DataAccess.AddConnectionParameter writes a process-wide dictionary: with the defaults' collection.</remarks>
    [Collection("Curtain.DataAccess defaults")]
    public class OracleJobsTests
    {
        /// <summary>server, port, service name (the PostgreSQL database), user, password</summary>
        private static readonly string[] Parts;

        static OracleJobsTests()
        {
            var pg = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("CURTAIN_PG")
                ?? "Server=127.0.0.1;Port=5432;Database=curtain;User Id=curtain;Password=curtain;");
            Parts = new[] { pg.Host, pg.Port.ToString(), pg.Database, pg.Username, pg.Password };

            using (var connection = new NpgsqlConnection(pg.ConnectionString))
            {
                connection.Open();
                new NpgsqlCommand(File.ReadAllText(Builtins()), connection).ExecuteNonQuery();
            }
        }

        private static string Builtins([CallerFilePath] string here = null)
        {
            return Path.Combine(Path.GetDirectoryName(here), "../../../stubs/Oracle.ManagedDataAccess/builtins.sql");
        }

        public class Item
        {
            public string name { get; set; }
            public int qty { get; set; }
        }

        private static DA WithItems()
        {
            DA da = DA.Create(DataBaseType.Oracle, Parts);
            da.ExecuteNonQuery("drop table if exists t002o_item");
            da.ExecuteNonQuery("create table t002o_item (id serial primary key, name varchar(50), qty int, made timestamp)");
            return da;
        }

        private static int[] Quantities(IDataAccess da)
        {
            return da.ExecuteDatatable("select qty from t002o_item order by qty").Rows.Cast<DataRow>()
                .Select(r => Convert.ToInt32(r[0])).ToArray();
        }

        private static void Add(IDataAccess da, params int[] quantities)
        {
            foreach (int qty in quantities)
            {
                da.ExecuteNonQuery("insert into t002o_item (name, qty) values (@NAME@, @QTY@)",
                    new CDAParameter("NAME", "n" + qty), new CDAParameter("QTY", qty));
            }
        }

        [Fact]
        public void Create_ByStringPartsAndKey()
        {
            string tns = DA.GetConnectionString(DataBaseType.Oracle, Parts);
            Assert.StartsWith("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=" + Parts[0] + ")(PORT=" + Parts[1] + "))", tns);
            DA.AddConnectionParameter("t002o", DataBaseType.Oracle, tns);
            foreach (DA da in new[] { DA.Create(DataBaseType.Oracle, tns), DA.Create(DataBaseType.Oracle, Parts), DA.Create("t002o") })
            {
                using (da)
                {
                    Assert.IsType<Curtain.DataAccess.Oracle>(da);
                    Assert.Equal(7, da.ExecuteScalar<int>("select 3 + 4 from dual"));
                }
            }
        }

        [Fact]
        public void Execute_OracleSqlWithNamedParameters()
        {
            using (DA da = WithItems())
            {
                var made = new DateTime(2026, 12, 10, 8, 30, 0);
                Assert.Equal(1, da.ExecuteNonQuery("insert into t002o_item (name, qty, made) values (@NAME@, @QTY@, @MADE@)",
                    new CDAParameter("NAME", "bolt"), new CDAParameter("QTY", "5", DataType.VarChar), new CDAParameter("MADE", made, DataType.DateTime)));
                Add(da, 7);
                var qty = new CDAParameter("QTY", 5);

                Assert.Equal("bolt#5", da.ExecuteDatatable("select name || '#' || qty as label from t002o_item where qty = @QTY@", qty).Rows[0]["LABEL"]);
                Assert.Equal(made, da.ExecuteDataset("select made from t002o_item where qty = @QTY@", qty).Tables[0].Rows[0][0]);
                using (var reader = da.ExecuteReader("select nvl(made, @MADE@) from t002o_item order by qty", new CDAParameter("MADE", made.AddDays(1))))
                {
                    Assert.True(reader.Read() && reader.Read());
                    Assert.Equal(made.AddDays(1), reader.GetDateTime(0));
                }
                // mes.RightPurview's query: the group's values joined with ',', '' for none
                string sql = "select nvl(wmsys.wm_concat(name), '') from t002o_item where qty >= @QTY@";
                Assert.Equal(new[] { "bolt", "n7" }, da.ExecuteScalar(sql, qty).ToString().Split(',').OrderBy(s => s));
                Assert.Equal("", da.ExecuteScalar(sql, new CDAParameter("QTY", 9)).ToString());
            }
        }

        [Fact]
        public void StoredProcedure_FillsOutputParameter()
        {
            using (DA da = DA.Create(DataBaseType.Oracle, Parts))
            {
                da.ExecuteNonQuery("create or replace function t002o_scale(p_qty int, p_times int, out p_total int) as $$ begin p_total := p_qty * 10 + p_times; end $$ language plpgsql");
                var total = new CDAParameter("P_TOTAL", DataType.Int32, ParameterDirection.Output);
                da.ExecuteSPNonQuery("t002o_scale", new CDAParameter("P_TIMES", 3, DataType.Int32), total, new CDAParameter("P_QTY", 14, DataType.Int32));
                Assert.Equal(143, Convert.ToInt32(total.Value));
            }
        }

        [Fact]
        public void Transaction_CommitRollbackAndSavePoint()
        {
            using (DA da = WithItems())
            {
                da.BeginTransaction();
                Add(da, 1);
                da.Rollback();
                da.BeginTransaction();
                Add(da, 2);
                da.SavePoint("t002o_sp");
                Add(da, 3);
                da.Rollback("t002o_sp");
                Add(da, 4);
                da.Commit();
                Add(da, 5);
                Assert.Equal(new[] { 2, 4, 5 }, Quantities(da));
            }
        }

        [Fact]
        public void InsertUpdateAndForeach_FromSqlStrParameters()
        {
            using (DA da = WithItems())
            {
                Assert.Equal(1, da.Insert("t002o_item", CDASqlStrParameter.ForInsert("name", "bolt"), CDASqlStrParameter.ForInsert("qty", 3)));
                Assert.Equal(1, da.Update("t002o_item", CDASqlStrParameter.ForUpdate("qty", 4), CDASqlStrParameter.ForUpdateWhere("name", "bolt")));
                Assert.Equal(1, da.InsertSelect("t002o_item", "SELECT Name, Qty * @TIMES@ AS qty FROM t002o_item WHERE Name = @NAME@",
                    new CDASqlStrParameter("TIMES", 10), new CDASqlStrParameter("NAME", "bolt")));

                var table = new DataTable("t002o_item");
                table.Columns.Add("name", typeof(string));
                table.Columns.Add("qty", typeof(int));
                table.Rows.Add("a", 1);
                table.Rows.Add("b", 2);
                Assert.Equal(2, da.InsertForeach(table, CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null)));
                table.Rows[1]["qty"] = 20;
                Assert.Equal(2, da.UpdateForeach(table, CDASqlStrParameter.ForUpdate("qty", null), CDASqlStrParameter.ForUpdateWhere("name", null)));
                var items = new[] { new Item { name = "c", qty = 30 } };
                Assert.Equal(1, da.InsertForeach("t002o_item", items, CDASqlStrParameter.ForInsert("name", null), CDASqlStrParameter.ForInsert("qty", null)));
                items[0].qty = 3;
                Assert.Equal(1, da.UpdateForeach("t002o_item", items, CDASqlStrParameter.ForUpdate("qty", null), CDASqlStrParameter.ForUpdateWhere("name", null)));
                Assert.Equal(new[] { 1, 3, 4, 20, 40 }, Quantities(da));
            }
        }

        [Fact]
        public void BadStatement_RaisesCDASQLExceptionWithSqlAndValues()
        {
            using (DA da = WithItems())
            {
                var ex = Assert.Throws<CDASQLException>(() => da.ExecuteNonQuery("insert into t002o_missing (name, qty, made) values (@NAME@, @QTY@, @MADE@)",
                    new CDAParameter("NAME", "washer"), new CDAParameter("QTY", 2), new CDAParameter("MADE", new DateTime(2026, 1, 2, 3, 4, 5), DataType.DateTime)));
                Assert.Contains("values ('washer', 2, to_date('2026-01-02 03:04:05', 'yyyy-mm-dd hh24:mi:ss'))", ex.Message);
            }
        }

        /// <summary>rownum paging cannot run on PostgreSQL: the SQL text the provider builds.</summary>
        [Theory]
        [InlineData(0, null, "select rownum as rowno, a from t where (a = 1 or b = 2) and rownum <= 5")]
        [InlineData(10, null, "select * from (select rownum as rowno, a from t where (a = 1 or b = 2) and rownum <= 15) t_end where t_end.rowno > 10")]
        [InlineData(10, "a", "select * from (select rownum as rowno, t_source.* from (select a from t where a = 1 or b = 2 order by a) t_source where rownum <= 15) t_end where t_end.rowno > 10")]
        public void PagingSql_Rownum(int begin, string orderby, string expected)
        {
            Assert.Equal(expected, new global::Curtain.DataAccess.Oracle().GetSelectPageBeginSql(begin, 5, "a", "t", "a = 1 or b = 2", orderby));
        }

        /// <summary>seq.nextval / seq.currval from dual cannot run on PostgreSQL: the SQL the provider sends.</summary>
        [Fact]
        public void SequenceSql_FromDual()
        {
            using (DA da = DA.Create(DataBaseType.Oracle, Parts))
            {
                Assert.Contains("select t002o_seq.nextval from dual", Assert.Throws<CDASQLException>(() => da.GetSequenceNextval("t002o_seq")).Message);
                Assert.Contains("select t002o_seq.currval from dual", Assert.Throws<CDASQLException>(() => da.GetSequenceCurrval("t002o_seq")).Message);
            }
        }
    }
}
