/*
 * Page that answers every request with HTTP status 404.
 */
using System;
using System.Web.UI;

namespace eldaria.web
{
    public class notpage : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.StatusCode = 404;
        }
    }
}
