/*
 * Static helpers shared by the pages. They read request values with defaults, escape and shorten
 * text for HTML output, and filter fetched HTML through one shared HtmlSanitizer. They also add
 * title and meta tags to a page header and transfer to the error or not-found page. Most methods
 * read HttpContext.Current, so they only work on a request thread.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ganss.Xss;

namespace eldaria.web
{
    public class webhelper
    {
        private static readonly HtmlSanitizer m_sanitizer = new HtmlSanitizer();

        public static string GetRequest(string strName,string strDefault)
        {
            // The query string wins over posted form data when both carry the name.
            if (HttpContext.Current.Request.QueryString[strName] != null)
            {
                return HttpContext.Current.Request.QueryString[strName].ToString();
            }
            else if (HttpContext.Current.Request.Form[strName] != null)
            {
                return HttpContext.Current.Request.Form[strName].ToString();
            }
            return strDefault;
        }

        public static int GetRequest(string strName, int nDefault)
        {
            int nValue;
            // Empty values count as missing. A non-numeric query value returns the default without
            // looking at the form, so p=abc gives nDefault.
            if (HttpContext.Current.Request.QueryString[strName] != null && HttpContext.Current.Request.QueryString[strName].ToString() != "")
            {
                return int.TryParse(HttpContext.Current.Request.QueryString[strName].ToString(), out nValue) ? nValue : nDefault;
            }
            else if (HttpContext.Current.Request.Form[strName] != null && HttpContext.Current.Request.Form[strName].ToString() !="")
            {
                return int.TryParse(HttpContext.Current.Request.Form[strName].ToString(), out nValue) ? nValue : nDefault;
            }
            return nDefault;
        }

        public static string SubString(string strIn,int nLen)
        {
            string strOut = "";
            string strPad = "";
            // A null input passes this check and then throws at strIn.Length.
            if (strIn != string.Empty)
            {
                char chOrg = '\0';
                int nChOrg = 0;
                int nCurLen = 0;
                for (int i = 0; i < strIn.Length; i++)
                {
                    chOrg = strIn[i];
                    nChOrg = chOrg;
                    // Characters above code 255 count as width 2 and all others as 1. With nLen 5,
                    // "ab中文c" keeps a, b and 中 (width 4), stops at 文 (width 6) and returns
                    // "ab中...".
                    if (nChOrg > 255 || nChOrg < 0)
                    {
                        nCurLen = nCurLen + 2;
                    }
                    else
                    {
                        ++nCurLen;
                    }
                    if (nCurLen > nLen)
                    {
                        strPad = "...";
                        break;
                    }
                    strOut = strOut + chOrg.ToString();
                }
                // Escaping after the cut keeps entities such as &amp; whole, and "..." is added
                // only when something was cut.
                strOut = ToSafeHtml(strOut);
            }
            return strOut + strPad;
        }


        public static void CheckSys()
        {
            int n = settinghelper.GetErrorCode();
            if (n != 0)
            {
                // Server.Transfer ends the current response itself, so code after CheckSys in the
                // caller does not run.
                HttpContext.Current.Server.Transfer("/errpage.aspx");
                HttpContext.Current.Response.End();
            }
        }

        public static string GetFooter()
        {
            string strOut = "<p>" + settinghelper.GetCopyright() + "</p>";
            if (settinghelper.IsShowPowered())
            {
                strOut = strOut + "<p>Powered By <a href=\"http://www.yunyue.example/\" target=\"_blank\" title=\"云阅-免费RSS聚合系统\">云阅</a></p>";
            }
            return strOut;
        }

        public static void SetMetaKey(Page page,string strKeys)
        {
            HtmlMeta kMeta = new HtmlMeta();
            kMeta.Name = "keywords";
            // A fixed suffix of terms is always appended, so empty keys still produce content that
            // starts with a comma.
            kMeta.Content = strKeys + ",云阅,免费RSS聚合系统";
            page.Header.Controls.Add(kMeta);
        }

        public static void SetMetaDesc(Page page,string strDesc)
        {
            HtmlMeta dMeta = new HtmlMeta();
            dMeta.Name = "description";
            dMeta.Content = strDesc;
            page.Header.Controls.Add(dMeta);
        }

        public static void SetTitle(Page page,string strTitle)
        {
            // Adds a title element when the header has none; page.Header must exist, or this
            // throws.
            if (page.Title == null)
            {
                HtmlTitle hT = new HtmlTitle();
                page.Header.Controls.Add(hT);
            }
            // Only an empty title is replaced, so the first call wins: "News" gives "News-"
            // followed by the site name.
            if (page.Title.Length == 0)
            {
                if (strTitle.Length == 0)
                {
                    page.Title = settinghelper.GetSiteName();
                }
                else
                {
                    strTitle = strTitle + "-" + settinghelper.GetSiteName();
                    page.Title = strTitle;
                }
            }
        }

        public static void GoTo404()
        {
            // The relative path is resolved against the folder of the current request.
            HttpContext.Current.Server.Transfer("notpage.aspx");
            HttpContext.Current.Response.End();
        }

        public static string MD5(string strIn)
        {
            // Returns the digest as lowercase hex.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(strIn, "MD5").ToLower();
        }

        public static string ToSafeHtml(string strIn)
        {
            if (strIn == null || strIn == "")
            {
                return "";
            }
            // & must be replaced first, or the entities added below would be escaped again; a<b &
            // "c" becomes a&lt;b &amp; &#34;c&#34;.
            strIn = strIn.Replace("&", "&amp;");
            strIn = strIn.Replace("<", "&lt;");
            strIn = strIn.Replace(">", "&gt;");
            strIn = strIn.Replace("\"", "&#34;");
            strIn = strIn.Replace("'", "&#39;");
            return strIn;
        }

        /// <summary>
        /// 抓取的摘要保留安全的HTML，去掉脚本
        /// </summary>
        public static string CleanHtml(string strIn)
        {
            // One sanitizer instance is shared across all requests.
            return m_sanitizer.Sanitize(strIn);
        }
    }
}
