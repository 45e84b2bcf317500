using System.Windows.Forms;

namespace NorvoBex.GDZQCA
{
    /// <summary>
    /// Hosts the key control that GDZQCAImp takes from axSZCAPKIA2.
    /// </summary>
    internal class Form1 : Form
    {
        public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA2;

        public Form1()
        {
            this.axSZCAPKIA2 = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((System.ComponentModel.ISupportInitialize)(this.axSZCAPKIA2)).BeginInit();
            this.Controls.Add(this.axSZCAPKIA2);
            ((System.ComponentModel.ISupportInitialize)(this.axSZCAPKIA2)).EndInit();
        }
    }
}
