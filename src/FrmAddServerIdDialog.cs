/*
 * Lets the user edit the set of server IDs in the server master table and then write the
 * differences back. Load fills the list box from PhpAccess.FindServerMaster. Add and Delete change
 * only the list box, so nothing reaches the table until Save runs, either from the save button or
 * from the hidden allocation button. Save reads the table again, compares it with the list as
 * strings, inserts new IDs and deletes removed ones. IsNumeric is public so the allocation dialog,
 * opened with this form as owner, can reuse it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using BelmeniaReference;

namespace VelroTec
{
    public class FrmAddServerIdDialog : Form
    {
        private Button BtnCancel;
        private Button BtnSave;
        /// <summary>
        /// Holds each ID as the decimal text of an int with no leading zeros, because both Load and
        /// BtnAdd_Click store the output of int ToString; Save compares these strings with the
        /// table's IDs.
        /// </summary>
        private ListBox LstServerId;
        private Label LblServerIdList;
        private TextBox TxtId;
        private Label LblId;
        private Button BtnAdd;
        private Button BtnDelete;
        private Button btnChangeDispachNum;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrmAddServerIdDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void AddServerIdDialog_Load(object sender, EventArgs e)
        {
            // Entries appear in the order FindServerMaster returns them; the list is sorted only
            // once the first Add sets Sorted.
            List<ServerMasterEntity> fmServerList = PhpAccess.FindServerMaster();
            foreach (ServerMasterEntity server in fmServerList)
            {
                this.LstServerId.Items.Add(server.ServerID.ToString());
            }
        }

        /// <summary>
        /// 追加ボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnAdd_Click(object sender, EventArgs e)
        {
            // An empty box is caught here before IsNumeric, so the user sees the enter-an-ID
            // prompt rather than the digits-only message.
            if (this.TxtId.Text == "" || this.TxtId.Text == null)
            {
                MessageBox.Show("IDを入力してください", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // This check ensures only ASCII digits that fit in an int reach int.Parse below. Signs,
            // spaces and full-width digits are rejected.
            if (!IsNumeric(this.TxtId.Text))
            {
                MessageBox.Show("設定できるのは数値のみです", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Any all-zero entry, such as "0" or "000", parses to 0 and is refused here.
            if (int.Parse(this.TxtId.Text) == 0)
            {
                MessageBox.Show("ID 0 は無効です", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The ID is listed without leading zeros, so "07" is caught as a duplicate of "7".
            string serverId = int.Parse(this.TxtId.Text).ToString();
            if (this.LstServerId.Items.Contains(serverId))
            {
                MessageBox.Show("すでに登録済みです", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            this.LstServerId.Items.Add(serverId);
            // Sorted makes the list box order its items as text, so "10" comes before "9"; setting
            // it also re-sorts the items loaded earlier.
            this.LstServerId.Sorted = true;
        }

        /// <summary>
        /// 削除ボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnDelete_Click(object sender, EventArgs e)
        {
            // The typed text is matched against the list exactly as entered, with no parsing, so
            // "07" does not find the entry "7".
            if (string.IsNullOrEmpty(this.TxtId.Text))
            {
                MessageBox.Show("IDを入力してください", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // リストに存在しないIDだったら終了
            if (!this.LstServerId.Items.Contains(this.TxtId.Text))
            {
                MessageBox.Show("登録されていないIDです", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only the list box changes; the row leaves the table when Save runs.
            this.LstServerId.Items.Remove(this.TxtId.Text);
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnSave_Click(object sender, EventArgs e)
        {
            Save();
            this.Close();
        }

        /// <summary>
        /// 保存実行
        /// </summary>
        private void Save()
        {
            // IDs are read from the table again at save time, so the comparison is against the
            // table's current contents rather than what Load saw.
            List<string> dbIdList = new List<string>();
            List<ServerMasterEntity> fmServerList = PhpAccess.FindServerMaster();
            foreach (ServerMasterEntity server in fmServerList)
            {
                dbIdList.Add(server.ServerID.ToString());
            }

            // 画面で追加されたものをテーブルに挿入する
            foreach (String serverID in this.LstServerId.Items)
            {
                // Example: the table holds 1 and 2 and the list holds 2 and 3; this loop inserts
                // 3, the next loop deletes 1, and 2 is left untouched.
                if (!dbIdList.Contains(serverID))
                {
                    DateTime tmNow = DateTime.Now;
                    ServerMasterEntity ent = new ServerMasterEntity();
                    ent.ServerID = int.Parse(serverID);
                    ent.ServerState = CommonDefine.ServerStatusMove;
                    ent.RegistDate = tmNow;
                    ent.UpdateDate = tmNow;
                    PhpAccess.InsertServerMaster(ent);
                }
            }

            // 画面で削除されたものをテーブルから削除する
            foreach (String serverID in dbIdList)
            {
                if (!this.LstServerId.Items.Contains(serverID))
                {
                    PhpAccess.DeleteServerMaster(int.Parse(serverID));
                }
            }
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void BtnCancel_Click(object sender, EventArgs e)
        {
            // Closing without Save drops every Add and Delete made in this session, since they
            // existed only in the list box.
            this.Close();
        }

        /// <summary>
        /// 正数値判定
        /// </summary>
        /// <param name="prmInput">入力値</param>
        public bool IsNumeric(string prmInput)
        {
            // Returns true only for one or more ASCII digits that fit in an int. An empty string
            // returns false, and leading zeros pass. This is public because FrmChangeDispachNum
            // calls it through its Owner.
            bool result = true;

            Regex regex = new Regex(@"^[0-9]+$");
            Match match = regex.Match(prmInput);

            if (!match.Success || !int.TryParse(prmInput, out _))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// サーバ割り当て数変更画面起動ボタン
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void btnChangeDispachNum_Click(object sender, EventArgs e)
        {
            // The allocation dialog works from the saved table, so pending list edits are saved
            // first; Cancel leaves both the list and the table as they are.
            DialogResult result = MessageBox.Show("現在の設定内容を保存します。よろしいですか?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
            {
                return;
            }

            this.Save();

            // Reading the table after Save hands the child dialog the IDs now stored, including
            // any just inserted.
            List<ServerMasterEntity> serverList = PhpAccess.FindServerMaster();

            FrmChangeDispachNum frmChangeDispach = new FrmChangeDispachNum(serverList);
            // Passing this form sets the child's Owner, which the child's save handler casts to
            // this type in order to call IsNumeric.
            frmChangeDispach.ShowDialog(this);
            // A form shown with ShowDialog is not disposed when it closes, so it is released here.
            frmChangeDispach.Dispose();
        }

        /// <summary>
        /// Windows フォーム デザイナ で生成されたコード
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAddServerIdDialog));
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnSave = new System.Windows.Forms.Button();
            this.LstServerId = new System.Windows.Forms.ListBox();
            this.LblServerIdList = new System.Windows.Forms.Label();
            this.TxtId = new System.Windows.Forms.TextBox();
            this.LblId = new System.Windows.Forms.Label();
            this.BtnAdd = new System.Windows.Forms.Button();
            this.BtnDelete = new System.Windows.Forms.Button();
            this.btnChangeDispachNum = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(161, 199);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(96, 32);
            this.BtnCancel.TabIndex = 4;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // BtnSave
            // 
            this.BtnSave.Location = new System.Drawing.Point(30, 199);
            this.BtnSave.Name = "BtnSave";
            this.BtnSave.Size = new System.Drawing.Size(96, 32);
            this.BtnSave.TabIndex = 3;
            this.BtnSave.Text = "保存";
            this.BtnSave.UseVisualStyleBackColor = true;
            this.BtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // LstServerId
            // 
            this.LstServerId.FormattingEnabled = true;
            this.LstServerId.ItemHeight = 12;
            this.LstServerId.Location = new System.Drawing.Point(153, 28);
            this.LstServerId.Name = "LstServerId";
            this.LstServerId.Size = new System.Drawing.Size(104, 100);
            this.LstServerId.TabIndex = 16;
            this.LstServerId.TabStop = false;
            // 
            // LblServerIdList
            // 
            this.LblServerIdList.AutoSize = true;
            this.LblServerIdList.Location = new System.Drawing.Point(151, 13);
            this.LblServerIdList.Name = "LblServerIdList";
            this.LblServerIdList.Size = new System.Drawing.Size(70, 12);
            this.LblServerIdList.TabIndex = 17;
            this.LblServerIdList.Text = "サーバID一覧";
            // 
            // TxtId
            // 
            this.TxtId.Location = new System.Drawing.Point(26, 28);
            this.TxtId.Name = "TxtId";
            this.TxtId.Size = new System.Drawing.Size(100, 19);
            this.TxtId.TabIndex = 0;
            // 
            // LblId
            // 
            this.LblId.AutoSize = true;
            this.LblId.Location = new System.Drawing.Point(24, 13);
            this.LblId.Name = "LblId";
            this.LblId.Size = new System.Drawing.Size(16, 12);
            this.LblId.TabIndex = 19;
            this.LblId.Text = "ID";
            // 
            // BtnAdd
            // 
            this.BtnAdd.Location = new System.Drawing.Point(26, 63);
            this.BtnAdd.Name = "BtnAdd";
            this.BtnAdd.Size = new System.Drawing.Size(100, 23);
            this.BtnAdd.TabIndex = 1;
            this.BtnAdd.Text = "追加";
            this.BtnAdd.UseVisualStyleBackColor = true;
            this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // BtnDelete
            // 
            this.BtnDelete.Location = new System.Drawing.Point(26, 102);
            this.BtnDelete.Name = "BtnDelete";
            this.BtnDelete.Size = new System.Drawing.Size(100, 23);
            this.BtnDelete.TabIndex = 2;
            this.BtnDelete.Text = "削除";
            this.BtnDelete.UseVisualStyleBackColor = true;
            this.BtnDelete.Click += new System.EventHandler(this.BtnDelete_Click);
            // 
            // btnChangeDispachNum
            // 
            this.btnChangeDispachNum.Location = new System.Drawing.Point(153, 134);
            this.btnChangeDispachNum.Name = "btnChangeDispachNum";
            this.btnChangeDispachNum.Size = new System.Drawing.Size(104, 23);
            this.btnChangeDispachNum.TabIndex = 20;
            this.btnChangeDispachNum.Text = "割当数変更";
            this.btnChangeDispachNum.UseVisualStyleBackColor = true;
            this.btnChangeDispachNum.Visible = false;
            this.btnChangeDispachNum.Click += new System.EventHandler(this.btnChangeDispachNum_Click);
            // 
            // FrmAddServerIdDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 249);
            this.Controls.Add(this.btnChangeDispachNum);
            this.Controls.Add(this.BtnDelete);
            this.Controls.Add(this.BtnAdd);
            this.Controls.Add(this.LblId);
            this.Controls.Add(this.TxtId);
            this.Controls.Add(this.LblServerIdList);
            this.Controls.Add(this.LstServerId);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnSave);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmAddServerIdDialog";
            this.Text = "サーバID追加";
            this.Load += new System.EventHandler(this.AddServerIdDialog_Load);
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
