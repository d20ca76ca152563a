// Stand-in for IIS administration (the installer's SIIisHelper over ADSI "IIS://localhost/W3SVC" and iisreset), which
// Linux lacks. Sites, application pools and virtual directories are kept in a small XML state file (StateFile), so an
// install and a later upgrade or uninstall, in this or another process, see the same sites. A port counts as taken when
// a site in the file binds it or when a socket on this machine already listens on it.
using System;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Linq;

namespace WebBussSetup
{
    public static class SIIisHelper
    {
        /// <summary>The state file; SIIIS_STATE names another one.</summary>
        public static string StateFile = Environment.GetEnvironmentVariable("SIIIS_STATE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SIIisHelper", "applicationHost.xml");

        private static readonly object _lock = new object();

        private static XDocument Load()
        {
            if (File.Exists(StateFile))
            {
                return XDocument.Load(StateFile);
            }
            return new XDocument(new XElement("iis", new XAttribute("state", "started"), new XElement("sites"), new XElement("pools")));
        }

        private static void Save(XDocument doc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            doc.Save(StateFile);
        }

        private static XElement Site(XDocument doc, string site)
        {
            return doc.Root.Element("sites").Elements("site").FirstOrDefault(s => (string)s.Attribute("name") == site);
        }

        private static XElement RequireSite(XDocument doc, string site)
        {
            XElement e = Site(doc, site);
            if (e == null)
            {
                throw new InvalidOperationException("网站[" + site + "]不存在");
            }
            return e;
        }

        private static void Change(Action<XDocument> change)
        {
            lock (_lock)
            {
                XDocument doc = Load();
                change(doc);
                Save(doc);
            }
        }

        /// <summary>
        /// Only the site's recorded state changes, since nothing serves the site in this stub, so
        /// stopping or starting it frees or takes no port, unlike IIS, where a stopped site stops
        /// answering on its bindings.
        /// </summary>
        public static void StopWebSite(string site)
        {
            Change(doc => RequireSite(doc, site).SetAttributeValue("state", "stopped"));
        }

        public static void StartWebSite(string site)
        {
            Change(doc => RequireSite(doc, site).SetAttributeValue("state", "started"));
        }

        public static bool CheckPort(int port, out string siteName)
        {
            XElement e;
            lock (_lock)
            {
                e = Load().Root.Element("sites").Elements("site").FirstOrDefault(s => (int)s.Attribute("port") == port);
            }
            if (e != null)
            {
                siteName = (string)e.Attribute("name");
                return true;
            }
            siteName = "";
            if (IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(ep => ep.Port == port))
            {
                siteName = "端口" + port + "上的其它程序";
                return true;
            }
            return false;
        }

        public static bool IsWebsiteExist(string site, out int port)
        {
            lock (_lock)
            {
                XElement e = Site(Load(), site);
                port = e == null ? 0 : (int)e.Attribute("port");
                return e != null;
            }
        }

        public static bool IsWebsiteExist(string site)
        {
            int port;
            return IsWebsiteExist(site, out port);
        }

        public static void CreateNewIISWebServer(string site, string physicalPath, int port)
        {
            Change(doc =>
            {
                if (Site(doc, site) != null)
                {
                    throw new InvalidOperationException("网站[" + site + "]已存在");
                }
                XElement sites = doc.Root.Element("sites");
                int id = sites.Elements("site").Select(s => (int)s.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
                sites.Add(new XElement("site", new XAttribute("id", id), new XAttribute("name", site), new XAttribute("path", physicalPath),
                    new XAttribute("port", port), new XAttribute("pool", "DefaultAppPool"), new XAttribute("state", "started")));
            });
        }

        public static void CreateAppPool(string poolName)
        {
            Change(doc =>
            {
                XElement pools = doc.Root.Element("pools");
                if (!pools.Elements("pool").Any(p => (string)p.Attribute("name") == poolName))
                {
                    pools.Add(new XElement("pool", new XAttribute("name", poolName), new XAttribute("runtimeVersion", SetupConfig.AppPoolFrameworkVersion ?? "")));
                }
            });
        }

        /// <summary>The site's root entry, IIS://localhost/W3SVC/{id}/Root (not bound: nothing answers ADSI here).</summary>
        public static DirectoryEntry GetWebSiteInfo(string site)
        {
            lock (_lock)
            {
                return new DirectoryEntry("IIS://localhost/W3SVC/" + (string)RequireSite(Load(), site).Attribute("id") + "/Root");
            }
        }

        public static void AssignAppPool(DirectoryEntry entry, string poolName)
        {
            string id = entry.Path.Split('/')[4];
            Change(doc =>
            {
                XElement e = doc.Root.Element("sites").Elements("site").First(s => (string)s.Attribute("id") == id);
                e.SetAttributeValue("pool", poolName);
            });
        }

        /// <summary>
        /// Only the root's state attribute is written; no service is stopped or restarted, unlike
        /// iisreset, which stops the IIS services so that no site answers until they start again.
        /// </summary>
        public static void StopIIS()
        {
            Change(doc => doc.Root.SetAttributeValue("state", "stopped"));
        }

        /// <summary>
        /// As with StopIIS, this records "started" and starts nothing, unlike iisreset, which
        /// starts the IIS services again.
        /// </summary>
        public static void StartIIS()
        {
            Change(doc => doc.Root.SetAttributeValue("state", "started"));
        }

        /// <summary>IIS copies its default virtual directory settings; the stand-in has none.</summary>
        public static PropertyCollection GetDefaultVirtualDirSetting(string path, string vdir)
        {
            return null;
        }

        public static bool GetVirtualDir(string site, string vdir)
        {
            lock (_lock)
            {
                XElement e = Site(Load(), site);
                return e != null && e.Elements("vdir").Any(v => (string)v.Attribute("name") == vdir);
            }
        }

        public static void DeleteVirtualDir(string site, string vdir)
        {
            Change(doc => RequireSite(doc, site).Elements("vdir").Where(v => (string)v.Attribute("name") == vdir).Remove());
        }

        public static void CreateNewVirtualDir(string site, string vdir, string path, string frameworkVersion, PropertyCollection properties)
        {
            Change(doc => RequireSite(doc, site).Add(new XElement("vdir", new XAttribute("name", vdir), new XAttribute("path", path),
                new XAttribute("runtimeVersion", frameworkVersion ?? ""))));
        }

        /// <summary>Deletes the site, and its application pool when no other site uses it.</summary>
        public static void DelWebSite(string site)
        {
            Change(doc =>
            {
                XElement e = RequireSite(doc, site);
                string pool = (string)e.Attribute("pool");
                e.Remove();
                if (!doc.Root.Element("sites").Elements("site").Any(s => (string)s.Attribute("pool") == pool))
                {
                    doc.Root.Element("pools").Elements("pool").Where(p => (string)p.Attribute("name") == pool).Remove();
                }
            });
        }
    }
}
