/*
 * Gives each test a private copy of the site in a temporary folder, a freshly built SQLite
 * database and a server process reached over HTTP. Site copies src, runs the schema script plus
 * the seed SQL, and prepares serve.sh on two free ports. Start launches the server and polls until
 * it answers, and Dispose stops it and deletes the folder. Client keeps a cookie container so a
 * login carries across requests, and it records the status and body of the last response for
 * assertions. The assembly attribute makes test classes run one after another, not concurrently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace eldaria.web.Tests
{
    /// <summary>
    /// A copy of the built site in a temporary folder with a fresh database, served by serve.sh on free ports.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps copies apart, for example a test's own Site alongside
        /// a class fixture.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "eldaria-" + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        private readonly Process m_serve = new Process();
        private bool m_bStarted;

        public Site(string seedSql = "")
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the directory holding serve.sh. If no
            // directory has it, GetDirectoryName returns null at the root and Path.Combine throws.
            while (!File.Exists(Path.Combine(repo, "serve.sh")))
                repo = Path.GetDirectoryName(repo);
            string src = Path.Combine(repo, "src");
            foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                // Takes the path relative to src by dropping src and its separator. Build output
                // under obj and any existing .db file are skipped, so the database always comes
                // from the schema script.
                string rel = file.Substring(src.Length + 1);
                if (rel.StartsWith("obj") || rel.EndsWith(".db")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, rel)));
                File.Copy(file, Path.Combine(Root, rel));
            }
            // The schema and the seed run as one batch on the new database, so seed statements can
            // rely on the tables existing.
            Exec(File.ReadAllText(Path.Combine(src, "App_Data", "eldaria.sql")) + seedSql);
            // The HTTP port is chosen here so BaseUrl is known before Start; a second free port
            // goes to FCGI_PORT.
            int nPort = FreePort();
            BaseUrl = "http://127.0.0.1:" + nPort + "/";
            // serve.sh gets the port as its argument and the copy's folder through SITE_ROOT.
            m_serve.StartInfo = new ProcessStartInfo("bash", Path.Combine(repo, "serve.sh") + " " + nPort) { UseShellExecute = false };
            m_serve.StartInfo.EnvironmentVariables["SITE_ROOT"] = Root;
            m_serve.StartInfo.EnvironmentVariables["FCGI_PORT"] = FreePort().ToString();
        }

        /// <summary>
        /// Starts the site; its first request starts the application
        /// </summary>
        public Site Start()
        {
            m_serve.Start();
            // Tells Dispose that there is a process to stop.
            m_bStarted = true;
            Client client = new Client(this);
            // Waits for a 404 on an unknown page, which shows the application is running. Status 0
            // (no connection) or any other code means keep waiting. 120 tries 500 ms apart allow
            // about a minute before the exception.
            for (int i = 0; i < 120; i++)
            {
                client.Get("notpage.aspx");
                if (client.Status == 404) return this;
                Thread.Sleep(500);
            }
            throw new Exception("the site did not start");
        }

        public static int FreePort()
        {
            // Binding port 0 lets the OS choose an unused loopback port, which is released again
            // before the method returns so the caller can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Exec(string sql)
        {
            Run(sql, cmd => cmd.ExecuteNonQuery());
        }

        public string Scalar(string sql)
        {
            // Convert.ToString turns a NULL result into an empty string, which is why tests
            // compare missing values with "".
            return Convert.ToString(Run(sql, cmd => cmd.ExecuteScalar()));
        }

        private T Run<T>(string sql, Func<SqliteCommand, T> run)
        {
            // Opens a new connection for each call and closes it on return, so no connection stays
            // open to the database file between calls.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(Root, "App_Data", "eldaria.db")))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                return run(cmd);
            }
        }

        public void Dispose()
        {
            if (m_bStarted)
            {
                // Sends SIGTERM to the bash process running serve.sh, then waits up to 20 seconds
                // for it to exit before the folder is removed.
                Process.Start("kill", "-TERM " + m_serve.Id).WaitForExit();
                m_serve.WaitForExit(20000);
            }
            // Deletes the copy, database included, whether or not Start was called.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// A browser session: cookies, redirects, and ASP.NET postbacks
    /// </summary>
    public class Client
    {
        private readonly Site m_site;
        /// <summary>
        /// Holds this session's cookies, so a login belongs only to the Client that made it.
        /// </summary>
        private readonly CookieContainer m_cookies = new CookieContainer();
        /// <summary>
        /// Status and Body describe the last response; Status is 0 when no response arrived.
        /// </summary>
        public int Status;
        public string Body;

        public Client(Site site)
        {
            m_site = site;
        }

        public string Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts a plain form: each pair is one field, a name may repeat
        /// </summary>
        public string Post(string path, params string[] pairs)
        {
            StringBuilder sb = new StringBuilder();
            // Pairs alternate name and value. Both are URL-encoded and joined with &, so a
            // repeated name such as del appears twice in the body.
            for (int i = 0; i < pairs.Length; i += 2)
                sb.Append((i == 0 ? "" : "&") + HttpUtility.UrlEncode(pairs[i]) + "=" + HttpUtility.UrlEncode(pairs[i + 1]));
            return Send(path, sb.ToString());
        }

        /// <summary>
        /// Opens the page, then posts its server form back with these fields set
        /// </summary>
        public string PostBack(string path, params string[] pairs)
        {
            List<string> fields = new List<string>();
            // Copies the double-underscore hidden fields from a fresh GET of the page; ASP.NET
            // uses them to restore the page's state and to validate the postback.
            foreach (Match m in Regex.Matches(Get(path), "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                fields.AddRange(new[] { m.Groups[1].Value, m.Groups[2].Value });
            // The page's hidden fields come first and the caller's fields follow them.
            return Post(path, fields.Concat(pairs).ToArray());
        }

        public void Login(string strPwd = "admin")
        {
            // With no argument this logs in with 'admin', the password a new site is expected to
            // accept.
            PostBack("admin/default.aspx", "ctl00$txtPwd", strPwd, "ctl00$btnLogin", "登录");
        }

        private string Send(string path, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_site.BaseUrl + path);
            // Sharing m_cookies across requests is what keeps the session alive between Get and
            // Post calls.
            request.CookieContainer = m_cookies;
            HttpWebResponse response;
            try
            {
                if (form != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] data = Encoding.UTF8.GetBytes(form);
                    request.GetRequestStream().Write(data, 0, data.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // Error status codes raise WebException; taking its Response keeps 404 and 500
                // pages readable. A connection failure has no response, which leads to Status 0.
                response = (HttpWebResponse)e.Response;
            }
            if (response == null)
            {
                Status = 0;
                return Body = "";
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // Status and Body are set together from the same response; the response and reader
                // are disposed after reading.
                Status = (int)response.StatusCode;
                return Body = reader.ReadToEnd();
            }
        }
    }
}
