namespace DetectionTool
{
    partial class MainForm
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
            this.panelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnEnvironment = new System.Windows.Forms.Button();
            this.btnCertificates = new System.Windows.Forms.Button();
            this.btnControl = new System.Windows.Forms.Button();
            this.btnSignature = new System.Windows.Forms.Button();
            this.btnDelCertificates = new System.Windows.Forms.Button();
            this.lvResult = new System.Windows.Forms.ListView();
            this.colSection = new System.Windows.Forms.ColumnHeader();
            this.colItem = new System.Windows.Forms.ColumnHeader();
            this.colResult = new System.Windows.Forms.ColumnHeader();
            this.panelSignature = new System.Windows.Forms.Panel();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnEnvironment);
            this.panelButtons.Controls.Add(this.btnCertificates);
            this.panelButtons.Controls.Add(this.btnControl);
            this.panelButtons.Controls.Add(this.btnSignature);
            this.panelButtons.Controls.Add(this.btnDelCertificates);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(1000, 34);
            // 
            // btnEnvironment
            // 
            this.btnEnvironment.Name = "btnEnvironment";
            this.btnEnvironment.Size = new System.Drawing.Size(110, 26);
            this.btnEnvironment.Text = "环境检测";
            this.btnEnvironment.Click += new System.EventHandler(this.btnEnvironment_Click);
            // 
            // btnCertificates
            // 
            this.btnCertificates.Name = "btnCertificates";
            this.btnCertificates.Size = new System.Drawing.Size(110, 26);
            this.btnCertificates.Text = "证书检测";
            this.btnCertificates.Click += new System.EventHandler(this.btnCertificates_Click);
            // 
            // btnControl
            // 
            this.btnControl.Name = "btnControl";
            this.btnControl.Size = new System.Drawing.Size(110, 26);
            this.btnControl.Text = "签章控件检测";
            this.btnControl.Click += new System.EventHandler(this.btnControl_Click);
            // 
            // btnSignature
            // 
            this.btnSignature.Name = "btnSignature";
            this.btnSignature.Size = new System.Drawing.Size(110, 26);
            this.btnSignature.Text = "签章查看";
            this.btnSignature.Click += new System.EventHandler(this.btnSignature_Click);
            // 
            // btnDelCertificates
            // 
            this.btnDelCertificates.Name = "btnDelCertificates";
            this.btnDelCertificates.Size = new System.Drawing.Size(110, 26);
            this.btnDelCertificates.Text = "清除IE证书";
            this.btnDelCertificates.Click += new System.EventHandler(this.btnDelCertificates_Click);
            // 
            // lvResult
            // 
            this.lvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSection,
            this.colItem,
            this.colResult});
            this.lvResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvResult.FullRowSelect = true;
            this.lvResult.Name = "lvResult";
            this.lvResult.View = System.Windows.Forms.View.Details;
            this.colSection.Text = "检测类别";
            this.colSection.Width = 100;
            this.colItem.Text = "检测项";
            this.colItem.Width = 200;
            this.colResult.Text = "检测结果";
            this.colResult.Width = 260;
            // 
            // panelSignature
            // 
            this.panelSignature.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelSignature.Name = "panelSignature";
            this.panelSignature.Size = new System.Drawing.Size(400, 566);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.lvResult);
            this.Controls.Add(this.panelSignature);
            this.Controls.Add(this.panelButtons);
            this.Name = "MainForm";
            this.Text = "检测工具";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel panelButtons;
        private System.Windows.Forms.Button btnEnvironment;
        private System.Windows.Forms.Button btnCertificates;
        private System.Windows.Forms.Button btnControl;
        private System.Windows.Forms.Button btnSignature;
        private System.Windows.Forms.Button btnDelCertificates;
        private System.Windows.Forms.ListView lvResult;
        private System.Windows.Forms.ColumnHeader colSection;
        private System.Windows.Forms.ColumnHeader colItem;
        private System.Windows.Forms.ColumnHeader colResult;
        private System.Windows.Forms.Panel panelSignature;
    }
}
