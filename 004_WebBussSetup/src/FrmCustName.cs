using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebBussSetup
{
    /// <summary>
    /// 输入客户名称；取消时 CustName 为 ""
    /// </summary>
    public class FrmCustName : Form
    {
        private Label lblCustName;
        private TextBox txtCustName;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// This stays "" unless OK succeeds, so an empty value means the user cancelled.
        /// </summary>
        public string CustName { get; private set; } = "";

        public FrmCustName(FrmLocation owner)
        {
            lblCustName = new Label();
            lblCustName.AutoSize = true;
            lblCustName.Font = new Font("微软雅黑", 10.5F);
            lblCustName.Location = new Point(20, 24);
            lblCustName.Text = "客户名称：";
            txtCustName = new TextBox();
            txtCustName.Font = new Font("微软雅黑", 10.5F);
            txtCustName.Location = new Point(110, 20);
            txtCustName.Name = "txtCustName";
            txtCustName.Size = new Size(250, 26);
            btnOK = new Button();
            btnOK.Location = new Point(180, 70);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 30);
            btnOK.Text = "确定";
            btnOK.Click += btnOK_Click;
            btnCancel = new Button();
            // Cancel closes the dialog through DialogResult alone and leaves CustName as "".
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(275, 70);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 30);
            btnCancel.Text = "取消";
            Controls.Add(lblCustName);
            Controls.Add(txtCustName);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(384, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmCustName";
            // The owner is set here, so CenterParent centres the dialog over the location page.
            Owner = owner;
            StartPosition = FormStartPosition.CenterParent;
            Text = "客户名称";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A name made only of blanks is rejected, and the dialog stays open for another try.
            if (txtCustName.Text.Trim() == "")
            {
                MessageBox.Show("请输入客户名称！", Text);
                txtCustName.Focus();
                return;
            }
            CustName = txtCustName.Text.Trim();
            // Setting DialogResult closes the modal dialog. CustName is assigned first, so it is
            // ready when ShowDialog returns.
            DialogResult = DialogResult.OK;
        }
    }
}
