/*
 * Copies the site's sources into a temporary folder and points Web.config's SQL connection at a
 * free port. It starts start-site.sh with the chosen ports in its environment and polls until the
 * log-on page answers. TicketMaker then builds a separate ASP.NET host with the site's machineKey
 * and forms settings, so the forms cookies it encrypts are accepted by the site. SignedIn and
 * Client hand out HttpClients that carry those cookies, and Query reads the site's database file
 * with sqlite3. Dispose stops the script and deletes the work folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Web.Hosting;
using System.Web.Security;
using System.Xml.Linq;
using AlvaTo.Models.Sys;
using AlvaTo.Utils;
using Backend.Tests.SqlServer;
using Xunit;

namespace Backend.Tests.Web
{
    /// <summary>
    /// Starts the web site once for the "Web site" tests with scripts/start-site.sh, on free loopback
    /// ports, over a copy of 003_WebBuss/src whose stand-in database is made fresh; stops it at the end.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly Process _site;
        private readonly string _work;
        private readonly TicketMaker _tickets;

        public string BaseUrl { get; }
        public string SiteRoot { get; }
        /// <summary>
        /// Copy skips App_Data, so this file is not the repository's copy.
        /// </summary>
        public string Database => Path.Combine(SiteRoot, "App_Data", "WebBuss.db");
        /// <summary>What start-site.sh and the servers it started print (the SQL Server stand-in's console among them).</summary>
        public string LogFile => Path.Combine(_work, "site.log");

        public SiteFixture()
        {
            // Climbs from the test binaries' folder until it reaches the folder holding
            // Backend.sln, the repository root the script runs from.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Backend.sln"))) dir = dir.Parent;
            var repo = dir.FullName;
            _work = Path.Combine(Path.GetTempPath(), "webbuss-test-" + Guid.NewGuid().ToString("N"));
            SiteRoot = Path.Combine(_work, "site");
            Copy(Path.Combine(repo, "003_WebBuss", "src"), SiteRoot);

            var webPort = StandInServer.FreePort();
            var fastCgiPort = StandInServer.FreePort();
            var sqlPort = StandInServer.FreePort();
            var config = Path.Combine(SiteRoot, "Web.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("Data Source=127.0.0.1,1433;", "Data Source=127.0.0.1," + sqlPort + ";"));
            BaseUrl = "http://127.0.0.1:" + webPort;
            // exec replaces the wrapping bash with the script, so _site.Id is the script's
            // process, and all of its output goes to LogFile.
            var start = new ProcessStartInfo("bash", "-c \"exec bash scripts/start-site.sh > '" + LogFile + "' 2>&1\"")
            {
                WorkingDirectory = repo,
                UseShellExecute = false
            };
            start.EnvironmentVariables["WEB_PORT"] = webPort.ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = fastCgiPort.ToString();
            start.EnvironmentVariables["SQL_PORT"] = sqlPort.ToString();
            start.EnvironmentVariables["SITE_ROOT"] = SiteRoot;
            // The site's own temp folder (ASP.NET compiles its views there), whatever other fixtures do to TEMP.
            start.EnvironmentVariables["TEMP"] = start.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(Path.Combine(_work, "tmp")).FullName;
            _site = Process.Start(start);
            // Throws with the log's text if the site never answers.
            WaitUntilUp();
            // Built only after the site is up, from the Web.config copy that now holds the
            // rewritten port.
            _tickets = TicketMaker.For(SiteRoot, _work);
        }

        /// <summary>A client without redirects, signed in with a forms cookie made as Login makes it.</summary>
        /// <summary>A client signed in as a seeded web user, with the cookie data Login writes (password 123456).</summary>
        public HttpClient SignedIn(string userId, int days = 1)
        {
            // The same cookie data Login writes; ExpiredTime is days from now, 1 by default.
            var cookie = new UserCookieModel
            {
                UserId = userId,
                OperClass = "1",
                TokenId = Guid.NewGuid().ToString(),
                SessionId = "",
                EncryptPwd = SIEncrypt.Encrypt("123456"),
                ExpiredTime = DateTime.Now.AddDays(days)
            };
            // The cookie model, serialised to JSON, becomes the ticket's user data.
            return Client(userId, Utility.ToJson(cookie));
        }

        /// <summary>
        /// Without a user name the client carries no cookie and reaches the site anonymously.
        /// </summary>
        public HttpClient Client(string userName = null, string userData = null)
        {
            var cookies = new CookieContainer();
            if (userName != null)
            {
                // Make returns the cookie as a pair: the name, then the encrypted value.
                var cookie = _tickets.Make(userName, userData);
                cookies.Add(new Uri(BaseUrl), new Cookie(cookie[0], cookie[1], "/"));
            }
            // Redirects are not followed, so tests can read 302 responses and their Location.
            return new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false })
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout = TimeSpan.FromMinutes(2)
            };
        }

        /// <summary>One value from the stand-in database (sqlite3).</summary>
        public string Query(string sql)
        {
            // The database path is put in single quotes and the SQL in double quotes with its own
            // double quotes escaped; with several rows the output holds them one per line.
            var p = Process.Start(new ProcessStartInfo("sqlite3", "'" + Database + "' \"" + sql.Replace("\"", "\\\"") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Trim();
        }

        private void WaitUntilUp()
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(3) })
            {
                // Polls once a second for up to four minutes, stopping early if the script has
                // exited; a refused connection surfaces from .Result as an AggregateException and
                // is retried.
                var until = DateTime.Now.AddMinutes(4);
                while (DateTime.Now < until)
                {
                    if (_site.HasExited) break;
                    try
                    {
                        if (client.GetAsync(BaseUrl + "/Account/LogOn").Result.StatusCode == HttpStatusCode.OK) return;
                    }
                    catch (AggregateException) { }
                    Thread.Sleep(1000);
                }
            }
            // The log must be read before Dispose deletes the work folder that holds it.
            var log = File.ReadAllText(LogFile);
            Dispose();
            throw new InvalidOperationException("The site did not start:\n" + log);
        }

        public void Dispose()
        {
            if (!_site.HasExited)
            {
                // Sends SIGTERM through the kill command, then waits up to 30 seconds for the
                // script to end.
                Process.Start("kill", "-TERM " + _site.Id).WaitForExit();
                _site.WaitForExit(30000);
            }
            // A folder still in use is left behind rather than failing teardown.
            try { Directory.Delete(_work, true); } catch (IOException) { }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            // The skip list is checked at every level, so any folder named App_Data, upfile or obj
            // is left out wherever it sits.
            foreach (var dir in Directory.GetDirectories(from).Where(d => !new[] { "App_Data", "upfile", "obj" }.Contains(Path.GetFileName(d))))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    [CollectionDefinition("Web site")]
    public class WebSiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>
    /// Makes forms tickets with the site's machineKey and forms settings, inside a small ASP.NET host
    /// whose web.config holds only those two elements copied from the site's Web.config.
    /// </summary>
    public class TicketMaker : MarshalByRefObject
    {
        public static TicketMaker For(string siteRoot, string work)
        {
            // The host's web.config gets only the forms element, with its loginUrl set, and the
            // site's machineKey; this assembly goes into bin so the host can load TicketMaker.
            var web = XDocument.Load(Path.Combine(siteRoot, "Web.config")).Root.Element("system.web");
            var forms = new XElement(web.Element("authentication").Element("forms"));
            forms.SetAttributeValue("loginUrl", "/Account/LogOn");
            var host = Path.Combine(work, "tickets");
            Directory.CreateDirectory(Path.Combine(host, "bin"));
            new XDocument(new XElement("configuration", new XElement("system.web",
                new XElement("authentication", new XAttribute("mode", "Forms"), forms),
                web.Element("machineKey")))).Save(Path.Combine(host, "web.config"));
            var self = typeof(TicketMaker).Assembly.Location;
            File.Copy(self, Path.Combine(host, "bin", Path.GetFileName(self)));
            // Returns a proxy into the host's application domain, so Make runs under the host's
            // configuration.
            return (TicketMaker)ApplicationHost.CreateApplicationHost(typeof(TicketMaker), "/", host);
        }

        /// <summary>The forms cookie (name, value) for the user, as AccountController.Login writes it.</summary>
        public string[] Make(string userName, string userData)
        {
            // A version 1, non-persistent ticket that is valid for two years from now, with the
            // cookie path from the copied forms settings; its expiry is separate from the cookie
            // data's ExpiredTime.
            var ticket = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddYears(2), false,
                userData, FormsAuthentication.FormsCookiePath);
            // Encrypt uses the copied machineKey, which is why the site can decrypt the result.
            return new[] { FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket) };
        }

        /// <summary>
        /// A null lifetime keeps the proxy from expiring while the collection is still running.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
