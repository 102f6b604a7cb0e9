/*
 * Displays one server entity's login ID and password in two read-only text boxes and closes on its
 * single button. The entity comes in through the constructor and is copied into the boxes on Load.
 * With the parameterless constructor, the boxes show the values of a newly created
 * ServerMasterEntity.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelmeniaReference;

namespace VelroTec
{
    public class FrmConfirmIdPassDialog : Form
    {
        private TextBox TxtLoginId;
        private TextBox TxtPassword;
        private Label LblId;
        private Label LblPassword;
        private Button BtnClose;

        /// <summary>
        /// The constructor argument replaces this; the initial instance is used only under the
        /// parameterless constructor.
        /// </summary>
        private ServerMasterEntity server = new ServerMasterEntity();

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrmConfirmIdPassDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="prmServer">サーバエンティティ</param>
        public FrmConfirmIdPassDialog(ServerMasterEntity prmServer)
        {
            InitializeComponent();
            this.server = prmServer;
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void ConfirmIdPassDialog_Load(object sender, EventArgs e)
        {
            // The boxes are read-only and their text is never copied back, so this dialog does not
            // change the entity.
            this.TxtLoginId.Text = server.UserID;
            this.TxtPassword.Text = server.UserPassword;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmConfirmIdPassDialog));
            this.TxtLoginId = new System.Windows.Forms.TextBox();
            this.TxtPassword = new System.Windows.Forms.TextBox();
            this.LblId = new System.Windows.Forms.Label();
            this.LblPassword = new System.Windows.Forms.Label();
            this.BtnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TxtLoginId
            // 
            this.TxtLoginId.Location = new System.Drawing.Point(103, 25);
            this.TxtLoginId.Name = "TxtLoginId";
            this.TxtLoginId.ReadOnly = true;
            this.TxtLoginId.Size = new System.Drawing.Size(131, 19);
            this.TxtLoginId.TabIndex = 0;
            // 
            // TxtPassword
            // 
            this.TxtPassword.Location = new System.Drawing.Point(103, 64);
            this.TxtPassword.Name = "TxtPassword";
            this.TxtPassword.ReadOnly = true;
            this.TxtPassword.Size = new System.Drawing.Size(131, 19);
            this.TxtPassword.TabIndex = 1;
            // 
            // LblId
            // 
            this.LblId.AutoSize = true;
            this.LblId.Location = new System.Drawing.Point(32, 28);
            this.LblId.Name = "LblId";
            this.LblId.Size = new System.Drawing.Size(52, 12);
            this.LblId.TabIndex = 2;
            this.LblId.Text = "ログインID";
            // 
            // LblPassword
            // 
            this.LblPassword.AutoSize = true;
            this.LblPassword.Location = new System.Drawing.Point(32, 67);
            this.LblPassword.Name = "LblPassword";
            this.LblPassword.Size = new System.Drawing.Size(52, 12);
            this.LblPassword.TabIndex = 3;
            this.LblPassword.Text = "パスワード";
            // 
            // BtnClose
            // 
            this.BtnClose.Location = new System.Drawing.Point(88, 107);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(96, 32);
            this.BtnClose.TabIndex = 2;
            this.BtnClose.Text = "閉じる";
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmConfirmIdPassDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 151);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.LblPassword);
            this.Controls.Add(this.LblId);
            this.Controls.Add(this.TxtPassword);
            this.Controls.Add(this.TxtLoginId);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 189);
            this.MinimumSize = new System.Drawing.Size(300, 189);
            this.Name = "FrmConfirmIdPassDialog";
            this.Text = "ID/PASSの確認";
            this.Load += new System.EventHandler(this.ConfirmIdPassDialog_Load);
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
