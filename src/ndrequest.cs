/*
 * Fetches web pages with HTTP GET and carries cookies from each response into the next request
 * made by the same instance, so a series of calls behaves like one browser session. GetPage
 * records the response's character set in m_encoding, which GetEncoding then returns and which is
 * null before the first response. Cookies from the first response are stored as they arrive, and
 * later ones are folded in by MergeCookies.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace eldaria.web
{
    public class ndrequest
    {
        private const string USER_AGENT = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
        private CookieCollection m_ccList;
        private System.Text.Encoding m_encoding;

        public ndrequest()
        {
        }

        public System.Text.Encoding GetEncoding()
        {
            return m_encoding;
        }

        public string GetPage(string strUrl,string strReferer,ref int nStateCode)
        {
            string strResult = "";
            HttpWebResponse objResp = null;
            try
            {
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                objRequest.Method = "GET";
                objRequest.Accept = "*/*";
                // A fresh container is made for each request and filled from the stored list; the
                // container must exist for the response to report its cookies.
                objRequest.CookieContainer = new CookieContainer();
                
                // Each request closes its connection once the response is read.
                objRequest.KeepAlive = false;
                objRequest.UserAgent = USER_AGENT;
                objRequest.Headers.Add(HttpRequestHeader.Pragma, "no-cache");
                objRequest.Referer = strReferer;
                if (m_ccList!=null && m_ccList.Count > 0)
                {
                    objRequest.CookieContainer.Add(m_ccList);
                }
                objResp = (HttpWebResponse)objRequest.GetResponse();
                if (objResp != null)
                {
                    if (objResp.CharacterSet != "")
                    {
                        // An unknown charset name throws here and lands in the catch, so the call
                        // reports 404 and returns empty text.
                        m_encoding = Encoding.GetEncoding(objResp.CharacterSet);
                    }
                    else
                    {
                        m_encoding = Encoding.UTF8;
                    }

                    // GetResponse throws for error statuses, so a 404 or 500 normally reaches the
                    // catch instead of this switch; any other status that gets here is reported as
                    // 200.
                    switch (objResp.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            nStateCode = 200;
                            break;
                        case HttpStatusCode.NotFound:
                            nStateCode = 404;
                            break;
                        default:
                            nStateCode = 200;
                            break;
                    }
                    if (m_ccList == null || m_ccList.Count == 0)
                    {
                        m_ccList = objResp.Cookies;
                    }
                    else
                    {
                        MergeCookies(objResp.Cookies);
                    }

                    
                    Stream objTmpStream = objResp.GetResponseStream();
                    System.IO.StreamReader strmRdr = new System.IO.StreamReader(objTmpStream, m_encoding);
                    strResult = strmRdr.ReadToEnd();
                    strmRdr.Close();
                    objTmpStream.Close();
                }
            }
            catch
            {
                // Every failure, including timeouts, DNS errors and server errors, is reported as
                // 404 with an empty result, and m_encoding is left as last set.
                nStateCode = 404;
            }
            finally
            {
                if (objResp != null)
                    objResp.Close();
            }
            return strResult;
        }

        public void MergeCookies(CookieCollection ccNew)
        {
            if (ccNew == null || ccNew.Count == 0)
            {
                return;
            }
            if (m_ccList == null)
            {
                m_ccList = new CookieCollection();
            }
            // Returns early when the stored collection itself is passed back in.
            if (m_ccList.Equals(ccNew))
            {
                return;
            }
            foreach (Cookie c in ccNew)
            {
                // Cookies are matched by name only, ignoring domain and path, and an existing
                // cookie keeps its other attributes and takes the new value. For example, stored
                // sid=1 plus new sid=2 and lang=en gives sid=2 and lang=en.
                if (m_ccList[c.Name] == null)
                {
                    m_ccList.Add(c);
                }
                else if(m_ccList[c.Name].Value!=c.Value)
                {
                    m_ccList[c.Name].Value = c.Value;
                }
            }
        }
    }
}
