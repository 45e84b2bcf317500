using System.Windows.Forms;

namespace NorvoBex.JLCA
{
    /// <summary>
    /// Hosts the key control that JLCAImp takes from axAXSecurity1.
    /// </summary>
    internal class JLFrm : Form
    {
        public AxAXSECURITYLib.JL.AxAXSecurity axAXSecurity1;

        public JLFrm()
        {
            this.axAXSecurity1 = new AxAXSECURITYLib.JL.AxAXSecurity();
            ((System.ComponentModel.ISupportInitialize)(this.axAXSecurity1)).BeginInit();
            this.Controls.Add(this.axAXSecurity1);
            ((System.ComponentModel.ISupportInitialize)(this.axAXSecurity1)).EndInit();
        }
    }
}
