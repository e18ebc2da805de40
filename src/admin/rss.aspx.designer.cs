namespace eldaria.web.admin
{
    public partial class rss
    {
        protected global::System.Web.UI.WebControls.Repeater rptList;

        protected global::System.Web.UI.HtmlControls.HtmlForm formRss;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.TextBox txtUrl;

        protected global::System.Web.UI.WebControls.DropDownList ddCatalog;

        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
