/*
 * Shows either the login form or the admin content panel, depending on adminhelper.IsLogin, so
 * every admin page built on this master keeps its content hidden until a login succeeds.
 */
namespace eldaria.web.admin
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using eldaria.web;

    public partial class Admin : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = "新闻屋RSS聚合平台后台管理";
            if (!adminhelper.IsLogin())
            {
                formLogin.Visible = true;
                pMain.Visible = false;
            }
            else
            {
                formLogin.Visible = false;
                pMain.Visible = true;
            }
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            if (adminhelper.Login(txtPwd.Text))
            {
                // Redirecting to the same URL starts a fresh request, whose Page_Load now sees the
                // login and shows pMain. A wrong password skips the redirect and leaves the login
                // form in place.
                this.Response.Redirect(this.Request.Url.ToString());
            }
        }
    }
}
