/*
 * Shows one grid row per server passed in, pairing each ID with an allocation count read from the
 * XML settings file, and writes the edited counts back. Load matches each server to the settings
 * by ServerID. The save handler rebuilds a Settings list from the grid and passes it to
 * SettingsFileAccess.SetSettingsToXml. Parsing borrows IsNumeric from the owner, so the form must
 * be shown with a FrmAddServerIdDialog as its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelmeniaReference;

namespace VelroTec
{
    public class FrmChangeDispachNum : Form
    {
        private DataGridView dgvIdNumList;
        private Button BtnCancel;
        private Button BtnSave;
        private Label label1;
        private DataGridViewTextBoxColumn txtServerId;
        private DataGridViewTextBoxColumn txtNum;

        private System.ComponentModel.IContainer components = null;

        // フィールド
        private List<ServerMasterEntity> serverList = new List<ServerMasterEntity>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrmChangeDispachNum()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrmChangeDispachNum(List<ServerMasterEntity> prmServerList)
        {
            InitializeComponent();

            this.serverList = prmServerList;
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void FrmChangeDispachNum_Load(object sender, EventArgs e)
        {
            List<Settings> xmlSettingsInfo = SettingsFileAccess.GetSettingsFromXml();

            int rowCount = 0;

            foreach (ServerMasterEntity en in serverList)
            {
                // A server with no matching settings entry shows 0, which the form's label
                // describes as no upper limit.
                int num = 0;

                // XMLファイルから一覧表示に表示する予定のID番号の割当数を取得する
                foreach (Settings xmlStr in xmlSettingsInfo)
                {
                    // The first entry with a matching ServerID is used, and any later duplicates
                    // are ignored.
                    if (xmlStr.ServerID == en.ServerID)
                    {
                        num = xmlStr.DispatchNum;
                        break;
                    }
                }

                // 一覧にレコードを追加する
                this.dgvIdNumList.Rows.Add();
                // rowCount equals the index of the row just added because AllowUserToAddRows is
                // false, so no blank new-row sits at the end of the grid.
                this.dgvIdNumList.Rows[rowCount].Cells[0].Value = en.ServerID.ToString();
                this.dgvIdNumList.Rows[rowCount].Cells[1].Value = num;
                // The count column is read-only in the designer; unlocking each cell here makes
                // the count editable, while the ID column stays read-only.
                this.dgvIdNumList.Rows[rowCount].Cells[1].ReadOnly = false;

                rowCount++;
            }
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnSave_Click(object sender, EventArgs e)
        {

            List<Settings> settings = new List<Settings>();

            foreach (DataGridViewRow row in this.dgvIdNumList.Rows)
            {
                Settings xmlSetting = new Settings();

                // Settingsリストにセットする
                // サーバID
                if (row.Cells[0].Value != null && ((FrmAddServerIdDialog)(this.Owner)).IsNumeric(row.Cells[0].Value.ToString()))
                {
                    xmlSetting.ServerID = int.Parse(row.Cells[0].Value.ToString());
                }

                // 割り当て数
                if (row.Cells[1].Value != null && ((FrmAddServerIdDialog)(this.Owner)).IsNumeric(row.Cells[1].Value.ToString()))
                {
                    xmlSetting.DispatchNum = int.Parse(row.Cells[1].Value.ToString());
                }

                // Rows whose ServerID is still 0 after parsing are not written.
                if (xmlSetting.ServerID != 0)
                {
                    // 一覧にセットする
                    settings.Add(xmlSetting);
                }
            }

            // The dialog stays open after saving; only Cancel closes it.
            SettingsFileAccess.SetSettingsToXml(settings);
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Windows フォーム デザイナ で生成されたコード
        /// </summary>
        void InitializeComponent()
        {
            this.dgvIdNumList = new System.Windows.Forms.DataGridView();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnSave = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtServerId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvIdNumList)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvIdNumList
            // 
            this.dgvIdNumList.AllowUserToAddRows = false;
            this.dgvIdNumList.AllowUserToDeleteRows = false;
            this.dgvIdNumList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvIdNumList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.txtServerId,
            this.txtNum});
            this.dgvIdNumList.Location = new System.Drawing.Point(12, 33);
            this.dgvIdNumList.Name = "dgvIdNumList";
            this.dgvIdNumList.RowHeadersVisible = false;
            this.dgvIdNumList.RowTemplate.Height = 21;
            this.dgvIdNumList.Size = new System.Drawing.Size(240, 360);
            this.dgvIdNumList.TabIndex = 0;
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(143, 399);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(96, 32);
            this.BtnCancel.TabIndex = 6;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // BtnSave
            // 
            this.BtnSave.Location = new System.Drawing.Point(12, 399);
            this.BtnSave.Name = "BtnSave";
            this.BtnSave.Size = new System.Drawing.Size(96, 32);
            this.BtnSave.TabIndex = 5;
            this.BtnSave.Text = "保存";
            this.BtnSave.UseVisualStyleBackColor = true;
            this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(167, 12);
            this.label1.TabIndex = 7;
            this.label1.Text = "0を指定すると、上限なしとなります";
            // 
            // txtServerId
            // 
            this.txtServerId.Frozen = true;
            this.txtServerId.HeaderText = "ID";
            this.txtServerId.Name = "txtServerId";
            this.txtServerId.ReadOnly = true;
            this.txtServerId.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.txtServerId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // txtNum
            // 
            this.txtNum.Frozen = true;
            this.txtNum.HeaderText = "割当数";
            this.txtNum.Name = "txtNum";
            this.txtNum.ReadOnly = true;
            this.txtNum.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.txtNum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // FrmChangeDispachNum
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 443);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnSave);
            this.Controls.Add(this.dgvIdNumList);
            this.Name = "FrmChangeDispachNum";
            this.Text = "サーバ割り当て数指定";
            this.Load += new System.EventHandler(this.FrmChangeDispachNum_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvIdNumList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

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
