using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebBussSetup
{
    /// <summary>
    /// 由卸载项（Setup -s guid）打开：确认后卸载这一个客户
    /// </summary>
    public class FrmWelcomeU : FrmBase
    {
        private Label lblInfo;
        private Button btnUninstall;
        private Button btnCancel;

        public FrmWelcomeU()
        {
            // 卸载项的 RegisterInfo 是该客户的位置键 RegKey\位置号：拆回 RegKey 与位置号，并读出网站名和客户名
            string slotKey = SetupConfig.RegKey;
            // For example, RegKey\3 splits into RegKey and slot 3. A key without a numeric last
            // segment is left unchanged and nothing is read.
            int i = slotKey.LastIndexOf('\\');
            int slot;
            if (i > 0 && int.TryParse(slotKey.Substring(i + 1), out slot))
            {
                SetupConfig.RegKey = slotKey.Substring(0, i);
                SetupConfig.iLocation = slot;
                // An empty site name is used when the value is missing. CustName keeps its
                // previous value in that case.
                SetupConfig.WebSite = SIRegHelper.GetRegistryKey(slotKey, "WebSite", "");
                SetupConfig.CustName = SIRegHelper.GetRegistryKey(slotKey, "CustName", SetupConfig.CustName);
            }

            lblInfo = NewLabel("lblInfo", "确定卸载[" + SetupConfig.CustName + "]的" + SetupConfig.ProductName + "吗？\r\n\r\n目录：" + SetupConfig.Location, 40, 160, FontStyle.Regular);
            btnUninstall = NewButton("btnUninstall", "卸载", 468, 416, 90, btnUninstall_Click);
            btnCancel = NewButton("btnCancel", "取消", 615, 416, 90, btnCancel_Click);
            Controls.Add(lblInfo);
            Controls.Add(btnUninstall);
            Controls.Add(btnCancel);
            Name = "FrmWelcomeU";
        }

        private void btnUninstall_Click(object sender, EventArgs e)
        {
            // The uninstall runs modally, and this page closes afterwards whatever the result.
            FrmInstall frm = new FrmInstall(this, true);
            frm.ShowDialog();
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
