using System.Windows.Forms;

namespace NorvoBex.HNNCA
{
    /// <summary>
    /// Hosts the key control that DetectionTool's 郑州 takes from axHncaCtrl.
    /// </summary>
    public class Form1 : Form
    {
        public AxHncaCtrlLibN.AxHncaCtrl axHncaCtrl;

        public Form1()
        {
            this.axHncaCtrl = new AxHncaCtrlLibN.AxHncaCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl)).BeginInit();
            this.Controls.Add(this.axHncaCtrl);
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl)).EndInit();
        }
    }
}
