using System.Windows.Forms;

namespace NorvoBex.SZCA
{
    /// <summary>
    /// Hosts the key control that SZCAImp takes from axSZCAPKIA1.
    /// </summary>
    internal class Form1 : Form
    {
        public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA1;

        public Form1()
        {
            this.axSZCAPKIA1 = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((System.ComponentModel.ISupportInitialize)(this.axSZCAPKIA1)).BeginInit();
            this.Controls.Add(this.axSZCAPKIA1);
            ((System.ComponentModel.ISupportInitialize)(this.axSZCAPKIA1)).EndInit();
        }
    }
}
