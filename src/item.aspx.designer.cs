namespace eldaria.web
{
    public partial class item
    {
        protected global::eldaria.web.wc.wc_header wcHeader;

        protected global::System.Web.UI.WebControls.Literal ltPos;

        protected global::System.Web.UI.WebControls.Literal ltTitle;

        protected global::System.Web.UI.WebControls.Literal ltDate;

        protected global::System.Web.UI.WebControls.Literal ltSummary;

        protected global::System.Web.UI.WebControls.Repeater rptRelates;

        protected global::System.Web.UI.WebControls.Repeater rptHots;

        protected global::eldaria.web.wc.wc_footer wcFooter;
    }
}
