/*
 * Checks the public home page and the error page shown when setup fails. Each test builds its own
 * Site so it can change the copied files before the server starts. The first test seeds one
 * catalog and one item and inspects the rendered markup; the theory removes or replaces db.config
 * to force a startup error.
 */
using System.IO;
using Xunit;

namespace eldaria.web.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeShowsCatalogsTheirItemsAndHots()
        {
            using (Site site = new Site(@"
                insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('体育', 'ty', 0, '');
                insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_summary, i_slug, i_url) values (1, 0, '比赛结果', '<b>三比一</b><script src=""http://widgets.example/w.js""></script>', 'bsjg', 'http://a/1');"))
            {
                // Changes db.config before Start; the page must still load with the extra trailing
                // newline.
                File.AppendAllText(Path.Combine(site.Root, "db.config"), "\n");
                site.Start();
                Client client = new Client(site);
                string html = client.Get("");
                Assert.Equal(200, client.Status);
                Assert.Contains("<title>\n\tRSS新闻聚合\n</title>", html.Replace("\r", ""));
                Assert.Contains("content=\"体育,", html);
                Assert.Contains("<a href=\"catalog.aspx?id=1\">体育</a>", html);
                Assert.Contains("title=\"比赛结果\">比赛结果</a></h3>", html);
                // The summary keeps its <b> markup, but the script tag from the seed must be
                // stripped.
                Assert.Contains("<p><b>三比一</b></p>", html);
                Assert.Contains("<a href=\"item.aspx?id=1\" target=\"_blank\">比赛结果</a></li>", html);
                Assert.Contains("<li class=\"navsel\"><a href=\"default.aspx\">", html);
                Assert.Contains("<p>Copyright © 2026</p><p>Powered By", html);
            }
        }

        [Theory]
        [InlineData(null, "数据库配置文件不存在或格式错误。")]
        [InlineData("dbtype=1\nserver=.\ndatabase=eldaria\nuid=sa\npwd=", "数据库类型错误。<br/>免费版只允许使用Access数据库")]
        public void SetupErrorShowsErrorPage(string strDbConfig, string strMsg)
        {
            using (Site site = new Site())
            {
                File.Delete(Path.Combine(site.Root, "db.config"));
                // The file is deleted first, so with null the site starts with no configuration
                // file.
                if (strDbConfig != null)
                    File.WriteAllText(Path.Combine(site.Root, "db.config"), strDbConfig);
                site.Start();
                Client client = new Client(site);
                string html = client.Get("default.aspx");
                // Both setup failures must answer with status 500 and the matching message.
                Assert.Equal(500, client.Status);
                Assert.Contains(strMsg, html);
            }
        }
    }
}
