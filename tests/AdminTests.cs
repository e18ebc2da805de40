/*
 * Drives the admin pages of a running site over HTTP and checks both the returned HTML and the
 * database rows behind it. AdminSite seeds two catalogs, two sources and six items, then starts
 * the server once. xUnit shares that one instance across every test in AdminTests, so changes one
 * test makes stay visible to the others. xUnit builds a fresh AdminTests for each test, and its
 * Client logs in during construction; tests that must act as a visitor create their own Client
 * without logging in. Assertions read rows through Site.Scalar, so they check what the pages
 * stored, not only what they rendered.
 */
using Xunit;

namespace eldaria.web.Tests
{
    public class AdminSite : Site
    {
        /// <summary>
        /// Seed ids follow insert order: catalogs 1 and 2, sources 1 and 2. Items 1-3 are in
        /// catalog 1 under source 1, items 4-5 are in catalog 2, and item 6 is in catalog 1 under
        /// source 2. The tests below use these ids directly.
        /// </summary>
        public AdminSite() : base(@"
            insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('甲类', 'a', 0, '');
            insert into eldaria_catalog (c_name, c_slug, c_index, c_desc) values ('乙类', 'b', 1, '');
            insert into eldaria_source (s_name, s_url, s_catalog_id) values ('源一', 'http://s/1', 1);
            insert into eldaria_source (s_name, s_url, s_catalog_id) values ('源二', 'http://s/2', 1);
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_url) values (1, 1, 'item1', 'http://i/1');
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_url) values (1, 1, 'item2', 'http://i/2');
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_url) values (1, 1, 'item3', 'http://i/3');
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_url) values (2, 1, 'item4', 'http://i/4');
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_url) values (2, 1, 'item5', 'http://i/5');
            insert into eldaria_item (i_catalog_id, i_source_id, i_title, i_url) values (1, 2, 'item6', 'http://i/6');")
        {
            // Returns only once the server answers, so every test can send requests straight away.
            Start();
        }
    }

    public class AdminTests : IClassFixture<AdminSite>
    {
        private readonly AdminSite m_site;
        private readonly Client m_client;

        public AdminTests(AdminSite site)
        {
            m_site = site;
            m_client = new Client(site);
            // The session cookie from this login stays in m_client, so every admin request the
            // test makes through it is authorized.
            m_client.Login();
        }

        [Fact]
        public void LoginAndLogout()
        {
            // A separate Client has its own cookie container, so its login state does not depend
            // on m_client.
            Client client = new Client(m_site);
            // A rejected login must leave the login field txtPwd on the page and show no settings
            // field.
            client.Login("wrong");
            Assert.Contains("ctl00$txtPwd", client.Body);
            Assert.DoesNotContain("txtSiteName", client.Body);

            client.Login();
            Assert.Contains("ctl00$cpAdmin$txtSiteName", client.Body);
            Assert.DoesNotContain("ctl00$txtPwd", client.Body);

            // After o=exit the login form returns, and the catalog admin page no longer renders
            // its edit form for this session.
            client.Get("admin/default.aspx?o=exit");
            Assert.Contains("ctl00$txtPwd", client.Body);
            Assert.DoesNotContain("ctl00$cpAdmin$txtName", client.Get("admin/catalog.aspx"));
        }

        [Fact]
        public void DeletesNeedLogin()
        {
            // Joins the three table counts into one string, for example '2|2|6' with only the seed
            // data, so one comparison covers all three tables.
            const string COUNTS = "select (select count(*) from eldaria_catalog) || '|' || (select count(*) from eldaria_source) || '|' || count(*) from eldaria_item";
            string strBefore = m_site.Scalar(COUNTS);
            // This client never logs in. Its four requests try a catalog delete, a source delete,
            // an item delete and a per-catalog clear, and none of them may change any count.
            Client client = new Client(m_site);
            client.Get("admin/catalog.aspx?o=del&id=1");
            client.Get("admin/rss.aspx?o=del&id=1");
            client.Get("admin/list.aspx?del=3");
            client.Get("admin/list.aspx?clear=0");
            Assert.Equal(strBefore, m_site.Scalar(COUNTS));
        }

        /// <summary>
        /// The index is always posted as 3, which is why the edit check expects the stored row to
        /// end in '|3'.
        /// </summary>
        private void SaveCatalog(string path, string strName, string strSlug)
        {
            m_client.PostBack(path, "ctl00$cpAdmin$txtName", strName, "ctl00$cpAdmin$txtSlug", strSlug,
                "ctl00$cpAdmin$txtIndex", "3", "ctl00$cpAdmin$txtDesc", "描述", "ctl00$cpAdmin$btnSave", "保存");
        }

        [Fact]
        public void CatalogAddEditDelete()
        {
            // The slug is left empty, and the test expects the site to fill it in as 'kj'.
            SaveCatalog("admin/catalog.aspx", "科技", "");
            Assert.Contains("<td>科技</td>", m_client.Body);
            string strId = m_site.Scalar("select c_id from eldaria_catalog where c_name='科技'");
            Assert.Equal("kj", m_site.Scalar("select c_slug from eldaria_catalog where c_id=" + strId));

            // A second catalog with an existing name and one with an empty name must both be
            // rejected, so the count of 1 is the original row alone.
            SaveCatalog("admin/catalog.aspx", "科技", "dup");
            SaveCatalog("admin/catalog.aspx", "", "empty");
            Assert.Equal("1", m_site.Scalar("select count(*) from eldaria_catalog where c_name='科技' or c_slug='empty'"));

            // Posting to ?id= edits the existing row instead of inserting one, so the same strId
            // now holds the new name, slug and index.
            SaveCatalog("admin/catalog.aspx?id=" + strId, "科学", "kx");
            Assert.Equal("科学|kx|3", m_site.Scalar("select c_name || '|' || c_slug || '|' || c_index from eldaria_catalog where c_id=" + strId));
            Assert.Contains("<a href=\"catalog.aspx?id=" + strId + "\">科学</a>", m_client.Get(""));

            // Attaches a source and an item to the new catalog so the delete below can show that
            // they are removed with it.
            m_site.Exec("insert into eldaria_source (s_name, s_url, s_catalog_id) values ('科源', 'http://k/1', " + strId + ");"
                + "insert into eldaria_item (i_catalog_id, i_title, i_url) values (" + strId + ", 'k', 'http://k/i');");
            m_client.Get("admin/catalog.aspx?o=del&id=" + strId);
            Assert.DoesNotContain("<td>科学</td>", m_client.Body);
            // The sum of the three counts is 0 only if the catalog, its sources and its items are
            // all gone.
            Assert.Equal("0", m_site.Scalar("select (select count(*) from eldaria_catalog where c_id=" + strId
                + ") + (select count(*) from eldaria_source where s_catalog_id=" + strId + ") + (select count(*) from eldaria_item where i_catalog_id=" + strId + ")"));
        }

        /// <summary>
        /// ddCatalog carries the catalog id as the dropdown's selected value.
        /// </summary>
        private void SaveSource(string path, string strName, string strUrl, string strCataId)
        {
            m_client.PostBack(path, "ctl00$cpAdmin$txtName", strName, "ctl00$cpAdmin$txtUrl", strUrl,
                "ctl00$cpAdmin$ddCatalog", strCataId, "ctl00$cpAdmin$btnSave", "保存");
        }

        [Fact]
        public void SourceAddEditDelete()
        {
            // Adds a source to catalog 2; its unique URL is then used to look up its id.
            SaveSource("admin/rss.aspx", "新源", "http://n/rss", "2");
            Assert.Contains("<td>http://n/rss</td>", m_client.Body);
            string strId = m_site.Scalar("select s_id from eldaria_source where s_url='http://n/rss'");
            Assert.Equal("新源|2", m_site.Scalar("select s_name || '|' || s_catalog_id from eldaria_source where s_id=" + strId));

            // A repeated URL and an empty URL must both be rejected, leaving neither name in the
            // table.
            SaveSource("admin/rss.aspx", "重复", "http://n/rss", "1");
            SaveSource("admin/rss.aspx", "无地址", "", "1");
            Assert.Equal("0", m_site.Scalar("select count(*) from eldaria_source where s_name in ('重复', '无地址')"));

            SaveSource("admin/rss.aspx?id=" + strId, "新源二", "http://n/rss2", "1");
            Assert.Equal("新源二|http://n/rss2|1", m_site.Scalar("select s_name || '|' || s_url || '|' || s_catalog_id from eldaria_source where s_id=" + strId));

            // Deletes seed source 2. Its item6 stays, but its i_source_id is expected to be reset
            // to 0.
            m_client.Get("admin/rss.aspx?o=del&id=2");
            Assert.DoesNotContain("<td>源二</td>", m_client.Body);
            Assert.Equal("0", m_site.Scalar("select i_source_id from eldaria_item where i_title='item6'"));
        }

        [Fact]
        public void ItemListFilterDeleteAndClear()
        {
            // Filtering by catalog 2 marks that option as selected and lists item 5, but not item
            // 3 from catalog 1.
            string html = m_client.Get("admin/list.aspx?id=2");
            Assert.Contains("<option value=\"2\" selected >乙类</option>", html);
            Assert.Contains("name=\"del\" value=\"5\"", html);
            Assert.DoesNotContain("name=\"del\" value=\"3\"", html);

            // Repeated del fields delete several items in one post. Items 1 and 2 go, leaving 3
            // and 6 in catalog 1 in id order.
            m_client.Post("admin/list.aspx", "del", "1", "del", "2");
            Assert.Equal("item3,item6", m_site.Scalar("select group_concat(i_title) from (select i_title from eldaria_item where i_catalog_id=1 order by i_id)"));

            // clear=2 empties catalog 2; the total of 2 is items 3 and 6.
            m_client.Get("admin/list.aspx?clear=2");
            Assert.Equal("0|2", m_site.Scalar("select (select count(*) from eldaria_item where i_catalog_id=2) || '|' || count(*) from eldaria_item"));
        }

        [Fact]
        public void SettingsShowOnSiteAndNewPasswordLogsIn()
        {
            // Uses its own site instead of the shared fixture, because changing the password there
            // would break the 'admin' logins that the other tests depend on.
            using (Site site = new Site().Start())
            {
                Client client = new Client(site);
                client.Login();
                // One postback through btnSysPwd saves every setting, the new password included.
                client.PostBack("admin/default.aspx", "ctl00$cpAdmin$txtSysPwd", "newpwd", "ctl00$cpAdmin$txtInterval", "5",
                    "ctl00$cpAdmin$txtSiteName", "新站名", "ctl00$cpAdmin$txtSiteDesc", "新描述", "ctl00$cpAdmin$txtSiteFooter", "新页脚",
                    "ctl00$cpAdmin$btnSysPwd", "保存");
                Assert.Contains("value=\"新站名\"", client.Body);
                // The interval of 5 entered on the form is expected to be stored as 300000, that
                // is 5 × 60000.
                Assert.Equal("300000", site.Scalar("select cf_value from eldaria_config where cf_key='getinterval'"));

                string html = client.Get("");
                Assert.Contains("<h1><a href=\"default.aspx\">新站名</a></h1>", html);
                Assert.Contains("content=\"新描述\"", html);
                Assert.Contains("<p>新页脚</p>", html);

                // A fresh client shows that the old password 'admin' is now refused and the new
                // one is accepted.
                Client other = new Client(site);
                other.Login("admin");
                Assert.Contains("ctl00$txtPwd", other.Body);
                other.Login("newpwd");
                Assert.Contains("ctl00$cpAdmin$txtSiteName", other.Body);
            }
        }
    }
}
