using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using WebBussSetup;
using Xunit;

namespace Backend.Tests.Setup
{
    /// <summary>The installer's jobs, each driven through its forms as a user would.</summary>
    [Collection("Setup")]
    public class InstallerTests
    {
        /// <summary>
        /// Prefix of the uninstall entry key. The product GUID is appended to it.
        /// </summary>
        private const string Uninstall = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private static string Shortcut => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "WebBuss 供应链系统.lnk");
        private readonly SetupFixture _fx;

        public InstallerTests(SetupFixture fx)
        {
            _fx = fx;
            // Fails each test at once when no X display is available.
            Assert.True(fx.HasDisplay, "no X display: install Xvfb or set DISPLAY");
            // Fails each test at once unless MONO_IOMAP=all is set.
            Assert.True(Environment.GetEnvironmentVariable("MONO_IOMAP") == "all", "the installer's backslash paths need MONO_IOMAP=all");
        }

        /// <summary>
        /// The registry key the installer writes for one slot, under the scene's own RegKey.
        /// </summary>
        private static string Slot(int slot) => SetupConfig.RegKey + "\\" + slot;

        /// <summary>Welcome, install, a free slot, customer name, site settings, database settings, install, finish.</summary>
        private User Install(Scene s, int slot, string cust, int port)
        {
            // Same walk, with the product GUID discarded.
            return Install(s, slot, cust, port, out _);
        }

        private User Install(Scene s, int slot, string cust, int port, out string productGuid)
        {
            User user = null;
            string guid = null;
            _fx.Ui(() =>
            {
                FrmWelcome welcome = new FrmWelcome();
                welcome.Show();
                User.Click(welcome, "btnInstall");
                // btnInstall opens exactly one location screen, which is picked up here.
                FrmLocation loc = Application.OpenForms.OfType<FrmLocation>().Single();
                User.Wait(() => loc.Visible);
                using (user = new User(f =>
                    f is FrmCustName ? () => { User.Type(f, "txtCustName", cust); User.Click(f, "btnOK"); } :
                    f is FrmStart ? () => { guid = SetupConfig.ProductGuid; User.Type(f, "txtLocation", s.Site(slot)); User.Type(f, "txtSitePort", port.ToString()); User.Click(f, "btnNext"); } :
                    f is FrmDB ? () => { User.Type(f, "txtServer", s.Server.Address); User.Type(f, "txtDBName", "shop"); User.Type(f, "txtDBUsrPwd", "secret"); User.Click(f, "btnInstall"); } :
                    (Action)null))
                {
                    // Clicking the slot runs the whole install. User answers forms and message
                    // boxes on timer ticks while this click is still running.
                    User.Click(loc, "lc" + slot);
                }
                loc.Close();
                welcome.Close();
            });
            // Points the installer log back at the fixture's folder after the run.
            SILogger.LogPath = Path.Combine(_fx.Root, "log");
            productGuid = guid;
            return user;
        }

        /// <summary>Opens the location screen in upgrade/uninstall mode (first taken slot selected) and clicks a button.</summary>
        private User Manage(string button, Action<FrmLocation> check = null)
        {
            User user = null;
            _fx.Ui(() =>
            {
                FrmWelcome welcome = new FrmWelcome();
                // Mode "1" opens the screen for upgrade or uninstall, with the first taken slot
                // selected.
                FrmLocation loc = new FrmLocation(welcome, "1");
                loc.Show();
                User.Wait(() => loc.Visible);
                // The script answers no form itself. Only message boxes (Yes/OK) and the finish
                // button get a response.
                using (user = new User(f => null))
                {
                    User.Click(loc, button);
                }
                // The check runs before the screen closes, so it sees the slot buttons as they are
                // after the job.
                check?.Invoke(loc);
                loc.Close();
                welcome.Close();
            });
            return user;
        }

        private static string WebConfig(Scene s, int slot) => File.ReadAllText(Path.Combine(s.Site(slot), "web.config"));

        private static string SiteState(string site) =>
            (string)XDocument.Load(SIIisHelper.StateFile).Descendants("site").Single(e => (string)e.Attribute("name") == site).Attribute("state");

        /// <summary>
        /// A removed install has no site folder, no uninstall entry, no slot key, no IIS site and
        /// no desktop shortcut.
        /// </summary>
        private static void AssertRemoved(Scene s, int slot, string guid, string site)
        {
            Assert.False(Directory.Exists(s.Site(slot)));
            Assert.False(SIRegHelper.IsRegPathExists(Uninstall + guid));
            Assert.False(SIRegHelper.IsRegPathExists(Slot(slot)));
            Assert.False(SIIisHelper.IsWebsiteExist(site));
            Assert.False(File.Exists(Shortcut));
        }

        [Fact]
        public void InstallForANewCustomer()
        {
            Scene s = _fx.NewScene("install");
            User user = Install(s, 1, "Acme Shop", 28081);

            Assert.Equal("安装完成", user.FinishText);
            Assert.Equal("version 1", File.ReadAllText(Path.Combine(s.Site(1), "Views", "Index.cshtml")));
            string guid = SIRegHelper.GetRegistryKey(Slot(1), "ProductGuid", "");
            Assert.Equal("http://127.0.0.1:28081", SIRegHelper.GetRegistryKey(Slot(1), "WebAddress", ""));
            Assert.Equal("\"" + s.Site(1) + "\\Install\\Setup.exe\" -u " + guid, SIRegHelper.GetRegistryKey(Uninstall + guid, "UninstallString", ""));
            Assert.Equal(Slot(1), SIRegHelper.GetRegistryKey(Uninstall + guid, "RegisterInfo", ""));
            // Substring(19) strips the "HKEY_LOCAL_MACHINE\" prefix, so the key opens relative to
            // LocalMachine. The entry must hold exactly 17 values.
            Assert.Equal(17, Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Uninstall.Substring(19) + guid).ValueCount);
            XElement config = XElement.Parse(WebConfig(s, 1));
            string conn = (string)config.Descendants("add").Single(a => (string)a.Attribute("name") == "DefaultConnection").Attribute("connectionString");
            // The user ID in the connection string is stored DES-encrypted with the default key.
            Assert.Contains("Data Source=" + s.Server.Address + ";database=shop;User ID=" + AlvaTo.Utils.SIEncrypt.DESEncrypt("sa") + ";", conn);
            Assert.Equal("ISSYYTV3", (string)config.Descendants("add").Single(a => (string)a.Attribute("key") == "SysKey").Attribute("value"));
            // The forms cookie name carries the port, here 28081.
            Assert.Equal(".ASPXAUTH_28081", (string)config.Descendants("forms").Single().Attribute("name"));
            int port;
            // The site name comes from the customer name: "Acme Shop" becomes WebBuss_ACMESHOP on
            // the chosen port.
            Assert.True(SIIisHelper.IsWebsiteExist("WebBuss_ACMESHOP", out port));
            Assert.Equal(28081, port);
            Assert.True(File.Exists(Shortcut));
            SIDBHelper.Server = s.Server.Address;
            Assert.Equal("http://127.0.0.1:28081", SIDBHelper.GetSingle("select sys_var_value from t_sys_system where sys_var_id = 'web_serverip'"));
            // Uninstalls so the shortcut and registry entries do not carry over into later tests.
            Manage("btnUninstall");
        }

        [Theory]
        [InlineData("0", false, true)]
        [InlineData("1", true, false)]
        public void SeeWhatIsInstalledWhere(string mode, bool takenEnabled, bool freeEnabled)
        {
            // Slot 2 is taken, so in mode "0" it is disabled and free slot 1 is enabled, and mode
            // "1" is the reverse.
            Scene s = _fx.NewScene("see" + mode);
            Install(s, 2, "Acme Shop", 28082);
            _fx.Ui(() =>
            {
                FrmLocation loc = new FrmLocation(new FrmWelcome(), mode);
                loc.Show();
                User.Wait(() => loc.Visible);
                Assert.Equal("Acme Shop", User.Get<Button>(loc, "lc2").Text);
                Assert.Equal(takenEnabled, User.Get<Button>(loc, "lc2").Enabled);
                Assert.Equal(freeEnabled, User.Get<Button>(loc, "lc1").Enabled);
                Assert.Equal("网址：http://127.0.0.1:28082，产品：WebBuss，数据库名称：shop", User.Get<Label>(loc, "lbinfo").Text);
                // Opening the screen sets SetupConfig.Location to the taken slot's folder.
                Assert.Equal(s.Site(2), SetupConfig.Location);
                loc.Close();
            });
            Manage("btnUninstall");
        }

        [Theory]
        [InlineData(true, "升级完成", "version 2")]
        [InlineData(false, "升级失败", "version 1")]
        public void UpgradeInPlace(bool withPackage, string finish, string page)
        {
            Scene s = _fx.NewScene("upgrade" + withPackage);
            Install(s, 1, "Acme Shop", 28083);
            string config = WebConfig(s, 1);
            // Without Data1.cab the upgrade fails and leaves version 1 in place. In both cases
            // web.config must come out byte-for-byte unchanged.
            if (withPackage) s.Pack("version 2"); else File.Delete(Scene.Cab);

            User user = Manage("btnUpgrade");

            Assert.Equal(finish, user.FinishText);
            Assert.Equal(page, File.ReadAllText(Path.Combine(s.Site(1), "Views", "Index.cshtml")));
            Assert.Equal(config, WebConfig(s, 1));
            // Restores the version 1 package for the tests that follow.
            s.Pack("version 1");
            Manage("btnUninstall");
        }

        [Fact]
        public void UninstallFromTheSetupKeepsUploadedFilesForTheNextInstall()
        {
            Scene s = _fx.NewScene("uninstall");
            Install(s, 1, "Acme Shop", 28084, out string guid);
            // A file under upfile is written so the test can see it survive uninstall and a
            // reinstall into the same slot.
            Directory.CreateDirectory(Path.Combine(s.Site(1), "upfile"));
            File.WriteAllText(Path.Combine(s.Site(1), "upfile", "logo.png"), "logo");

            User user = Manage("btnUninstall", loc => Assert.Equal("可使用", User.Get<Button>(loc, "lc1").Text));

            Assert.Equal("卸载完成", user.FinishText);
            // The confirmation naming the customer was shown and answered Yes by User.
            Assert.Contains("确定卸载[Acme Shop]的供应链系统吗？", user.Messages);
            AssertRemoved(s, 1, guid, "WebBuss_ACMESHOP");
            Install(s, 1, "Acme Shop", 28084);
            Assert.Equal("logo", File.ReadAllText(Path.Combine(s.Site(1), "upfile", "logo.png")));
            Manage("btnUninstall");
        }

        [Fact]
        public void UninstallThroughTheUninstallEntry()
        {
            Scene s = _fx.NewScene("entry");
            Install(s, 3, "Acme Shop", 28085, out string guid);
            string entry = SIRegHelper.GetRegistryKey(Uninstall + guid, "UninstallString", "");
            // The entry is the quoted Setup.exe path followed by " -u <guid>". Splitting on '"'
            // gives "", the path, then the arguments.
            Assert.True(File.Exists(entry.Split('"')[1]));
            Assert.Equal(" -u " + guid, entry.Split('"')[2]);

            User user = null;
            _fx.Ui(() =>
            {
                using (user = new User(f => f is FrmWelcomeU ? () => User.Click(f, "btnUninstall") : (Action)null))
                {
                    // Starts the installer through its entry point with "-s" and the GUID. The
                    // FrmWelcomeU form it shows is answered by clicking uninstall.
                    Main("-s", guid);
                }
            });

            Assert.Equal("卸载完成", user.FinishText);
            AssertRemoved(s, 3, guid, "WebBuss_ACMESHOP");
        }

        [Theory]
        [InlineData("port")]
        [InlineData("package")]
        public void AFailedInstallIsRolledBack(string mistake)
        {
            Scene s = _fx.NewScene("rollback" + mistake);
            // A site named Other holds port 28086. The "port" case installs on that port, and the
            // "package" case uses a free port but has no Data1.cab.
            SIIisHelper.CreateNewIISWebServer("Other", s.Dir, 28086);
            if (mistake == "package") File.Delete(Scene.Cab);

            User user = Install(s, 1, "Acme Shop", mistake == "port" ? 28086 : 28087, out string guid);

            // Either failure ends on the close button with its own message, leaves nothing of the
            // new install behind, and leaves Other untouched.
            Assert.Equal("关闭", user.FinishText);
            Assert.Contains(mistake == "port" ? "端口[28086]已被网站[Other]占用，请在[高级设置]中改用其它端口重新安装" : "安装包资源文件data1.cab丢失，安装无法继续进行，请检查安装包完整性！", user.Messages);
            AssertRemoved(s, 1, guid, "WebBuss_ACMESHOP");
            Assert.True(SIIisHelper.IsWebsiteExist("Other"));
            s.Pack("version 1");
        }

        [Fact]
        public void OnlyOneInstallerAtATime()
        {
            User user = null;
            _fx.Ui(() =>
            {
                bool created;
                // Holding the installer's named mutex makes Main report that another installer is
                // running and stop.
                using (new Mutex(true, "WebBussSetup", out created))
                using (user = new User(f => null))
                {
                    Main();
                }
            });
            Assert.Equal(new[] { "已经有安装程序在运行！" }, user.Messages);
            SILogger.LogPath = Path.Combine(_fx.Root, "log");
        }

        private static void Main(params string[] args)
        {
            // Program.Main is a non-public static method, so it is found and invoked by reflection
            // with the arguments as one string array.
            typeof(FrmBase).Assembly.GetType("WebBussSetup.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }
    }
}
