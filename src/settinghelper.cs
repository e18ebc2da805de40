/*
 * Holds site-wide state in ASP.NET Application storage. Init reads db.config into a database type
 * and connection string, or records an error code. InitConfigs loads the key/value config table
 * once into a cached Hashtable that the getters read. Writes go straight to the database through
 * UpdateConfigKey, so ReInitConfigs must run before readers see them. GetConfigItem and GetDbType
 * fall back to a context saved by SetHttpContext when no request context exists, and GetLink
 * builds page URLs from a link type, id and slug.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace eldaria.web
{
    public class settinghelper
    {
        /// <summary>
        /// 数据库类型：0 访问数据库，1 sqlserver数据库
        /// </summary>
        public const int DB_TYPE_ACCESS = 0;
        public const int DB_TYPE_SQLSERVER = 1;

        /// <summary>
        /// 错误代码：0 正确，-1 未知错误，1 配置文件错误，2 许可错误
        /// </summary>
        public const int ERR_NO = 0;
        public const int ERR_UNKNOWN = -1;
        public const int ERR_CFG = 1;
        public const int ERR_LICENSE = 2;
        /// <summary>
        /// Returned by Init when the first config line names any type other than DB_TYPE_ACCESS.
        /// </summary>
        public const int ERR_DB_TYPE = 10;

        /// <summary>
        /// Application keys for the stored error code, the database type as text read from the
        /// file, the connection string and the config Hashtable.
        /// </summary>
        const string APP_SYS_DOWN = "eldaria_down";
        const string APP_DB_TYPE = "eldaria_db_type";
        const string APP_DB_CONNECTION = "eldaria_db_connection";
        const string APP_CFG_HASHTABLE = "eldaria_configs";

        const string CFK_SHOWPOWER = "showpower";
        const string CFK_GETINTERVAL = "getinterval";
        const string CFK_COPYRIGHT = "copyright";
        const string CFK_URLREWRITER = "urlrewrite";
        const string CFK_USEROBOT = "userobot";
        const string CFK_SITE_NAME = "sitename";
        const string CFK_SITE_DESC = "sitedesc";
        const string CFK_SYS_PWD = "sysadmin";


        /// <summary>
        /// 根据系统设置设定URL链接
        /// </summary>
        public const int UR_TYPE_CATALOG = 1;
        /// <summary>
        /// Link kinds understood by GetLink; any other value matches no case and gets an empty
        /// string back.
        /// </summary>
        public const int UR_TYPE_CATALOG_PAGE = 2;
        public const int UR_TYPE_ITEM = 3;
        public const int UR_TYPE_DEFAULT = 4;

        /// <summary>
        /// 本类有时会在Global内被调用。但是在global内HttpContext.Current为空。在这里保留这个HttpContext静态变量。需要在global内调用SetHttpContext
        /// </summary>
        static HttpContext m_hc = null;
        /// <summary>
        /// 系统初始化
        /// </summary>
        public static int Init()
        {
            int nRes = (int)ERR_NO;

            // db.config must sit in the site root; a missing or empty file gives ERR_CFG.
            string strCfgSrc = HttpContext.Current.Server.MapPath("/") + "db.config";

            if (File.Exists(strCfgSrc))
            {
                string strCfgInfo = File.ReadAllText(strCfgSrc);
                if (strCfgInfo.Length > 0)
                {
                    // Trailing CR/LF is trimmed first so a final newline does not add a sixth,
                    // empty entry; the file must then hold exactly five lines, else ERR_CFG.
                    string[] arrCfg = strCfgInfo.TrimEnd('\r', '\n').Split('\n');
                    if (arrCfg.Length == 5)
                    {
                        string strDbType, strServer, strDb, strUID, strPWD;

                        // Each line may keep a trailing \r from CRLF endings, so it is stripped.
                        // The value is the text between the first and second '=', and a line with
                        // no '=' throws IndexOutOfRangeException; e.g. dbtype=0\r gives "0".
                        arrCfg[0] = arrCfg[0].Replace("\r", "");
                        strDbType = arrCfg[0].Split('=')[1];
                        bool bIsValid = true;

                        // Only the exact text "0" passes; anything else, even " 0", sets
                        // ERR_DB_TYPE and nothing is stored.
                        if (strDbType != DB_TYPE_ACCESS.ToString())
                        {
                            bIsValid = false;
                        }

                        if (!bIsValid)
                        {
                            nRes = (int)settinghelper.ERR_DB_TYPE;
                        }
                        else
                        {
                            string strConnect = "";

                            arrCfg[1] = arrCfg[1].Replace("\r", "");
                            strServer = arrCfg[1].Split('=')[1];

                            arrCfg[2] = arrCfg[2].Replace("\r", "");
                            strDb = arrCfg[2].Split('=')[1];

                            arrCfg[3] = arrCfg[3].Replace("\r", "");
                            strUID = arrCfg[3].Split('=')[1];

                            arrCfg[4] = arrCfg[4].Replace("\r", "");
                            strPWD = arrCfg[4].Split('=')[1];

                            if (strDbType == DB_TYPE_ACCESS.ToString())
                            {
                                // The db value is appended directly to the site root's physical
                                // path, so it is read as a path relative to that root.
                                strConnect = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                "Data Source=" + HttpContext.Current.Server.MapPath("/") + strDb;
                            }
                            else
                            {
                                strConnect = "server=" + strServer + ";user id=" + strUID +
                                    ";password=" + strPWD + ";database=" + strDb + ";";
                            }

                            // Lock serialises these two writes with other locked writers of
                            // Application state.
                            HttpContext.Current.Application.Lock();

                                HttpContext.Current.Application[APP_DB_TYPE] = strDbType;
                                HttpContext.Current.Application[APP_DB_CONNECTION] = strConnect;

                            HttpContext.Current.Application.UnLock();

                        }
                    }
                    else
                    {
                        nRes = (int)settinghelper.ERR_CFG;
                    }

                }
                else
                {
                    nRes = (int)settinghelper.ERR_CFG;
                }

            }
            else
            {
                nRes = (int)settinghelper.ERR_CFG;
            }


            // Only failures are recorded; Init never removes a stored code, so a later successful
            // run leaves GetErrorCode still reporting the old one.
            if (nRes != (int)settinghelper.ERR_NO)
            {
                HttpContext.Current.Application.Lock();

                    HttpContext.Current.Application[APP_SYS_DOWN] = nRes;

                HttpContext.Current.Application.UnLock();
            }

            return nRes;
        }

        /// <summary>
        /// 系统配置项目
        /// </summary>
        public static void InitConfigs()
        {
            // Loads only once per application, and later calls return at once while the Hashtable
            // is cached; this is why ReInitConfigs removes it first.
            if (HttpContext.Current.Application[APP_CFG_HASHTABLE] == null)
            {
                Hashtable htCfgs = new Hashtable();

                System.Data.DataTable dtCfg = dal.GetConfigs();
                // If the query returns null nothing is cached, so the next call tries again.
                if (dtCfg != null)
                {
                    for (int i = 0; i < dtCfg.Rows.Count; i++)
                    {
                        // Hashtable.Add throws ArgumentException on a repeated cf_key, which ends
                        // the load before anything is cached.
                        htCfgs.Add(dtCfg.Rows[i]["cf_key"], dtCfg.Rows[i]["cf_value"]);
                    }

                    HttpContext.Current.Application.Lock();
                    HttpContext.Current.Application[APP_CFG_HASHTABLE] = htCfgs;
                    HttpContext.Current.Application.UnLock();
                }
            }
        }
        /// <summary>
        /// Between the Remove and the reload the cache is absent, so a GetConfigItem call in that
        /// gap returns an empty string.
        /// </summary>
        public static void ReInitConfigs()
        {
            HttpContext.Current.Application.Lock();
                HttpContext.Current.Application.Remove(APP_CFG_HASHTABLE);
            HttpContext.Current.Application.UnLock();

            InitConfigs();
        }

        /// <summary>
        /// 静态类中使用Application初始化方法，可以使用本方法记录当前系统的HttpContext
        /// </summary>
        public static void SetHttpContext(HttpContext hc)
        {
            m_hc = hc;
        }

        /// <summary>
        /// 读取配置项
        /// </summary>
        public static string GetConfigItem(string strKey)
        {
            // Prefers the live request context, then the one saved by SetHttpContext; with
            // neither, or before InitConfigs has cached anything, the result is an empty string.
            HttpContext hc;
            if (HttpContext.Current != null)
            {
                hc = HttpContext.Current;
            }
            else if (m_hc != null)
            {
                hc = m_hc;
            }
            else
            {
                return "";
            }

            if (hc.Application[APP_CFG_HASHTABLE] != null)
            {
                Hashtable ht = (Hashtable)hc.Application[APP_CFG_HASHTABLE];
                // Convert.ToString turns a missing key (null) or a DBNull value into an empty
                // string, so callers test Length rather than null.
                return Convert.ToString(ht[strKey]);
            }
            return "";
        }

        /// <summary>
        /// 判断是否显示powered 信息
        /// </summary>
        /// <returns></returns>
        public static bool IsShowPowered()
        {
            return true;
        }

        /// <summary>
        /// 版权信息
        /// </summary>
        /// <returns></returns>
        public static string GetCopyright()
        {
            return GetConfigItem(CFK_COPYRIGHT);
        }

        /// <summary>
        /// 获取间隔时间
        /// </summary>
        public static int GetInterval()
        {
            // Falls back to 600000 when the key is absent or empty; a non-numeric value makes
            // int.Parse throw FormatException.
            int nRes = 600000;
            string strInterval = GetConfigItem(CFK_GETINTERVAL);
            if (strInterval.Length > 0)
            {
                nRes = int.Parse(strInterval);
            }
            return nRes;
        }

        /// <summary>
        /// 获取网站名称
        /// </summary>
        public static string GetSiteName()
        {
            return GetConfigItem(CFK_SITE_NAME);
        }
        /// <summary>
        /// 获取网站描述
        /// </summary>
        public static string GetSiteDesc()
        {
            return GetConfigItem(CFK_SITE_DESC);
        }
        /// <summary>
        /// 是否采用url rewrite
        /// </summary>
        public static bool IsUrlRewrite()
        {
            return false;
        }

        public static bool IsUseRobot()
        {
            return false;
        }

        public static string GetLink(int nType, int nId, string strSlug)
        {
            string strRet = "";
            bool bURW = false;

            switch (nType)
            {
                case UR_TYPE_CATALOG:
                    if (bURW)
                    {
                        strRet = "/" + strSlug + "-" + nId + "/";
                    }
                    else
                    {
                        strRet = "catalog.aspx?id=" + nId;
                    }

                    break;

                case UR_TYPE_CATALOG_PAGE:
                    if (bURW)
                    {
                        strRet = "/" + strSlug + "-" + nId + "/page{0}/";
                    }
                    else
                    {
                        // {0} stays in the string as a format slot for the page number; e.g. nId 5
                        // yields catalog.aspx?id=5&page={0}.
                        strRet = "catalog.aspx?id=" + nId + "&page={0}";
                    }
                    break;

                case UR_TYPE_ITEM:
                    if (bURW)
                    {
                        strRet = "/item/" + nId + "-" + strSlug + "/";
                    }
                    else
                    {
                        // strSlug does not appear in this link; only nId does.
                        strRet = "item.aspx?id=" + nId;
                    }

                    break;

                case UR_TYPE_DEFAULT:
                    if (bURW)
                    {
                        strRet = "/";
                    }
                    else
                    {
                        strRet = "default.aspx";
                    }
                    break;

            }
            return strRet;
        }

        /// <summary>
        /// 获取当前配置的数据库类型
        /// </summary>
        public static int GetDbType()
        {
            // Without any context it returns DB_TYPE_ACCESS, the same default used when Init has
            // stored no type.
            HttpContext hc;
            if (HttpContext.Current != null)
            {
                hc = HttpContext.Current;
            }
            else if (m_hc != null)
            {
                hc = m_hc;
            }
            else
            {
                return DB_TYPE_ACCESS;
            }

            int nRes;
            if (hc.Application[APP_DB_TYPE] != null && hc.Application[APP_DB_TYPE].ToString()!="")
            {
                // Init stores the type as the file's text, e.g. "0", so it is parsed back to an
                // int here.
                nRes = int.Parse(hc.Application[APP_DB_TYPE].ToString());
            }
            else//未配置时默认是ACCESS的类型
            {
                nRes = DB_TYPE_ACCESS;
            }
            return nRes;
        }

        /// <summary>
        /// 获取当前数据库连接字符串
        /// </summary>
        public static string GetConnectString()
        {
            // Reads only HttpContext.Current, with no m_hc fallback, so it needs a request
            // context; returns an empty string when Init has stored no connection.
            if (HttpContext.Current.Application[APP_DB_CONNECTION] != null && HttpContext.Current.Application[APP_DB_CONNECTION].ToString() != "")
            {
                return HttpContext.Current.Application[APP_DB_CONNECTION].ToString();
            }
            return "";
        }

        /// <summary>
        /// 获取系统错误代码
        /// </summary>
        public static int GetErrorCode()
        {
            // Returns ERR_NO unless Init recorded a failure code under APP_SYS_DOWN.
            int nRes = settinghelper.ERR_NO;
            if (HttpContext.Current.Application[APP_SYS_DOWN] != null)
            {
                nRes = int.Parse(HttpContext.Current.Application[APP_SYS_DOWN].ToString());
            }
            return nRes;
        }

        /// <summary>
        /// 获取系统密码
        /// </summary>
        /// <returns></returns>
        public static string GetSysPwd()
        {
            // Comes from the config cache, so a password written by UpdateSysPwd is not seen until
            // ReInitConfigs reloads it.
            return GetConfigItem(CFK_SYS_PWD);
        }

        /// <summary>
        /// 设置系统密码
        /// </summary>
        public static void UpdateSysPwd(string strPwd)
        {
            UpdateConfigKey(CFK_SYS_PWD, strPwd);
        }

        protected static void UpdateConfigKey(string strKey, string strValue)
        {
            // Single quotes are doubled to keep text inside the SQL literal, e.g. O'Neil becomes
            // 'O''Neil', and null becomes an empty string. Only an existing row with that cf_key
            // changes; a missing key updates nothing, and the cache is not touched.
            string strSQL ="update eldaria_config set cf_value='" + (strValue ?? "").Replace("'", "''") + "' where cf_key='" + (strKey ?? "").Replace("'", "''") + "'";
            dbhelper.RunNonQuery(strSQL);

        }

        public static void UpdateInterval(string strValue)
        {
            UpdateConfigKey(CFK_GETINTERVAL, strValue);
        }
        public static void UpdateSiteName(string strValue)
        {
            UpdateConfigKey(CFK_SITE_NAME, strValue);
        }
        public static void UpdateSiteDesc(string strValue)
        {
            UpdateConfigKey(CFK_SITE_DESC, strValue);
        }
        public static void UpdateFooter(string strValue)
        {
            UpdateConfigKey(CFK_COPYRIGHT, strValue);
        }
    }
}
