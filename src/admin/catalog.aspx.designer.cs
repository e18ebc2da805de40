namespace eldaria.web.admin
{
    public partial class catalog
    {
        protected global::System.Web.UI.WebControls.Repeater rptList;

        protected global::System.Web.UI.HtmlControls.HtmlForm formCatalog;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.TextBox txtSlug;

        protected global::System.Web.UI.WebControls.TextBox txtIndex;

        protected global::System.Web.UI.WebControls.TextBox txtDesc;

        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
