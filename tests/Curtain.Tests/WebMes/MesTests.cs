using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using ALVITIA.EvbeRel.WebMes;
using Curtain.DataAccess;
using Xunit;

namespace Curtain.Tests.WebMes
{
    /// <summary>
    /// mes 与 Easyui.ExecuteJsonResult 在 webmes 库上 (DataAccess 进程默认数据源，故与 002 的同一 Collection)；
    /// 测试用户 t005_1 (T005 / u1 / pw) 每个测试重建，管理员 1 及其权限为初始数据
    /// </summary>
    [Collection("Curtain.DataAccess defaults")]
    public class MesTests
    {
        private const string Settings = "UPDATE TP_MST_SYSTEMSETTING SET SETTINGVALUE = CASE SETTINGCODE WHEN 'S_LGN_0001' THEN '5' ELSE '1' END WHERE SETTINGCODE IN ('S_LGN_0001', 'S_LGN_0002');";

        public MesTests()
        {
            TestWeb.UseWebMes();
            TestWeb.Exec(Settings + @"DELETE FROM TP_MST_USER WHERE USERID LIKE 't005%';
                INSERT INTO TP_MST_USER (USERID, ACCOUNTID, ACCOUNTCODE, USERCODE, USERNAME, PASSWORD) VALUES ('t005_1', 't005', 'T005', 'u1', '测试', 'pw');
                INSERT INTO TP_MST_USERLOGIN (USERID, SESSIONKEY, WEBSESSIONKEY) VALUES ('t005_1', 't005-key', 't005-web');");
        }

        private static string Login(string column)
        {
            return TestWeb.Scalar("SELECT " + column + " FROM TP_MST_USERLOGIN WHERE USERID = 't005_1'");
        }

        [Fact]
        public void LoginByParaFillsSessionAndLoginRow()
        {
            HttpContext context = TestWeb.Context();
            JsonResult result = mes.LoginByPara("T005", "u1", "pw", true);
            Assert.True(result.success, result.message);
            Assert.Equal("t005_1", context.Session["userId"]);
            string key = (string)context.Session["webSessionKey"];
            Assert.Equal(key, context.Session["sessionKey"]);
            Assert.Equal("1|0|" + key + "|" + key, Login("WEBISLOGIN || '|' || MISSTIMES || '|' || WEBSESSIONKEY || '|' || SESSIONKEY"));
        }

        [Fact]
        public void WrongPasswordCountsMissesAndLocksUntilLockEnds()
        {
            HttpContext context = TestWeb.Context();
            Assert.Contains("登录失败次数：1，", mes.LoginByPara("T005", "u1", "bad").message);
            TestWeb.Exec("UPDATE TP_MST_USERLOGIN SET MISSTIMES = 4 WHERE USERID = 't005_1'");
            Assert.StartsWith("用户账户已被锁定！", mes.LoginByPara("T005", "u1", "bad").message);
            Assert.Equal("1", Login("ISLOCKED"));
            Assert.Equal("01:00:00", TestWeb.Scalar("SELECT LIMITENDTIME - LIMITSTARTTIME FROM TP_MST_USER WHERE USERID = 't005_1'"));

            JsonResult locked = mes.LoginByPara("T005", "u1", "pw");
            Assert.False(locked.success);
            Assert.StartsWith("用户账户已被锁定！", locked.message);
            Assert.Null(context.Session["userId"]);

            TestWeb.Exec("UPDATE TP_MST_USER SET LIMITENDTIME = LIMITSTARTTIME WHERE USERID = 't005_1'");
            Assert.True(mes.LoginByPara("T005", "u1", "pw").success);
            Assert.Equal("0|0", Login("ISLOCKED || '|' || MISSTIMES"));
        }

        [Fact]
        public void LoginBySessionKeyFillsSession()
        {
            HttpContext context = TestWeb.Context();
            Assert.False(mes.LoginBySessionKey("t005-none").success);
            Assert.Null(context.Session["userId"]);
            Assert.True(mes.LoginBySessionKey("t005-key").success);
            Assert.Equal("t005_1", context.Session["userId"].ToString());
            Assert.Equal("t005-web", context.Session["webSessionKey"].ToString());
            Assert.Equal("1", Login("WEBISLOGIN"));
        }

        [Fact]
        public void LoginCheckBySessionOrSessionKey()
        {
            TestWeb.Context();
            Assert.False(mes.LoginCheck());
            TestWeb.Context("sessionKey=t005-key");
            Assert.True(mes.LoginCheck());
            TestWeb.Context();
            mes.LoginByPara("T005", "u1", "pw");
            TestWeb.Exec("UPDATE TP_MST_USERLOGIN SET WEBISLOGIN = '0' WHERE USERID = 't005_1'");
            Assert.True(mes.LoginCheck());
            Assert.Equal("0", Login("WEBISLOGIN"));
        }

        [Fact]
        public void SessionGetAndClear()
        {
            HttpContext context = TestWeb.Context();
            context.Session["userId"] = "t005_1";
            context.Session["empty"] = null;
            context.Session["count"] = 3;
            DataTable session = mes.SessionGet();
            Assert.Equal(new[] { "userId", "count" }, session.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "t005_1", "3" }, session.Rows.Cast<DataRow>().Single().ItemArray);
            mes.SessionClear();
            Assert.Empty(context.Session);
            Assert.Equal(0, mes.SessionGet().Rows.Count);
        }

        [Fact]
        public void RightCheckAndPurviewFromSeededRights()
        {
            HttpContext context = TestWeb.Context();
            context.Session["userId"] = "1";
            Assert.True(mes.RightCheck("pages/plan/plan_list.aspx"));
            Assert.False(mes.RightCheck("pages/system/user_list.aspx"));
            Assert.False(mes.RightCheck("plan")); // only part of a granted function's name
            Assert.Equal(new[] { "10", "20" }, mes.RightPurview(0).Split(',').OrderBy(p => p));
            context.Session["userId"] = "t005_1";
            Assert.Equal("", mes.RightPurview(0));
        }

        [Fact]
        public void GetSettingAndLoginSettingDefaults()
        {
            Assert.Equal("5", mes.GetSetting("S_LGN_0001"));
            Assert.Equal(5, mes.LoginSetting.MissTimes);
            Assert.Equal(1, mes.LoginSetting.LockHour);
            try
            {
                TestWeb.Exec("UPDATE TP_MST_SYSTEMSETTING SET SETTINGVALUE = NULL WHERE SETTINGCODE IN ('S_LGN_0001', 'S_LGN_0002')");
                Assert.Equal(3, mes.LoginSetting.MissTimes);
                Assert.Equal(2, mes.LoginSetting.LockHour);
            }
            finally
            {
                TestWeb.Exec(Settings);
            }
        }

        [Fact]
        public void ExecuteJsonResultPagesByRequest()
        {
            const string sql = "SELECT FUNCTIONCODE, FUNCTIONNAME FROM TP_SYS_FUNCTION WHERE FUNCTIONCODE LIKE @CODE@ ORDER BY FUNCTIONCODE";
            using (IDataAccess da = Curtain.DataAccess.DataAccess.Create())
            {
                TestWeb.Context();
                JsonResult all = Easyui.ExecuteJsonResult(da, sql, new List<CDAParameter> { new CDAParameter("CODE", "01%") });
                Assert.Equal(5, all.total);
                Assert.Equal(5, ((DataTable)all.rows).Rows.Count);

                TestWeb.Context("page=2&rows=2");
                JsonResult page = Easyui.ExecuteJsonResult(da, sql, new List<CDAParameter> { new CDAParameter("CODE", "01%") });
                Assert.Equal(5, page.total);
                Assert.Equal(new[] { "010101", "010102" }, ((DataTable)page.rows).Rows.Cast<DataRow>().Select(r => r["FUNCTIONCODE"].ToString()));
            }
        }
    }
}
