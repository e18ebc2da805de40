/*
 * Tracks admin sign-in in session state: Login appends RND_CHARS to the entered password, hashes
 * it through webhelper.MD5 and compares the result with settinghelper.GetSysPwd. On a match it
 * sets the SS_ADMIN entry, which IsLogin checks and Logout removes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace eldaria.web.admin
{
    /// <summary>
    /// 后台登陆相关的账户操作
    /// </summary>
    public class adminhelper
    {
        //随机混合字符
        private const string RND_CHARS = "YOUR_PASSWORD_SALT";

        private const string SS_ADMIN = "eldaria_as";

        /// <summary>
        /// 登陆判断
        /// </summary>
        public static bool Login(string strPwd)
        {
            string strInputPwd = webhelper.MD5(strPwd + RND_CHARS);

            string strDbPwd = settinghelper.GetSysPwd();

            // Both sides are lowercased, so a stored hash that differs only in letter case still
            // matches.
            if (strInputPwd.ToLower() == strDbPwd.ToLower())
            {
                HttpContext.Current.Session[SS_ADMIN] = "xwwadminer";
                return true;
            }
            return false;
        }

        public static void Logout()
        {
            HttpContext.Current.Session.Remove(SS_ADMIN);
        }

        public static bool IsLogin()
        {
            if (HttpContext.Current.Session[SS_ADMIN] == null || HttpContext.Current.Session[SS_ADMIN].ToString() == "")
            {
                return false;
            }
            return true;
        }
        public static void UpdatePwd(String strPwd)
        {
            // Builds the hash with the same password-then-salt order as Login, so the new password
            // passes Login's comparison once it is read back.
            string strNewPwd = webhelper.MD5(strPwd + RND_CHARS);
            settinghelper.UpdateSysPwd(strNewPwd);
        }
    }
}
