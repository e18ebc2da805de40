/*
 * Checks the public catalog and item pages against one shared seeded site: paging, lookup by id or
 * slug, view counting and not-found handling. PublicSite gives catalog 1 fifteen items (ids 1-15)
 * and catalog 2 two hundred and fifty (ids 16-265), which is enough for multi-page navigation.
 * Listed pulls the item ids out of each headline link in page order, so a test compares a page's
 * listing as a single string.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace eldaria.web.Tests
{
    public class PublicSite : Site
    {
        /// <summary>
        /// Only item 1 has a summary and a stored date. The recursive inserts add items 2-15 to
        /// catalog 1 and 250 items to catalog 2 with source 0.
        /// </summary>
        public PublicSite() : base(@"
            insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('新闻', 'news', 0, '新闻描述');
            insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('大类', 'big', 1, '');
            insert into eldaria_source (s_name, s_url, s_catalog_id) values ('源甲', 'http://a/rss', 1);
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_summary, i_slug, i_url, i_date)
                values (1, 1, '新闻1', '摘要<i>1</i><script src=""http://widgets.example/w.js""></script>', 'xw1', 'http://a/1?x=1&y=2', '2020-01-02 03:04:05');
            with recursive n(x) as (select 2 union all select x + 1 from n where x < 15)
                insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_summary, i_slug, i_url)
                select 1, 1, '新闻' || x, '', 'xw' || x, 'http://a/' || x from n;
            with recursive n(x) as (select 1 union all select x + 1 from n where x < 250)
                insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_summary, i_slug, i_url)
                select 2, 0, 'big' || x, '', 'big' || x, 'http://b/' || x from n;")
        {
            Start();
        }
    }

    public class PublicPagesTests : IClassFixture<PublicSite>
    {
        private readonly Client m_client;

        public PublicPagesTests(PublicSite site)
        {
            m_client = new Client(site);
        }

        /// <summary>
        /// Joins the captured ids with commas, for example '3,2,1'; a page without headline links
        /// gives an empty string.
        /// </summary>
        private static string Listed(string html)
        {
            return string.Join(",", Regex.Matches(html, "<h3><a href=\"item.aspx\\?id=(\\d+)\"")
                .Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void CatalogPagesByIdAndSlug()
        {
            string html = m_client.Get("catalog.aspx?id=1");
            // Page 1 lists the newest twelve ids in descending order, so the 15 items split into
            // 12 + 3 across two pages.
            Assert.Equal("15,14,13,12,11,10,9,8,7,6,5,4", Listed(html));
            Assert.Contains("&gt; 新闻</div>", html);
            Assert.Contains("<li class=\"pncur\">1</li><li><a href=\"catalog.aspx?id=1&page=2\">2</a></li>", html);
            Assert.Contains("<li class=\"pndis\">&#171;上一页</li>", html);
            Assert.Contains("<li class=\"navsel\"><a href=\"catalog.aspx?id=1\">新闻</a>", html);
            // A non-numeric page value falls back to page 1.
            Assert.Equal("15,14,13,12,11,10,9,8,7,6,5,4", Listed(m_client.Get("catalog.aspx?id=1&page=x")));

            // The slug 'news' selects the same catalog as id 1, and page 2 holds the remaining
            // three items.
            html = m_client.Get("catalog.aspx?cata=news&page=2");
            Assert.Equal("3,2,1", Listed(html));
            Assert.Contains("<p>摘要<i>1</i></p>", html);
            Assert.Contains("<li class=\"pndis\">下一页&#187;</li>", html);
            Assert.Contains("<title>\n\t新闻-RSS新闻聚合\n</title>", html.Replace("\r", ""));
        }

        [Fact]
        public void ItemPageShowsItemAndCountsItsView()
        {
            // Item 1 must not be in the hot list before it is viewed; the single view below is
            // what puts it there.
            Assert.DoesNotContain("<a href=\"item.aspx?id=1\" target=\"_blank\">新闻1</a>", m_client.Get("catalog.aspx?id=1"));

            string html = m_client.Get("item.aspx?id=1");
            Assert.Equal(200, m_client.Status);
            Assert.Contains("<h1>新闻1</h1>", html);
            // The stored date is shown in the site's own format, next to the item's catalog and
            // source names.
            Assert.Contains("2020/1/2 3:04:05&nbsp;&nbsp;分类 ：<a href=\"catalog.aspx?id=1\" title=\"新闻\">新闻</a> (来自 ：源甲)", html);
            // The & in the original URL must appear HTML-encoded as &amp; inside the href.
            Assert.Contains("摘要<i>1</i>(<a href=\"http://a/1?x=1&amp;y=2\" title=\"新闻1\" target=\"_blank\">查看原文</a>)", html);

            html = m_client.Get("catalog.aspx?id=1");
            // After one view, item 1 heads the hot list in the sidebar.
            Assert.Contains("<h2>热点</h2>\n        <ul>\n            \n                    <li><a href=\"item.aspx?id=1\" target=\"_blank\">新闻1</a>", html.Replace("\r", ""));
        }

        [Theory]
        [InlineData("catalog.aspx?id=99")]
        [InlineData("catalog.aspx?cata=nosuch")]
        [InlineData("item.aspx")]
        [InlineData("item.aspx?id=9999")]
        public void UnknownCatalogOrItemIsNotFound(string path)
        {
            Assert.Contains("页面不存在", m_client.Get(path));
            Assert.Equal(404, m_client.Status);
        }

        [Fact]
        public void PageNavigationPastTenPagesShowsWindow()
        {
            // Catalog 2's 250 items at 12 per page give 21 pages: 20 full pages and 10 items left
            // over.
            string html = m_client.Get("catalog.aspx?id=2&page=10");
            string nav = Regex.Match(html, "<ul class=\"pagenav\">(.*)</ul>").Groups[1].Value;
            // Reduces each numbered link and the current-page marker to its number followed by a
            // space, leaving only the previous and next links and the ellipses as markup.
            string pages = Regex.Replace(nav, "<li><a href=\"catalog.aspx\\?id=2&page=\\d+\">(\\d+)</a></li>|<li class=\"pncur\">(\\d+)</li>", "$1$2 ");
            // On page 10 the navigation shows pages 1-3, then 7-13 around the current page, then
            // 18-21, with ellipses between. Pages 9 and 11 are the previous and next targets.
            Assert.Equal("<li><a href=\"catalog.aspx?id=2&page=9\">&#171;上一页</a></li>1 2 3 <li>...</li>7 8 9 10 11 12 13 <li>...</li>18 19 20 21 "
                + "<li><a href=\"catalog.aspx?id=2&page=11\">下一页&#187;</a></li>", pages);
        }
    }
}
