namespace eldaria.web.admin
{
    public partial class Admin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm formLogin;

        protected global::System.Web.UI.WebControls.TextBox txtPwd;

        protected global::System.Web.UI.WebControls.Button btnLogin;

        protected global::System.Web.UI.WebControls.Panel pMain;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder cpAdmin;
    }
}
