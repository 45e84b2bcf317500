using System.Windows.Forms;

namespace NorvoBex.HNCA
{
    /// <summary>
    /// Hosts the key control that HNCAImp takes from axHncaCtrl1.
    /// </summary>
    internal class Form1 : Form
    {
        public AxHncaCtrlLib.AxHncaCtrl axHncaCtrl1;

        public Form1()
        {
            this.axHncaCtrl1 = new AxHncaCtrlLib.AxHncaCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl1)).BeginInit();
            this.Controls.Add(this.axHncaCtrl1);
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl1)).EndInit();
        }
    }
}
