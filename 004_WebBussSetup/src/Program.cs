/*
 * Runs the installer as a single instance guarded by a named mutex and picks a path from the
 * command line. With no flag it does a fresh install configured from app settings. "-u GUID"
 * copies the installed Install folder to TEMP and relaunches it there with "-s GUID", which
 * rebuilds SetupConfig from the product's Uninstall registry key. Each path fills the static
 * SetupConfig before running its welcome form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using WebBussSetup.Model;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using EVMETOR.Core;

namespace WebBussSetup
{
    static class Program
    {

        /// <summary>
        /// Held in a static field so the named mutex stays referenced for the whole run and can be
        /// closed on exit.
        /// </summary>
        static Mutex appMutex;

        /// <summary>
        /// 应用程序的入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            bool createNew;
            // Asks for initial ownership; createNew is false when another process already created
            // a mutex with this name.
            appMutex = new Mutex(true, "WebBussSetup", out createNew);

            if (!createNew)
            {
                // A second instance may continue only as "-s GUID", with exactly "-s" first,
                // because the -u path below starts that copy while its own process still holds the
                // mutex.
                if(Args.Length<=1||Args[0]!="-s")
                {
                    MessageBox.Show("已经有安装程序在运行！");
                    return;
                }
            }

            SILogger.LogPath = Application.StartupPath;
            SILogger.WriteLog("....................................\r\n");
            SILogger.WriteLog("安装程序启动...");

            SetupConfig.UnProductList = new List<UnProductModel>();

            //卸载程序调用
            if (Args.Length > 1)
            {
                // Reached only with a flag and a GUID; zero or one argument takes the install
                // branch. A flag other than -u or -s matches neither test, so Main returns without
                // any form.
                try
                {
                    string parm = Args[0];
                    string appGuid = Args[1];

                    if (parm.ToLower() == "-u")
                    {
                        if (string.IsNullOrEmpty(appGuid))
                        {
                            throw new Exception("卸载参数错误！");
                        }

                        // A ProductID value under this Uninstall subkey marks the product as
                        // installed. Without it, or without Install\Setup.exe under
                        // InstallLocation, the uninstall fails.
                        string regPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + appGuid;
                        if (SIRegHelper.IsRegKeyExists(regPath, "ProductID"))
                        {
                            SetupConfig.Location = SIRegHelper.GetRegistryKey(regPath, "InstallLocation", "");

                            if (File.Exists(SetupConfig.Location + "\\Install\\Setup.exe"))
                            {
                                string path = System.Environment.GetEnvironmentVariable("TEMP");
                                // Copies the whole Install folder to %TEMP%\Install, so the
                                // uninstaller that runs next lives outside InstallLocation.
                                SIFunc.CopyFolder(SetupConfig.Location + "\\Install\\", path + "\\Install\\", true);

                                // The TEMP copy is started by its full path, so it runs instead of
                                // the installed one (Mono looks a relative name up in the current
                                // folder, not in WorkingDirectory).
                                System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = Path.Combine(path, "Install", "Setup.exe"), Arguments = "-s " + appGuid, WorkingDirectory = Path.Combine(path, "Install") });
                                // This process shows no form; the -s copy does the uninstall.
                                return;
                            }
                            else
                            {
                                throw new Exception("卸载参数错误！");
                            }
                        }
                        else
                        {
                            throw new Exception("卸载参数错误！");
                        }
                    }
                    else if (parm.ToLower() == "-s")
                    {
                        GetUnInstallParm(appGuid);
                    }
                }
                catch (Exception er)
                {
                    // Any failure on either uninstall path, including errors raised in the forms
                    // GetUnInstallParm runs, is rethrown with only its message kept, under a
                    // prefix.
                    throw new Exception("卸载出错：" + er.Message);
                }
            }
            else
            {
                //初始化全局参数
                try
                {
                    SetupConfig.Brand = ConfigurationManager.AppSettings.Get("Brand");
                    SetupConfig.AppName = ConfigurationManager.AppSettings.Get("AppName");
                    SetupConfig.AppCode = ConfigurationManager.AppSettings.Get("AppCode");
                    SetupConfig.Version = ConfigurationManager.AppSettings.Get("Version");
                    SetupConfig.WebSite = ConfigurationManager.AppSettings.Get("WebSite");
                    SetupConfig.LockSrvAppName = ConfigurationManager.AppSettings.Get("LockSrvApp");
                    SetupConfig.LockSrvName = ConfigurationManager.AppSettings.Get("LockSrvName");

                    SetupConfig.ProductGuid = ConfigurationManager.AppSettings.Get("GUID");
                    SetupConfig.RegKey = ConfigurationManager.AppSettings.Get("RegKey");
                    SetupConfig.CustKey = "";
                    SetupConfig.ProductName = ConfigurationManager.AppSettings.Get("FullName");

                    SetupConfig.AppPoolFrameworkVersion = ConfigurationManager.AppSettings.Get("AppPoolFrameworkVersion");
                    // DebugLog must be present, because AppSettings.Get returns null for a missing
                    // key and ToLower would then throw into the catch below. Only "true", in any
                    // letter case, turns logging on.
                    SetupConfig.DebugLog = ConfigurationManager.AppSettings.Get("DebugLog").ToLower() == "true";

                    // Both calls must come before any form is created, so they appear here and
                    // again in GetUnInstallParm.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    SetupConfig.IsUpgrade = false;
                    Application.Run(new FrmWelcome());
                }
                catch (Exception er)
                {
                    throw new Exception("打开安装包：" + er.Message);
                }
            }
        }

        /// <summary>
        /// Closes this process's handle on the named mutex.
        /// </summary>
        private static void OnApplicationExit(object sender, EventArgs e)
        {
            if (appMutex != null)
            {
                appMutex.Close();
            }
        }

        /// <summary>
        /// Fills SetupConfig from the Uninstall registry entry for the given GUID instead of from
        /// app settings, then runs the uninstall wizard. An unknown GUID throws.
        /// </summary>
        private static void GetUnInstallParm(string guid)
        {
            string regPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + guid;

            if (SIRegHelper.IsRegKeyExists(regPath, "ProductID"))
            {                
                SetupConfig.ProductGuid = guid;
                SetupConfig.Location = SIRegHelper.GetRegistryKey(regPath, "InstallLocation", "");
                SetupConfig.Brand = SIRegHelper.GetRegistryKey(regPath, "Brand", "");
                // RegisterInfo holds a registry path, and AppName is read from that second key;
                // the same path is kept as RegKey below.
                SetupConfig.AppName = SIRegHelper.GetRegistryKey(SIRegHelper.GetRegistryKey(regPath, "RegisterInfo", ""), "AppName", "");
                SetupConfig.ProductName = SIRegHelper.GetRegistryKey(regPath, "ProductName", "");
                SetupConfig.AppCode = SIRegHelper.GetRegistryKey(regPath, "AppCode", "");
                SetupConfig.Version = SIRegHelper.GetRegistryKey(regPath, "DisplayVersion", "");
                SetupConfig.RegKey = SIRegHelper.GetRegistryKey(regPath, "RegisterInfo", "");
                SetupConfig.LockSrvAppName = SIRegHelper.GetRegistryKey(regPath, "ServiceApp", "");
                SetupConfig.LockSrvName = SIRegHelper.GetRegistryKey(regPath, "ServiceName", "");
                // Only "1" means multiple databases; a missing value defaults to "0", which gives
                // false.
                SetupConfig.IsMultiDB = SIRegHelper.GetRegistryKey(regPath, "IsMutils", "0")=="1";

                SetupConfig.CustName = SIRegHelper.GetRegistryKey(regPath, "CustName", "");
                SetupConfig.DBName = SIRegHelper.GetRegistryKey(regPath, "DBName", "");
                // The server name goes into SISqlServer's static state, not into SetupConfig.
                SISqlServer.ServerName = SIRegHelper.GetRegistryKey(regPath, "ServerName", "");
                
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                SILogger.WriteLog("已安装，执行卸载...");
                Application.Run(new FrmWelcomeU());
            }
            else
            {
                // Main catches this and rethrows it under the uninstall prefix.
                throw new Exception("卸载参数错误！");
            }
        }
    }
}
