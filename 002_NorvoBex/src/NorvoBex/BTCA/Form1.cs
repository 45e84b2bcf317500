using System.Windows.Forms;

namespace NorvoBex.BTCA
{
    /// <summary>
    /// Hosts the key control that BTCAImp takes from axbase64ocx1.
    /// </summary>
    internal class Form1 : Form
    {
        public Axbase64ocxLib.Axbase64ocx axbase64ocx1;

        public Form1()
        {
            this.axbase64ocx1 = new Axbase64ocxLib.Axbase64ocx();
            ((System.ComponentModel.ISupportInitialize)(this.axbase64ocx1)).BeginInit();
            this.Controls.Add(this.axbase64ocx1);
            ((System.ComponentModel.ISupportInitialize)(this.axbase64ocx1)).EndInit();
        }
    }
}
