/*
 * Provides the web login and session helpers. LoginByPara checks the account and user codes
 * against TP_MST_USER inside one transaction. It counts failed password attempts in
 * TP_MST_USERLOGIN and locks the user once the LoginSetting threshold is reached. On success it
 * stamps a fresh GUID and fills the ASP.NET session. LoginCheck accepts either a fully filled
 * session or a sessionKey request value, which LoginBySessionKey resolves, while RightPurview and
 * RightCheck read the session's userId, so a login must run before them.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using Curtain.DataAccess;

namespace ALVITIA.EvbeRel.WebMes
{
    /// <summary>
    /// 公共方法类
    /// </summary>
    public static class mes
    {
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="accountCode"></param>
        /// <param name="userCode"></param>
        /// <param name="userPassword"></param>
        /// <returns></returns>
        public static JsonResult LoginByPara(string accountCode, string userCode, string userPassword, bool productCheck = false)
        {
            JsonResult result = new JsonResult();
            // One data access object serves the whole login, and the transaction opened below is
            // committed only at the end. The counter, lock and login updates therefore commit
            // together, and only if no call before Commit throws.
            using (IDataAccess da = DataAccess.Create())
            {
                string userId = "";
                // Captured once so the lock start, the lock end, the lock check and LASTLOGINTIME
                // all use the same instant.
                DateTime now = DateTime.Now;
                // Generated even for failed logins but written only on success, as WEBSESSIONKEY
                // and, with productCheck, as SESSIONKEY.
                string strGuid = Guid.NewGuid().ToString();
                da.BeginTransaction();
                // 查询用户是否正确
                DataTable checkIsOK = da.ExecuteDatatable(@"
                    SELECT
                        u.ACCOUNTID,
                        u.ACCOUNTCODE,
	                    u.USERID,
	                    u.USERCODE,
	                    u.USERNAME,
	                    u.PASSWORD,
	                    u.ORGANIZATIONID,
	                    u.ISWORKER,
	                    u.LIMITSTARTTIME,
	                    u.LIMITENDTIME
                    FROM
	                    TP_MST_USER u
                    WHERE
	                    u.VALUEFLAG = '1' 
	                    AND u.ACCOUNTCODE = @ACCOUNTCODE@
	                    AND u.USERCODE = @USERCODE@
                    ", new CDAParameter("ACCOUNTCODE", accountCode),
                    new CDAParameter("USERCODE", userCode));
                // Requires exactly one active row, so both zero matches and duplicate account/user
                // pairs fall to the "用户名错误" branch.
                if (checkIsOK.Rows.Count == 1)
                {
                    // Read before the password test so the failed-attempt updates in the else
                    // branch can target this user.
                    userId = checkIsOK.Rows[0]["USERID"].ToString();
                    // 验证密码是否正确
                    if (checkIsOK.Rows[0]["PASSWORD"].ToString() == userPassword)
                    {
                        
                        result.success = true;
                        result.message = "用户登录成功！";
                    }
                    else
                    {
                        // 增加错误次数
                        da.ExecuteNonQuery(@"
                            UPDATE 
                                TP_MST_USERLOGIN
                            SET
                                MISSTIMES = MISSTIMES + 1
                            WHERE 
                                USERID = @USERID@
                            ", new CDAParameter("USERID", userId));
                        // 查询登录失败次数
                        string missTime = da.ExecuteScalar(@"
                            SELECT 
                                MISSTIMES
                            FROM
                                TP_MST_USERLOGIN
                            WHERE
                                USERID = @USERID@
                            ", new CDAParameter("USERID", userId)).ToString();
                        // The message reports the counter as read after the increment. For
                        // example, with MissTimes 3 and a counter now at 2, it shows 2 failures
                        // and warns of a lock after 3. Each LoginSetting property read runs its
                        // own settings query.
                        result.success = false;
                        result.message = "用户名或密码错误！";
                        result.message = result.message + "登录失败次数：" + missTime + "，";
                        result.message = result.message + "连续登录失败 " + LoginSetting.MissTimes + " 次，";
                        result.message = result.message + "您的账号将被锁定 " + LoginSetting.LockHour + " 小时！";
                        // 登录锁定
                        if (da.ExecuteNonQuery(@"
                            UPDATE 
                                TP_MST_USERLOGIN
                            SET
                                ISLOCKED = '1',
                                LOCKTIME = @LOCKTIME@
                            WHERE 
                                USERID = @USERID@
                                AND MISSTIMES >= @MISSTIMES@
                            ", new CDAParameter("LOCKTIME", now),
                                new CDAParameter("USERID", userId),
                                new CDAParameter("MISSTIMES", LoginSetting.MissTimes)) > 0)
                        {
                            // 用户锁定
                            da.ExecuteNonQuery(@"
                                UPDATE 
    	                            TP_MST_USER
                                SET
                                    LIMITSTARTTIME = @LIMITSTARTTIME@,
                                    LIMITENDTIME = @LIMITENDTIME@
                                WHERE 
                                    USERID = @USERID@
                                ", new CDAParameter("LIMITSTARTTIME", now),
                                    new CDAParameter("LIMITENDTIME", now.AddHours(LoginSetting.LockHour)),
                                    new CDAParameter("USERID", userId));
                            // 反馈数据
                            result.success = false;
                            // Reached only when the conditional update above changed a row, i.e.
                            // MISSTIMES has reached LoginSetting.MissTimes. With a threshold of 3,
                            // the third wrong password sets ISLOCKED, writes the window now to
                            // now+LockHour, and replaces the whole message.
                            result.message = "用户账户已被锁定！";
                            result.message = result.message + " 锁定时间：" + now.ToString() + " 至 " + now.AddHours(LoginSetting.LockHour).ToString();
                        }
                    }
                }
                else
                {
                    // Also covers the case where duplicate rows matched, not only an unknown user
                    // code.
                    result.success = false;
                    result.message = "用户名错误！";
                }
                // 查询用户锁定
                if (result.success)
                {
                    // Runs only after a correct password. Rejects the login when ISLOCKED is '1'
                    // and now lies strictly inside the user's lock window. The WHERE on l.USERID
                    // makes the left join act as an inner join. Example: locked at 10:00 with
                    // LockHour 2, a correct login at 11:00 is refused, while one at 12:30 passes
                    // and the update below clears ISLOCKED.
                    DataTable checkIsLocked = da.ExecuteDatatable(@"
                        SELECT
	                        u.LIMITSTARTTIME,
                            u.LIMITENDTIME
                        FROM
	                        TP_MST_USER u
	                        LEFT JOIN TP_MST_USERLOGIN l ON u.USERID = l.USERID 
                        WHERE
	                        l.USERID = @USERID@ 
	                        AND l.ISLOCKED = '1'
	                        AND @LIMITSTARTTIME@ > u.LIMITSTARTTIME 
	                        AND @LIMITENDTIME@ < u.LIMITENDTIME
                        ", new CDAParameter("USERID", userId),
                        new CDAParameter("LIMITSTARTTIME", now),
                        new CDAParameter("LIMITENDTIME", now));
                    // No matching row means either no lock or an expired window, and both count as
                    // a successful login.
                    if (checkIsLocked.Rows.Count == 0)
                    {
                        result.success = true;
                        result.message = "用户登录成功！";
                    }
                    else
                    {
                        result.success = false;
                        result.message = "用户账户已被锁定！";
                        result.message = result.message + " 锁定时间：" + checkIsLocked.Rows[0]["LIMITSTARTTIME"].ToString() + " 至 " + checkIsLocked.Rows[0]["LIMITENDTIME"].ToString();
                    }
                }
                // Success resets MISSTIMES to 0 and ISLOCKED to '0', so the threshold counts
                // consecutive failures only.
                if (result.success)
                {
                    // 更新用户登录数据
                    da.ExecuteNonQuery(@"
                        UPDATE 
                            TP_MST_USERLOGIN
                        SET
                            ISLOCKED = '0',
                            MISSTIMES = 0,
                            LASTLOGINTIME = @LASTLOGINTIME@,
                            WEBISLOGIN = '1',
                            WEBSESSIONKEY = @WEBSESSIONKEY@
                        WHERE 
                            USERID = @USERID@
                        ", new CDAParameter("LASTLOGINTIME", now),
                        new CDAParameter("WEBSESSIONKEY", strGuid),
                        new CDAParameter("USERID", userId));
                    // 写入Session
                    HttpContext.Current.Session["accountId"] = checkIsOK.Rows[0]["ACCOUNTID"].ToString();
                    // With accountId above, these are the six keys LoginCheck requires. Values are
                    // stored as strings, including the stored password column.
                    HttpContext.Current.Session["accountCode"] = checkIsOK.Rows[0]["ACCOUNTCODE"].ToString();
                    HttpContext.Current.Session["userId"] = checkIsOK.Rows[0]["USERID"].ToString();
                    HttpContext.Current.Session["userCode"] = checkIsOK.Rows[0]["USERCODE"].ToString();
                    HttpContext.Current.Session["userPassword"] = checkIsOK.Rows[0]["PASSWORD"].ToString();
                    HttpContext.Current.Session["webSessionKey"] = strGuid;
                    // 生产确认单检测
                    if (productCheck)
                    {
                        // Only with productCheck does the same GUID also become SESSIONKEY, the
                        // column LoginBySessionKey matches; otherwise SESSIONKEY keeps its earlier
                        // value.
                        da.ExecuteNonQuery(@"
                        UPDATE 
                            TP_MST_USERLOGIN
                        SET
                            SESSIONKEY = @SESSIONKEY@
                        WHERE 
                            USERID = @USERID@
                        ", new CDAParameter("SESSIONKEY", strGuid),
                        new CDAParameter("USERID", userId));
                        HttpContext.Current.Session["sessionKey"] = strGuid;
                    }
                }
                // Commits the counter, lock and login updates as one unit, after the session has
                // already been written.
                da.Commit();
            }
            return result;
        }
        /// <summary>
        /// 用户登录状态
        /// </summary>
        public class LoginResult
        {
            ///<summary>
            ///登入验证状态（0：表示验证通过无提示；1：表示账号不存在；2：密码验证错误；3：账号被禁用；4：账号被锁定；5：账号过期；6：密码修改时间大于密码输错锁定时间；7：密码输入失败超过配置次数，账号锁定；8：验证通过后给出提示；9：第一次登入提供改密界面）
            ///</summary>
            public int Status = -1;
            ///<summary>
            ///登入说明
            ///</summary>
            public string Message = "";
        }
        /// <summary>
        /// 用户登录设置
        /// </summary>
        public static class LoginSetting
        {
            /// <summary>
            /// Read on every access through GetSetting. An empty setting value falls back to 3
            /// failures.
            /// </summary>
            public static int MissTimes
            {
                get
                {
                    string value = mes.GetSetting("S_LGN_0001");
                    if (value == "")
                    {
                        return 3;
                    }
                    else
                    {
                        // Convert.ToInt32 throws FormatException if the stored value is not an
                        // integer.
                        return Convert.ToInt32(value);
                    }
                }
            }
            /// <summary>
            /// Lock duration in hours, read on every access. An empty setting value falls back to 2
            /// hours.
            /// </summary>
            public static int LockHour
            {
                get
                {
                    string value = mes.GetSetting("S_LGN_0002");
                    if (value == "")
                    {
                        return 2;
                    }
                    else
                    {
                        return Convert.ToInt32(value);
                    }
                }
            }
        } 
        /// <summary>
        /// 用户登录（sessionKey）
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public static JsonResult LoginBySessionKey(string sessionKey)
        {
            JsonResult result = new JsonResult();
            using (IDataAccess da = DataAccess.Create())
            {
                // The query below accepts a user that is not locked, or whose lock end time has
                // already passed. Unlike LoginByPara, it runs without a transaction and never
                // clears ISLOCKED.
                DateTime now = DateTime.Now;
                // 查询用户是否正确
                DataTable dtLogin = da.ExecuteDatatable(@"
                    SELECT
	                    u.USERID,
	                    u.USERNAME,
                        u.ACCOUNTID,
                        u.ACCOUNTCODE,
	                    u.USERCODE,
	                    u.PASSWORD,
	                    l.WEBSESSIONKEY
                    FROM
	                    TP_MST_USER u
	                    LEFT JOIN TP_MST_USERLOGIN l ON u.USERID = l.USERID 
                    WHERE
	                    u.VALUEFLAG = '1' 
	                    AND (l.ISLOCKED = '0' OR (l.ISLOCKED = '1' AND @LIMITENDTIME@ > u.LIMITENDTIME))
                        AND l.SESSIONKEY = @SESSIONKEY@
                    ", new CDAParameter("LIMITENDTIME", now),
                    new CDAParameter("SESSIONKEY", sessionKey));

                // If several login rows share the key, every one gets WEBISLOGIN set and the first
                // row fills the session.
                if (dtLogin.Rows.Count > 0)
                {
                    // sessionKey登录之后需要更新一下登录状态
                    da.ExecuteNonQuery(@"
                        UPDATE TP_MST_USERLOGIN 
                        SET WEBISLOGIN = '1' 
                        WHERE SESSIONKEY = @SESSIONKEY@", new CDAParameter("SESSIONKEY", sessionKey));
                    result.success = true;
                    result.message = "用户登录成功！";
                    // 写入Session
                    HttpContext.Current.Session["accountId"] = dtLogin.Rows[0]["ACCOUNTID"];
                    // Raw column objects are stored here, unlike the strings in LoginByPara. A
                    // DBNull value is still non-null, so LoginCheck's first branch accepts it.
                    HttpContext.Current.Session["accountCode"] = dtLogin.Rows[0]["ACCOUNTCODE"];
                    HttpContext.Current.Session["userId"] = dtLogin.Rows[0]["USERID"];
                    HttpContext.Current.Session["userCode"] = dtLogin.Rows[0]["USERCODE"];
                    HttpContext.Current.Session["userPassword"] = dtLogin.Rows[0]["PASSWORD"];
                    HttpContext.Current.Session["webSessionKey"] = dtLogin.Rows[0]["WEBSESSIONKEY"];
                    // Keeping the key in the session lets later requests pass LoginCheck without
                    // resending it.
                    HttpContext.Current.Session["sessionKey"] = sessionKey;
                }
                else
                {
                    result.success = false;
                    result.message = "用户登录失败！";
                }
            }
            return result;
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <returns></returns>
        public static bool LoginCheck()
        {
            bool result = false;
            // All six keys must be present; sessionKey is not among them. HttpRequest's indexer
            // searches the query string, form, cookies and server variables in turn.
            if (HttpContext.Current.Session["accountId"] != null && HttpContext.Current.Session["accountCode"] != null && HttpContext.Current.Session["userId"] != null && HttpContext.Current.Session["userCode"] != null && HttpContext.Current.Session["userPassword"] != null && HttpContext.Current.Session["webSessionKey"] != null)
            {
                result = true;
            }
            else if (HttpContext.Current.Request["sessionKey"] != null)
            {
                // A successful fallback fills the session, so later requests on the same session
                // take the first branch without another database lookup.
                result = LoginBySessionKey(HttpContext.Current.Request["sessionKey"].ToString()).success;
            }
            return result;

        }
        /// <summary>
        /// Session清除
        /// </summary>
        public static void SessionClear()
        {
            // Always removes the key at index 0 until none remain, which avoids changing the
            // collection while enumerating it.
            while (HttpContext.Current.Session.Count > 0)
            {
                HttpContext.Current.Session[HttpContext.Current.Session.Keys[0]] = null;
                HttpContext.Current.Session.Remove(HttpContext.Current.Session.Keys[0]);
            }
        }
        /// <summary>
        /// Session读取
        /// </summary>
        /// <returns></returns>
        public static DataTable SessionGet()
        {
            // Builds a one-row table with a string column for each session entry whose value is
            // not null.
            DataTable dtSession = new DataTable();
            for (int i = 0; i < HttpContext.Current.Session.Count; i++)
            {
                if (HttpContext.Current.Session[i] != null)
                {
                    dtSession.Columns.Add(HttpContext.Current.Session.Keys[i].ToString(), typeof(string));
                }
            }
            DataRow dr = dtSession.NewRow();
            for (int i = 0; i < HttpContext.Current.Session.Count; i++)
            {
                if (HttpContext.Current.Session[i] != null)
                {
                    dr[HttpContext.Current.Session.Keys[i].ToString()] = HttpContext.Current.Session[i].ToString();
                }
            }
            // An empty session yields a table with no rows. A session holding only null values
            // yields one row with no columns.
            if (HttpContext.Current.Session.Count > 0)
            {
                dtSession.Rows.Add(dr);
            }
            return dtSession;
        }
        /// <summary>
        /// 权限
        /// </summary>
        /// <param name="purviewType"></param>
        /// <returns></returns>
        public static string RightPurview(int purviewType)
        {
            string strPurview = "";
            using (IDataAccess da = DataAccess.Create())
            {
                // WM_CONCAT joins every PURVIEWID granted to the session user into one
                // comma-separated string, and NVL covers a user with no grants.
                strPurview = da.ExecuteScalar(@"
                    SELECT 
                        NVL( WMSYS.WM_CONCAT ( PURVIEWID ), '' )  
                    FROM 
                        TP_MST_USERPURVIEW 
                    WHERE 
                        USERID = @USERID@
                ", new CDAParameter("USERID", HttpContext.Current.Session["userId"])).ToString();
            }
            return strPurview;
        }
        /// <summary>
        /// 权限
        /// </summary>
        /// <param name="functionFullName"></param>
        /// <returns></returns>
        public static bool RightCheck(string functionFullName)
        {
            bool result = false;
            // The result is true when at least one TP_MST_USERRIGHT row links the session user to
            // a function with this FULLNAME. Filtering on r.USERID makes the left join act as an
            // inner join, so a function with no grant yields false.
            using (IDataAccess da = DataAccess.Create())
            {
                // 查询菜单是否被授权
                result = da.ExecuteDatatable(@"
                    SELECT
	                    f.FUNCTIONCODE,
	                    f.FUNCTIONNAME,
                        f.FULLNAME
                    FROM
	                    TP_SYS_FUNCTION f
	                    LEFT JOIN TP_MST_USERRIGHT r ON f.FUNCTIONCODE = r.FUNCTIONCODE 
                    WHERE
	                    f.FULLNAME = @FULLNAME@
	                    AND r.USERID = @USERID@
                    ", new CDAParameter("FULLNAME", functionFullName),
                    new CDAParameter("USERID", HttpContext.Current.Session["userId"])).Rows.Count > 0;
            }
            return result;
        }
        /// <summary>
        /// 读取系统设置
        /// </summary>
        /// <param name="settingCode"></param>
        /// <returns></returns>
        public static string GetSetting(string settingCode)
        {
            string value = "";
            using (IDataAccess da = DataAccess.Create())
            {
                // Returns SETTINGVALUE as text. LoginSetting treats an empty result as "use the
                // default".
                value = da.ExecuteScalar(@"
                        SELECT
	                        SETTINGVALUE 
                        FROM
	                        TP_MST_SYSTEMSETTING 
                        WHERE
	                        SETTINGCODE = @SETTINGCODE@
                    ", new CDAParameter("SETTINGCODE", settingCode)).ToString();
            }
            return value;
        }
    }
    /// <summary>
    /// 返回状态枚举
    /// </summary>
    public enum JsonStatus
    {
        /// <summary>
        /// Zero marks success, and each failure kind has its own negative code, with -999 as the
        /// catch-all.
        /// </summary>
        success = 0,
        error = -1,
        sessionKeyError = -2,
        rightError = -3,
        loginError = -4,
        otherError = -999
    }
}
