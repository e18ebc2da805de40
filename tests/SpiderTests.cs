/*
 * Checks that the site's background fetch reads RSS sources into their catalog and counts failed
 * fetches. A local HttpListener on a free port serves the feed at /feed.xml and answers 404 on
 * every other path. The Site is seeded with a short fetch interval, one good source and one
 * missing source. WaitFor polls the page and the database because fetches run on the site's own
 * schedule, not on request.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace eldaria.web.Tests
{
    public class SpiderTests
    {
        private const string FEED = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<rss version=\"2.0\"><channel><title>feed</title>"
            + "<item><title>无摘要</title><link>http://feed.test/0</link></item>"
            + "<item><title>中文标题</title><link>http://feed.test/1</link><description>第一条摘要</description></item>"
            + "<item><title>With link</title><link>http://feed.test/2</link><description>see &lt;a href=\"http://feed.test/x\"&gt;this&lt;/a&gt;</description></item>"
            + "</channel></rss>";

        /// <summary>
        /// Runs on a background thread. GetContext throws once the listener is stopped, which ends
        /// the loop; the 404 answers carry the same feed body.
        /// </summary>
        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                byte[] body = Encoding.UTF8.GetBytes(FEED);
                ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/feed.xml" ? 200 : 404;
                ctx.Response.ContentType = "text/xml";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 60 times, 500 ms apart (about 30 seconds), then asserts once more so
            // that a timeout fails the test.
            for (int i = 0; i < 60 && !done(); i++)
                Thread.Sleep(500);
            Assert.True(done());
        }

        [Fact]
        public void TimerFetchesSourcesIntoTheirCatalog()
        {
            HttpListener listener = new HttpListener();
            int nPort = Site.FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            string feeds = "http://127.0.0.1:" + nPort;
            // getinterval is lowered to 2000 so that fetches repeat within the wait.
            using (Site site = new Site(@"
                update eldaria_config set cf_value='2000' where cf_key='getinterval';
                insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('订阅', 'dy', 0, '');
                insert into eldaria_source (s_name, s_url, s_catalog_id) values ('好源', '" + feeds + @"/feed.xml', 1);
                insert into eldaria_source (s_name, s_url, s_catalog_id) values ('坏源', '" + feeds + "/missing', 1);").Start())
            {
                Client client = new Client(site);
                WaitFor(() => client.Get("catalog.aspx?id=1").Contains("中文标题"));
                // The encoded link in the third item's description is rendered as a real anchor
                // with target=_blank.
                Assert.Contains("<p>see <a href=\"http://feed.test/x\" target=\"_blank\">this</a></p>", client.Body);

                // Reads the current error count first and waits for it to rise, which proves the
                // missing source failed again after this point.
                int nErrors = int.Parse(site.Scalar("select s_err_count from eldaria_source where s_id=2"));
                WaitFor(() => int.Parse(site.Scalar("select s_err_count from eldaria_source where s_id=2")) > nErrors);
                // The feed has three items but only two are stored. Since the first-titled item
                // and the linked item both appear, the item without a description is the one left
                // out.
                Assert.Equal("2", site.Scalar("select count(*) from eldaria_item where i_source_id=1 and i_catalog_id=1"));
                Assert.NotEqual("", site.Scalar("select s_last_update from eldaria_source where s_id=1"));
                // The failing source keeps no s_last_update value, which Scalar returns as an
                // empty string.
                Assert.Equal("", site.Scalar("select s_last_update from eldaria_source where s_id=2"));
            }
            // Stopping the listener after the site is disposed also ends the Serve thread.
            listener.Stop();
        }
    }
}
