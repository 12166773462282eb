using System.Data;
using ALVITIA.EvbeRel.WebMes;
using Xunit;

namespace Curtain.Tests.WebMes
{
    /// <summary>
    /// Import.DataTableToDataBase：按 ALL_TAB_COLUMNS 的列写入 webmes 库的 t005_import
    /// </summary>
    public class ImportTests
    {
        private static DataTable Rows(params string[] codes)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("code");
            dt.Columns.Add("name");
            dt.Columns.Add("extra");
            foreach (string code in codes)
                dt.Rows.Add(code, "名" + code, "x");
            return dt;
        }

        [Fact]
        public void DataTableToDataBaseInsertsTableColumnsAndNamesBadRow()
        {
            using (Curtain.DataAccess.DataAccess da = TestWeb.Open())
            {
                da.ExecuteNonQuery("DROP TABLE IF EXISTS t005_import; CREATE TABLE t005_import (code varchar(5), name varchar(20), note varchar(20))");
                Assert.Equal("", Import.DataTableToDataBase(Rows("A1", "A2"), "t005_import", "", da));
                Assert.Equal("A1|名A1|-;A2|名A2|-", TestWeb.Scalar("SELECT string_agg(code || '|' || name || '|' || coalesce(note, '-'), ';' ORDER BY code) FROM t005_import"));

                Assert.Equal("行号：3 数据错误，请检查Excel数据文件！", Import.DataTableToDataBase(Rows("B1", "TOOLONG"), "t005_import", "", da));
                Assert.Equal("2", TestWeb.Scalar("SELECT count(*) FROM t005_import"));
            }
        }
    }
}
