using System.Windows.Forms;

namespace NorvoBex.CFCA
{
    /// <summary>
    /// Hosts the key control that CFCAImp (and YCCAImp, YCNCAImp) takes from axDeCryptAx1.
    /// </summary>
    internal class Form1 : Form
    {
        public AxDECRYPTAXLib.AxDeCryptAx axDeCryptAx1;

        public Form1()
        {
            this.axDeCryptAx1 = new AxDECRYPTAXLib.AxDeCryptAx();
            ((System.ComponentModel.ISupportInitialize)(this.axDeCryptAx1)).BeginInit();
            this.Controls.Add(this.axDeCryptAx1);
            ((System.ComponentModel.ISupportInitialize)(this.axDeCryptAx1)).EndInit();
        }
    }
}
