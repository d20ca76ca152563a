using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebBussSetup
{
    /// <summary>
    /// 安装程序各页面的底板：744×461 无边框窗口，上方 115 像素的标题栏，右上角的关闭按钮 picCloser
    /// </summary>
    public class FrmBase : Form
    {
        protected PictureBox picCloser;
        private Label lblTitle;
        private Panel pnlBanner;

        /// <summary>
        /// The form has no border, so picCloser is the only built-in way to close it.
        /// </summary>
        public FrmBase()
        {
            pnlBanner = new Panel();
            lblTitle = new Label();
            picCloser = new PictureBox();

            pnlBanner.BackColor = Color.DeepSkyBlue;
            pnlBanner.Location = new Point(0, 0);
            // The banner is as wide as the 744-pixel client area and takes its top 115 pixels.
            pnlBanner.Size = new Size(744, 115);
            pnlBanner.Name = "pnlBanner";

            lblTitle.AutoSize = true;
            lblTitle.BackColor = Color.Transparent;
            lblTitle.ForeColor = Color.White;
            lblTitle.Font = new Font("微软雅黑", 20F, FontStyle.Bold);
            lblTitle.Location = new Point(24, 36);
            lblTitle.Name = "lblTitle";
            // Trim removes the leading space when AppName is empty, so the title does not start
            // with a blank.
            lblTitle.Text = (SetupConfig.AppName + " " + SetupConfig.ProductName).Trim() + " 安装程序";

            // The close mark is drawn in code as a white cross on a transparent 24×24 bitmap.
            Bitmap x = new Bitmap(24, 24);
            using (Graphics g = Graphics.FromImage(x))
            using (Pen pen = new Pen(Color.White, 3))
            {
                g.DrawLine(pen, 4, 4, 20, 20);
                g.DrawLine(pen, 20, 4, 4, 20);
            }
            picCloser.Image = x;
            picCloser.BackColor = Color.Transparent;
            picCloser.Cursor = Cursors.Hand;
            // The right edge is at 708 + 24 = 732, which leaves 12 pixels to the window's right
            // edge.
            picCloser.Location = new Point(708, 10);
            picCloser.Size = new Size(24, 24);
            picCloser.Name = "picCloser";
            picCloser.Click += picCloser_Click;

            pnlBanner.Controls.Add(picCloser);
            pnlBanner.Controls.Add(lblTitle);
            Controls.Add(pnlBanner);

            BackColor = Color.White;
            ClientSize = new Size(744, 461);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Text = lblTitle.Text;
        }

        private void picCloser_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确定退出安装程序吗？", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Application.Exit ends the whole setup program, not just this page.
                Application.Exit();
            }
        }

        /// <summary>
        /// 页面上的按钮，样式与 FrmLocation 相同
        /// </summary>
        protected static Button NewButton(string name, string text, int x, int y, int width, EventHandler click)
        {
            Button b = new Button();
            b.BackColor = Color.White;
            b.FlatStyle = FlatStyle.Flat;
            b.Font = new Font("微软雅黑", 12F);
            b.ForeColor = Color.DeepSkyBlue;
            b.Location = new Point(x, y);
            b.Name = name;
            b.Size = new Size(width, 33);
            b.Text = text;
            b.UseVisualStyleBackColor = false;
            b.Click += click;
            return b;
        }

        /// <summary>
        /// 页面上的说明文字
        /// </summary>
        protected static Label NewLabel(string name, string text, int x, int y, FontStyle style)
        {
            Label l = new Label();
            l.AutoSize = true;
            l.Font = new Font("微软雅黑", 14F, style);
            l.ForeColor = SystemColors.ControlDarkDark;
            l.Location = new Point(x, y);
            l.Name = name;
            l.Text = text;
            return l;
        }

        /// <summary>
        /// 标签加输入框一行
        /// </summary>
        protected TextBox NewField(Control parent, string name, string label, int y, string value)
        {
            Label l = new Label();
            l.AutoSize = true;
            l.Font = new Font("微软雅黑", 10.5F);
            // The label sits 3 pixels lower than its text box so the two line up. Text boxes all
            // start at x 180 and end at 660.
            l.Location = new Point(40, y + 3);
            l.Text = label;
            TextBox t = new TextBox();
            t.Font = new Font("微软雅黑", 10.5F);
            t.Location = new Point(180, y);
            t.Name = name;
            t.Size = new Size(480, 26);
            t.Text = value;
            parent.Controls.Add(l);
            parent.Controls.Add(t);
            return t;
        }
    }
}
