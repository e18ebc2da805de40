/*
 * Builds the home page. It first sends the request to the error page when the system reports a
 * startup error, then sets the title and meta tags and binds a catalog repeater and a hot-items
 * repeater. It also exposes helper methods that the markup calls during data binding to build
 * links, escaped text and per-catalog item lists. The keywords meta tag is built from the same
 * catalog list the repeater shows.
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
using System.Text;

namespace eldaria.web
{
    public class _default : System.Web.UI.Page
    {
        protected wc_header wcHeader;
        protected Repeater rptCatalogList;
        protected Repeater rptHots;
        protected wc_footer wcFooter;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This must run first: on a nonzero error code it transfers to the error page, and the
            // rest of this method does not run.
            webhelper.CheckSys();
            wcHeader.CatalogId = 0;
            wcFooter.Visible = true;
            // An empty title makes SetTitle use the site name alone.
            webhelper.SetTitle(this, "");

            DataTable dt = dal.GetCatalogList();
            string strKeys = "";
            if (dt != null)
            {
                for(int i =0;i<dt.Rows.Count;i++)
                {
                    strKeys = strKeys + dt.Rows[i]["c_name"].ToString() + ",";
                }
                if(strKeys.Length >0)
                {
                    // Drops the trailing comma, so catalogs News and Tech give "News,Tech"; with
                    // no rows the string stays empty.
                    strKeys = strKeys.Substring(0,strKeys.Length - 1);
                }
            }
            webhelper.SetMetaKey(this, strKeys);
            webhelper.SetMetaDesc(this, settinghelper.GetSiteDesc());
            rptCatalogList.DataSource = dal.GetCatalogList();
            rptCatalogList.DataBind();

            //数据绑定
            rptHots.DataSource = dal.GetHotItems(0, 15);
            rptHots.DataBind();
        }
        public string GetLink(string strId, string strSlug)
        {
            // int.Parse throws on a non-numeric id, so the bound column must always hold an
            // integer.
            return settinghelper.GetLink(settinghelper.UR_TYPE_CATALOG, int.Parse(strId), strSlug);
        }

        public string GetItemLink(string strId, string strSlug)
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_ITEM, int.Parse(strId), strSlug);
        }

        public string ToSafeHtml(string strIn)
        {
            return webhelper.ToSafeHtml(strIn);
        }

        public string SubString(string strIn, int nLen)
        {
            return webhelper.SubString(strIn, nLen);
        }

        public string GetItems(int nCid, int nCount)
        {
            StringBuilder sbList = new StringBuilder();
            // Requests page 1 of catalog nCid with nCount rows per page, the same argument order
            // the admin list uses for paging.
            DataTable dtList = dal.GetItemList(nCid, 1, nCount);
            if (dtList != null)
            {
                int nId = 0;
                for (int i = 0; i < dtList.Rows.Count; i++)
                {
                    nId = int.Parse(dtList.Rows[i]["i_id"].ToString());
                    string strSlug = dtList.Rows[i]["i_slug"].ToString();
                    // Titles are entity-escaped, while summaries go through the HtmlSanitizer so
                    // their markup survives in filtered form.
                    string strTitle = webhelper.ToSafeHtml(dtList.Rows[i]["i_title"].ToString());
                    string strSum = webhelper.CleanHtml(dtList.Rows[i]["i_summary"].ToString());
                    sbList.Append("<li><h3><a href=\"" + settinghelper.GetLink(settinghelper.UR_TYPE_ITEM, nId, strSlug) + "\" target=\"_blank\" title=\"" + strTitle + "\">" + strTitle + "</a></h3>");
                    // The date is written unescaped, in the server's default ToString format.
                    sbList.Append("<div class=\"idate\">" + dtList.Rows[i]["i_date"].ToString() + "</div>");
                    sbList.Append("<p>" + strSum + "</p></li>");
                }
            }
            return sbList.ToString();
        }
    }
}
