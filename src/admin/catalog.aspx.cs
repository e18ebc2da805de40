/*
 * Admin page for catalogs. It lists every catalog, fills the edit form for the catalog named by
 * the id query value, deletes that catalog on o=del, and saves the form through dal.UpdateCatalog.
 * On a postback Page_Load runs before btnSave_Click, so m_nId, read from the query string, decides
 * whether the save inserts (id 0) or updates.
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

    public partial class catalog : System.Web.UI.Page
    {
        public int m_nId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            m_nId = webhelper.GetRequest("id", 0);
            string strOpt = webhelper.GetRequest("o", "");
            if (strOpt == "del" && m_nId != 0 && adminhelper.IsLogin())
            {
                dal.DelCatalog(m_nId);
                Response.Redirect("catalog.aspx");
                Response.End();
            }





            // The fields are filled only on the first request, so a postback keeps the values the
            // user typed.
            if (m_nId != 0 && !IsPostBack)
            {
                DataRow dr = dal.GetCataInfoById(m_nId);
                if (dr != null)
                {
                    txtIndex.Text = dr["c_index"].ToString();
                    txtName.Text = dr["c_name"].ToString();
                    txtSlug.Text = dr["c_slug"].ToString();
                    txtDesc.Text = dr["c_desc"].ToString();
                }
            }

            rptList.DataSource = dal.GetCatalogList();
            rptList.DataBind();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (txtName.Text != "")
            {
                string strSlug = txtSlug.Text;
                if (strSlug == "")
                    strSlug = PinYin.GetChineseSpell(txtName.Text);

                int nIndex = 0;
                // An empty or non-numeric index leaves nIndex at 0, because TryParse writes 0 when
                // it fails.
                if (txtIndex.Text != "")
                    int.TryParse(txtIndex.Text, out nIndex);
                
                // The return value is not checked: it is 0 when a new catalog's name already
                // exists, and the page redirects either way.
                dal.UpdateCatalog(m_nId, txtName.Text, strSlug, nIndex, txtDesc.Text);
                Response.Redirect("catalog.aspx");
            }
        }
    }
}
