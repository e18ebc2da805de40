namespace eldaria.web.wc
{
    public partial class wc_header
    {
        protected global::System.Web.UI.WebControls.Repeater rptCatalog;
    }
}
