/*
 * Edits one server's IP address, control panel URL, login credentials, status and note, then
 * writes the entity with PhpAccess.UpdateServerMaster. Load builds the status choices and copies
 * the entity into the controls. The change button logs any status change, copies the controls back
 * into the entity, stamps UpdateDate and saves before closing. Cancel closes without touching the
 * entity or the table.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using BelmeniaReference;

namespace VelroTec
{
    public class FrmEditDialog : Form
    {
        private TextBox TxtIpAddress;
        private TextBox TxtControlPanelUrl;
        private TextBox TxtLoginId;
        private TextBox TxtLoginPass;
        private ComboBox CmbStatus;
        private TextBox TxtNote;
        private Label LblRemoteIP;
        private Label LblControlPanelUrl;
        private Label LblId;
        private Label LblPassword;
        private Label LblStatus;
        private Label LblNote;
        private Button BtnCancel;
        private Button BtnCommit;

        // フィールド
        private ServerMasterEntity server = new ServerMasterEntity();

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrmEditDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="prmServer">サーバエンティティ</param>
        public FrmEditDialog(ServerMasterEntity prmServer)
        {
            InitializeComponent();
            this.server = prmServer;
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void EditDialog_Load(object sender, EventArgs e)
        {
            // ステータスコンボボックスの設定
            DataTable cmbList = new DataTable();
            // Each row pairs display text with the status code kept in ServerState: "0" stopped,
            // "1" running, "2" discontinued.
            cmbList.Columns.Add("key", System.Type.GetType("System.String"));
            cmbList.Columns.Add("value", System.Type.GetType("System.String"));
            cmbList.Rows.Add(new Object[] { "停止中", "0" });
            cmbList.Rows.Add(new Object[] { "稼働中", "1" });
            cmbList.Rows.Add(new Object[] { "利用中止", "2" });

            // DisplayMember and ValueMember name these columns, so the box shows the Japanese text
            // while SelectedValue yields the code string.
            this.CmbStatus.DataSource = cmbList;
            this.CmbStatus.DisplayMember = "key";
            this.CmbStatus.ValueMember = "value";

            // フォーム初期表示
            this.Text = "サーバID[" + server.ServerID.ToString() + "]の編集";
            this.TxtIpAddress.Text = server.IPAddress;
            this.TxtControlPanelUrl.Text = server.ControlPanelUrl;
            this.TxtLoginId.Text = server.UserID;
            this.TxtLoginPass.Text = server.UserPassword;
            // The entry is selected by its code, so a ServerState of "1" selects the running
            // entry; the box is a DropDownList, so only these three codes can come back.
            this.CmbStatus.SelectedValue = server.ServerState;
            this.TxtNote.Text = server.ServerNote;

        }

        /// <summary>
        /// 変更ボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnCommit_Click(object sender, EventArgs e)
        {
            // ステータス変更ログ出力
            if (server.ServerState != (CmbStatus.SelectedValue.ToString()))
            {
                // This runs before the copy below, which overwrites ServerState and would leave
                // nothing to compare against; the message records the old and new codes, for
                // example "0⇒1".
                Log.Output(Log.LogKindInfo, "ステータス変更", server.ServerState + "⇒" + CmbStatus.SelectedValue.ToString(), false);
            }

            // フィールドに反映
            server.IPAddress = this.TxtIpAddress.Text;
            server.ControlPanelUrl = this.TxtControlPanelUrl.Text;
            server.UserID = this.TxtLoginId.Text;
            server.UserPassword = this.TxtLoginPass.Text;
            server.ServerState = CmbStatus.SelectedValue.ToString();
            server.ServerNote = this.TxtNote.Text;
            // Only UpdateDate is stamped here; ServerID and RegistDate keep the values the entity
            // arrived with and are sent along with the update.
            server.UpdateDate = DateTime.Now;

            // テーブルに反映
            PhpAccess.UpdateServerMaster(server);

            // The form closes only after the update call has returned.
            this.Close();
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnCancel_Click(object sender, EventArgs e)
        {
            // Text typed into the controls is dropped, since it reaches the entity only through
            // the change button.
            this.Close();
        }

        /// <summary>
        /// Windows フォーム デザイナ で生成されたコード
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEditDialog));
            this.TxtIpAddress = new System.Windows.Forms.TextBox();
            this.TxtControlPanelUrl = new System.Windows.Forms.TextBox();
            this.TxtLoginId = new System.Windows.Forms.TextBox();
            this.TxtLoginPass = new System.Windows.Forms.TextBox();
            this.CmbStatus = new System.Windows.Forms.ComboBox();
            this.TxtNote = new System.Windows.Forms.TextBox();
            this.LblRemoteIP = new System.Windows.Forms.Label();
            this.LblControlPanelUrl = new System.Windows.Forms.Label();
            this.LblId = new System.Windows.Forms.Label();
            this.LblPassword = new System.Windows.Forms.Label();
            this.LblStatus = new System.Windows.Forms.Label();
            this.LblNote = new System.Windows.Forms.Label();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnCommit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TxtIpAddress
            // 
            this.TxtIpAddress.Location = new System.Drawing.Point(27, 24);
            this.TxtIpAddress.Name = "TxtIpAddress";
            this.TxtIpAddress.Size = new System.Drawing.Size(208, 19);
            this.TxtIpAddress.TabIndex = 0;
            // 
            // TxtControlPanelUrl
            // 
            this.TxtControlPanelUrl.Location = new System.Drawing.Point(27, 69);
            this.TxtControlPanelUrl.Name = "TxtControlPanelUrl";
            this.TxtControlPanelUrl.Size = new System.Drawing.Size(369, 19);
            this.TxtControlPanelUrl.TabIndex = 1;
            // 
            // TxtLoginId
            // 
            this.TxtLoginId.Location = new System.Drawing.Point(27, 121);
            this.TxtLoginId.Name = "TxtLoginId";
            this.TxtLoginId.Size = new System.Drawing.Size(208, 19);
            this.TxtLoginId.TabIndex = 2;
            // 
            // TxtLoginPass
            // 
            this.TxtLoginPass.Location = new System.Drawing.Point(27, 173);
            this.TxtLoginPass.Name = "TxtLoginPass";
            this.TxtLoginPass.Size = new System.Drawing.Size(208, 19);
            this.TxtLoginPass.TabIndex = 3;
            // 
            // CmbStatus
            // 
            this.CmbStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbStatus.FormattingEnabled = true;
            this.CmbStatus.Location = new System.Drawing.Point(27, 224);
            this.CmbStatus.Name = "CmbStatus";
            this.CmbStatus.Size = new System.Drawing.Size(121, 20);
            this.CmbStatus.TabIndex = 4;
            // 
            // TxtNote
            // 
            this.TxtNote.Location = new System.Drawing.Point(27, 277);
            this.TxtNote.Name = "TxtNote";
            this.TxtNote.Size = new System.Drawing.Size(369, 19);
            this.TxtNote.TabIndex = 5;
            // 
            // LblRemoteIP
            // 
            this.LblRemoteIP.AutoSize = true;
            this.LblRemoteIP.Location = new System.Drawing.Point(12, 9);
            this.LblRemoteIP.Name = "LblRemoteIP";
            this.LblRemoteIP.Size = new System.Drawing.Size(115, 12);
            this.LblRemoteIP.TabIndex = 6;
            this.LblRemoteIP.Text = "リモートサーバIPアドレス";
            // 
            // LblControlPanelUrl
            // 
            this.LblControlPanelUrl.AutoSize = true;
            this.LblControlPanelUrl.Location = new System.Drawing.Point(12, 54);
            this.LblControlPanelUrl.Name = "LblControlPanelUrl";
            this.LblControlPanelUrl.Size = new System.Drawing.Size(111, 12);
            this.LblControlPanelUrl.TabIndex = 7;
            this.LblControlPanelUrl.Text = "コントロールパネルURL";
            // 
            // LblId
            // 
            this.LblId.AutoSize = true;
            this.LblId.Location = new System.Drawing.Point(16, 103);
            this.LblId.Name = "LblId";
            this.LblId.Size = new System.Drawing.Size(52, 12);
            this.LblId.TabIndex = 8;
            this.LblId.Text = "ログインID";
            // 
            // LblPassword
            // 
            this.LblPassword.AutoSize = true;
            this.LblPassword.Location = new System.Drawing.Point(16, 158);
            this.LblPassword.Name = "LblPassword";
            this.LblPassword.Size = new System.Drawing.Size(88, 12);
            this.LblPassword.TabIndex = 9;
            this.LblPassword.Text = "ログインパスワード";
            // 
            // LblStatus
            // 
            this.LblStatus.AutoSize = true;
            this.LblStatus.Location = new System.Drawing.Point(16, 209);
            this.LblStatus.Name = "LblStatus";
            this.LblStatus.Size = new System.Drawing.Size(29, 12);
            this.LblStatus.TabIndex = 10;
            this.LblStatus.Text = "状態";
            // 
            // LblNote
            // 
            this.LblNote.AutoSize = true;
            this.LblNote.Location = new System.Drawing.Point(16, 262);
            this.LblNote.Name = "LblNote";
            this.LblNote.Size = new System.Drawing.Size(59, 12);
            this.LblNote.TabIndex = 11;
            this.LblNote.Text = "サーバ備考";
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(224, 317);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(96, 32);
            this.BtnCancel.TabIndex = 7;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // BtnCommit
            // 
            this.BtnCommit.Location = new System.Drawing.Point(85, 317);
            this.BtnCommit.Name = "BtnCommit";
            this.BtnCommit.Size = new System.Drawing.Size(96, 32);
            this.BtnCommit.TabIndex = 6;
            this.BtnCommit.Text = "変更";
            this.BtnCommit.UseVisualStyleBackColor = true;
            this.BtnCommit.Click += new System.EventHandler(this.BtnCommit_Click);
            // 
            // FrmEditDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 361);
            this.Controls.Add(this.BtnCommit);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.LblNote);
            this.Controls.Add(this.LblStatus);
            this.Controls.Add(this.LblPassword);
            this.Controls.Add(this.LblId);
            this.Controls.Add(this.LblControlPanelUrl);
            this.Controls.Add(this.LblRemoteIP);
            this.Controls.Add(this.TxtNote);
            this.Controls.Add(this.CmbStatus);
            this.Controls.Add(this.TxtLoginPass);
            this.Controls.Add(this.TxtLoginId);
            this.Controls.Add(this.TxtControlPanelUrl);
            this.Controls.Add(this.TxtIpAddress);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(440, 399);
            this.MinimumSize = new System.Drawing.Size(440, 399);
            this.Name = "FrmEditDialog";
            this.Text = "編集";
            this.Load += new System.EventHandler(this.EditDialog_Load);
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
