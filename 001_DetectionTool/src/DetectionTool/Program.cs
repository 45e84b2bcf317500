using System;
using System.Windows.Forms;

namespace DetectionTool
{
    static class Program
    {
        /// <summary>
        /// The WinForms UI thread and the COM controls it hosts need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
