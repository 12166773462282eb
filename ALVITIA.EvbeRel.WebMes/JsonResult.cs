/*
 * Holds the reply envelope that JsonExt.ToJson serializes: a status, a success flag, a message, a
 * row count and a rows payload. The constructors only fill these public fields. Only the DataTable
 * constructor sets a nonzero total.
 */
using System;
using System.Data;

namespace ALVITIA.EvbeRel.WebMes
{
    public class JsonResult
    {
        public  JsonStatus status;
        public int total;
        /// <summary>
        /// The defaults describe a success with an empty-string rows value, so the parameterless
        /// constructor yields a success reply whose status is the default JsonStatus value.
        /// </summary>
        public bool success = true;
        public string message = "操作成功！";
        public object rows = "";

        /// <summary>
        /// 初始化JsonResult
        /// </summary>
        public JsonResult()
        {
        }

        /// <summary>
        /// 以datatable格式输出
        /// </summary>
        /// <param name="dt"></param>
        public JsonResult(DataTable dt)
        {
            // A null table becomes an empty DataTable with total 0, so rows serializes as an empty
            // array rather than null.
            if (dt == null)
            {
                total = 0;
                rows = new DataTable();
                return;
            }
            total = dt.Rows.Count;

            rows = dt;
        }

        /// <summary>
        /// 构建类型
        /// </summary>
        /// <param name="o"></param>
        public JsonResult(Object o)
        {
            // A literal null binds to the DataTable overload instead, while a DataTable held in an
            // object-typed variable binds here and leaves total at 0.
            rows = o;
        }

        /// <summary>
        /// 简略输出
        /// </summary>
        /// <param name="code"></param>
        public JsonResult(JsonStatus code)
        {
            // The checks are separate ifs on the code. A value that none of them matches keeps the
            // field defaults, so success stays true. The sessionKeyError branch leaves total
            // unchanged, which is still 0 in a new object.
            status = code;
            //操作成功
            if (code == JsonStatus.success)
            {
                success = true;
                message = "操作成功！";
                total = 0;
                rows = "";
            }

            //操作失败
            if (code == JsonStatus.error)
            {
                success = false;
                message = "操作失败！";
                total = 0;
                rows = "";
            }

            //sessionKey错误
            if (code == JsonStatus.sessionKeyError)
            {
                success = false;
                message = "sessionKey错误！";
                rows = "";
            }

            //权限错误
            if (code == JsonStatus.rightError)
            {
                success = false;
                message = "权限错误！";
                total = 0;
                rows = "";
            }

            //内部错误
            if (code == JsonStatus.otherError)
            {
                success = false;
                message = "内部错误！";
                total = 0;
                rows = "";
            }

            //登录异常
            if (code == JsonStatus.loginError)
            {
                success = false;
                message = "登录异常！";
                total = 0;
                rows = "";
            }
        }
    }
}
