/*
 * Header control that shows the site name and the catalog navigation from the cached catalog list.
 * The hosting page sets CatalogId before this control loads, and GetItemCss lets the repeater mark
 * that catalog.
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

    public partial class wc_header : System.Web.UI.UserControl
    {
        public string SITE_NAME;
        private int m_nCataId;

        protected void Page_Load(object sender, EventArgs e)
        {
            SITE_NAME = settinghelper.GetSiteName();
            rptCatalog.DataSource = dal.GetCatalogList();
            rptCatalog.DataBind();
        }

        public int CatalogId
        {
            set { m_nCataId = value; }
            get { return m_nCataId; }
        }
        /// <summary>
        /// Returns navsel only for the matching id. CatalogId is 0 unless the page sets it, so on
        /// such pages no catalog with a positive id is marked.
        /// </summary>
        public string GetItemCss(int nId)
        {
            if (nId == CatalogId)
                return "navsel";

            return "";
        }

        public string GetLink(string strId, string strSlug)
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_CATALOG, int.Parse(strId), strSlug);
        }

        public string GetHome()
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_DEFAULT, 0, "");
        }
    }
}
