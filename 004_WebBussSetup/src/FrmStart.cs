using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WebBussSetup
{
    /// <summary>
    /// 网站设置：安装目录、网站名称、IP 与端口（高级设置），桌面快捷方式；下一步是数据库设置
    /// </summary>
    public class FrmStart : FrmBase
    {
        private FrmLocation _frmL;
        private Label lblTip;
        private GroupBox grpAdvanced;
        private TextBox txtLocation;
        private TextBox txtWebSite;
        private TextBox txtSiteIP;
        private TextBox txtSitePort;
        private CheckBox chkDesktopLink;
        private Button btnNext;
        private Button btnReturn;

        public FrmStart(FrmLocation owner)
        {
            _frmL = owner;
            // 新客户：目录、网站名按所选位置与客户给出，不沿用位置页自动选中的已安装客户
            string baseDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // If Program Files cannot be resolved, the install goes under the user's Personal
            // folder instead.
            if (baseDir == "")
            {
                baseDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            // The site name is the WebSite app setting, or "WebBuss" when that setting is missing,
            // plus "_" and the customer's pinyin initials. For example, initials "ABC" give
            // WebBuss_ABC.
            string webSite = (ConfigurationManager.AppSettings.Get("WebSite") ?? "WebBuss") + "_" + SetupConfig.CustPYM;
            int port = 8080;
            string used;
            // The offered port is the first one from 8080 upward for which CheckPort returns
            // false. There is no upper limit on the search.
            while (SIIisHelper.CheckPort(port, out used))
            {
                port++;
            }

            lblTip = NewLabel("lblTip", "客户[" + SetupConfig.CustName + "]，位置" + SetupConfig.iLocation + "：", 24, 125, FontStyle.Bold);
            grpAdvanced = new GroupBox();
            grpAdvanced.Font = new Font("微软雅黑", 10.5F);
            grpAdvanced.Location = new Point(24, 165);
            grpAdvanced.Size = new Size(696, 235);
            grpAdvanced.Text = "高级设置";
            // The default install directory is baseDir\AppName\SubDir.
            txtLocation = NewField(grpAdvanced, "txtLocation", "安装目录：", 30, Path.Combine(baseDir, SetupConfig.AppName, SetupConfig.SubDir));
            txtWebSite = NewField(grpAdvanced, "txtWebSite", "网站名称：", 70, webSite);
            txtSiteIP = NewField(grpAdvanced, "txtSiteIP", "IP地址：", 110, "127.0.0.1");
            txtSitePort = NewField(grpAdvanced, "txtSitePort", "端口：", 150, port.ToString());
            chkDesktopLink = new CheckBox();
            chkDesktopLink.AutoSize = true;
            chkDesktopLink.Checked = true;
            chkDesktopLink.Location = new Point(180, 192);
            chkDesktopLink.Name = "chkDesktopLink";
            chkDesktopLink.Text = "创建桌面快捷方式";
            grpAdvanced.Controls.Add(chkDesktopLink);
            btnNext = NewButton("btnNext", "下一步", 468, 416, 90, btnNext_Click);
            btnReturn = NewButton("btnReturn", "返回", 615, 416, 90, btnReturn_Click);
            Controls.Add(lblTip);
            Controls.Add(grpAdvanced);
            Controls.Add(btnNext);
            Controls.Add(btnReturn);
            Name = "FrmStart";
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            int port;
            // Names made only of blanks count as empty. The port is checked separately below.
            if (txtLocation.Text.Trim() == "" || txtWebSite.Text.Trim() == "" || txtSiteIP.Text.Trim() == "")
            {
                MessageBox.Show("安装目录、网站名称和IP地址不能为空！", Text);
                return;
            }
            // The port must be a whole number from 1 to 65535.
            if (!int.TryParse(txtSitePort.Text.Trim(), out port) || port < 1 || port > 65535)
            {
                MessageBox.Show("端口应为1到65535之间的数字！", Text);
                return;
            }
            // An existing site with the same name is refused rather than overwritten.
            if (SIIisHelper.IsWebsiteExist(txtWebSite.Text.Trim()))
            {
                MessageBox.Show("网站[" + txtWebSite.Text.Trim() + "]已存在，请改用其它网站名称！", Text);
                return;
            }
            SetupConfig.Location = txtLocation.Text.Trim();
            SetupConfig.WebSite = txtWebSite.Text.Trim();
            SetupConfig.SiteIP = txtSiteIP.Text.Trim();
            SetupConfig.SitePort = port;
            SetupConfig.IsDesktopLink = chkDesktopLink.Checked;
            // 产品是本安装包的 AppCode（位置页可能已把 AppCodeEnum 设成所选已安装客户的产品）
            ProDuctEnum code;
            // If AppCode does not parse as a ProDuctEnum, AppCodeEnum keeps its previous value.
            if (Enum.TryParse(SetupConfig.AppCode, out code))
            {
                SetupConfig.AppCodeEnum = code;
            }

            FrmDB frmDB = new FrmDB(this, _frmL);
            frmDB.ShowDialog(this);
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            Close();
            // The location page is shown again, because this page is not modal over it.
            _frmL.Show();
        }
    }
}
