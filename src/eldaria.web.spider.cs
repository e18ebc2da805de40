/*
 * Fetches every feed source, parses its RSS items and stores the new ones through dal, recording
 * each source's success or failure. DoGet walks the cached source list and calls ndrequest.GetPage
 * for each URL. On HTTP 200 it hands the text to ParseRssXml, whose result becomes the success
 * flag for dal.UpdateSourceState. m_bIsDoing makes a call that arrives during a run return at
 * once, and the finally block clears it even when a fetch throws.
 */
using System;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Web;

namespace eldaria.web
{
    public class spider
    {
        /// <summary>
        /// One request object is reused for every source, and it also supplies the encoding used in
        /// ParseRssXml.
        /// </summary>
        private ndrequest m_request;

        /// <summary>
        /// 是否正在获取
        /// </summary>
        private bool m_bIsDoing;

        /// <summary>
        /// 构造函数
        /// </summary>
        public spider()
        {
            m_bIsDoing = false;
            m_request = new ndrequest();
        }

        /// <summary>
        /// 注意：由于是一个简单的同步操作，所以控制第一步即可。
        /// </summary>
        /// <param name="context"></param>
        public void DoGet(HttpContext context)
        {
            if (m_bIsDoing)
                return;

            m_bIsDoing = true;
            try
            {
                //httpContext.Current会失效，在另外一个线程里，需要保存一个httpContext.Current
                HttpContext ctx = null;
                // The passed context matters only when there is no current request. With neither,
                // the run returns early and the finally block still clears the flag.
                if (HttpContext.Current != null)
                    ctx = HttpContext.Current;
                else
                    ctx = context;

                if (ctx == null)
                    return;

                // This passes the original argument; GetSource itself falls back to
                // HttpContext.Current when it is null.
                DataTable dt = dal.GetSource(context);
                if (dt != null)
                {
                    int nHttpState = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        int nSourceId = int.Parse(dt.Rows[i]["s_id"].ToString());
                        string strUrl = dt.Rows[i]["s_url"].ToString();

                        //获取这个链接地址的Xml
                        string strXml = m_request.GetPage(strUrl, "", ref nHttpState);
                        // Any status other than 200 is recorded as a failure without parsing.
                        if (nHttpState == 200)
                        {
                            //分析Xml,暂时只支持RSS
                            dal.UpdateSourceState(nSourceId, ParseRssXml(nSourceId, strXml));
                        }
                        else
                        {
                            dal.UpdateSourceState(nSourceId, false);
                        }

                        // When IsUseRobot is true, only the first source is fetched per call.
                        if (settinghelper.IsUseRobot())
                            break;

                    }
                }
            }
            finally
            {
                m_bIsDoing = false;
            }
        }

        /// <summary>
        /// 分析RSS XML
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns>是否分析成功</returns>
        protected bool ParseRssXml(int nSourceId, string strXml)
        {
            try
            {
                Encoding fromEncoding = null;//XML编码
                Encoding sysEncoding = m_request.GetEncoding();//默认
                // Reads the encoding named in the XML declaration; for example, encoding="utf-8"
                // yields utf-8.
                Regex reg = new Regex("encoding=\"([^\"]+)\"");
                Match match = reg.Match(strXml);
                if (match.Success)
                {
                    string strEncoding = match.Groups[1].Value;
                    if (strEncoding.Length != 0)
                    {
                        // An unknown encoding name makes GetEncoding throw, and the catch below
                        // turns that into a parse failure.
                        fromEncoding = Encoding.GetEncoding(strEncoding);
                    }
                }

                //xml-encoding is different than system default encoding
                if (fromEncoding != null
                    && sysEncoding != null
                    && fromEncoding != sysEncoding)
                {
                    // Text decoded with the request's encoding is turned back into bytes with that
                    // same encoding, then decoded again with the declared one.
                    byte[] bytes = sysEncoding.GetBytes(strXml);
                    strXml = fromEncoding.GetString(bytes);
                }

                XmlDocument xd = new XmlDocument();
                // A null resolver stops LoadXml from fetching external DTDs or entities.
                xd.XmlResolver = null;
                xd.LoadXml(strXml);

                // Only the rss/channel/item layout is read. Other formats produce no items but
                // still count as a success.
                XmlNodeList xnl = xd.DocumentElement.SelectNodes("/rss/channel/item");
                if (xnl.Count != 0)
                {
                    foreach (XmlNode xn in xnl)
                    {
                        XmlNode tNode = xn.SelectSingleNode("title");//标题
                        XmlNode dNode = xn.SelectSingleNode("description");//描述
                        XmlNode lNode = xn.SelectSingleNode("link");//文章链接

                        // An item is skipped if its title, description or link is missing or
                        // empty.
                        if (tNode != null && dNode != null && lNode != null
                            && dNode.InnerText.Length != 0
                            && lNode.InnerText.Length != 0
                            && tNode.InnerText.Length != 0)
                        {
                            //给link加target=_blank
                            string strDesc = dNode.InnerText;
                            // The pattern matches an opening anchor up to just before its ">". For
                            // example, <a href="x"> gives <a href="x", which becomes <a href="x"
                            // target="_blank">. Tags that already have a target are left alone,
                            // and Replace changes every identical tag at once.
                            reg = new Regex("<a[^>]+");
                            MatchCollection matchList = reg.Matches(strDesc);
                            for (int i = 0; i < matchList.Count; i++)
                            {
                                string strLink = matchList[i].Groups[0].Value;
                                if (strLink.IndexOf("target=") == -1)
                                {
                                    string strNewLink = strLink + " target=\"_blank\"";
                                    strDesc = strDesc.Replace(strLink + ">", strNewLink + ">");
                                }
                            }
                            // Id 0 asks UpdateItem to insert, which skips links that are already
                            // stored.
                            dal.UpdateItem(0, tNode.InnerText, strDesc, lNode.InnerText, nSourceId);
                        }
                    }
                }
                return true;
            }
            catch
            {
                // Any exception, such as a bad encoding name, malformed XML or a database error,
                // marks the source as failed. Items stored before the error are kept.
                return false;
            }
        }
    }
}
