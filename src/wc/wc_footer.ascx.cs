/*
 * User control that writes the footer text from webhelper.GetFooter into its literal on every
 * load.
 */
namespace eldaria.web.wc
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public partial class wc_footer : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ltFooter.Text = webhelper.GetFooter();
        }
    }
}
