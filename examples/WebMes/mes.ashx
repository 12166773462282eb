<%@ WebHandler Language="C#" Class="WebMesHandler" %>

using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using ALVITIA.EvbeRel.WebMes;
using Curtain.DataAccess;
using Newtonsoft.Json.Linq;

/// <summary>
/// WebMes 示例接口：按 action 参数调用 ALVITIA.EvbeRel.WebMes，统一以 JsonResult.ToJson() 应答
/// </summary>
public class WebMesHandler : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        JsonResult result;
        switch (request["action"])
        {
            case "login": // 账套/用户/密码登录
                result = mes.LoginByPara(request["accountCode"], request["userCode"], request["password"], request["productCheck"] == "1");
                break;
            case "loginkey": // sessionKey 登录
                result = mes.LoginBySessionKey(request["sessionKey"]);
                break;
            case "check": // 登录验证
                result = mes.LoginCheck() ? new JsonResult(JsonStatus.success) : new JsonResult(JsonStatus.loginError);
                break;
            case "session": // Session 读取
                result = new JsonResult(mes.SessionGet());
                break;
            case "clear": // Session 清除
                mes.SessionClear();
                result = new JsonResult(JsonStatus.success);
                break;
            case "post": // 回显 POST 的 JSON
                result = new JsonResult((object)JsonPost.Parameter());
                break;
            default:
                result = mes.LoginCheck() ? LoggedIn(request) : new JsonResult(JsonStatus.loginError);
                break;
        }
        context.Response.ContentType = "application/json";
        context.Response.Write(result.ToJson());
    }

    /// <summary>
    /// 需要登录的 action
    /// </summary>
    private static JsonResult LoggedIn(HttpRequest request)
    {
        switch (request["action"])
        {
            case "right": // 功能权限
                return mes.RightCheck(request["name"]) ? new JsonResult(JsonStatus.success) : new JsonResult(JsonStatus.rightError);
            case "purview": // 数据权限
                return new JsonResult((object)mes.RightPurview(0));
            case "setting": // 系统设置
                return new JsonResult((object)mes.GetSetting(request["code"]));
            case "tree": // 功能菜单树
                using (IDataAccess da = DataAccess.Create())
                {
                    DataTable dt = da.ExecuteDatatable("SELECT FUNCTIONCODE id, FUNCTIONCODE code, FUNCTIONNAME text, FULLNAME url FROM TP_SYS_FUNCTION ORDER BY FUNCTIONCODE");
                    return new JsonResult(JArray.Parse("[{\"id\":\"\",\"text\":\"MES\"" + Easyui.TableToEasyUITree(dt, "") + "}]"));
                }
            case "page": // 分页查询 (page/rows)
                using (IDataAccess da = DataAccess.Create())
                {
                    return Easyui.ExecuteJsonResult(da, "SELECT FUNCTIONCODE, FUNCTIONNAME, FULLNAME FROM TP_SYS_FUNCTION ORDER BY FUNCTIONCODE", new List<CDAParameter>());
                }
            default:
                return new JsonResult(JsonStatus.error);
        }
    }
}
