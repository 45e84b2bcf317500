using System.Windows.Forms;

namespace NorvoBex.SDLYCA
{
    /// <summary>
    /// Hosts the key control that SDLYCAImp takes from axJITDSign1.
    /// </summary>
    internal class Form1 : Form
    {
        public AxJITDSIGNLib.SELTATRO.AxJITDSign axJITDSign1;

        public Form1()
        {
            this.axJITDSign1 = new AxJITDSIGNLib.SELTATRO.AxJITDSign();
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign1)).BeginInit();
            this.Controls.Add(this.axJITDSign1);
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign1)).EndInit();
        }
    }
}
