/*
 * Lets the user pick one of ten installation slots: a free one for a new install, or an occupied
 * one for upgrade or uninstall. InitInstallCust reads each slot's registry subkey under
 * SetupConfig.RegKey, fills _installedCustList and relabels the matching lc button with Tag "1"
 * (taken) or "0" (free). SetLocationStatus then enables only the buttons whose Tag equals the
 * operation mode. Clicking a slot writes the selection into the shared static SetupConfig, and
 * SetupConfig.ProductGuid doubles as the flag that the upgrade and uninstall handlers check for a
 * selection. On load, and after the install and uninstall dialogs return, both refresh methods run
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WebBussSetup
{
    public partial class FrmLocation : FrmBase
    {
        /// <summary>
        /// Form shown again when Return is clicked; it stays null with the parameterless
        /// constructor, so Return then does nothing.
        /// </summary>
        private FrmBase _frm = null;
        /// <summary>
        /// Compared as a string with each slot button's Tag, so the values must stay "0" and "1" to
        /// match the tags InitInstallCust assigns.
        /// </summary>
        string _operType = "0";//0，安装，1：升级及卸载
        /// <summary>
        /// Rebuilt from the registry on every InitInstallCust call; lcButton_Clicked looks up
        /// occupied slots here by iLocation.
        /// </summary>
        public List<CustInfo> _installedCustList = new List<CustInfo>();
        public FrmLocation()
        {
            InitializeComponent();
        }

        public FrmLocation(FrmBase frm,string operType)
        {
            InitializeComponent();
            _operType = operType;
            _frm = frm;
            // Clears any earlier selection, so upgrade and uninstall refuse to run until a slot is
            // chosen.
            SetupConfig.ProductGuid = "";
            if (_operType == "1")
            {
                lbTip.Text = "请选择对应的客户进行升级或卸载：";
            }
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            if (_frm != null)
            {
                this.Close();
                _frm.Show();
            }
        }
        /// <summary>
        /// A free slot (Tag "0") starts a new install, while a taken slot loads that customer's
        /// stored details into SetupConfig. InitInstallCust also calls this directly, with null
        /// EventArgs, to auto-select the first taken slot.
        /// </summary>
        private void lcButton_Clicked(object sender, EventArgs e)
        {
            //选择位置后，自动进入“客户名称”输入界面
            Button bt = sender as Button;

            // The slot number comes from the button name after the two-letter prefix, e.g. "lc10"
            // gives 10, so every slot button must follow that naming.
            int iLocation = Convert.ToInt16(bt.Name.Substring(2));

            // Reset before branching, so a cancelled name dialog leaves no selection behind.
            SetupConfig.ProductGuid = "";
            SetupConfig.CustPYM = "";
            if (bt != null && bt.Tag.ToString() == "0")
            {
                this.lbinfo.Text = "此位置可安装";
                // For example, slot 3 installs into the subdirectory WebLC3.
                SetupConfig.SubDir = "WebLC" + iLocation.ToString();
                SetupConfig.iLocation = iLocation;
                FrmCustName frmCustName = new FrmCustName(this);
                frmCustName.ShowDialog();
                // An empty name from the dialog abandons the install without changing anything
                // else.
                if (frmCustName.CustName.Length > 0)
                {
                    SetupConfig.CustName = frmCustName.CustName;
                    StringBuilder sb = new StringBuilder(60);
                    sb.Append(SetupConfig.CustName);
                    // The helper rewrites the builder's contents in place; the result is
                    // upper-cased and trimmed to form the customer code.
                    SIPinYinHelper.getpy(sb, 3);
                    SetupConfig.CustPYM = sb.ToString().ToUpper().Trim();
                    // If no code could be produced, the slot number is used instead, e.g. "3".
                    if (string.IsNullOrWhiteSpace(SetupConfig.CustPYM))
                    {
                        SetupConfig.CustPYM = SetupConfig.iLocation.ToString();
                    }

                    // A fresh GUID identifies this new install and also marks a selection as made.
                    SetupConfig.ProductGuid = Guid.NewGuid().ToString();

                    FrmStart start = new FrmStart(this);
                    start.StartPosition = FormStartPosition.CenterScreen;
                    // The form stays hidden while the start dialog is modal; afterwards the slots
                    // are reloaded from the registry to reflect whatever the install wrote.
                    this.Hide();
                    start.ShowDialog();
                    InitInstallCust();
                    SetLocationStatus();
                }
            }
            else
            {
                // The button text holds the customer name that InitInstallCust put there.
                string CustName = bt.Text;
                foreach (CustInfo ci in _installedCustList)
                {
                    if (ci.iLocation == iLocation)
                    {
                        string info = "网址：" + ci.WebAddress + "，产品：" + ci.AppName + "，数据库名称：" + ci.DBName;
                        this.lbinfo.Text = info;
                        SetupConfig.ProductGuid = ci.ProductGuid;
                        SetupConfig.CustName = CustName;
                        SetupConfig.WebSite = ci.WebSite;
                        SetupConfig.WebAddress = ci.WebAddress;
                        SetupConfig.iLocation = iLocation;
                        SetupConfig.Location = ci.Location;
                        // Only these three AppCode values are mapped; any other value leaves
                        // AppCodeEnum as it was.
                        if (ci.AppCode == ProDuctEnum.ISSYYTPROV3.ToString())
                        {
                            SetupConfig.AppCodeEnum = ProDuctEnum.ISSYYTPROV3;
                        }
                        else if (ci.AppCode == ProDuctEnum.ISSYYTV3.ToString())
                        {
                            SetupConfig.AppCodeEnum = ProDuctEnum.ISSYYTV3;
                        }
                        else if (ci.AppCode == ProDuctEnum.ISSZMV10.ToString())
                        {
                            SetupConfig.AppCodeEnum = ProDuctEnum.ISSZMV10;
                        }

                        break;
                    }
                }
            }
        }

        private void FrmLocation_Load(object sender, EventArgs e)
        {
            InitInstallCust();
            SetLocationStatus();
        }

        /// <summary>
        /// In install mode only free slots are clickable and upgrade and uninstall are off; in mode
        /// "1" only taken slots are clickable. This must run after InitInstallCust, since it reads
        /// the Tags that method sets.
        /// </summary>
        private void SetLocationStatus()
        {
            //设置按钮是否可用
            if (_operType == "0")
            {
                btnUninstall.Enabled = false;
                btnUpgrade.Enabled = false;
            }
            else
            {
                btnUninstall.Enabled = true;
                btnUpgrade.Enabled = true;
            }
            if (lc1.Tag.ToString() == _operType)
            {
                lc1.Enabled = true;
            }
            else
            {
                lc1.Enabled = false;
            }
            if (lc2.Tag.ToString() == _operType)
            {
                lc2.Enabled = true;
            }
            else
            {
                lc2.Enabled = false;
            }

            if (lc3.Tag.ToString() == _operType)
            {
                lc3.Enabled = true;
            }
            else
            {
                lc3.Enabled = false;
            }
            if (lc4.Tag.ToString() == _operType)
            {
                lc4.Enabled = true;
            }
            else
            {
                lc4.Enabled = false;
            }

            if (lc5.Tag.ToString() == _operType)
            {
                lc5.Enabled = true;
            }
            else
            {
                lc5.Enabled = false;
            }
            if (lc6.Tag.ToString() == _operType)
            {
                lc6.Enabled = true;
            }
            else
            {
                lc6.Enabled = false;
            }
            if (lc7.Tag.ToString() == _operType)
            {
                lc7.Enabled = true;
            }
            else
            {
                lc7.Enabled = false;
            }
            if (lc8.Tag.ToString() == _operType)
            {
                lc8.Enabled = true;
            }
            else
            {
                lc8.Enabled = false;
            }
            if (lc9.Tag.ToString() == _operType)
            {
                lc9.Enabled = true;
            }
            else
            {
                lc9.Enabled = false;
            }
            if (lc10.Tag.ToString() == _operType)
            {
                lc10.Enabled = true;
            }
            else
            {
                lc10.Enabled = false;
            }
        }

        private void InitInstallCust()
        {
            string CustName = "";
            // Each slot lives under RegKey\1 through RegKey\10, and a missing subkey means the
            // slot is free.
            string productGuid = SetupConfig.RegKey;
            bool first = true;
            bool isInstalled = false;
            _installedCustList.Clear();
            for (int i = 1; i <= 10; i++)
            {
                string custKey = productGuid + "\\" + i.ToString();
                if (SIRegHelper.IsRegPathExists(custKey))
                {
                    CustInfo ci = new CustInfo();
                   
                    ci.iLocation = i;
                    CustName = SIRegHelper.GetRegistryKey(custKey, "CustName", "");
                    if (!string.IsNullOrEmpty(CustName))
                    {
                        CustName = CustName.Trim();
                    }
                    else
                    {
                        // A blank or missing name shows as a placeholder on the button.
                        CustName = "未知名称";
                    }
                    ci.CustName = CustName;
                    ci.WebAddress = SIRegHelper.GetRegistryKey(custKey, "WebAddress", "");
                    ci.WebSite = SIRegHelper.GetRegistryKey(custKey, "WebSite", "");
                    ci.AppCode = SIRegHelper.GetRegistryKey(custKey, "AppCode", "");
                    ci.AppName = SIRegHelper.GetRegistryKey(custKey, "AppName", "");
                    ci.DBName = SIRegHelper.GetRegistryKey(custKey, "DataBase", "");
                    ci.Location = SIRegHelper.GetRegistryKey(custKey, "Directory", "");
                    ci.ProductGuid = SIRegHelper.GetRegistryKey(custKey, "ProductGuid", "");

                    _installedCustList.Add(ci);
                    Button btn = GetButtonByName("lc" + i.ToString());
                    if (btn != null)
                    {
                        isInstalled = true;
                        btn.Text = CustName;
                        // Tag "1" marks the slot as taken for SetLocationStatus and
                        // lcButton_Clicked.
                        btn.Tag = "1";

                        // Only the first taken slot, in order 1 to 10, is focused and selected.
                        // This fills SetupConfig so that upgrade or uninstall can proceed without
                        // a click.
                        if (first)
                        {
                            btn.Focus();
                            this.lcButton_Clicked(btn, null);
                            first = false;
                        }
                    }
                }
                else
                {
                    Button btn = GetButtonByName("lc" + i.ToString());
                    if (btn != null)
                    {
                        btn.Text = "可使用";
                        btn.Tag = "0";
                    }
                }
            }
            // With no slot taken, nothing is auto-selected, so the info line and selection are cleared.
            if (isInstalled == false)
            {
                this.lbinfo.Text = "";
                SetupConfig.ProductGuid = "";
            }
        }

        /// <summary>
        /// Searches the slot panel's children by control name and returns null when no button has
        /// that name. Buttons are recognised by a lowercased type-name check.
        /// </summary>
        private Button GetButtonByName(string name)
        {
            foreach (object obj in pnlLC.Controls)
            {
                string typeName = obj.GetType().ToString().ToLower();
                if (typeName.IndexOf("button") >= 0)
                {
                    Button button = obj as Button;
                    if (button.Name == name)
                    {
                        Button btn = (Button)obj;
                        return btn;
                    }
                }
            }
            return null;
        }

        private void btnUninstall_Click(object sender, EventArgs e)
        {
            // An empty ProductGuid means no customer is selected.
            if (SetupConfig.ProductGuid == "")
            {
                MessageBox.Show("未选择客户！");
                return;
            }
            if (MessageBox.Show("确定卸载[" + SetupConfig.CustName + "]的供应链系统吗？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Afterwards the slots are reloaded from the registry to reflect the uninstall's
                // outcome.
                FrmInstall frm = new FrmInstall(this, true);
                frm.ShowDialog();
                InitInstallCust();
                SetLocationStatus();
            }
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            if (SetupConfig.ProductGuid == "")
            {
                MessageBox.Show("未选择客户！");
                return;
            }
            // Upgrade needs the stored install directory to exist on disk; the slots are not
            // reloaded after the upgrade dialog closes.
            if (!Directory.Exists(SetupConfig.Location))
            {
                MessageBox.Show("客户网站目录不存在，可能此客户安装环境已损坏，不能升级！");
                return;
            }
            FrmInstall frm = new FrmInstall(this, false);
            frm.BUpgrade = true;
            frm.ShowDialog();
        }

    }
}
