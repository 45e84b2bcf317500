using System.Windows.Forms;

namespace NorvoBex.JXCA
{
    /// <summary>
    /// Hosts the key control that JXCAImp takes from axJITDSign2.
    /// </summary>
    internal class Form1 : Form
    {
        public AxJITDSIGNLib_JXCA.AxJITDSign axJITDSign2;

        public Form1()
        {
            this.axJITDSign2 = new AxJITDSIGNLib_JXCA.AxJITDSign();
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign2)).BeginInit();
            this.Controls.Add(this.axJITDSign2);
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign2)).EndInit();
        }
    }
}
