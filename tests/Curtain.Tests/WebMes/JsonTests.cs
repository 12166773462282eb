using System;
using System.Data;
using System.Web;
using ALVITIA.EvbeRel.WebMes;
using Xunit;

namespace Curtain.Tests.WebMes
{
    /// <summary>
    /// Easyui 树、JsonResult/JsonExt 输出与 JsonPost (无需数据库)
    /// </summary>
    public class JsonTests
    {
        [Fact]
        public void TableToEasyUITreeNestsThreeLevels()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id");
            dt.Columns.Add("code");
            dt.Columns.Add("text");
            dt.Columns.Add("url");
            dt.Rows.Add("1", "01", "生产", "");
            dt.Rows.Add("2", "0101", "计划", "");
            dt.Rows.Add("3", "010101", "列表", "a.aspx");
            dt.Rows.Add("4", "02", "系统", "");
            Assert.Equal(",\"children\":[{\"id\":\"1\",\"text\":\"生产\",\"attributes\":{\"url\":\"\"},\"children\":[{\"id\":\"2\",\"text\":\"计划\",\"attributes\":{\"url\":\"\"}"
                + ",\"children\":[{\"id\":\"3\",\"text\":\"列表\",\"attributes\":{\"url\":\"a.aspx\"}}]}]},{\"id\":\"4\",\"text\":\"系统\",\"attributes\":{\"url\":\"\"}}]",
                Easyui.TableToEasyUITree(dt, ""));
            Assert.Equal("", Easyui.TableToEasyUITree(dt, "02"));
        }

        [Fact]
        public void JsonResultAndDataTableToJson()
        {
            Assert.Equal("{\"status\":-3,\"total\":0,\"success\":false,\"message\":\"权限错误！\",\"rows\":\"\"}", new JsonResult(JsonStatus.rightError).ToJson());
            DataTable dt = new DataTable();
            dt.Columns.Add("at", typeof(DateTime));
            dt.Rows.Add(new DateTime(2026, 12, 10, 8, 30, 0));
            Assert.Equal("{\"status\":0,\"total\":1,\"success\":true,\"message\":\"操作成功！\",\"rows\":[{\"at\":\"2026-12-10 08:30:00\"}]}", new JsonResult(dt).ToJson());
            Assert.Equal("[{\"at\":\"2026-12-10T08:30:00\"}]", dt.ToJson());
        }

        [Fact]
        public void JsonPostParameterReadsPostedBody()
        {
            HttpContext context = TestWeb.Context("", "{\"LN\":\"1\",\"PN\":\"甲\"}");
            Assert.Equal("{\"LN\":\"1\",\"PN\":\"甲\"}", JsonPost.Parameter());
            Assert.Equal("application/json", context.Response.ContentType);
        }
    }
}
