namespace WebBussSetup
{
    partial class FrmLocation
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbTip = new System.Windows.Forms.Label();
            this.btnReturn = new System.Windows.Forms.Button();
            this.pnlLC = new System.Windows.Forms.Panel();
            this.lbinfo = new System.Windows.Forms.Label();
            this.lc10 = new System.Windows.Forms.Button();
            this.lc7 = new System.Windows.Forms.Button();
            this.lc8 = new System.Windows.Forms.Button();
            this.lc9 = new System.Windows.Forms.Button();
            this.lc6 = new System.Windows.Forms.Button();
            this.lc5 = new System.Windows.Forms.Button();
            this.lc2 = new System.Windows.Forms.Button();
            this.lc3 = new System.Windows.Forms.Button();
            this.lc4 = new System.Windows.Forms.Button();
            this.lc1 = new System.Windows.Forms.Button();
            this.btnUpgrade = new System.Windows.Forms.Button();
            this.btnUninstall = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picCloser)).BeginInit();
            this.pnlLC.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbTip
            // 
            this.lbTip.AutoSize = true;
            this.lbTip.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Bold);
            this.lbTip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbTip.Location = new System.Drawing.Point(11, 29);
            this.lbTip.Name = "lbTip";
            this.lbTip.Size = new System.Drawing.Size(302, 31);
            this.lbTip.TabIndex = 1;
            this.lbTip.Text = "请选择可使用的位置安装：";
            // 
            // btnReturn
            // 
            this.btnReturn.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnReturn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReturn.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnReturn.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.btnReturn.Location = new System.Drawing.Point(615, 416);
            this.btnReturn.Name = "btnReturn";
            this.btnReturn.Size = new System.Drawing.Size(90, 33);
            this.btnReturn.TabIndex = 2;
            this.btnReturn.Text = "返回";
            this.btnReturn.UseVisualStyleBackColor = false;
            this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
            // 
            // pnlLC
            // 
            this.pnlLC.Controls.Add(this.lbinfo);
            this.pnlLC.Controls.Add(this.lc10);
            this.pnlLC.Controls.Add(this.lc7);
            this.pnlLC.Controls.Add(this.lc8);
            this.pnlLC.Controls.Add(this.lc9);
            this.pnlLC.Controls.Add(this.lc6);
            this.pnlLC.Controls.Add(this.lc5);
            this.pnlLC.Controls.Add(this.lc2);
            this.pnlLC.Controls.Add(this.lc3);
            this.pnlLC.Controls.Add(this.lc4);
            this.pnlLC.Controls.Add(this.lc1);
            this.pnlLC.Controls.Add(this.lbTip);
            this.pnlLC.Location = new System.Drawing.Point(12, 125);
            this.pnlLC.Name = "pnlLC";
            this.pnlLC.Size = new System.Drawing.Size(720, 276);
            this.pnlLC.TabIndex = 1;
            // 
            // lbinfo
            // 
            this.lbinfo.AutoSize = true;
            this.lbinfo.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbinfo.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lbinfo.Location = new System.Drawing.Point(20, 232);
            this.lbinfo.Name = "lbinfo";
            this.lbinfo.Size = new System.Drawing.Size(0, 20);
            this.lbinfo.TabIndex = 23;
            // 
            // lc10
            // 
            this.lc10.BackColor = System.Drawing.Color.White;
            this.lc10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc10.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc10.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc10.Location = new System.Drawing.Point(581, 158);
            this.lc10.Name = "lc10";
            this.lc10.Size = new System.Drawing.Size(130, 44);
            this.lc10.TabIndex = 22;
            this.lc10.Tag = "0";
            this.lc10.Text = "可使用";
            this.lc10.UseVisualStyleBackColor = false;
            this.lc10.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc7
            // 
            this.lc7.BackColor = System.Drawing.Color.White;
            this.lc7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc7.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc7.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc7.Location = new System.Drawing.Point(153, 158);
            this.lc7.Name = "lc7";
            this.lc7.Size = new System.Drawing.Size(130, 44);
            this.lc7.TabIndex = 21;
            this.lc7.Tag = "0";
            this.lc7.Text = "可使用";
            this.lc7.UseVisualStyleBackColor = false;
            this.lc7.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc8
            // 
            this.lc8.BackColor = System.Drawing.Color.White;
            this.lc8.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc8.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc8.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc8.Location = new System.Drawing.Point(296, 158);
            this.lc8.Name = "lc8";
            this.lc8.Size = new System.Drawing.Size(130, 44);
            this.lc8.TabIndex = 20;
            this.lc8.Tag = "0";
            this.lc8.Text = "可使用";
            this.lc8.UseVisualStyleBackColor = false;
            this.lc8.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc9
            // 
            this.lc9.BackColor = System.Drawing.Color.White;
            this.lc9.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc9.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc9.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc9.Location = new System.Drawing.Point(439, 158);
            this.lc9.Name = "lc9";
            this.lc9.Size = new System.Drawing.Size(130, 44);
            this.lc9.TabIndex = 19;
            this.lc9.Tag = "0";
            this.lc9.Text = "可使用";
            this.lc9.UseVisualStyleBackColor = false;
            this.lc9.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc6
            // 
            this.lc6.BackColor = System.Drawing.Color.White;
            this.lc6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc6.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc6.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc6.Location = new System.Drawing.Point(11, 158);
            this.lc6.Name = "lc6";
            this.lc6.Size = new System.Drawing.Size(130, 44);
            this.lc6.TabIndex = 18;
            this.lc6.Tag = "0";
            this.lc6.Text = "可使用";
            this.lc6.UseVisualStyleBackColor = false;
            this.lc6.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc5
            // 
            this.lc5.BackColor = System.Drawing.Color.White;
            this.lc5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc5.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc5.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc5.Location = new System.Drawing.Point(581, 93);
            this.lc5.Name = "lc5";
            this.lc5.Size = new System.Drawing.Size(130, 44);
            this.lc5.TabIndex = 17;
            this.lc5.Tag = "0";
            this.lc5.Text = "可使用";
            this.lc5.UseVisualStyleBackColor = false;
            this.lc5.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc2
            // 
            this.lc2.BackColor = System.Drawing.Color.White;
            this.lc2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc2.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc2.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc2.Location = new System.Drawing.Point(153, 93);
            this.lc2.Name = "lc2";
            this.lc2.Size = new System.Drawing.Size(130, 44);
            this.lc2.TabIndex = 16;
            this.lc2.Tag = "0";
            this.lc2.Text = "可使用";
            this.lc2.UseVisualStyleBackColor = false;
            this.lc2.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc3
            // 
            this.lc3.BackColor = System.Drawing.Color.White;
            this.lc3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc3.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc3.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc3.Location = new System.Drawing.Point(296, 93);
            this.lc3.Name = "lc3";
            this.lc3.Size = new System.Drawing.Size(130, 44);
            this.lc3.TabIndex = 15;
            this.lc3.Tag = "0";
            this.lc3.Text = "可使用";
            this.lc3.UseVisualStyleBackColor = false;
            this.lc3.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc4
            // 
            this.lc4.BackColor = System.Drawing.Color.White;
            this.lc4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc4.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc4.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc4.Location = new System.Drawing.Point(439, 93);
            this.lc4.Name = "lc4";
            this.lc4.Size = new System.Drawing.Size(130, 44);
            this.lc4.TabIndex = 14;
            this.lc4.Tag = "0";
            this.lc4.Text = "可使用";
            this.lc4.UseVisualStyleBackColor = false;
            this.lc4.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // lc1
            // 
            this.lc1.BackColor = System.Drawing.Color.White;
            this.lc1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lc1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lc1.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.lc1.Location = new System.Drawing.Point(11, 93);
            this.lc1.Name = "lc1";
            this.lc1.Size = new System.Drawing.Size(130, 44);
            this.lc1.TabIndex = 13;
            this.lc1.Tag = "0";
            this.lc1.Text = "可使用";
            this.lc1.UseVisualStyleBackColor = false;
            this.lc1.Click += new System.EventHandler(this.lcButton_Clicked);
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.BackColor = System.Drawing.Color.White;
            this.btnUpgrade.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpgrade.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnUpgrade.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.btnUpgrade.Location = new System.Drawing.Point(306, 416);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(90, 33);
            this.btnUpgrade.TabIndex = 13;
            this.btnUpgrade.Text = "升级";
            this.btnUpgrade.UseVisualStyleBackColor = false;
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // btnUninstall
            // 
            this.btnUninstall.BackColor = System.Drawing.Color.White;
            this.btnUninstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUninstall.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnUninstall.ForeColor = System.Drawing.Color.DeepSkyBlue;
            this.btnUninstall.Location = new System.Drawing.Point(468, 416);
            this.btnUninstall.Name = "btnUninstall";
            this.btnUninstall.Size = new System.Drawing.Size(90, 33);
            this.btnUninstall.TabIndex = 14;
            this.btnUninstall.Text = "卸载";
            this.btnUninstall.UseVisualStyleBackColor = false;
            this.btnUninstall.Click += new System.EventHandler(this.btnUninstall_Click);
            // 
            // FrmLocation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.ClientSize = new System.Drawing.Size(744, 461);
            this.Controls.Add(this.btnUninstall);
            this.Controls.Add(this.btnUpgrade);
            this.Controls.Add(this.pnlLC);
            this.Controls.Add(this.btnReturn);
            this.Name = "FrmLocation";
            this.Load += new System.EventHandler(this.FrmLocation_Load);
            this.Controls.SetChildIndex(this.btnReturn, 0);
            this.Controls.SetChildIndex(this.pnlLC, 0);
            this.Controls.SetChildIndex(this.btnUpgrade, 0);
            this.Controls.SetChildIndex(this.btnUninstall, 0);
            ((System.ComponentModel.ISupportInitialize)(this.picCloser)).EndInit();
            this.pnlLC.ResumeLayout(false);
            this.pnlLC.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lbTip;
        private System.Windows.Forms.Button btnReturn;
        private System.Windows.Forms.Panel pnlLC;
        private System.Windows.Forms.Button lc1;
        private System.Windows.Forms.Button lc10;
        private System.Windows.Forms.Button lc7;
        private System.Windows.Forms.Button lc8;
        private System.Windows.Forms.Button lc9;
        private System.Windows.Forms.Button lc6;
        private System.Windows.Forms.Button lc5;
        private System.Windows.Forms.Button lc2;
        private System.Windows.Forms.Button lc3;
        private System.Windows.Forms.Button lc4;
        private System.Windows.Forms.Label lbinfo;
        private System.Windows.Forms.Button btnUpgrade;
        private System.Windows.Forms.Button btnUninstall;
    }
}
