/*
 * Admin page for feed sources. It lists all sources, fills the edit form and the catalog drop-down
 * for the source named by the id query value, deletes on o=del, and saves through
 * dal.UpdateSource. On a postback Page_Load runs before btnSave_Click, so m_nId comes from the
 * query string and m_nCataId from the drop-down selection.
 */
namespace eldaria.web.admin
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public partial class rss : System.Web.UI.Page
    {
        public int m_nId = 0;
        public int m_nCataId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            m_nId = webhelper.GetRequest("id", 0);
            string strOpt = webhelper.GetRequest("o", "");
            if (strOpt == "del" && m_nId != 0 && adminhelper.IsLogin())
            {
                dal.DelSource(m_nId);
                Response.Redirect("rss.aspx");
                Response.End();
            }

            int nCataId = 0;
            if (!IsPostBack)
            {
                DataRow dr;
                if (m_nId != 0)
                {
                    dr = dal.GetSourceInfo(m_nId);
                    if (dr != null)
                    {
                        txtName.Text = dr["s_name"].ToString();
                        txtUrl.Text = dr["s_url"].ToString();
                        nCataId = int.Parse(dr["s_catalog_id"].ToString());
                    }
                }


                // The drop-down is filled only on the first request. On a postback its items come
                // back from view state, and filling it again would duplicate them.
                DataTable dt = dal.GetCatalogList();
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ListItem liID = new ListItem(dt.Rows[i]["c_name"].ToString(), dt.Rows[i]["c_id"].ToString());
                        ddCatalog.Items.Add(liID);
                        // When a source is being edited, its stored catalog is preselected. For a
                        // new source nCataId stays 0, so no item matches and the first catalog
                        // shows by default.
                        if (nCataId.ToString() == dt.Rows[i]["c_id"].ToString())
                            liID.Selected = true;
                    }
                }
            }
            else if (ddCatalog.SelectedIndex != -1)
                m_nCataId = int.Parse(ddCatalog.Items[ddCatalog.SelectedIndex].Value);

            rptList.DataSource = dal.GetSource(null);
            rptList.DataBind();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (txtName.Text != "" && txtUrl.Text != "")
            {
                // Both name and URL must be non-empty. The duplicate-URL result of UpdateSource is
                // not checked before the redirect.
                dal.UpdateSource(m_nId, txtName.Text, txtUrl.Text, m_nCataId);
                Response.Redirect("rss.aspx");
            }
        }
    }
}
