/*
 * Dialog that shows shops from the PHP backend in a read-only grid. The server ID given to the
 * constructor filters the rows, and 0 shows every shop under the default title. The data is
 * fetched once, in the Load handler, so the dialog has to be opened again to show changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelmeniaReference;

namespace VelroTec
{
    /// <summary>
    /// 設定店舗一覧。サーバIDが0なら全店舗を表示する。
    /// </summary>
    public class FrmShopListDialog : Form
    {
        private DataGridView DgvShopList;
        private Button BtnClose;

        /// <summary>
        /// 表示するサーバID(0は全店舗)
        /// </summary>
        private int serverId = 0;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="prmServerId">サーバID</param>
        public FrmShopListDialog(int prmServerId)
        {
            InitializeComponent();
            // Set before Load fires, which happens only when the form is shown.
            this.serverId = prmServerId;
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void ShopListDialog_Load(object sender, EventArgs e)
        {
            if (this.serverId != 0)
            {
                // Replaces the title set by the designer; with 0 the title stays "全店舗一覧".
                this.Text = "サーバID[" + this.serverId.ToString() + "]の設定店舗一覧";
            }

            // Fetches every shop and filters here in the client. An exception from the request
            // propagates out of Load.
            List<ShopMasterEntity> shopList = PhpAccess.FindShopMaster();
            foreach (ShopMasterEntity shop in shopList)
            {
                if (this.serverId == 0 || shop.ServerID == this.serverId)
                {
                    // Values fill the four designer columns in order. UpdateDate is shown as a
                    // DateTime, so a NULL date appears as NullDate.
                    this.DgvShopList.Rows.Add(shop.ShopID, shop.BelmeniaID, shop.ServerID, shop.UpdateDate);
                }
            }
        }

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Windows フォーム デザイナ で生成されたコード
        /// </summary>
        void InitializeComponent()
        {
            this.DgvShopList = new System.Windows.Forms.DataGridView();
            this.BtnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DgvShopList)).BeginInit();
            this.SuspendLayout();
            // 
            // DgvShopList
            // 
            this.DgvShopList.AllowUserToAddRows = false;
            this.DgvShopList.AllowUserToDeleteRows = false;
            this.DgvShopList.ColumnCount = 4;
            this.DgvShopList.Columns[0].HeaderText = "店舗ID";
            this.DgvShopList.Columns[1].HeaderText = "BelmeniaID";
            this.DgvShopList.Columns[2].HeaderText = "サーバID";
            this.DgvShopList.Columns[3].HeaderText = "更新日";
            this.DgvShopList.Location = new System.Drawing.Point(12, 12);
            this.DgvShopList.Name = "DgvShopList";
            this.DgvShopList.ReadOnly = true;
            this.DgvShopList.RowHeadersVisible = false;
            this.DgvShopList.Size = new System.Drawing.Size(460, 300);
            this.DgvShopList.TabIndex = 0;
            // 
            // BtnClose
            // 
            this.BtnClose.Location = new System.Drawing.Point(194, 322);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(96, 32);
            this.BtnClose.TabIndex = 1;
            this.BtnClose.Text = "閉じる";
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmShopListDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 366);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.DgvShopList);
            this.MaximizeBox = false;
            this.Name = "FrmShopListDialog";
            this.Text = "全店舗一覧";
            this.Load += new System.EventHandler(this.ShopListDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DgvShopList)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 使用されているリソースに、後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
