/*
 * Renders a pager as a string of list items in ltList, using four values the host page sets: the
 * total item count, the page size, the current page, and a URL template with {0} for the page
 * number. Up to ten pages, every page number is shown. Beyond ten, it shows pages 1 to 3, a window
 * around the current page and the last four pages, with an ellipsis item wherever a gap remains.
 * The previous and next links become disabled items at either end. Its Load runs after the host
 * page's Load, so the values set there are already in place.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using eldaria.web;

namespace eldaria.web.wc
{
    public class wc_pagenav : System.Web.UI.UserControl
    {
        private int m_nCount = 0;
        private int m_nCurPage = 1;
        private int m_nPageSize = 10;
        private string m_strUrlTemplate = "";
        protected Literal ltList;
        #region 属性
        public int Count
        {
            set { m_nCount = value; }
            get { return m_nCount; }
        }
        public int CurPage
        {
            set { m_nCurPage = value; }
            get { return m_nCurPage; }
        }
        public int PageSize
        {
            set { m_nPageSize = value; }
            get { return m_nPageSize; }
        }
        public string UrlTemplate
        {
            set { m_strUrlTemplate = value; }
            get { return m_strUrlTemplate; }
        }
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            // Ceiling division: 31 items at 15 per page give 2 full pages plus 1 partial page, so
            // 3. A PageSize of 0 throws DivideByZeroException.
            int nToPage = Count / PageSize;
            if (Count % PageSize != 0)
            {
                nToPage++;
            }
            ltList.Text = "";
            // No items, or a single page, renders nothing at all.
            if (nToPage == 1 || Count == 0)
            {
                return;
            }
            if (CurPage > 1)
            {
                ltList.Text = "<li><a href=\"" + string.Format(UrlTemplate, CurPage - 1) + "\">&#171;上一页</a></li>";
            }
            else
            {
                ltList.Text = "<li class=\"pndis\">&#171;上一页</li>";
            }
            if (nToPage <= 10)
            {
                for (int i = 1; i <= nToPage; ++i)
                {
                    if (i == CurPage)
                    {
                        ltList.Text += "<li class=\"pncur\">" + i + "</li>";
                    }
                    else
                    {
                        ltList.Text += "<li><a href=\"" + string.Format(UrlTemplate, i) + "\">" + i + "</a></li>";
                    }
                }
            }
            else
            {
                // The window starts three pages either side of CurPage; the adjustments below keep
                // it from overlapping pages 1 to 3 or the last four pages.
                int nStart2 = CurPage - 3;
                int nEnd2 = CurPage + 3;
                bool bLeft = false;
                bool bRight = false;
                // Near the start, the window is pinned to pages 4 to 7; when CurPage is 4 to 6,
                // only its start moves to 4.
                if (CurPage <= 3)
                {
                    nStart2 = 4;
                    nEnd2 = nStart2 + 3;
                }
                else if (nStart2 <= 3)
                {
                    nStart2 = 4;
                    nEnd2 = CurPage + 3;
                }
                // Near the end, the window becomes the four pages just before the last four, so
                // nToPage 20 with CurPage 19 gives 13 to 16.
                if (CurPage >= nToPage - 3)
                {
                    nEnd2 = nToPage - 4;
                    nStart2 = nToPage - 7;
                }
                else if (nEnd2 >= nToPage - 3)
                {
                    nEnd2 = nToPage - 4;
                }
                // An ellipsis appears only where page numbers are skipped. With nToPage 20 and
                // CurPage 10 the window is 7 to 13, so both sides get one: 1 2 3 ... 7-13 ...
                // 17-20.
                if (nStart2 > 4)
                {
                    bLeft = true;
                }
                if (nEnd2 < nToPage - 4)
                {
                    bRight = true;
                }

                //显示1--3
                for (int i = 1; i <= 3; ++i)
                {
                    if (i == CurPage)
                    {
                        ltList.Text += "<li class=\"pncur\">" + i + "</li>";
                    }
                    else
                    {
                        ltList.Text += "<li><a href=\"" + string.Format(UrlTemplate, i) + "\">" + i + "</a></li>";
                    }
                }

                //显示...
                if (bLeft)
                {
                    ltList.Text += "<li>...</li>";
                }

                //显示中间
                for (int i = nStart2; i <= nEnd2; ++i)
                {
                    if (i == CurPage)
                    {
                        ltList.Text += "<li class=\"pncur\">" + i + "</li>";
                    }
                    else
                    {
                        ltList.Text += "<li><a href=\"" + string.Format(UrlTemplate, i) + "\">" + i + "</a></li>";
                    }
                }

                //显示...
                if (bRight)
                {
                    ltList.Text += "<li>...</li>";
                }

                //最后4个
                int nLast3 = nToPage - 3;
                for (int i = nLast3; i <= nToPage; i++)
                {
                    if (i == CurPage)
                    {
                        ltList.Text += "<li class=\"pncur\">" + i + "</li>";
                    }
                    else
                    {
                        ltList.Text += "<li><a href=\"" + string.Format(UrlTemplate, i) + "\">" + i + "</a></li>";
                    }
                }
            }
            // A CurPage past the last page still renders, with no number highlighted and a
            // disabled next item.
            if (CurPage < nToPage)
            {
                ltList.Text += "<li><a href=\"" + string.Format(UrlTemplate, CurPage + 1) + "\">下一页&#187;</a></li>";
            }
            else
            {
                ltList.Text += "<li class=\"pndis\">下一页&#187;</li>";
            }

        }
    }
}
