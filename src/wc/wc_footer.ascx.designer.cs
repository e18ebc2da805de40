namespace eldaria.web.wc
{
    public partial class wc_footer
    {
        protected global::System.Web.UI.WebControls.Literal ltFooter;
    }
}
