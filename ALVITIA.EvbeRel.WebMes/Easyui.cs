/*
 * Turns flat query data into the JSON shapes an easyui front end consumes. TableToEasyUITree
 * builds a tree from rows whose hierarchy is encoded in the code column: it calls itself once per
 * row, each level picking rows whose code extends the parent code by exactly pLen characters.
 * ExecuteJsonResult runs a SQL statement through the given data access object and wraps the table
 * in a JsonResult with a total. It uses paging only when the current HTTP request carries a page
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Curtain.DataAccess;

namespace ALVITIA.EvbeRel.WebMes
{
    public static class Easyui
    {
        /// <summary>
        /// 将DataTable转换成easyui需要的树数据
        /// </summary>
        /// <param name="dt">在转为树形结构时Datatable中至少需要包含以下四列： id,code,text,url</param>
        /// <param name="pCode">从哪个Code开始转换</param>
        /// <param name="pLen">每个等级的Code长度</param>
        /// <returns>easyui需要的树数据集</returns>
        public static string TableToEasyUITree(DataTable dt, string pCode, int pLen = 2)
        {
            string jsonStr = "";
            string safeCode = (pCode ?? "").Replace("'", "''");
            // The filter keeps direct children only: with pCode "01" and pLen 2, "0101" matches (4
            // − 2 = 2), while "01" and "010101" do not. Quotes in pCode are doubled so they stay
            // inside the DataTable filter literal.
            string findstr = " code like '" + safeCode + "%' and len(code) - len('" + safeCode + "') = " + pLen.ToString();

            DataRow[] drs = dt.Select(findstr);

            if (drs.Length < 1)
            {
                // An empty string marks a leaf, so the caller appends nothing and leaf nodes get
                // no children key.
                return "";
            }

            // The fragment starts with a comma because the caller appends it right after a node's
            // last property, inside that node's braces. The top-level call therefore returns
            // ",\"children\":[...]" rather than a complete object.
            jsonStr += ",\"children\":[";
            foreach (DataRow dr in drs)
            {
                string code = dr["code"].ToString();
                jsonStr += "{";
                jsonStr += "\"id\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(dr["id"].ToString()) + "\",";
                jsonStr += "\"text\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(dr["text"].ToString()) + "\"";
                if (dt.Columns.Contains("state"))
                {
                    jsonStr += ",\"state\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(dr["state"].ToString()) + "\"";
                }
                if (dt.Columns.Contains("url"))
                {
                    jsonStr += ",\"attributes\":{\"url\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(dr["url"].ToString()) + "\"}";
                }
                // Recursing with this row's code as the new prefix emits the whole subtree before
                // the node's closing brace.
                jsonStr += TableToEasyUITree(dt, code, pLen).TrimEnd(',');
                jsonStr += "},";
            }

            // Removes the comma left after the last child object.
            if (jsonStr.EndsWith(","))
            {
                jsonStr = jsonStr.Remove(jsonStr.Length - 1, 1);
            }
            jsonStr += "]";

            return jsonStr;
        }

        /// <summary>
        /// 执行语句返回自定义格式json数据
        /// </summary>
        /// <param name="sqlStr">执行语句</param>
        /// <param name="sqlPara">参数</param>
        /// <returns>自定义json数据</returns>
        public static JsonResult ExecuteJsonResult(IDataAccess conn, string sqlStr, List<CDAParameter> sqlPara)
        {
            // The presence of page alone switches to paging. A missing rows value falls back to
            // 10, and a non-numeric value makes Convert.ToInt32 throw.
            if (System.Web.HttpContext.Current.Request["page"] != null)
            {
                int page = System.Web.HttpContext.Current.Request["page"] != null ? Convert.ToInt32(System.Web.HttpContext.Current.Request["page"]) : 1;

                int rows = System.Web.HttpContext.Current.Request["rows"] != null ? Convert.ToInt32(System.Web.HttpContext.Current.Request["rows"]) : 10;

                string sort = System.Web.HttpContext.Current.Request["sort"] != null ? System.Web.HttpContext.Current.Request["sort"] : "";

                string order = System.Web.HttpContext.Current.Request["order"] != null ? System.Web.HttpContext.Current.Request["order"] : "";

                int total;

                // SelectPages fills total through its out parameter, and the result carries it
                // alongside the page of rows.
                DataTable dtSqlStr = conn.SelectPages(page, rows, out total, sqlStr, sqlPara.ToArray());

                return new JsonResult(dtSqlStr) { total = total };
            }
            else
            {
                DataTable dtSqlStr = conn.ExecuteDatatable(sqlStr, sqlPara.ToArray());
                // Without paging, total is just the number of rows returned.
                return new JsonResult(dtSqlStr) { total = dtSqlStr.Rows.Count };
            }
        }
    }
}
