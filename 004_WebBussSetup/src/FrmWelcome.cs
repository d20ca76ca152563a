using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebBussSetup
{
    /// <summary>
    /// 安装程序首页：安装新客户，或升级/卸载已安装的客户
    /// </summary>
    public class FrmWelcome : FrmBase
    {
        private Label lblInfo;
        private Button btnInstall;
        private Button btnUpgrade;

        public FrmWelcome()
        {
            lblInfo = NewLabel("lblInfo", "欢迎使用 " + SetupConfig.AppName + " " + SetupConfig.ProductName + " " + SetupConfig.Version + "\r\n\r\n请选择要进行的操作：", 40, 160, FontStyle.Regular);
            btnInstall = NewButton("btnInstall", "安装", 200, 300, 150, btnInstall_Click);
            btnUpgrade = NewButton("btnUpgrade", "升级/卸载", 400, 300, 150, btnUpgrade_Click);
            Controls.Add(lblInfo);
            Controls.Add(btnInstall);
            Controls.Add(btnUpgrade);
            Name = "FrmWelcome";
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            // The welcome page is hidden, not closed, and passed to FrmLocation as its first
            // argument.
            Hide();
            // "0" starts installing a new customer. The other button passes "1" for upgrade or
            // uninstall.
            new FrmLocation(this, "0").Show();
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            Hide();
            new FrmLocation(this, "1").Show();
        }
    }
}
