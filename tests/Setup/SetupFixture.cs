using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Backend.Tests.SqlServer;
using WebBussSetup;
using Xunit;

namespace Backend.Tests.Setup
{
    /// <summary>
    /// Runs the installer's forms on one UI thread under X (DISPLAY, or an Xvfb it starts), with the Mono registry,
    /// the IIS stand-in's state, the log and TEMP in a temporary folder. Backslash paths need MONO_IOMAP=all.
    /// </summary>
    public sealed class SetupFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "setup-tests-" + Guid.NewGuid().ToString("N"));
        public readonly bool HasDisplay;
        private readonly Process _xvfb;
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _ui;
        private bool _stuck;
        private readonly List<StandInServer> _servers = new List<StandInServer>();

        public SetupFixture()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("TEMP", Path.Combine(Root, "temp"));
            SILogger.LogPath = Path.Combine(Root, "log");
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) && File.Exists("/usr/bin/Xvfb"))
            {
                int n = Enumerable.Range(90, 50).First(i => !File.Exists("/tmp/.X11-unix/X" + i) && !File.Exists("/tmp/.X" + i + "-lock"));
                _xvfb = Process.Start(new ProcessStartInfo("/usr/bin/Xvfb", ":" + n + " -screen 0 1024x768x24 -nolisten tcp") { UseShellExecute = false });
                for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + n); i++) Thread.Sleep(50);
                Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
            }
            HasDisplay = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
            _ui = new Thread(() => { foreach (Action a in _work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Ui(Action action)
        {
            Assert.False(_stuck, "an earlier test left the installer's forms waiting");
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            _work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            _stuck = !done.Wait(TimeSpan.FromSeconds(60));
            Assert.False(_stuck, "the installer's forms did not finish (a dialog is waiting for an answer)");
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>A fresh installer state: registry root, IIS state file, database file, site folder and package.</summary>
        public Scene NewScene(string name)
        {
            string dir = Path.Combine(Root, name);
            Directory.CreateDirectory(dir);
            SIIisHelper.StateFile = Path.Combine(dir, "iis.xml");
            SetupConfig.Brand = "WebBuss";
            SetupConfig.AppName = "WebBuss";
            SetupConfig.ProductName = "供应链系统";
            SetupConfig.AppCode = "ISSYYTV3";
            SetupConfig.Version = "3.0";
            SetupConfig.WebSite = "WebBuss";
            SetupConfig.RegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WebBussTest\" + name;
            SetupConfig.AppPoolFrameworkVersion = "v4.0";
            SetupConfig.UnProductList = new List<WebBussSetup.Model.UnProductModel>();
            SetupConfig.DBName = "";
            SetupConfig.DBUser = "";
            SISqlServer.ServerName = "";
            Scene scene = new Scene(dir);
            _servers.Add(scene.Server);
            scene.Pack("version 1");
            return scene;
        }

        public void Dispose()
        {
            _work.CompleteAdding();
            _servers.ForEach(server => server.Dispose());
            if (_xvfb != null && !_xvfb.HasExited) _xvfb.Kill();
            try { Directory.Delete(Root, true); } catch (IOException) { }
            // Mono has no Favorites folder, so the installer's favourite lands at the file system root.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Favorites) + "/", "Acme Shop.lnk"));
        }
    }

    public sealed class Scene
    {
        public readonly string Dir;
        public readonly StandInServer Server;
        public string Site(int slot) => Path.Combine(Dir, "WebLC" + slot);
        public static string Cab => Path.Combine(Application.StartupPath, "Data1.cab");

        /// <summary>The customer's database shop: a fresh SQL Server stand-in database (make-db.sh) on its own stand-in server.</summary>
        public Scene(string dir)
        {
            Dir = dir;
            StandInServer.MakeDatabase(Path.Combine(Dir, "shop.db"));
            Server = new StandInServer(Dir);
        }

        /// <summary>Data1.cab next to the running installer: a site with web.config, a page and the installer under Install/.</summary>
        public void Pack(string pageText)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("web.config", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n  <appSettings>\r\n    <add key=\"SysKey\" value=\"\" />\r\n  </appSettings>\r\n</configuration>");
                zip.AddEntry("Views/Index.cshtml", pageText);
                zip.AddFile(typeof(FrmBase).Assembly.Location, "Install");
                zip.Save(Cab);
            }
        }
    }

    [CollectionDefinition("Setup")]
    public class SetupCollection : ICollectionFixture<SetupFixture> { }

    /// <summary>
    /// Plays the user: every 100 ms it answers the first open form the script knows (once per form) and every message
    /// box (Yes/OK), keeping the message box texts.
    /// </summary>
    public sealed class User : IDisposable
    {
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly HashSet<Form> _done = new HashSet<Form>();
        private readonly Func<Form, Action> _script;
        public readonly List<string> Messages = new List<string>();
        public string FinishText;

        public User(Func<Form, Action> script)
        {
            _script = script;
            _timer.Tick += Tick;
            _timer.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (_done.Contains(f) || !f.Visible || f.IsDisposed) continue;
                Action act;
                if (f.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) ?? f.Text);
                    Button b = f.Controls.OfType<Button>().OrderBy(x => x.Left).First();
                    act = b.PerformClick;
                }
                else if (f is FrmInstall && Get<Button>(f, "btnFinish").Enabled)
                {
                    act = () => { FinishText = Get<Button>(f, "btnFinish").Text; Get<Button>(f, "btnFinish").PerformClick(); };
                }
                else
                {
                    act = _script(f);
                }
                if (act != null)
                {
                    // Posted, not run here: a modal dialog it opens must not hold up this timer's ticks.
                    _done.Add(f);
                    f.BeginInvoke(act);
                    return;
                }
            }
        }

        public static T Get<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Type(Control form, string name, string text)
        {
            Get<TextBox>(form, name).Text = text;
        }

        public static void Click(Control form, string name)
        {
            Get<Button>(form, name).PerformClick();
        }

        /// <summary>Lets the forms run until the condition holds.</summary>
        public static void Wait(Func<bool> until)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (!until() && w.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
