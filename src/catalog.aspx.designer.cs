namespace eldaria.web
{
    public partial class catalog
    {
        protected global::eldaria.web.wc.wc_header wcHeader;

        protected global::System.Web.UI.WebControls.Literal ltPos;

        protected global::System.Web.UI.WebControls.Repeater rptList;

        protected global::eldaria.web.wc.wc_pagenav wcPageNav;

        protected global::System.Web.UI.WebControls.Repeater rptHots;

        protected global::eldaria.web.wc.wc_footer wcFooter;
    }
}
