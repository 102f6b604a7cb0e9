namespace VelroTec
{
    partial class FrmMain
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

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.DgvServerList = new System.Windows.Forms.DataGridView();
            this.BtnLogView = new System.Windows.Forms.Button();
            this.BgwTimerCheck = new System.ComponentModel.BackgroundWorker();
            this.CmsRightClick = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SmiShowShopList = new System.Windows.Forms.ToolStripMenuItem();
            this.SmiEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.SmiDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.SmiOpenRemoteDeskTop = new System.Windows.Forms.ToolStripMenuItem();
            this.SmiJumpToControlPanel = new System.Windows.Forms.ToolStripMenuItem();
            this.SmiConfirmIdPass = new System.Windows.Forms.ToolStripMenuItem();
            this.LblAnotation = new System.Windows.Forms.Label();
            this.BtnDispatch = new System.Windows.Forms.Button();
            this.BtnSetting = new System.Windows.Forms.Button();
            this.LblNoRegistShopNum = new System.Windows.Forms.Label();
            this.BtnShowAllShop = new System.Windows.Forms.Button();
            this.BgwLogWrite = new System.ComponentModel.BackgroundWorker();
            this.BgwLoading = new System.ComponentModel.BackgroundWorker();
            this.PicLoading = new System.Windows.Forms.PictureBox();
            this.LblVersion = new System.Windows.Forms.Label();
            this.btnTestSlack = new System.Windows.Forms.Button();
            this.chkIsAutoDispatch = new System.Windows.Forms.CheckBox();
            this.chkIsAlert = new System.Windows.Forms.CheckBox();
            this.btnTestMail = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DgvServerList)).BeginInit();
            this.CmsRightClick.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PicLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // DgvServerList
            // 
            this.DgvServerList.AllowUserToAddRows = false;
            this.DgvServerList.AllowUserToResizeColumns = false;
            this.DgvServerList.AllowUserToResizeRows = false;
            this.DgvServerList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DgvServerList.Location = new System.Drawing.Point(12, 117);
            this.DgvServerList.MultiSelect = false;
            this.DgvServerList.Name = "DgvServerList";
            this.DgvServerList.ReadOnly = true;
            this.DgvServerList.RowTemplate.Height = 21;
            this.DgvServerList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DgvServerList.Size = new System.Drawing.Size(700, 217);
            this.DgvServerList.TabIndex = 4;
            this.DgvServerList.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DgvServerList_CellMouseDown);
            this.DgvServerList.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DgvServerList_ColumnHeaderMouseClick);
            this.DgvServerList.RowContextMenuStripNeeded += new System.Windows.Forms.DataGridViewRowContextMenuStripNeededEventHandler(this.DgvServerList_RowContextMenuStripNeeded);
            this.DgvServerList.SelectionChanged += new System.EventHandler(this.DgvServerList_SelectionChanged);
            // 
            // BtnLogView
            // 
            this.BtnLogView.Location = new System.Drawing.Point(616, 48);
            this.BtnLogView.Name = "BtnLogView";
            this.BtnLogView.Size = new System.Drawing.Size(96, 32);
            this.BtnLogView.TabIndex = 3;
            this.BtnLogView.Text = "ログ表示";
            this.BtnLogView.UseVisualStyleBackColor = true;
            this.BtnLogView.Click += new System.EventHandler(this.BtnLogView_Click);
            // 
            // BgwTimerCheck
            // 
            this.BgwTimerCheck.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwTimerCheck_DoWork);
            // 
            // CmsRightClick
            // 
            this.CmsRightClick.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SmiShowShopList,
            this.SmiEdit,
            this.SmiDelete,
            this.SmiOpenRemoteDeskTop,
            this.SmiJumpToControlPanel,
            this.SmiConfirmIdPass});
            this.CmsRightClick.Name = "CmsRightClick";
            this.CmsRightClick.Size = new System.Drawing.Size(184, 136);
            // 
            // SmiShowShopList
            // 
            this.SmiShowShopList.Name = "SmiShowShopList";
            this.SmiShowShopList.Size = new System.Drawing.Size(183, 22);
            this.SmiShowShopList.Text = "設定店舗一覧";
            this.SmiShowShopList.Click += new System.EventHandler(this.SmiShowShopList_Click);
            // 
            // SmiEdit
            // 
            this.SmiEdit.Name = "SmiEdit";
            this.SmiEdit.Size = new System.Drawing.Size(183, 22);
            this.SmiEdit.Text = "登録内容編集";
            this.SmiEdit.Click += new System.EventHandler(this.SmiEdit_Click);
            // 
            // SmiDelete
            // 
            this.SmiDelete.Name = "SmiDelete";
            this.SmiDelete.Size = new System.Drawing.Size(183, 22);
            this.SmiDelete.Text = "削除";
            this.SmiDelete.Click += new System.EventHandler(this.SmiDelete_Click);
            // 
            // SmiOpenRemoteDeskTop
            // 
            this.SmiOpenRemoteDeskTop.Name = "SmiOpenRemoteDeskTop";
            this.SmiOpenRemoteDeskTop.Size = new System.Drawing.Size(183, 22);
            this.SmiOpenRemoteDeskTop.Text = "リモートデスクトップ接続";
            this.SmiOpenRemoteDeskTop.Click += new System.EventHandler(this.SmiOpenRemoteDeskTop_Click);
            // 
            // SmiJumpToControlPanel
            // 
            this.SmiJumpToControlPanel.Name = "SmiJumpToControlPanel";
            this.SmiJumpToControlPanel.Size = new System.Drawing.Size(183, 22);
            this.SmiJumpToControlPanel.Text = "コントロールパネル";
            this.SmiJumpToControlPanel.Click += new System.EventHandler(this.SmiJumpToControlPanel_Click);
            // 
            // SmiConfirmIdPass
            // 
            this.SmiConfirmIdPass.Name = "SmiConfirmIdPass";
            this.SmiConfirmIdPass.Size = new System.Drawing.Size(183, 22);
            this.SmiConfirmIdPass.Text = "サーバID/PASS確認";
            this.SmiConfirmIdPass.Click += new System.EventHandler(this.SmiConfirmIdPass_Click);
            // 
            // LblAnotation
            // 
            this.LblAnotation.AutoSize = true;
            this.LblAnotation.Font = new System.Drawing.Font("MS UI Gothic", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblAnotation.ForeColor = System.Drawing.Color.Red;
            this.LblAnotation.Location = new System.Drawing.Point(12, 12);
            this.LblAnotation.Name = "LblAnotation";
            this.LblAnotation.Size = new System.Drawing.Size(54, 21);
            this.LblAnotation.TabIndex = 48;
            this.LblAnotation.Text = "注釈";
            // 
            // BtnDispatch
            // 
            this.BtnDispatch.Location = new System.Drawing.Point(616, 12);
            this.BtnDispatch.Name = "BtnDispatch";
            this.BtnDispatch.Size = new System.Drawing.Size(96, 32);
            this.BtnDispatch.TabIndex = 1;
            this.BtnDispatch.Text = "サーバ振り分け";
            this.BtnDispatch.UseVisualStyleBackColor = true;
            this.BtnDispatch.Click += new System.EventHandler(this.BtnDispatch_Click);
            // 
            // BtnSetting
            // 
            this.BtnSetting.Location = new System.Drawing.Point(499, 12);
            this.BtnSetting.Name = "BtnSetting";
            this.BtnSetting.Size = new System.Drawing.Size(96, 32);
            this.BtnSetting.TabIndex = 0;
            this.BtnSetting.Text = "サーバID追加";
            this.BtnSetting.UseVisualStyleBackColor = true;
            this.BtnSetting.Click += new System.EventHandler(this.BtnAddServer_Click);
            // 
            // LblNoRegistShopNum
            // 
            this.LblNoRegistShopNum.AutoSize = true;
            this.LblNoRegistShopNum.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblNoRegistShopNum.ForeColor = System.Drawing.Color.Red;
            this.LblNoRegistShopNum.Location = new System.Drawing.Point(13, 98);
            this.LblNoRegistShopNum.Name = "LblNoRegistShopNum";
            this.LblNoRegistShopNum.Size = new System.Drawing.Size(109, 16);
            this.LblNoRegistShopNum.TabIndex = 51;
            this.LblNoRegistShopNum.Text = "未登録店舗数";
            // 
            // BtnShowAllShop
            // 
            this.BtnShowAllShop.Location = new System.Drawing.Point(499, 48);
            this.BtnShowAllShop.Name = "BtnShowAllShop";
            this.BtnShowAllShop.Size = new System.Drawing.Size(96, 32);
            this.BtnShowAllShop.TabIndex = 2;
            this.BtnShowAllShop.Text = "全店舗表示";
            this.BtnShowAllShop.UseVisualStyleBackColor = true;
            this.BtnShowAllShop.Click += new System.EventHandler(this.BtnShowAllShop_Click);
            // 
            // BgwLogWrite
            // 
            this.BgwLogWrite.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwLogWrite_DoWork);
            // 
            // BgwLoading
            // 
            this.BgwLoading.WorkerReportsProgress = true;
            this.BgwLoading.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BgwLoading_DoWork);
            this.BgwLoading.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BgwLoading_ProgressChanged);
            // 
            // PicLoading
            // 
            this.PicLoading.BackColor = System.Drawing.Color.White;
            this.PicLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PicLoading.Image = ((System.Drawing.Image)(resources.GetObject("PicLoading.Image")));
            this.PicLoading.Location = new System.Drawing.Point(0, 0);
            this.PicLoading.Name = "PicLoading";
            this.PicLoading.Size = new System.Drawing.Size(724, 375);
            this.PicLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PicLoading.TabIndex = 152;
            this.PicLoading.TabStop = false;
            // 
            // LblVersion
            // 
            this.LblVersion.AutoSize = true;
            this.LblVersion.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LblVersion.Location = new System.Drawing.Point(644, 98);
            this.LblVersion.Name = "LblVersion";
            this.LblVersion.Size = new System.Drawing.Size(67, 16);
            this.LblVersion.TabIndex = 154;
            this.LblVersion.Text = "バージョン";
            this.LblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnTestSlack
            // 
            this.btnTestSlack.Location = new System.Drawing.Point(499, 91);
            this.btnTestSlack.Name = "btnTestSlack";
            this.btnTestSlack.Size = new System.Drawing.Size(96, 20);
            this.btnTestSlack.TabIndex = 155;
            this.btnTestSlack.Text = "Slack送信テスト";
            this.btnTestSlack.UseVisualStyleBackColor = true;
            this.btnTestSlack.Click += new System.EventHandler(this.btnTestSlack_Click);
            // 
            // chkIsAutoDispatch
            // 
            this.chkIsAutoDispatch.AutoSize = true;
            this.chkIsAutoDispatch.Location = new System.Drawing.Point(505, 347);
            this.chkIsAutoDispatch.Name = "chkIsAutoDispatch";
            this.chkIsAutoDispatch.Size = new System.Drawing.Size(90, 16);
            this.chkIsAutoDispatch.TabIndex = 156;
            this.chkIsAutoDispatch.Text = "自動振り分け";
            this.chkIsAutoDispatch.UseVisualStyleBackColor = true;
            // 
            // chkIsAlert
            // 
            this.chkIsAlert.AutoSize = true;
            this.chkIsAlert.Location = new System.Drawing.Point(629, 347);
            this.chkIsAlert.Name = "chkIsAlert";
            this.chkIsAlert.Size = new System.Drawing.Size(48, 16);
            this.chkIsAlert.TabIndex = 157;
            this.chkIsAlert.Text = "通知";
            this.chkIsAlert.UseVisualStyleBackColor = true;
            // 
            // btnTestMail
            // 
            this.btnTestMail.Location = new System.Drawing.Point(397, 91);
            this.btnTestMail.Name = "btnTestMail";
            this.btnTestMail.Size = new System.Drawing.Size(96, 20);
            this.btnTestMail.TabIndex = 158;
            this.btnTestMail.Text = "メール送信テスト";
            this.btnTestMail.UseVisualStyleBackColor = true;
            this.btnTestMail.Click += new System.EventHandler(this.btnTestMail_Click);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(724, 375);
            this.Controls.Add(this.btnTestMail);
            this.Controls.Add(this.chkIsAlert);
            this.Controls.Add(this.chkIsAutoDispatch);
            this.Controls.Add(this.btnTestSlack);
            this.Controls.Add(this.LblVersion);
            this.Controls.Add(this.LblNoRegistShopNum);
            this.Controls.Add(this.BtnShowAllShop);
            this.Controls.Add(this.LblAnotation);
            this.Controls.Add(this.DgvServerList);
            this.Controls.Add(this.BtnSetting);
            this.Controls.Add(this.BtnLogView);
            this.Controls.Add(this.BtnDispatch);
            this.Controls.Add(this.PicLoading);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(740, 3000);
            this.MinimumSize = new System.Drawing.Size(740, 384);
            this.Name = "FrmMain";
            this.Text = "BELMENIA サーバ監視";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.Load += new System.EventHandler(this.Main_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DgvServerList)).EndInit();
            this.CmsRightClick.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PicLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
