/*
 * Admin item list. Before rendering, it handles two actions for a logged-in user: clearing by the
 * id in "clear", or deleting a comma-separated id list in "del". Each action ends with a redirect
 * back to the bare list. Otherwise it reads the catalog id and page number, binds the catalog
 * selector and one page of items, and sets up the pager control, whose own Load runs after this
 * one and renders from these values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using eldaria.web.wc;

namespace eldaria.web.admin
{
    public class list : System.Web.UI.Page
    {
        public int m_nCataId = 0;
        private const int PAGE_SIZE = 15;
        protected Repeater rptCata;
        protected Repeater rptList;
        protected wc_pagenav wcPageNav;

        protected void Page_Load(object sender, EventArgs e)
        {
            string strClear = webhelper.GetRequest("clear", "");
            if (strClear.Length > 0 && adminhelper.IsLogin())
            {
                int nIn = int.Parse(strClear);
                dal.ClearItem(nIn);
                // Response.Redirect ends the request here, so after a clear neither the delete
                // branch nor the rendering below runs.
                Response.Redirect("list.aspx");
            }

            string strDel = webhelper.GetRequest("del", "");
            if (strDel.Length > 0 && adminhelper.IsLogin())
            {
                string[] strids = strDel.Split(',');


                int nIn = 0;
                for (int i = 0; i < strids.Length; i++)
                {
                    // Empty segments are skipped, so "3,,7," deletes 3 and 7. A non-numeric id
                    // throws at int.Parse after the earlier ids have already been deleted.
                    if (strids[i].Length > 0)
                    {
                        nIn = int.Parse(strids[i]);
                        dal.DelItem(nIn);
                    }
                }
                Response.Redirect("list.aspx");
            }

            m_nCataId = webhelper.GetRequest("id", 0);
            int nCurPage = webhelper.GetRequest("p", 1);
            rptCata.DataSource = dal.GetCatalogList();
            rptCata.DataBind();
            rptList.DataSource = dal.GetItemList(m_nCataId, nCurPage, PAGE_SIZE);
            rptList.DataBind();

            wcPageNav.Count = dal.GetItemCount(m_nCataId);
            wcPageNav.PageSize = PAGE_SIZE;
            wcPageNav.CurPage = nCurPage;
            // The pager substitutes the page number into {0}.
            wcPageNav.UrlTemplate = "list.aspx?id=" + m_nCataId + "&p={0}";
        }
        public string IsSel(string strId)
        {
            // The comparison is on text, so the option value must be the plain decimal id.
            if (strId == m_nCataId.ToString())
            {
                return " selected ";
            }
            return "";
        }
    }
}
