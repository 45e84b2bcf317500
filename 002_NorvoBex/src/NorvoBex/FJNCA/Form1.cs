using System.Windows.Forms;

namespace NorvoBex.FJNCA
{
    /// <summary>
    /// Hosts the key control that FJNCAImp takes from axFJCA_FUN_GT1.
    /// </summary>
    internal class Form1 : Form
    {
        public AxFJCA_FUN_GTLib.AxFJCA_FUN_GT axFJCA_FUN_GT1;

        public Form1()
        {
            this.axFJCA_FUN_GT1 = new AxFJCA_FUN_GTLib.AxFJCA_FUN_GT();
            ((System.ComponentModel.ISupportInitialize)(this.axFJCA_FUN_GT1)).BeginInit();
            this.Controls.Add(this.axFJCA_FUN_GT1);
            ((System.ComponentModel.ISupportInitialize)(this.axFJCA_FUN_GT1)).EndInit();
        }
    }
}
