namespace eldaria.web.admin
{
    public partial class _default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm formAdmin;

        protected global::System.Web.UI.WebControls.TextBox txtSysPwd;

        protected global::System.Web.UI.WebControls.TextBox txtInterval;

        protected global::System.Web.UI.WebControls.TextBox txtSiteName;

        protected global::System.Web.UI.WebControls.TextBox txtSiteDesc;

        protected global::System.Web.UI.WebControls.TextBox txtSiteFooter;

        protected global::System.Web.UI.WebControls.Button btnSysPwd;
    }
}
