/*
 * Renders one catalog page. The category is looked up by numeric id, or by slug when id is absent
 * or zero. Its row then drives the header, breadcrumb text, title, meta tags, paged item list,
 * pager and a hot-items list. The public helpers are called from the page markup while the
 * repeaters bind.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using eldaria.web.wc;

namespace eldaria.web
{
    public partial class catalog : System.Web.UI.Page
    {
        /// <summary>
        /// 每一页显示的数量
        /// </summary >
        private const int PAGE_SIZE = 12;

        protected void Page_Load(object sender, EventArgs e)
        {
            int nId = webhelper.GetRequest("id", 0);
            string strSlug = webhelper.GetRequest("cata", "");

            DataRow dr = null;
            // An id takes precedence over a slug; with neither given dr stays null and the 404
            // path is taken.
            if (nId == 0 )
            {
                if (strSlug.Length > 0)
                {
                    dr = dal.GetCataInfoBySlug(strSlug);
                }
            }
            else
            {
                dr = dal.GetCataInfoById(nId);
            }

            if (dr == null)
            {
                webhelper.GoTo404();
            }
            // Fills whichever key the request lacked from the row, so the pager link gets both;
            // e.g. ?cata=news takes nId from c_id, and ?id=5 takes the slug from c_slug.
            if (nId == 0)
            {
                nId = int.Parse(dr["c_id"].ToString());
            }
            if (strSlug.Length == 0)
            {
                strSlug = dr["c_slug"].ToString();
            }

            wcHeader.CatalogId = nId;
            wcFooter.Visible = true;
            // page defaults to 1 when absent; the same value feeds both the list query and the
            // pager so they stay in step.
            int nPage = webhelper.GetRequest("page", 1);
            rptList.DataSource = dal.GetItemList(nId, nPage, PAGE_SIZE);
            rptList.DataBind();

            int nCount = dal.GetItemCount(nId);
            wcPageNav.Count = nCount;
            wcPageNav.CurPage = nPage;
            // The template keeps a {0} slot for the page number, built by GetLink from the
            // resolved id and slug.
            wcPageNav.UrlTemplate = settinghelper.GetLink(settinghelper.UR_TYPE_CATALOG_PAGE, nId, strSlug);
            wcPageNav.PageSize = PAGE_SIZE;

            ltPos.Text = dr["c_name"].ToString();

            webhelper.SetTitle(this, dr["c_name"].ToString());

            webhelper.SetMetaKey(this, dr["c_name"].ToString());
            webhelper.SetMetaDesc(this, dr["c_desc"].ToString());

            SITE_NAME = settinghelper.GetSiteName();

            rptHots.DataSource = dal.GetHotItems(nId, 10);
            rptHots.DataBind();
        }

        /// <summary>
        /// strId arrives as text and is parsed, so a non-numeric value throws FormatException.
        /// </summary>
        public string GetItemLink(string strId,string strSlug)
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_ITEM, int.Parse(strId), strSlug);
        }

        public string CATA_NAME = "";
        public string SITE_NAME = "";

        public string ToSafeHtml(string strIn)
        {
             return webhelper.ToSafeHtml(strIn);
        }

        public string SubString(string strIn, int nLen)
        {
            return webhelper.SubString(strIn, nLen);
        }
        public string GetHome()
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_DEFAULT, 0, "");
        }
    }
}
