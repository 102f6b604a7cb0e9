namespace VelroTec
{
    partial class FrmLogDialog 
    {
        /// <summary>
        /// 必要なデザイン変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLogDialog));
      this.RtbLog = new System.Windows.Forms.RichTextBox();
      this.grpLogs = new System.Windows.Forms.GroupBox();
      this.RdoLog1 = new System.Windows.Forms.RadioButton();
      this.RdoLog2 = new System.Windows.Forms.RadioButton();
      this.RdoLog3 = new System.Windows.Forms.RadioButton();
      this.RdoLog4 = new System.Windows.Forms.RadioButton();
      this.BtnClose = new System.Windows.Forms.Button();
      this.grpLogs.SuspendLayout();
      this.SuspendLayout();
      // 
      // RtbLog
      // 
      this.RtbLog.Location = new System.Drawing.Point(12, 48);
      this.RtbLog.Name = "RtbLog";
      this.RtbLog.Size = new System.Drawing.Size(420, 553);
      this.RtbLog.TabIndex = 2;
      this.RtbLog.Text = "";
      // 
      // grpLogs
      // 
      this.grpLogs.Controls.Add(this.RdoLog1);
      this.grpLogs.Controls.Add(this.RdoLog2);
      this.grpLogs.Controls.Add(this.RdoLog3);
      this.grpLogs.Controls.Add(this.RdoLog4);
      this.grpLogs.Location = new System.Drawing.Point(12, 13);
      this.grpLogs.Name = "grpLogs";
      this.grpLogs.Size = new System.Drawing.Size(292, 29);
      this.grpLogs.TabIndex = 0;
      this.grpLogs.TabStop = false;
      // 
      // RdoLog1
      // 
      this.RdoLog1.AutoSize = true;
      this.RdoLog1.Location = new System.Drawing.Point(5, 9);
      this.RdoLog1.Name = "RdoLog1";
      this.RdoLog1.Size = new System.Drawing.Size(47, 16);
      this.RdoLog1.TabIndex = 0;
      this.RdoLog1.Text = "ログ1";
      this.RdoLog1.UseVisualStyleBackColor = true;
      this.RdoLog1.CheckedChanged += new System.EventHandler(this.RdoLog1_CheckedChanged);
      // 
      // RdoLog2
      // 
      this.RdoLog2.AutoSize = true;
      this.RdoLog2.Location = new System.Drawing.Point(76, 9);
      this.RdoLog2.Name = "RdoLog2";
      this.RdoLog2.Size = new System.Drawing.Size(47, 16);
      this.RdoLog2.TabIndex = 1;
      this.RdoLog2.Text = "ログ2";
      this.RdoLog2.UseVisualStyleBackColor = true;
      this.RdoLog2.CheckedChanged += new System.EventHandler(this.RdoLog2_CheckedChanged);
      // 
      // RdoLog3
      // 
      this.RdoLog3.AutoSize = true;
      this.RdoLog3.Checked = true;
      this.RdoLog3.Location = new System.Drawing.Point(149, 9);
      this.RdoLog3.Name = "RdoLog3";
      this.RdoLog3.Size = new System.Drawing.Size(47, 16);
      this.RdoLog3.TabIndex = 2;
      this.RdoLog3.TabStop = true;
      this.RdoLog3.Text = "ログ3";
      this.RdoLog3.UseVisualStyleBackColor = true;
      this.RdoLog3.CheckedChanged += new System.EventHandler(this.RdoLog3_CheckedChanged);
      // 
      // RdoLog4
      // 
      this.RdoLog4.AutoSize = true;
      this.RdoLog4.Location = new System.Drawing.Point(230, 9);
      this.RdoLog4.Name = "RdoLog4";
      this.RdoLog4.Size = new System.Drawing.Size(47, 16);
      this.RdoLog4.TabIndex = 3;
      this.RdoLog4.Text = "ログ4";
      this.RdoLog4.UseVisualStyleBackColor = true;
      this.RdoLog4.CheckedChanged += new System.EventHandler(this.RdoLog4_CheckedChanged);
      // 
      // BtnClose
      // 
      this.BtnClose.Location = new System.Drawing.Point(336, 10);
      this.BtnClose.Name = "BtnClose";
      this.BtnClose.Size = new System.Drawing.Size(96, 32);
      this.BtnClose.TabIndex = 1;
      this.BtnClose.Text = "閉じる";
      this.BtnClose.UseVisualStyleBackColor = true;
      this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
      // 
      // LogDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(444, 613);
      this.Controls.Add(this.BtnClose);
      this.Controls.Add(this.grpLogs);
      this.Controls.Add(this.RtbLog);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(460, 651);
      this.MinimumSize = new System.Drawing.Size(460, 651);
      this.Name = "LogDialog";
      this.Text = "ログ表示";
      this.Load += new System.EventHandler(this.LogDialog_Load);
      this.grpLogs.ResumeLayout(false);
      this.grpLogs.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion
    private System.Windows.Forms.RichTextBox RtbLog;
        private System.Windows.Forms.GroupBox grpLogs;
        private System.Windows.Forms.RadioButton RdoLog1;
        private System.Windows.Forms.RadioButton RdoLog2;
        private System.Windows.Forms.RadioButton RdoLog3;
        private System.Windows.Forms.RadioButton RdoLog4;
        private System.Windows.Forms.Button BtnClose;
    }
}
