using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebBussSetup
{
    /// <summary>
    /// 数据库设置：服务器、数据库、登录名与密码，是否升级数据库；确认连接后开始安装
    /// </summary>
    public class FrmDB : FrmBase
    {
        private FrmBase _frmStart;
        private FrmLocation _frmL;
        private Label lblTip;
        private TextBox txtServer;
        private TextBox txtDBName;
        private TextBox txtDBUser;
        private TextBox txtDBUsrPwd;
        private CheckBox chkInstallDB;
        private Button btnInstall;
        private Button btnReturn;

        public FrmDB(FrmBase frmStart, FrmLocation frmL)
        {
            _frmStart = frmStart;
            _frmL = frmL;
            lblTip = NewLabel("lblTip", "数据库设置：", 24, 125, FontStyle.Bold);
            txtServer = NewField(this, "txtServer", "服务器：", 170, SISqlServer.ServerName);
            txtDBName = NewField(this, "txtDBName", "数据库名称：", 210, SetupConfig.DBName);
            // The login name defaults to "sa" when none has been configured yet.
            txtDBUser = NewField(this, "txtDBUser", "登录名：", 250, SetupConfig.DBUser == "" ? "sa" : SetupConfig.DBUser);
            txtDBUsrPwd = NewField(this, "txtDBUsrPwd", "密码：", 290, "");
            txtDBUsrPwd.UseSystemPasswordChar = true;
            chkInstallDB = new CheckBox();
            chkInstallDB.AutoSize = true;
            chkInstallDB.Checked = true;
            chkInstallDB.Font = new Font("微软雅黑", 10.5F);
            chkInstallDB.Location = new Point(180, 330);
            chkInstallDB.Name = "chkInstallDB";
            chkInstallDB.Text = "升级数据库";
            btnInstall = NewButton("btnInstall", "安装", 468, 416, 90, btnInstall_Click);
            btnReturn = NewButton("btnReturn", "上一步", 615, 416, 90, btnReturn_Click);
            Controls.Add(lblTip);
            Controls.Add(chkInstallDB);
            Controls.Add(btnInstall);
            Controls.Add(btnReturn);
            Name = "FrmDB";
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            // Login name and password may be empty. Only the server and database name are
            // required.
            if (txtServer.Text.Trim() == "" || txtDBName.Text.Trim() == "")
            {
                MessageBox.Show("服务器和数据库名称不能为空！", Text);
                return;
            }
            // The values are stored before the connection test, so they stay in SetupConfig even
            // when the test fails.
            SISqlServer.ServerName = txtServer.Text.Trim();
            SetupConfig.DBName = txtDBName.Text.Trim();
            SetupConfig.DBUser = txtDBUser.Text.Trim();
            // The password is not trimmed, so leading or trailing spaces stay part of it.
            SetupConfig.DBUsrPwd = txtDBUsrPwd.Text;
            SetupConfig.IsInstallDB = chkInstallDB.Checked;

            SIDBHelper.Server = SISqlServer.ServerName;
            SIDBHelper.DataBaseName = SetupConfig.DBName;
            SIDBHelper.UserName = SetupConfig.DBUser;
            SIDBHelper.Password = SetupConfig.DBUsrPwd;
            // Nothing is installed unless a connection with these exact settings succeeds.
            if (!SIDBHelper.TestConnect())
            {
                MessageBox.Show("连接数据库失败，请检查连接信息是否正确？", Text);
                return;
            }

            // The last argument is false here, while the uninstall page builds FrmInstall with
            // true. This page and both earlier pages are passed along.
            FrmInstall frm = new FrmInstall(this, _frmStart, _frmL, false);
            frm.ShowDialog(this);
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
