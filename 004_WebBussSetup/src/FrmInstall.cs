/*
 * Runs a web product's install, upgrade, uninstall and rollback screen on two BackgroundWorkers.
 * Their ProgressChanged handlers drive the bar and a log box that shows the newest line first. A
 * fresh install unpacks Data1.cab, writes registry data, can run embedded SQL scripts, creates or
 * reuses an IIS site, rewrites web.config and stores the site address. An upgrade only stops the
 * site, unpacks over it while keeping web.config, and restarts it. A failed install reports
 * progress -1, and that sets the error flag which makes the completion handler start the rollback
 * worker, the same worker that uninstalls.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WebBussSetup.Model;
using System.Linq;
using EVMETOR.Core;
using System.ServiceProcess;
namespace WebBussSetup
{
    /// <summary>
    /// Setup page derived from FrmBase; picCloser, used in Load and in the designer code, comes
    /// from that base class.
    /// </summary>
    public class FrmInstall : FrmBase
    {
        /// <summary>
        /// 判断是否出错
        /// </summary>
        bool _meetErr = false;

        /// <summary>
        /// Text of the last failure, set by bgwInstall_ProgressChanged on a -1 report or directly
        /// by the upgrade catch; after an upgrade, an empty value is what makes the completion
        /// handler show success.
        /// </summary>
        String _errMsg = String.Empty;

        /// <summary>
        /// Chosen at construction and read once in Load: true starts bgwRollback to uninstall,
        /// false starts bgwInstall.
        /// </summary>
        private bool _isUnInstall = false;
        #region Global Vars

        /// <summary>
        /// Page reopened by btnFinish_Click when no location page was given; when one was given,
        /// this page is closed along with _frmDB instead.
        /// </summary>
        private FrmBase _frm;
        private FrmBase _frmDB;
        /// <summary>
        /// Set by the caller before the form loads; true sends bgwInstall_DoWork down the upgrade
        /// branch and changes the button texts and the error handling at completion.
        /// </summary>
        public bool BUpgrade = false;
        /// <summary>
        /// Only the four-argument constructor sets this; when it is non-null, Finish closes both
        /// earlier pages and returns to it.
        /// </summary>
        private FrmLocation _frmL;
        #endregion
        #region Constructor

        public FrmInstall(FrmBase frm, bool isUnInstall)
        {
            // Turns off the WinForms cross-thread check for the whole process, so worker threads
            // may set control properties directly, as bgwRollback_DoWork and UnInstallProcess do
            // with progressBar1.Value.
            Control.CheckForIllegalCrossThreadCalls = false;

            InitializeComponent();
            this._isUnInstall = isUnInstall;
            _frm = frm;
        }

        /// <summary>
        /// Used when the install follows the database and location pages; all three pages are kept
        /// so Finish can close or reopen them.
        /// </summary>
        public FrmInstall(FrmBase frmDB, FrmBase frm, FrmLocation frmL, bool isUnInstall)
        {
            Control.CheckForIllegalCrossThreadCalls = false;

            InitializeComponent();
            this._isUnInstall = isUnInstall;
            _frmDB = frmDB;
            _frm = frm;
            _frmL = frmL;
        }

        #endregion

        /// <summary>
        /// Starts one of the two workers as soon as the form loads and hides the close picture
        /// while work runs; the Finish button starts disabled in the designer code and only a
        /// completion handler enables it.
        /// </summary>
        private void FrmInstall_Load(object sender, EventArgs e)
        {
            picCloser.Visible = false;
            if (_isUnInstall)
            {
                btnFinish.Text = "处理中...";
                this.bgwRollback.RunWorkerAsync();
            }
            else
            {
                this.btnFinish.Text = "处理中...";
                bgwInstall.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Closes this page first, then either closes both earlier pages and shows the location
        /// page, or shows again the page this one was opened from.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            Close();
            if (_frmL != null)
            {
                _frmDB.Close();
                _frm.Close();
                _frmL.Show();
            }
            else
            {
                _frm.Show();
            }
        }


        /// <summary>
        /// Prepends, so the newest message is always the top line of txtInfo; after writing "a" and
        /// then "b" the box reads b, then a, then the earlier text.
        /// </summary>
        private void WriteInfo(string info)
        {
            txtInfo.Text = info + "\r\n" + txtInfo.Text;
        }

        #region 安装逻辑
        /// <summary>
        /// Runs on the worker thread. Progress values 0 to 40 belong to extraction (see
        /// ZipFile_ExtractProgress), and higher values are step reports shown as log lines. Any
        /// exception skips every later step and lands in the outer catch, where only a fresh
        /// install sets off a rollback.
        /// </summary>
        private void bgwInstall_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string zipfile = "";
                
                if (BUpgrade)
                {
                    // The site is stopped before its files are overwritten and is started again
                    // only at the end of this branch; if extraction throws, the site stays
                    // stopped.
                    SIIisHelper.StopWebSite(SetupConfig.WebSite);
                    bgwInstall.ReportProgress(10, "升级进度: 开始备份upfile文件夹...");
                    // web.config is copied to web_bak.config before ExtractAll overwrites it, and
                    // RestoreWegConfig copies it back afterwards, so the site's existing settings
                    // survive the upgrade.
                    BackupWegConfig(SetupConfig.Location);

                    bgwInstall.ReportProgress(20, "升级进度: 备份upfile文件夹完成...");

                    zipfile = Path.Combine(Application.StartupPath, "Data1.cab");
                    SILogger.WriteLog("升级位置：" + zipfile);
                    if (File.Exists(zipfile))
                    {
                        SILogger.WriteLog("开始进行解压...");
                        // Data1.cab is read as a zip archive; entry names are decoded as GB2312 so
                        // Chinese file and folder names extract with their right names.
                        using (ZipFile zip = ZipFile.Read(zipfile, new ReadOptions { Encoding = Encoding.GetEncoding("gb2312") }))
                        {
                            // The handler maps extraction onto the 0 to 40 progress band; existing
                            // files in the target folder are replaced without a prompt.
                            zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(ZipFile_ExtractProgress);
                            zip.ExtractAll(SetupConfig.Location, ExtractExistingFileAction.OverwriteSilently);
                        }
                        SILogger.WriteLog("解压完成！");
                    }
                    else
                    {
                        SILogger.WriteLog("升级位置资源文件data1.cab丢失！升级中止！");
                        throw new Exception("升级位置资源文件data1.cab丢失，升级无法继续进行，请检查升级包完整性！");
                    }



                    Thread.Sleep(1000);

                    bgwInstall.ReportProgress(60, "升级进度: 正在恢复web.config文件...");
                    RestoreWegConfig(SetupConfig.Location);
                    // Only the product code ISSZMV10 gets its own icon copied over favicon.ico, on
                    // both the upgrade and the install path.
                    if (SetupConfig.AppCodeEnum == ProDuctEnum.ISSZMV10)
                    {
                        ReplaceFaviconIco(SetupConfig.Location, "zmv10.ico");
                    }
                    bgwInstall.ReportProgress(70, "升级进度:恢复web.config完成！");
                    bgwInstall.ReportProgress(75, "升级进度: 正在启动站点" + SetupConfig.WebSite + "...");
                    SIIisHelper.StartWebSite(SetupConfig.WebSite);

                    bgwInstall.ReportProgress(80, "升级进度:站点启动成功！");
                    bgwInstall.ReportProgress(100, "升级进度:升级完成！");
                }
                else
                {
                    LicenseHelper license = new LicenseHelper();
                    zipfile = Path.Combine(Application.StartupPath, "Data1.cab");
                    SILogger.WriteLog("安装位置：" + zipfile);
                    if (File.Exists(zipfile))
                    {
                        SILogger.WriteLog("开始进行解压...");
                        using (ZipFile zip = ZipFile.Read(zipfile, new ReadOptions { Encoding = Encoding.GetEncoding("gb2312") }))
                        {
                            zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(ZipFile_ExtractProgress);
                            zip.ExtractAll(SetupConfig.Location, ExtractExistingFileAction.OverwriteSilently);
                        }
                        SILogger.WriteLog("解压完成！");
                    }
                    else
                    {
                        SILogger.WriteLog("安装包资源文件data1.cab丢失！安装中止！");
                        throw new Exception("安装包资源文件data1.cab丢失，安装无法继续进行，请检查安装包完整性！");
                    }

                    bgwInstall.ReportProgress(41, "文件解压完成，开始安装...");

                    bgwInstall.ReportProgress(42, "安装进度: 正在载入系统注册信息...");
                    // Written this early so that, if a later step fails, the rollback's
                    // UnInstallProcess finds the Uninstall key and its InstallLocation and deletes
                    // the extracted files; it is written again near the end.
                    WriteInstallRegKey();

                    bgwInstall.ReportProgress(45, "安装进度: 开始备份upfile文件夹...");
                    // Copies back any upfile folder that an earlier uninstall saved under the log
                    // path, so uploaded files reappear in the new location; with no saved copy an
                    // empty folder is used.
                    RestoreUpfile(SetupConfig.Location);
                    bgwInstall.ReportProgress(50, "安装进度: 备份upfile文件夹完成...");

                    // With IsInstallDB false the scripts are skipped. DBUpgrade reports 41 to 60
                    // itself and throws on a script failure, so its false result only covers an
                    // empty name or a failed connection.
                    if (SetupConfig.IsInstallDB && !InstallDataBase())
                    {
                        throw new Exception("数据库升级失败，安装无法继续进行！");
                    }
                    bgwInstall.ReportProgress(71, "安装进度: 检查当前操作系统...");

                    SILogger.WriteLog("当前操作系统：" + Environment.OSVersion.VersionString);
                    bgwInstall.ReportProgress(72, "安装进度: 当前操作系统：" + Environment.OSVersion.VersionString);

                    int port1 = 0;
                    String website = SetupConfig.WebSite;

                    //检查默认目录下的IIS端口占用情况
                    string siteName;
                    // Fails early, before any site is created, when the chosen port is already
                    // bound to another IIS site; the message names that site.
                    if (SIIisHelper.CheckPort(SetupConfig.SitePort, out siteName))
                    {
                        throw new Exception(String.Format("端口[{0}]已被网站[{1}]占用，请在[高级设置]中改用其它端口重新安装", SetupConfig.SitePort, siteName));
                    }
                    try
                    {
                        // An existing site with this name is reused as it is, and its port
                        // replaces SetupConfig.SitePort, so web.config, registry, shortcuts and
                        // the stored address below all use the port actually bound.
                        if (!SIIisHelper.IsWebsiteExist(website, out port1))
                        {
                            bgwInstall.ReportProgress(72, "安装进度: 不存在" + website + "的站点，正在创建此网站...");
                            // Order of creation: the site, then an application pool of the same
                            // name, then the site's directory entry is looked up so that pool can
                            // be assigned to it.
                            SIIisHelper.CreateNewIISWebServer(website, SetupConfig.Location, SetupConfig.SitePort);
                            SIIisHelper.CreateAppPool(website);
                            DirectoryEntry vdirEntry = SIIisHelper.GetWebSiteInfo(website);
                            SIIisHelper.AssignAppPool(vdirEntry, website);
                            SILogger.WriteLog("创建" + website + "站点成功");
                        }
                        else
                        {
                            SetupConfig.SitePort = port1;
                        }
                    }
                    catch (Exception exp)
                    {
                        // An error whose text contains the COM code x80005000 is passed on with a
                        // message about missing IIS 6 compatibility parts; any other error from
                        // site creation is passed on as it is, and the install is rolled back.
                        if (exp.Message.IndexOf("x80005000")>0)
                        {
                            throw new Exception("IIS组件安装不完全，请选择安装：“Web管理工具”->“IIS 6管理兼容性”->“IIS 元数据库”和“IIS 6配置兼容性”。\r\n异常信息：" + exp.Message);
                        }
                        throw;
                    }
                    bgwInstall.ReportProgress(72, "安装进度: 完成网站创建...");

                    bgwInstall.ReportProgress(85, "安装进度: 正在配置系统信息...");
                    // Rewrites the connection string and app settings in the freshly extracted
                    // web.config; the upgrade branch does not run this step and keeps the restored
                    // file instead.
                    WriteWebConfig();
                    if (SetupConfig.AppCodeEnum == ProDuctEnum.ISSZMV10)
                    {
                        ReplaceFaviconIco(SetupConfig.Location, "zmv10.ico");
                    }
                    bgwInstall.ReportProgress(86, "安装进度: 系统配置信息配置完成...");

                    bgwInstall.ReportProgress(95, "安装进度: 正在进行最后配置...");
                    // Product registry values and a second write of the Uninstall entry come last,
                    // once the site and its port are settled.
                    WriteRegistryKey();
                    WriteInstallRegKey();

                    // The same flag is passed on, so CreateShortCuts is only reached with true
                    // from here.
                    if (SetupConfig.IsDesktopLink)
                    {
                        bgwInstall.ReportProgress(96, "安装进度: 正在创建系统快捷方式...");
                        CreateShortCuts(SetupConfig.IsDesktopLink);
                    }
                    bgwInstall.ReportProgress(98, "安装进度: 正在添加IE收藏夹...");
                    AddToFavorites();

                    // Stores the site address in t_sys_system; its bool result is not checked
                    // here, while any exception it throws goes to the catch below.
                    WriteSiteAddress();

                    bgwInstall.ReportProgress(100, "安装进度: 安装完成！");
                }
            }
            catch (Exception exc)
            {
                // Both branches write the exception to the error file; they differ only in how the
                // message reaches the screen.
                if (BUpgrade)
                {
                    SILogger.WriteLog("升级出错：" + exc.Message);
                    SILogger.WriteErrorFile(exc);
                    _errMsg = exc.Message;
                }
                else
                {
                    SILogger.WriteLog("安装出错：" + exc.Message);
                    SILogger.WriteErrorFile(exc);
                    // Only a failed fresh install reports -1, which is what triggers the rollback.
                    // A failed upgrade keeps its message in _errMsg, shown on completion without a
                    // rollback.
                    bgwInstall.ReportProgress(-1, exc.Message);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. _meetErr, set only by a -1 progress report,
        /// decides between showing the error and starting bgwRollback, or enabling Finish with a
        /// success or failure label. When a rollback starts, Finish stays disabled until
        /// bgwRollback_RunWorkerCompleted.
        /// </summary>
        private void bgwInstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SILogger.WriteLog(string.Format("安装出错，正在回滚 _meetErr:{0}",_meetErr));
            if (_meetErr)
            {
                MessageBox.Show(this, _errMsg, SetupConfig.AppName);
                bgwRollback.RunWorkerAsync();
            }
            else
            {
                if (BUpgrade)
                {
                    if (_errMsg != String.Empty)
                    {
                        WriteInfo("升级出错：" + _errMsg);
                    }
                    btnFinish.Text = _errMsg == String.Empty ? "升级完成" : "升级失败";
                }
                else
                {
                    btnFinish.Text = "安装完成";
                }
                btnFinish.Enabled = true;
            }
        }

        /// <summary>
        /// A negative value is the failure signal: it logs the message, sets the button text that
        /// bgwRollback_RunWorkerCompleted later checks, and sets _meetErr and _errMsg for the
        /// completion handler. Any other value updates the label, the text box and the bar.
        /// </summary>
        private void bgwInstall_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0)
            {
                WriteInfo(e.UserState.ToString());
                btnFinish.Text = "正在回滚";
                _meetErr = true;
                _errMsg = e.UserState.ToString();
            }
            else
            {
                lblInfo.Text = e.UserState.ToString();

                //设置TextBox内容
                if (e.ProgressPercentage <= 40)
                {
                    // In the 0 to 40 band the whole box is replaced, not prepended, with the
                    // extraction percentage scaled to 0 to 100: a report of 10 shows 25%, and 40
                    // shows 100%. The upgrade's own reports at 10 and 20 also fall in this band.
                    txtInfo.Text = "正在解压系统所需文件  " + ((int)(e.ProgressPercentage / 40m * 100m)).ToString() + "% ...";
                }
                else
                {
                    // From 41 upward each message is added as a new top line, so the step log
                    // builds up after extraction.
                    WriteInfo(e.UserState.ToString());
                }
                progressBar1.Maximum = 100;
                // Values are set as they arrive, so a lower later report moves the bar back.
                progressBar1.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Called on the worker thread during ExtractAll. The check skips events without a known
        /// entry count, which avoids a division by zero; otherwise 50 of 200 entries gives (50 /
        /// 200) × 40 = 10.
        /// </summary>
        private void ZipFile_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            //更新状态
            if (e.EntriesTotal > 0)
            {
                bgwInstall.ReportProgress((int)((decimal)e.EntriesExtracted / e.EntriesTotal * 40m), "正在解压：" + e.CurrentEntry.FileName + "...");
            }
        }
        #endregion

        #region 安装相关方法
        /// <summary>
        /// Stops IIS and waits two seconds. It then puts one DLL from LockService into the System
        /// folder by copy, and a second, optional one from bin by move, so the bin copy is gone
        /// afterwards. Errors are only logged, and the finally block starts IIS again whatever
        /// happened.
        /// </summary>
        public void CopyFileToSys()
        {
            try
            {
                SIIisHelper.StopIIS();
                Thread.Sleep(2000);
                String filename = "issfsce4g.dll";
                String source = Path.Combine(SetupConfig.Location, "LockService\\" + filename);
                SILogger.WriteLog("复制" + Path.Combine(SetupConfig.Location, "LockService\\" + filename + "到System32目录"));
                String dest = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
                // If deleting the old file throws, IIS is stopped again and after a pause the copy
                // is still tried; File.Copy without overwrite throws while the old file remains,
                // and the outer catch logs that.
                try
                {
                    if (File.Exists(Path.Combine(dest, filename)))
                    {
                        File.Delete(Path.Combine(dest, filename));
                    }
                }
                catch
                {
                    SIIisHelper.StopIIS();
                    Thread.Sleep(2000);
                }

                File.Copy(source, Path.Combine(dest, filename));

                SILogger.WriteLog("完成复制" + Path.Combine(SetupConfig.Location, "LockService\\" + filename) + "到System32目录");

                filename = "LOCKSISS.DLL";
                source = Path.Combine(SetupConfig.Location, "bin\\" + filename);
                if (File.Exists(source))
                {
                    SILogger.WriteLog("复制" + Path.Combine(SetupConfig.Location, "bin\\" + filename) + "到System32目录");
                    dest = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
                    try
                    {
                        if (File.Exists(Path.Combine(dest, filename)))
                        {
                            File.Delete(Path.Combine(dest, filename));
                        }
                    }
                    catch
                    {
                        SIIisHelper.StopIIS();
                        Thread.Sleep(2000);
                    }

                    // File.Move also throws while the target exists, and that too ends in the
                    // logged catch.
                    File.Move(source, Path.Combine(dest, filename));

                    SILogger.WriteLog("完成复制" + Path.Combine(SetupConfig.Location, "bin\\" + filename) + "到System32目录");
                }
                SIIisHelper.StartIIS();
            }
            catch (Exception exc)
            {
                SILogger.WriteLog("复制文件时遇到错误：" + exc.Message);
            }
            finally
            {
                SIIisHelper.StartIIS();
            }
        }

        /// <summary>
        /// 备份upfile目录，在选择卸载时调用
        /// </summary>
        /// <param name="webPath"></param>
        public void BackUpfile(string webPath)
        {
            if (String.IsNullOrWhiteSpace(webPath))
            {
                return;
            }
            string upfilePath = webPath + "\\upfile";
            SILogger.WriteLog(string.Format("备份{0} 文件夹 到{1}", upfilePath, SILogger.LogPath + "\\upfile"));
            // Nothing is copied when the site has no upfile folder, and then any earlier backup
            // under the log path is left as it was.
            if (Directory.Exists(upfilePath))
            {
                // RestoreUpfile reads the backup from "upfile" under the log path.
                FolderHelper.Copy(upfilePath, SILogger.LogPath + "\\upfile", true);

                Thread.Sleep(300);
                SILogger.WriteLog("备份upfile文件成功");
            }
        }

        /// <summary>
        /// 还原upfile目录
        /// </summary>
        /// <param name="webPath"></param>
        public void RestoreUpfile(string webPath)
        {
            if (string.IsNullOrWhiteSpace(webPath))
            {
                return;
            }
            // Reads the folder BackUpfile writes to; the install calls this after extraction, so
            // files saved by an earlier uninstall come back under the new location.
            String upfilePath = SILogger.LogPath + "\\upfile";

            //还原原来的备份
            if (!Directory.Exists(upfilePath))
            {
                // Creating the folder when it is missing means FolderHelper.Copy always gets an
                // existing source folder, even on a first install.
                Directory.CreateDirectory(upfilePath);
            }

            FolderHelper.Copy(upfilePath, webPath + "\\upfile", true);

            Thread.Sleep(300);
            SILogger.WriteLog("还原upfile文件成功");
        }

        /// <summary>
        /// 备份Web.Config，只在升级的时候
        /// </summary>
        /// <param name="webPath"></param>
        public void BackupWegConfig(string webPath)
        {
            if (!System.IO.File.Exists(webPath + "\\web.config"))
            {
                return;
            }
            if (String.IsNullOrWhiteSpace(webPath))
            {
                return;
            }
            // Runs only when web.config exists and the path is not blank; any older web_bak.config
            // is overwritten with the current file.
            File.Copy(webPath + "\\web.config", webPath + "\\web_bak.config", true);
            Thread.Sleep(300);
            SILogger.WriteLog("web.config备份成功！");
        }

        /// <summary>
        /// 恢复web.config，用升级前备份的web_bak.config直接覆盖
        /// </summary>
        /// <param name="webPath"></param>
        public void RestoreWegConfig(string webPath)
        {
            // With no web_bak.config the freshly extracted web.config stays in place; otherwise
            // the backup overwrites it, and the backup file itself is kept.
            if (!System.IO.File.Exists(webPath + "\\web_bak.config"))
            {
                return;
            }
            if (String.IsNullOrWhiteSpace(webPath))
            {
                return;
            }


            File.Copy(webPath + "\\web_bak.config", webPath + "\\web.config", true);

            Thread.Sleep(300);
            SILogger.WriteLog("web.config还原成功！");
        }

        /// <summary>
        /// 替换protal的ICO
        /// </summary>
        /// <param name="webPath"></param>
        /// <param name="productico"></param>
        public void ReplaceFaviconIco(string webPath, string productico)
        {
            if (String.IsNullOrWhiteSpace(webPath))
            {
                return;
            }
            // When the icon file is not in the site root nothing changes; otherwise it replaces
            // favicon.ico both in the root and in bin.
            if (!System.IO.File.Exists(webPath + "\\" + productico))
            {
                return;
            }
            File.Copy(webPath + "\\" + productico, webPath + "\\favicon.ico", true);
            File.Copy(webPath + "\\" + productico, webPath + "\\bin\\favicon.ico", true);
            Thread.Sleep(300);
        }

        /// <summary>
        /// 安装数据库
        ///1：升级数据 
        /// </summary>
        /// <returns></returns>
        bool InstallDataBase()
        {
            // Installing the database means only running the upgrade scripts, so this returns
            // false or throws exactly as DBUpgrade does.
            return DBUpgrade();
           
        }
        /// <summary>
        /// 功能：升级数据库
        /// </summary>
        bool DBUpgrade()
        {
            // An empty database name shows a message box and returns false, and the install then
            // stops and is rolled back.
            if (SetupConfig.DBName.Trim() == "")
            {
                MessageBox.Show("数据库名为空！");
                return false;
            }

            bgwInstall.ReportProgress(41, "安装进度: 开始升级数据库...");

            SILogger.WriteLog("--开始升级数据库");
            // Sets the static connection fields of SIDBHelper; WriteSiteAddress and
            // RemoveSiteAddress set them again the same way before their own queries.
            SIDBHelper.Server = SISqlServer.ServerName;
            SIDBHelper.DataBaseName = SetupConfig.DBName.Trim();
            SIDBHelper.UserName = SetupConfig.DBUser;
            SIDBHelper.Password = SetupConfig.DBUsrPwd;
            bgwInstall.ReportProgress(42, "安装进度: 测试数据库连接...");
            // A failed connection also returns false after a message box, so the install
            // stops.
            if (!SIDBHelper.TestConnect())
            {
                MessageBox.Show(this, "连接数据库失败，请检查连接信息是否正确？", SetupConfig.AppName);
                return false;
            }
            try
            {
                List<string> dic = new List<string>();
                // Statements from the four embedded scripts are gathered in this fixed order and
                // handed as one list to ExecuteSqlTran; a missing resource throws
                // ArgumentException from ReadScripts before any statement runs.
                ReadScripts("WebBussSetup.Resources.SQLUpgrade.schema.sql", dic);
                ReadScripts("WebBussSetup.Resources.SQLUpgrade.views.sql", dic);
                ReadScripts("WebBussSetup.Resources.SQLUpgrade.data.sql", dic);
                ReadScripts("WebBussSetup.Resources.SQLUpgrade.produce.sql", dic);
                SIDBHelper.ExecuteSqlTran(dic);
              
                bgwInstall.ReportProgress(60, "安装进度: 数据库升级成功!");
                SILogger.WriteLog("--数据库升级完成");
                return true;
            }
            catch (Exception ex)
            {
                SILogger.WriteLog(ex.Message);
                // Only the message is rethrown, so the worker's catch logs and shows that text.
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// 读取脚本
        /// </summary>
        /// <param name="file"></param>
        /// <param name="dic"></param>
        private void ReadScripts(string file, List<string> dic)
        {
            // Checking the manifest names first turns a missing resource into an ArgumentException
            // that names it, instead of a null stream.
            String[] strs = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            if (!strs.Contains(file))
                throw new ArgumentException(string.Format("找不到系统初始化文件:{0}", file));
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(file))
            {
                //Encoding を指定
                System.IO.StreamReader sr = new System.IO.StreamReader(s, System.Text.Encoding.Default, true);
                // Encoding.Default is the system ANSI code page; a byte order mark in the resource
                // overrides it, since detection is turned on.
                string sql = sr.ReadToEnd();
                // Splits on every occurrence of uppercase GO, not only on separator lines, so
                // script text must not contain those two capitals anywhere else; empty pieces are
                // dropped.
                string[] blocks = sql.Split(new string[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                string text;
                foreach (string ts in blocks)
                {
                    string dd = ts.TrimStart(new char[] { '\r', '\n' });
                    text = dd.TrimEnd(new char[] { '\r', '\n' });                   
                    // Removes -- comments that end in CRLF; a comment on the last line of a block,
                    // whose line break was just trimmed, stays in the text.
                    text = System.Text.RegularExpressions.Regex.Replace(text, "--(?<any>.+?)\r\n", "");
                    if (!(text.StartsWith("/*") && text.EndsWith("*/")))
                    {                        
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            // For ISSYYTPROV3, ISSYYTV3 and ISSZMV10, any block containing the
                            // statement that drops other_amt from t_fm_recpay_master is left out;
                            // every other non-blank block is added in file order.
                            if (!((SetupConfig.AppCodeEnum == ProDuctEnum.ISSYYTPROV3
                                        || SetupConfig.AppCodeEnum == ProDuctEnum.ISSYYTV3
                                        || SetupConfig.AppCodeEnum == ProDuctEnum.ISSZMV10)
                                   && text.ToLower().IndexOf("alter table t_fm_recpay_master drop column other_amt") >= 0))
                            {
                                dic.Add(text);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside a '...' literal, so it's becomes it''s; null
            // stays null.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 以方括号引用SQL标识符
        /// </summary>
        private static string SqlName(string name)
        {
            // Doubles closing brackets and wraps the name, so a]b becomes [a]]b]; a null name
            // gives [].
            return "[" + (name == null ? name : name.Replace("]", "]]")) + "]";
        }

        /// <summary>
        /// 功能：把B/S访问地址写入数据库
        /// </summary>
        bool WriteSiteAddress()
        {
            // Same empty-name and connection checks as DBUpgrade, each ending in a message box and
            // a false result.
            if (SetupConfig.DBName.Trim() == "")
            {
                MessageBox.Show("数据库名为空！");
                return false;
            }
            bgwInstall.ReportProgress(97, "安装进度: 开始更新数据库...");

            SILogger.WriteLog("--开始更新数据库");
            SIDBHelper.Server = SISqlServer.ServerName;
            SIDBHelper.DataBaseName = SetupConfig.DBName.Trim();
            SIDBHelper.UserName = SetupConfig.DBUser;
            SIDBHelper.Password = SetupConfig.DBUsrPwd;
            bgwInstall.ReportProgress(98, "安装进度: 测试数据库连接...");
            if (!SIDBHelper.TestConnect())
            {
                MessageBox.Show(this, "连接数据库失败，请检查连接信息是否正确？", SetupConfig.AppName);
                return false;
            }
            try
            {
                List<string> dic = new List<string>();
                string addr = "http://" + SetupConfig.SiteIP + ":" + SetupConfig.SitePort;
                // Each statement is an upsert keyed by sys_var_id, an update when the row exists
                // and an insert otherwise; the same address goes to web_serverip and
                // web_supp_serverip.
                dic.Add(string.Format(@"IF EXISTS(select * from t_sys_system  where sys_var_id = '{0}')
                                            UPDATE t_sys_system SET sys_var_value = '{1}' WHERE sys_var_id = '{0}'
                                        ELSE
                                            INSERT INTO t_sys_system(sys_var_id, sys_var_value, sys_var_name) VALUES('{0}','{1}','{2}') ", "web_serverip",
                                        SqlText(addr), "B/S访问地址"));
                dic.Add(string.Format(@"IF EXISTS(select * from t_sys_system  where sys_var_id = '{0}')
                                            UPDATE t_sys_system SET sys_var_value = '{1}' WHERE sys_var_id = '{0}'
                                        ELSE
                                            INSERT INTO t_sys_system(sys_var_id, sys_var_value, sys_var_name) VALUES('{0}','{1}','{2}') ", "web_supp_serverip",
                                        SqlText(addr), "B/S访问地址"));

                SIDBHelper.ExecuteSqlTran(dic);
                bgwInstall.ReportProgress(60, "安装进度: 数据库更新成功!");
                SILogger.WriteLog("--数据库更新完成");
                return true;
            }
            catch (Exception ex)
            {
                SILogger.WriteLog(ex.Message);
                throw new Exception(ex.Message);
            }
        }



        /// <summary>
        /// 还原数据库
        /// </summary>
        private void RestoreDatabase()
        {
            // Restores the .bak named after the site from the install folder into DBName, with
            // data and log files moved to DBPath as DBName.mdf and DBName.ldf; a database with
            // that name is dropped first.
            SILogger.WriteLog("--开始恢复数据库");
            bgwInstall.ReportProgress(47, "安装进度: 开始恢复数据库...");
            string dbPath = SetupConfig.DBPath;

            bgwInstall.ReportProgress(47, "安装进度: 获取数据库逻辑名...");
            string[] names = GetLogicalName();

            if (names.Length == 0 || string.IsNullOrEmpty(names[0]) || string.IsNullOrEmpty(names[1]))
            {
                throw new Exception("数据库逻辑名不存在");
            }
            bgwInstall.ReportProgress(48, "安装进度: 逻辑名1" + names[0] + "...");
            bgwInstall.ReportProgress(48, "安装进度: 逻辑名2" + names[1] + "...");

            // REPLACE together with MOVE lets the backup land under the target name and path;
            // names[0] and names[1] are the logical data and log names read from the backup.
            string rsString = "RESTORE DATABASE " + SqlName(SetupConfig.DBName) + " FROM DISK = '" + SqlText(SetupConfig.Location + "\\" + SetupConfig.WebSite + ".bak") + "'  WITH replace, MOVE '" + SqlText(names[0]) + "' TO '" + SqlText(dbPath + "\\" + SetupConfig.DBName + ".mdf") + "', MOVE '" + SqlText(names[1]) + "' TO '" + SqlText(dbPath + "\\" + SetupConfig.DBName + ".ldf") + "' ";
            SILogger.WriteLog(rsString);

            bgwInstall.ReportProgress(49, "安装进度: 正在装入数据库...");
            SIDBHelper.ExecuteSql("USE MASTER IF EXISTS (SELECT NAME FROM SYSDATABASES WHERE NAME='" + SqlText(SetupConfig.DBName) + "') DROP DATABASE " + SqlName(SetupConfig.DBName));
            SIDBHelper.ExecuteSql(rsString);

            bgwInstall.ReportProgress(53, "安装进度: 数据库装入成功...");

            // The server version string is cut at the first dot, so a string starting "9." gives
            // "9". Only major versions 9 and 10 get the sp_dboption settings, and a failure there
            // is only logged.
            string str_version = SISqlServer.GetServerVersion(false);
            str_version = str_version.Substring(0, str_version.IndexOf("."));
            SILogger.WriteLog("db_option " + str_version);

            bgwInstall.ReportProgress(54, "安装进度: 正在设置数据库属性...");
            if (str_version == "9" || str_version == "10")
            {
                try
                {
                    SILogger.WriteLog("exec sp_dboption N'" + SqlText(SetupConfig.DBName) + "', N'trunc. log', N'true'");
                    SIDBHelper.ExecuteSql("exec sp_dboption N'" + SqlText(SetupConfig.DBName) + "', N'trunc. log', N'true'");
                    SILogger.WriteLog("exec sp_dboption N'" + SqlText(SetupConfig.DBName) + "', N'bulkcopy', N'true'");
                    SIDBHelper.ExecuteSql("exec sp_dboption N'" + SqlText(SetupConfig.DBName) + "', N'bulkcopy', N'true'");
                }
                catch (Exception ie)
                {
                    SILogger.WriteLog("db_option error " + ie.Message);
                }
            }
            bgwInstall.ReportProgress(55, "安装进度: 设置数据库属性完成...");

            SILogger.WriteLog("--完成恢复数据库");
        }

        /// <summary>
        /// 得到数据库文件名
        /// </summary>
        /// <returns></returns>
        private string[] GetLogicalName()
        {
            SILogger.WriteLog("--开始得到数据库逻辑名");

            DataTable result = new DataTable();
            // The path is escaped twice because it sits in a literal inside the string given to
            // EXECUTE: it's becomes it''''s, the outer parse leaves it''s, and the inner RESTORE
            // reads it's.
            String sqlstr = string.Format("EXECUTE('restore filelistonly from disk=''{0}''')", SqlText(SqlText(Path.Combine(SetupConfig.Location, SetupConfig.WebSite + ".bak"))));
            SILogger.WriteLog(sqlstr);
            result = SIDBHelper.GetData(sqlstr);
            // FILELISTONLY returns one row per file with a Type column; sorting on it puts the
            // data file (D) before the log (L), so column 0 of the first two rows gives the data
            // and then the log logical name.
            DataRow[] DRArray = result.Select("1=1", "type asc");
            // names always has two entries; with no rows returned both stay null, which
            // RestoreDatabase treats as a failure.
            string[] names = new string[2];
            if (DRArray.Length > 0)
            {
                names[0] = DRArray[0][0].ToString();
                names[1] = DRArray[1][0].ToString();
            }
            SILogger.WriteLog("--完成得到数据库逻辑名");
            return names;
        }

        /// <summary>
        /// 创建默认的数据库登录名
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        public bool CreateDBUserName(string userName, string userPwd)
        {
            SILogger.WriteLog("--开始创建默认的用户名");
            // A login that already exists is left as it is and the method still returns true;
            // otherwise it is created and added to the sysadmin, securityadmin and serveradmin
            // roles, and any failure is rethrown with a fixed message.
            bool result = SIDBHelper.Exists("use master select sid from master.dbo.syslogins where name='" + SqlText(userName) + "'");
            if (!result)
            {
                try
                {
                    SIDBHelper.ExecuteSql("use master exec sp_addlogin '" + SqlText(userName) + "','" + SqlText(userPwd) + "'");
                    SIDBHelper.ExecuteSql("use master exec sp_addsrvrolemember N'" + SqlText(userName) + "',sysadmin");
                    SIDBHelper.ExecuteSql("use master exec sp_addsrvrolemember N'" + SqlText(userName) + "', securityadmin");
                    SIDBHelper.ExecuteSql("use master exec sp_addsrvrolemember N'" + SqlText(userName) + "', serveradmin");
                    SILogger.WriteLog("--完成创建默认的用户名");
                }
                catch (Exception f)
                {
                    SILogger.WriteLog(f.Message);
                    throw new Exception("创建登录名出现异常");
                }
            }
            return true;
        }

        /// <summary>
        /// 保存安装记录到数据库
        /// </summary>
        public void SaveInstallRecord()
        {
            SILogger.WriteLog("--开始保存安装记录到数据库");

            string strSql = string.Empty;

            // Only the database name is set here; server and credentials are whatever earlier
            // calls left in the static SIDBHelper fields, and the TestConnect result is not used.
            SIDBHelper.DataBaseName = SetupConfig.DBName;
            SIDBHelper.TestConnect();
            object devID = SIDBHelper.GetSingle("select count(1) from t_sys_system");
            int iDevID = 0;
            int.TryParse(devID.ToString(), out iDevID);
            bool haspos_enter_new = SIDBHelper.Exists("select 1 from t_sys_system where sys_var_id = 'pos_enter_new'");
            // The pos_enter_new row is inserted once; after that only its value is replaced, each
            // time with the encrypted current time.
            if (!haspos_enter_new)
            {
                strSql = "insert into t_sys_system(sys_var_id,sys_var_name,sys_var_value,is_changed,sys_ver_flag) VALUES('pos_enter_new','10086pos_enter_new','" + LicenseHelper.PbEncrypt(DateTime.Now) + "','否','')";

                SILogger.WriteLog(strSql);
                SIDBHelper.ExecuteSql(strSql);
            }
            else
            {
                strSql = " update t_sys_system set sys_var_value ='"+LicenseHelper.PbEncrypt(DateTime.Now)+"' where sys_var_id = 'pos_enter_new'";
                SILogger.WriteLog(strSql);
                SIDBHelper.ExecuteSql(strSql);
            }
           
            SILogger.WriteLog("--完成保存安装记录到数据库");
        }

        /// <summary>
        /// 创建虚拟目录
        /// </summary>
        /// <param name="virDirName">虚拟目录名</param>
        /// <param name="pathToRoot">绝对路径</param>
        public void CreateVirtualDir(String website, string virDirName, string pathToRoot, string poolFrameworkVer)
        {
            try
            {
                SILogger.WriteLog("--开始创建虚拟目录:" + website + "\r\n" + virDirName + "\r\n" + pathToRoot);

                // Runs only when the physical folder exists; an existing virtual directory of that
                // name is deleted and created again with the default settings read for the path,
                // and errors are only logged.
                if (Directory.Exists(pathToRoot))
                {
                    string realVirDirName = virDirName;
                    System.DirectoryServices.PropertyCollection properties = SIIisHelper.GetDefaultVirtualDirSetting(pathToRoot, realVirDirName);

                    if (SIIisHelper.GetVirtualDir(website, realVirDirName))
                    {
                        SILogger.WriteLog("--存在，重建");
                        SIIisHelper.DeleteVirtualDir(website, realVirDirName);
                        SIIisHelper.CreateNewVirtualDir(website, realVirDirName, pathToRoot, poolFrameworkVer, properties);
                        SILogger.WriteLog("--完成创建虚拟目录IIS6");
                    }
                    else
                    {
                        SILogger.WriteLog("--不存在，新建");
                        SIIisHelper.CreateNewVirtualDir(website, realVirDirName, pathToRoot, poolFrameworkVer, properties);
                        SILogger.WriteLog("--完成创建虚拟目录IIS6");
                    }
                }
            }
            catch (System.Exception ex)
            {
                SILogger.WriteLog(ex.Message);
            }
        }



        /// <summary>
        /// 配置web.config
        /// </summary>
        void WriteWebConfig()
        {
            try
            {
                SILogger.WriteLog("--开始修改数据库连接字符串");
                // A server name ending in ",1443" has that six-character suffix and 5 characters
                // cut from the end, which leaves a trailing comma. Both user ID and password are
                // stored DES-encrypted.
                string webConnStr = string.Format("Persist Security Info=False;Data Source={0};database={1};User ID={2};Password={3};Packet Size=4096;Pooling=true;Max Pool Size=500;Min Pool Size=1", SISqlServer.ServerName.EndsWith(",1443")?SISqlServer.ServerName.Substring(0, SISqlServer.ServerName.Length - 5) : SISqlServer.ServerName, SetupConfig.DBName, LicenseHelper.DESEncrypt(SetupConfig.DBUser), LicenseHelper.DESEncrypt(SetupConfig.DBUsrPwd));
                // Edits the web.config under SetupConfig.Location: the DefaultConnection string,
                // the authentication settings from the port, and appSettings SysKey set to
                // AppCode, then saves once.
                SIXmlHelper configxml = new SIXmlHelper(XmlType.WebConfig, SetupConfig.Location);
                configxml.ModifyWebConfigConnectionString("DefaultConnection", webConnStr);
                configxml.ModifyWebConfigAuthentication(SetupConfig.SitePort.ToString());

                Dictionary<String, String> dict = new Dictionary<string, string>();
                dict.Add("SysKey", SetupConfig.AppCode);
                configxml.ModifyWebConfigAppSettings(dict);
                configxml.Save();

                SILogger.WriteLog("--完成修改数据库连接字符串");
            }
            catch (System.Exception ex)
            {
                SILogger.WriteLog(ex.Message);
                // Rethrowing stops the install, which then rolls back.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 写注册表
        /// </summary>
        private void WriteRegistryKey()
        {
            SILogger.WriteLog("--写入注册表");

            // Values go under RegKey\iLocation, the same path stored as RegisterInfo in the
            // Uninstall entry and deleted by UnInstallProcess.
            string regPath = string.Format("{0}\\{1}", SetupConfig.RegKey, SetupConfig.iLocation.ToString());

            SIRegHelper.SetRegistryKey(regPath, "Directory", SetupConfig.Location);
            SIRegHelper.SetRegistryKey(regPath, "DataBase", SetupConfig.DBName);
            SIRegHelper.SetRegistryKey(regPath, "WebAddress", "http://" + SetupConfig.SiteIP + ":" + SetupConfig.SitePort.ToString());
            SIRegHelper.SetRegistryKey(regPath, "WebSite", SetupConfig.WebSite);
            SIRegHelper.SetRegistryKey(regPath, "ServerName", SISqlServer.ServerName);
            SIRegHelper.SetRegistryKey(regPath, "Version", SetupConfig.Version);
            SIRegHelper.SetRegistryKey(regPath, "AppCode", SetupConfig.AppCode);
            SIRegHelper.SetRegistryKey(regPath, "AppName", SetupConfig.AppName);
            SIRegHelper.SetRegistryKey(regPath, "CustName", SetupConfig.CustName);
            SIRegHelper.SetRegistryKey(regPath, "ProductGuid", SetupConfig.ProductGuid);
            SILogger.WriteLog("--完成写入注册表");

        }
        /// <summary>
        /// 写安装信息
        /// </summary>
        private void WriteInstallRegKey()
        {
            SILogger.WriteLog("写产品GUID注册信息");

            // UnInstallProcess and UnInstallMultiProcess look for this Uninstall entry under the
            // product GUID; UninstallString runs the installed Setup.exe with -u and the GUID.
            string regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + SetupConfig.ProductGuid;
            long hr = 0;
            hr += SIRegHelper.SetRegistryKey(regPath, "DisplayName", SetupConfig.AppName + " " + SetupConfig.ProductName);
            hr += SIRegHelper.SetRegistryKey(regPath, "UninstallString", "\"" + SetupConfig.Location + "\\Install\\Setup.exe\" -u " + SetupConfig.ProductGuid);
            // DisplayVersion comes from this setup assembly's version, not from
            // SetupConfig.Version.
            AppVersion version = AppVersion.TryParse(Assembly.GetExecutingAssembly().GetName().Version.ToString(), true);
            hr += SIRegHelper.SetRegistryKey(regPath, "DisplayVersion", version.ToString());
            hr += SIRegHelper.SetRegistryKey(regPath, "Publisher", "深圳市思迅软件股份有限公司");
            hr += SIRegHelper.SetRegistryKey(regPath, "URLInfoAbout", "http://www.vendor.example/");
            // InstallDate is stored as an eight-digit year, month, day string with no separators.
            hr += SIRegHelper.SetRegistryKey(regPath, "InstallDate", DateTime.Now.Date.ToString("yyyyMMdd"));
            hr += SIRegHelper.SetRegistryKey(regPath, "InstallLocation", SetupConfig.Location);
            hr += SIRegHelper.SetRegistryKey(regPath, "ProductID", SetupConfig.ProductGuid);
            hr += SIRegHelper.SetRegistryKey(regPath, "Brand", SetupConfig.Brand);
            hr += SIRegHelper.SetRegistryKey(regPath, "ProductName", SetupConfig.ProductName);
            hr += SIRegHelper.SetRegistryKey(regPath, "FullName", SetupConfig.AppName + " " + SetupConfig.ProductName);
            hr += SIRegHelper.SetRegistryKey(regPath, "AppCode", SetupConfig.AppCode);
            hr += SIRegHelper.SetRegistryKey(regPath, "DBName", SetupConfig.DBName);
            hr += SIRegHelper.SetRegistryKey(regPath, "RegisterInfo", SetupConfig.RegKey + "\\" + SetupConfig.iLocation.ToString());
            hr += SIRegHelper.SetRegistryKey(regPath, "ServiceApp", SetupConfig.LockSrvAppName);
            hr += SIRegHelper.SetRegistryKey(regPath, "ServiceName", SetupConfig.LockSrvName);
            hr += SIRegHelper.SetRegistryKey(regPath, "ServerName", SISqlServer.ServerName);

            // Seventeen writes precede this check; it passes when their results add up to exactly
            // 17, as they do when each write returns one, and any other total throws and rolls the
            // install back.
            if (hr != 17)
            {
                throw new Exception("写入产品GUID注册信息失败，请查看错误日志");
            }
            SILogger.WriteLog("完成写产品GUID注册信息");
        }
        /// <summary>
        /// 创建所有用户的快捷方式
        /// </summary>
        /// <param name="createDesktopShortcut"></param>
        public static void CreateShortCuts(bool createDesktopShortcut)
        {
            try
            {
                SILogger.WriteLog("--创建快捷键方式");
                String webAddr = String.Empty;
                webAddr = String.Format("http://{0}:{1}", SetupConfig.SiteIP, SetupConfig.SitePort);
                // The desktop link starts Internet Explorer with the site address as its argument;
                // the three listed product codes get an icon from the install folder, and any
                // other product keeps the default icon.
                IWshRuntimeLibrary.WshShellClass shell32 = new IWshRuntimeLibrary.WshShellClass();

                if (createDesktopShortcut)
                {
                    IWshRuntimeLibrary.IWshShortcut shellLink;
                    shellLink = (IWshRuntimeLibrary.IWshShortcut)shell32.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + string.Format("\\{0}.lnk", SetupConfig.AppName + " " + SetupConfig.ProductName));
                    shellLink.TargetPath = "%ProgramFiles%\\Internet Explorer\\IEXPLORE.EXE";
                    shellLink.Arguments = webAddr;
                    shellLink.WorkingDirectory = SetupConfig.Location;
                    if(SetupConfig.AppCodeEnum == ProDuctEnum.ISSYYTPROV3)
                    {
                        shellLink.IconLocation = Path.Combine(SetupConfig.Location, "yytprov3.ico");
                    }else if(SetupConfig.AppCodeEnum == ProDuctEnum.ISSYYTV3)
                    {
                        shellLink.IconLocation = Path.Combine(SetupConfig.Location, "yytprov3.ico");
                    }else if (SetupConfig.AppCodeEnum == ProDuctEnum.ISSZMV10)
                    {
                        shellLink.IconLocation = Path.Combine(SetupConfig.Location, "zmv10.ico");
                    }
                    // WindowStyle 1 opens the browser in a normal window.
                    shellLink.WindowStyle = 1;
                    shellLink.Save();
                }
                SILogger.WriteLog("--完成创建快捷键方式");

            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                // Only COM errors are logged and swallowed here; any other exception reaches the
                // catch in bgwInstall_DoWork.
                SILogger.WriteErrorFile(comEx);
            }
        }


        /// <summary>
        /// Replaces the Favorites shortcut named after CustName with one whose target is the site
        /// address; any error is logged and never stops the install.
        /// </summary>
        public static void AddToFavorites()
        { 
            SILogger.WriteLog("--开始添加收藏夹");
            String url = String.Empty;
            String appName = String.Empty;
            url = String.Format("http://{0}:{1}", SetupConfig.SiteIP, SetupConfig.SitePort);
            appName = SetupConfig.CustName;
            HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            myHttpWebRequest.Method = "GET";
            myHttpWebRequest.Timeout = 10000;
            try
            {
                string favpath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                if (File.Exists(favpath + "\\" + appName + ".lnk"))
                {
                    File.Delete(favpath + "\\" + appName + ".lnk");
                }

                string favpath1 = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);

                IWshRuntimeLibrary.WshShell WshShell = new IWshRuntimeLibrary.WshShellClass();
                IWshRuntimeLibrary.IWshShortcut MyShortcut = null;

                try
                {
                    MyShortcut = WshShell.CreateShortcut(favpath1 + "/" + appName + ".lnk") as IWshRuntimeLibrary.IWshShortcut;
                    MyShortcut.TargetPath = url;
                    MyShortcut.Save();
                }
                catch (Exception ex)
                {
                    SILogger.WriteLog(ex.Message);
                }
                SILogger.WriteLog("--完成添加收藏夹");
            }
            catch (System.Exception ex)
            {
                SILogger.WriteLog(ex.Message);
            }
        }
        #endregion

        #region 回滚

        #region 卸载
        /// <summary>
        /// Serves both uninstall and rollback. With entries in UnProductList each product is
        /// removed in turn, with index 1 to Count; otherwise the single product described by
        /// SetupConfig is removed. The bar is set to 100 straight from this worker thread, which
        /// the disabled cross-thread check allows.
        /// </summary>
        private void bgwRollback_DoWork(object sender, DoWorkEventArgs e)
        {
            if (SetupConfig.UnProductList.Count > 0)
            {
                // 安装了多个，循环卸载
                int progress = 0;
                progressBar1.Value = 100;
                foreach (var param in SetupConfig.UnProductList)
                {
                    progress += 1;
                    this.UnInstallMultiProcess(param, SetupConfig.UnProductList.Count, progress);
                }
                // A closing report of 0 empties the bar once every listed product is done.
                bgwRollback.ReportProgress(0, "卸载进度: 卸载完成！");
                SILogger.WriteLog("卸载结束！");
            }
            else
            {
                this.UnInstallProcess();
            }

        }

        /// <summary>
        /// Maps one product's local countdown, 100 to 0, onto its slice of a falling overall bar.
        /// With max 2, product 1 falls from 100 at local 100 to 55 at local 10, and product 2 from
        /// 50 to 5. Convert.ToInt32 rounds halves to even.
        /// </summary>
        private int GetProgress(decimal progress, decimal maxCount, int index)
        {
            decimal num = 100 / maxCount * (maxCount - (index - 1) - (1 - progress / 100m));
            return Convert.ToInt32(num);
        }

        /// <summary>
        /// Removes one listed product: saves its upfile folder, removes its IIS entry, deletes its
        /// files and its Uninstall key, then its desktop shortcut. Errors in the file and registry
        /// step are logged and later steps still run; any other error ends this product only and
        /// the loop goes on.
        /// </summary>
        private void UnInstallMultiProcess(UnProductModel model, int maxCount, int index)
        {
            try
            {
                bgwRollback.ReportProgress(GetProgress(100, maxCount, index), "========================================================================");
                bgwRollback.ReportProgress(GetProgress(100, maxCount, index), string.Format("开始卸载：[{0}]...", model.Name));
                SILogger.WriteLog("删除虚拟目录");

                string virtualname = model.WebSite;

                // These two reports use fixed 95 and 90 rather than GetProgress; the text still
                // changes, but the bar drops only when it stands above them.
                bgwRollback.ReportProgress(95, "卸载进度: 开始备份upfile文件夹...");
                BackUpfile(model.Location);
                bgwRollback.ReportProgress(90, "卸载进度: 备份upfile文件夹完成...");

                // On Windows NT 5.1 (XP), IIS has a single default site, so there only the virtual
                // directory under 默认网站 is removed; on other systems the whole site named after the
                // product is deleted.
                if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT
                    && Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1)
                {
                    bgwRollback.ReportProgress(GetProgress(80, maxCount, index), "卸载进度: 开始删除虚拟目录...");
                    if (SIIisHelper.IsWebsiteExist("默认网站"))
                    {
                        SIIisHelper.DeleteVirtualDir("默认网站", virtualname);
                    }
                    bgwRollback.ReportProgress(GetProgress(60, maxCount, index), "卸载进度: 删除虚拟目录完成...");
                }
                else
                {
                    bgwRollback.ReportProgress(GetProgress(80, maxCount, index), "卸载进度: 开始删除虚拟目录...");
                    if (SIIisHelper.IsWebsiteExist(virtualname))
                    {
                        SIIisHelper.DelWebSite(virtualname);
                    }
                    bgwRollback.ReportProgress(GetProgress(60, maxCount, index), "卸载进度: 删除虚拟目录完成...");
                }

                SILogger.WriteLog("虚拟删除完成！");
                SILogger.WriteLog("开始删除产品安装信息！");
                bgwRollback.ReportProgress(GetProgress(40, maxCount, index), "卸载进度: 开始删除产品安装信息...");
                try
                {
                    string uninstallKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
                    if (SIRegHelper.IsRegKeyExists(uninstallKey + model.Guid, "ProductID"))
                    {
                        // Files are deleted only for a path longer than five characters, so a
                        // short root such as C:\ is never passed to DeleteWebFile.
                        if (!String.IsNullOrWhiteSpace(model.Location))
                        {
                            if (model.Location.Length > 5)
                            {
                                DeleteWebFile(model.Location);
                            }
                        }
                        // The Uninstall key is removed only when it has a ProductID value; this
                        // product's RegKey branch is not touched here.
                        SIRegHelper.DelRegistryTree(uninstallKey, model.Guid);
                    }
                }
                catch (Exception exa)
                {
                    SILogger.WriteLog("卸载异常！" + exa.Message);
                }

                bgwRollback.ReportProgress(GetProgress(20, maxCount, index), "卸载进度: 删除快捷方式...");
                RemoveShortcut(model.ProductName);
                bgwRollback.ReportProgress(GetProgress(10, maxCount, index), string.Format("卸载：[{0}] 成功...", model.Name));
            }
            catch (Exception exc)
            {
                SILogger.WriteLog("卸载异常！" + exc.Message);
            }
        }

        /// <summary>
        /// Removes the product described by SetupConfig, reporting a countdown from 95 to 0. It
        /// also serves as the rollback after a failed install and relies on the Uninstall entry the
        /// install writes early.
        /// </summary>
        private void UnInstallProcess()
        {
            try
            {
                LicenseHelper license = new LicenseHelper();

                // A bar near 0 is reset to 100 so the falling reports show;
                // bgwRollback_ProgressChanged only ever lowers the value.
                if (progressBar1.Value < 5)
                {
                    progressBar1.Value = 100;
                }
                SILogger.WriteLog("开始删除虚拟目录");

                string dbname = string.Empty;
                // On XP the virtual directory removed is named DBName for multi-database setups
                // and the site name otherwise.
                if (SetupConfig.IsMultiDB)
                {
                    dbname = SetupConfig.DBName;
                }
                else
                {
                    dbname = SetupConfig.WebSite;
                }

                bgwRollback.ReportProgress(95, "卸载进度: 开始备份upfile文件夹...");
                BackUpfile(SetupConfig.Location);
                bgwRollback.ReportProgress(90, "卸载进度: 备份upfile文件夹完成...");

                if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT
                    && Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1)
                {
                    bgwRollback.ReportProgress(80, "卸载进度: 开始删除虚拟目录...");
                    if (SIIisHelper.IsWebsiteExist("默认网站"))
                    {
                        SIIisHelper.DeleteVirtualDir("默认网站", dbname);
                    }
                    bgwRollback.ReportProgress(60, "卸载进度: 删除虚拟目录完成...");
                }
                else
                {
                    bgwRollback.ReportProgress(80, "卸载进度: 开始删除虚拟目录...");

                    if (SIIisHelper.IsWebsiteExist(SetupConfig.WebSite))
                    {
                        SIIisHelper.DelWebSite(SetupConfig.WebSite);
                    }
                    bgwRollback.ReportProgress(60, "卸载进度: 删除虚拟目录完成...");

                }

                SILogger.WriteLog("虚拟删除完成！");
                SILogger.WriteLog("开始删除产品安装信息！");
                bgwRollback.ReportProgress(40, "卸载进度: 开始删除产品安装信息...");
                try
                {
                    string uninstallKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
                    if (SIRegHelper.IsRegKeyExists(uninstallKey + SetupConfig.ProductGuid, "ProductID"))
                    {
                        // The folder to delete is read from the registry InstallLocation; with no
                        // value the default "" is used, DeleteWebFile finds no such directory, and
                        // nothing is deleted.
                        string location = SIRegHelper.GetRegistryKey(uninstallKey + SetupConfig.ProductGuid, "InstallLocation", "");
                        DeleteWebFile(location);
                        SIRegHelper.DelRegistryTree(uninstallKey, SetupConfig.ProductGuid);
                    }
                    // The RegKey\iLocation branch written by WriteRegistryKey is deleted even when
                    // no Uninstall entry exists.
                    SIRegHelper.DelRegistryTree(SetupConfig.RegKey, SetupConfig.iLocation.ToString());
                }
                catch (Exception exa)
                {
                    SILogger.WriteLog("卸载异常！" + exa.Message);
                }

                bgwRollback.ReportProgress(20, "卸载进度:删除快捷方式...");
                RemoveShortcut();
                bgwRollback.ReportProgress(10, "卸载进度: 删除快捷方式完成...");

                bgwRollback.ReportProgress(0, "卸载进度: 卸载完成！...");

                SILogger.WriteLog("卸载结束！");
            }
            catch (Exception exc)
            {
                SILogger.WriteLog("卸载异常！" + exc.Message);
            }
        }



        /// <summary>
        /// The button text tells the two cases apart: "正在回滚", set by a -1 install report, means
        /// this was a rollback and Finish becomes a plain close; any other text means an uninstall.
        /// _meetErr is cleared either way.
        /// </summary>
        private void bgwRollback_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _meetErr = false;
            if (btnFinish.Text != "正在回滚")
            {
                btnFinish.Text = "卸载完成";
            }
            else
            {
                btnFinish.Text = "关闭";
            }
            btnFinish.Enabled = true;
        }

        /// <summary>
        /// 删除安装时创建的快捷方式，桌面，所有用户，Internet入口
        /// </summary>
        public void RemoveShortcut()
        {
            try
            {
                // Deletes three desktop links: the one named AppName plus ProductName, and two
                // with fixed names; then the Start-menu links under the product folder, which
                // gains a CustName level for multi-database installs.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + string.Format("\\{0}.lnk", SetupConfig.AppName + " " + SetupConfig.ProductName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + string.Format("\\{0}.lnk", "思迅短信发送系统");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                string appName = string.Empty;
                if (SetupConfig.IsMultiDB)
                {
                    appName = SetupConfig.CustName;
                }
                else
                {
                    appName = SetupConfig.AppName;
                }
                path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + string.Format("\\{0}{1}.lnk", appName, "许可证服务管理器");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                string desPath = string.Empty;
                if (SetupConfig.IsMultiDB)
                {
                    desPath = string.Format("\\思迅软件\\{0}\\{1}\\", SetupConfig.ProductName, SetupConfig.CustName);
                }
                else
                {
                    desPath = string.Format("\\思迅软件\\{0}\\", SetupConfig.ProductName);
                }
                path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + desPath + string.Format("{0}.lnk", SetupConfig.ProductName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + desPath + string.Format("{0}.lnk", "许可证服务管理器");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + desPath + string.Format("{0}.lnk", "思迅短信发送系统");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + desPath + string.Format("{0}.lnk", SetupConfig.vabname);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                // Folders are removed innermost first, customer then product then the top folder,
                // and each only when empty, so links left by other installs keep their folders.
                if (SetupConfig.IsMultiDB)
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Programs)
                        + string.Format("\\思迅软件\\{0}\\{1}", SetupConfig.ProductName, SetupConfig.CustName);
                    if (Directory.Exists(path))
                    {
                        if (Directory.GetFileSystemEntries(path).Length == 0)
                        {
                            Directory.Delete(path);
                        }
                    }
                }

                path = Environment.GetFolderPath(Environment.SpecialFolder.Programs)
                    + "\\思迅软件\\" + SetupConfig.ProductName;
                if (Directory.Exists(path))
                {
                    if (Directory.GetFileSystemEntries(path).Length == 0)
                    {
                        Directory.Delete(path);
                    }
                }

                path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\思迅软件";
                if (Directory.Exists(path))
                {
                    if (Directory.GetFileSystemEntries(path).Length == 0)
                    {
                        Directory.Delete(path);
                    }
                }

            }
            catch (Exception exc)
            {
                SILogger.WriteLog(exc.Message);
            }

        }

        /// <summary>
        /// 删除安装时创建的桌面快捷方式
        /// </summary>
        public void RemoveShortcut(string productName)
        {
            try
            {
                // Only the desktop link named after the product is removed; Start-menu entries
                // stay.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + string.Format("\\{0}.lnk", productName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception exc)
            {
                SILogger.WriteLog(exc.Message);
            }

        }


        /// <summary>
        /// 功能：清除数据库中的B/S访问地址
        /// </summary>
        bool RemoveSiteAddress()
        {
            // Reverses WriteSiteAddress by deleting both address rows, with the same checks and
            // static connection setup.
            if (String.IsNullOrWhiteSpace(SetupConfig.DBName))
            {
                MessageBox.Show("数据库名为空！");
                return false;
            }
            bgwRollback.ReportProgress(9, "卸载进度: 开始清理数据库...");

            SILogger.WriteLog("开始清理数据库");
            SIDBHelper.Server = SISqlServer.ServerName;
            SIDBHelper.DataBaseName = SetupConfig.DBName.Trim();
            SIDBHelper.UserName = SetupConfig.DBUser;
            SIDBHelper.Password = SetupConfig.DBUsrPwd;
            bgwRollback.ReportProgress(8, "卸载进度: 测试数据库连接...");
            if (!SIDBHelper.TestConnect())
            {
                MessageBox.Show(this, "连接数据库失败，请检查连接信息是否正确？", SetupConfig.AppName);
                return false;
            }
            try
            {
                List<string> dic = new List<string>();

                dic.Add("delete from t_sys_system WHERE sys_var_id = 'web_serverip' or sys_var_id = 'web_supp_serverip'");

                SIDBHelper.ExecuteSqlTran(dic);
                bgwRollback.ReportProgress(5, "安装进度: 数据库清理成功!...");
                SILogger.WriteLog("数据库清理完成");
                return true;
            }
            catch (Exception ex)
            {
                SILogger.WriteLog(ex.Message);
                throw new Exception(ex.Message);
            }
        }



        private void DeleteWebFile(String webPath)
        {
            bgwRollback.ReportProgress(45, "卸载进度: 开始删除文件...");
            SILogger.WriteLog(String.Format("开始删除文件夹{0} ！", webPath));
            if (Directory.Exists(webPath))
            {
                // SIFunc.DeleteDirectory returns a text listing what it could not delete; a
                // non-empty text is logged and shown, and the uninstall goes on. A missing folder
                // is skipped but still reported as done.
                String s = SIFunc.DeleteDirectory(webPath + "\\", true);
                if (!String.IsNullOrEmpty(s.Trim()))
                {

                    SILogger.WriteLog("以下文件没有删除：\r\n" + s);
                    bgwRollback.ReportProgress(35, "卸载进度: 以下文件没有删除：\r\n" + s);
                }
            }
            SILogger.WriteLog(String.Format("删除文件{0} 完成！", webPath));
            bgwRollback.ReportProgress(35, "卸载进度: 完成文件删除...");

        }

        /// <summary>
        /// Each report becomes a top line in txtInfo, with the number appended when DebugLog is on.
        /// The bar only moves down: a value above the current one is ignored, so the uninstall
        /// shows as a countdown to 0.
        /// </summary>
        private void bgwRollback_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            lblInfo.Text = e.UserState.ToString();

            string info = e.UserState.ToString();


            if ((SetupConfig.DebugLog))
            {
                info = String.Format("{0}{1}", e.UserState.ToString(), e.ProgressPercentage);
            }
            WriteInfo(info);

            progressBar1.Maximum = 100;
            if (e.ProgressPercentage < progressBar1.Value)
            {
                progressBar1.Value = e.ProgressPercentage;
            }
        }

        #endregion

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.TextBox txtInfo;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// Both workers report progress; neither sets WorkerSupportsCancellation, so neither can be
        /// cancelled.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgwInstall;
        private System.ComponentModel.BackgroundWorker bgwRollback;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panel with the log box, the hidden label, the bar and the Finish button,
        /// which starts disabled, and wires each worker's DoWork, ProgressChanged and
        /// RunWorkerCompleted handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnFinish = new System.Windows.Forms.Button();
            this.txtInfo = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.bgwInstall = new System.ComponentModel.BackgroundWorker();
            this.bgwRollback = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.picCloser)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Controls.Add(this.btnFinish);
            this.panel1.Controls.Add(this.txtInfo);
            this.panel1.Controls.Add(this.lblInfo);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Location = new System.Drawing.Point(0, 115);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(744, 350);
            this.panel1.TabIndex = 2;
            // 
            // btnFinish
            // 
            this.btnFinish.BackColor = System.Drawing.Color.White;
            this.btnFinish.Enabled = false;
            this.btnFinish.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFinish.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnFinish.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.btnFinish.Location = new System.Drawing.Point(577, 288);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(143, 38);
            this.btnFinish.TabIndex = 8;
            this.btnFinish.Text = "安装完成";
            this.btnFinish.UseVisualStyleBackColor = false;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // txtInfo
            // 
            this.txtInfo.BackColor = System.Drawing.Color.DarkGray;
            this.txtInfo.ForeColor = System.Drawing.Color.White;
            this.txtInfo.Location = new System.Drawing.Point(21, 9);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.ReadOnly = true;
            this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtInfo.Size = new System.Drawing.Size(700, 253);
            this.txtInfo.TabIndex = 9;
            this.txtInfo.Text = "\r\n";
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblInfo.ForeColor = System.Drawing.Color.Black;
            this.lblInfo.Location = new System.Drawing.Point(20, 286);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(119, 12);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "正在加载相关文件...";
            this.lblInfo.Visible = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(21, 269);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(700, 12);
            this.progressBar1.TabIndex = 0;
            // 
            // bgwInstall
            // 
            this.bgwInstall.WorkerReportsProgress = true;
            this.bgwInstall.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwInstall_DoWork);
            this.bgwInstall.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwInstall_ProgressChanged);
            this.bgwInstall.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwInstall_RunWorkerCompleted);
            // 
            // bgwRollback
            // 
            this.bgwRollback.WorkerReportsProgress = true;
            this.bgwRollback.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwRollback_DoWork);
            this.bgwRollback.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwRollback_ProgressChanged);
            this.bgwRollback.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwRollback_RunWorkerCompleted);
            // 
            // FrmInstall
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(744, 461);
            this.Controls.Add(this.panel1);
            this.Name = "FrmInstall";
            this.Text = "FrmInstall";
            this.Load += new System.EventHandler(this.FrmInstall_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.picCloser)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
