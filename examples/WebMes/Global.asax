<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Configuration" %>
<%@ Import Namespace="Curtain.DataAccess" %>
<script runat="server">
    /// <summary>
    /// 站点启动：按 Web.config 设置 DataAccess 的默认数据源 (mes、Easyui 的 DataAccess.Create() 依赖它)
    /// </summary>
    void Application_Start(object sender, EventArgs e)
    {
        DataAccess.DefaultDataBaseType = (DataBaseType)Enum.Parse(typeof(DataBaseType), WebConfigurationManager.AppSettings["DataBaseType"]);
        DataAccess.DefaultConnectionString = WebConfigurationManager.ConnectionStrings["webmes"].ConnectionString;
    }
</script>
