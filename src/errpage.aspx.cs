/*
 * Shows the startup error page that webhelper.CheckSys transfers to: it maps settinghelper's error
 * code to a message and always answers with status 500.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace eldaria.web
{
    public class errpage : System.Web.UI.Page
    {
        protected Literal ltMsg;

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.StatusCode = 500;

            int n = settinghelper.GetErrorCode();
            string strMsg = "";
            switch (n)
            {
                case 1:
                    strMsg = "数据库配置文件不存在或格式错误。";
                    break;
                case 10:
                    strMsg = "数据库类型错误。<br/>免费版只允许使用Access数据库，若想使用SQLServer数据库，请访问<a href=\"http://www.yunyue.example/pro/\">http://www.yunyue.example/pro/</a>";
                    break;
                case -1:
                    strMsg = "未知错误。";
                    break;
                // Any other code, including 0, shows an empty message.
                default:
                    break;
            }
            ltMsg.Text = strMsg;
        }
    }
}
