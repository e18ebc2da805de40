/*
 * Public page for a single item. It loads the item by id, fills in the title, date, catalog link,
 * summary and original link, sets the page title and meta tags, counts a view, and binds the hot
 * items of the same catalog and of the same source. An id of 0 or an unknown id goes to
 * webhelper.GoTo404. The public helper methods wrap settinghelper and webhelper for the repeaters'
 * binding expressions.
 */
namespace eldaria.web
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using eldaria.web;

    public partial class item : System.Web.UI.Page
    {
        public string SITE_NAME = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            int nId = webhelper.GetRequest("id", 0);
            if (nId == 0)
                webhelper.GoTo404();

            //首先先判断是否有该值
            DataTable dt = dal.GetItemInfo(nId);
            if (dt != null && dt.Rows.Count > 0)
            {
                SITE_NAME = settinghelper.GetSiteName();
                string strTitle = dt.Rows[0]["i_title"].ToString();
                string strUrl = dt.Rows[0]["i_url"].ToString();
                string strSumm = dt.Rows[0]["i_summary"].ToString();
                string strDate = dt.Rows[0]["i_date"].ToString();
                int nCataId = int.Parse(dt.Rows[0]["i_catalog_id"].ToString());
                int nSourceId = int.Parse(dt.Rows[0]["i_source_id"].ToString());

                DataRow drCata = dal.GetCataInfoById(nCataId);
                // The source may be missing, for example source id 0 after DelSource has moved the
                // item. The source name then stays empty.
                DataRow drSource = dal.GetSourceInfo(nSourceId);
                string strSource = "";

                if (drSource != null)
                    strSource = drSource["s_name"].ToString();

                webhelper.SetTitle(this, strTitle);
                webhelper.SetMetaDesc(this, "来自" + strSource + "的内容:" + strTitle + ",属于" + drCata["c_name"].ToString() + "分类");
                webhelper.SetMetaKey(this, strSource + "," + drCata["c_name"].ToString());

                // ltTitle holds the encoded title and is reused below in the title attribute of
                // the original link.
                ltTitle.Text = webhelper.ToSafeHtml(strTitle);
                ltDate.Text = strDate + "&nbsp;&nbsp;分类 ：<a href=\""
                    + settinghelper.GetLink(settinghelper.UR_TYPE_CATALOG, int.Parse(drCata["c_id"].ToString()), drCata["c_slug"].ToString()) + "\" title=\""
                    + drCata["c_name"].ToString() + "\">" + drCata["c_name"].ToString() + "</a> (来自 ：" + strSource + ")";
                // The summary goes through CleanHtml, while the item URL is encoded with
                // ToSafeHtml before it goes into the href.
                ltSummary.Text = webhelper.CleanHtml(strSumm) + "(<a href=\"" + webhelper.ToSafeHtml(strUrl) + "\" title=\""
                    + ltTitle.Text + "\" target=\"_blank\">查看原文</a>)";
                ltPos.Text = "<a href=\"" + settinghelper.GetLink(settinghelper.UR_TYPE_CATALOG, int.Parse(drCata["c_id"].ToString()), drCata["c_slug"].ToString()) + "\" title=\""
                    + drCata["c_name"].ToString() + "\">" + drCata["c_name"].ToString() + "</a>";

                // The header control loads after this page's Page_Load, so this value is already
                // set when its catalog repeater binds and GetItemCss marks this catalog.
                wcHeader.CatalogId = nCataId;

                //更新点击数
                dal.UpdateItemViewCount(nId);
                //相关热点
                rptHots.DataSource = dal.GetHotItems(nCataId, 10);
                // The ten most-viewed items in this catalog; the repeater below shows the ten
                // most-viewed from the same source.
                rptHots.DataBind();

                //相关文章
                rptRelates.DataSource = dal.GetHotSourceItems(nSourceId, 10);
                rptRelates.DataBind();
            }
            else
            {
                webhelper.GoTo404();
            }
            // The footer is made visible on both paths, found and not found.
            wcFooter.Visible = true;
        }

        public string GetLink(string strId, string strSlug)
        {
            // Ids arrive as strings from the bound rows, and int.Parse throws if one is not
            // numeric.
            return settinghelper.GetLink(settinghelper.UR_TYPE_CATALOG, int.Parse(strId), strSlug);
        }

        public string GetItemLink(string strId, string strSlug)
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_ITEM, int.Parse(strId), strSlug);
        }

        public string GetHome()
        {
            return settinghelper.GetLink(settinghelper.UR_TYPE_DEFAULT, 0, "");
        }

        public string ToSafeHtml(string strIn)
        {
            return webhelper.ToSafeHtml(strIn);
        }

        public string SubString(string strIn, int nLen)
        {
            return webhelper.SubString(strIn, nLen);
        }

        
    }
}
