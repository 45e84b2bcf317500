using System;
using System.Windows.Forms;

namespace TelneRa
{
    /// <summary>
    /// Asks once for the update channel: lists the areas of the config; OK sets MainArea and saves it.
    /// </summary>
    public class SelUrlForm : Form
    {
        private Label lblTip;
        private ListBox lstArea;
        private Button btnOK;
        private Button btnCancel;

        public SelUrlForm()
        {
            InitializeComponent();
            foreach (UpArea area in UpConfig.Instance.Areas)
            {
                // Each item is the UpArea itself; the list shows its ToString.
                lstArea.Items.Add(area);
            }
            if (lstArea.Items.Count > 0)
                lstArea.SelectedIndex = 0;
        }

        private void InitializeComponent()
        {
            this.lblTip = new Label();
            this.lstArea = new ListBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblTip
            // 
            this.lblTip.Location = new System.Drawing.Point(12, 9);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(260, 20);
            this.lblTip.Text = "请选择更新通道:";
            // 
            // lstArea
            // 
            this.lstArea.Location = new System.Drawing.Point(12, 32);
            this.lstArea.Name = "lstArea";
            this.lstArea.Size = new System.Drawing.Size(260, 124);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(116, 166);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 166);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.Text = "取消";
            // 
            // SelUrlForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 201);
            this.Controls.Add(this.lblTip);
            this.Controls.Add(this.lstArea);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelUrlForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "选择更新通道";
            this.ResumeLayout(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing selected, e.g. no areas in the config, OK does nothing and the dialog
            // stays open.
            UpArea area = lstArea.SelectedItem as UpArea;
            if (area == null)
                return;
            UpConfig.Instance.MainArea = area.Name;
            // Set in memory for this run and saved to the config as well.
            UpConfig.Instance.SaveValue("MainArea", area.Name);
            this.DialogResult = DialogResult.OK;
        }
    }
}
