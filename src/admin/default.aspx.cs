/*
 * Admin settings page. It shows the site name, description, footer and fetch interval from
 * settinghelper, and on save writes each one back and reloads the configuration. The o=exit query
 * value logs the user out instead.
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

    public partial class _default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string strOpt = webhelper.GetRequest("o", "");
            if (strOpt == "exit")
            {
                adminhelper.Logout();
                Response.Redirect("default.aspx");
            }

            if (!IsPostBack)
            {
                // The stored interval is in milliseconds and integer division shows whole minutes:
                // 3600000 / 60000 = 60, and 90000 would show 1.
                int nInterval = settinghelper.GetInterval() / 60000;
                txtInterval.Text = nInterval.ToString();

                txtSiteDesc.Text = settinghelper.GetSiteDesc();
                txtSiteFooter.Text = settinghelper.GetCopyright();
                txtSiteName.Text = settinghelper.GetSiteName();
            }

        }

        protected void btnSysPwd_Click(object sender, EventArgs e)
        {
            // An empty password box keeps the current password.
            if (txtSysPwd.Text != "")
            {
                adminhelper.UpdatePwd(txtSysPwd.Text);
            }

            //update footer
            settinghelper.UpdateFooter(txtSiteFooter.Text);

            //update interval
            int nInterval = 3600000;//默认：3600000 每60分钟获取一次
            int nMinutes;
            // Minutes become milliseconds, so 15 gives 15 * 60 * 1000 = 900000. An empty or
            // non-numeric entry keeps the 3600000 default.
            if (txtInterval.Text.Length != 0 && int.TryParse(txtInterval.Text, out nMinutes))
            {
                nInterval = nMinutes * 60 * 1000;
            }
            settinghelper.UpdateInterval(nInterval.ToString());

            //update desc
            settinghelper.UpdateSiteDesc(txtSiteDesc.Text);

            //update site name
            settinghelper.UpdateSiteName(txtSiteName.Text);

            // This is called after all the updates so that settings read later reflect the new
            // values.
            settinghelper.ReInitConfigs();
            Response.Redirect("default.aspx");
        }
    }
}
