using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoBex
{
    /// <summary>
    /// Asks for the key's PIN. passText holds what was typed when OK was pressed, "" otherwise.
    /// </summary>
    public class frmPassWord : Form
    {
        public string passText = "";

        private Label lblPassWord;
        private TextBox txtPassWord;
        private Button btnOK;
        private Button btnCancel;

        public frmPassWord()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblPassWord = new Label();
            this.txtPassWord = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // lblPassWord
            //
            this.lblPassWord.AutoSize = true;
            this.lblPassWord.Location = new Point(12, 18);
            this.lblPassWord.Name = "lblPassWord";
            this.lblPassWord.Text = "请输入证书密码：";
            //
            // txtPassWord
            //
            this.txtPassWord.Location = new Point(12, 40);
            this.txtPassWord.Name = "txtPassWord";
            this.txtPassWord.PasswordChar = '*';
            this.txtPassWord.Size = new Size(256, 21);
            //
            // btnOK
            //
            this.btnOK.Location = new Point(112, 74);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(193, 74);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "取消";
            //
            // frmPassWord
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(280, 110);
            this.Controls.Add(this.lblPassWord);
            this.Controls.Add(this.txtPassWord);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPassWord";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "证书密码";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Copied only on OK; Cancel or closing the window leaves passText at its initial
            // value.
            this.passText = this.txtPassWord.Text;
            // Setting DialogResult closes a modal ShowDialog, which then returns OK.
            this.DialogResult = DialogResult.OK;
        }
    }
}
