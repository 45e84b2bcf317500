/*
 * Reads command-line switches into the shared UpConfig instance, then loads the configuration,
 * asks for a channel if none is set, and checks the network before building MainForm. The form is
 * shown unless the update check fails, or automation style finds nothing new.
 */
using System;
using System.Windows.Forms;


namespace UpdateApplication
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Switches match by prefix only. Any argument not starting with "-" is appended after
            // a space, which rejoins a config path that was split at spaces.
            foreach (string arg in args)
            {
                if (arg.StartsWith("-automation"))
                {
                    TelneRa.UpConfig.Instance.UpStyle = "automation";
                }
                else if (arg.StartsWith("-normal"))
                {
                    TelneRa.UpConfig.Instance.UpStyle = "normal";
                }
                else if (arg.StartsWith("-close"))
                {
                    // Only the part before the first comma is kept; "-close:1234,5" gives "1234".
                    TelneRa.UpConfig.Instance.MainHandle = arg.Substring("-close:".Length).Split(',')[0];
                }
                else if (arg.StartsWith("-version"))
                {
                    TelneRa.UpConfig.Instance.CurrentVersion = arg.Substring("-version:".Length);
                }
                else if(!arg.StartsWith("-"))
                {
                    TelneRa.UpConfig.Instance.ConfigPath = TelneRa.UpConfig.Instance.ConfigPath + " " + arg;
                }
            }

            // ConfigPath starts null, so the first append produces " path"; TrimStart removes that
            // leading space.
            if (TelneRa.UpConfig.Instance.ConfigPath != null)
                TelneRa.UpConfig.Instance.ConfigPath = TelneRa.UpConfig.Instance.ConfigPath.TrimStart(' ');
            if (string.IsNullOrEmpty(TelneRa.UpConfig.Instance.ConfigPath))
                TelneRa.UpConfig.Instance.ConfigPath = Application.StartupPath + "\\UPconfig.xml";

            // Init must succeed before MainArea or CheckNetwork are read; false ends the program.
            if (!TelneRa.UpConfig.Instance.Init())
                return;
            /////////////////判断通道 为空则提示选择通道
            if (string.IsNullOrEmpty(TelneRa.UpConfig.Instance.MainArea))
            {
                TelneRa.SelUrlForm frm = new TelneRa.SelUrlForm();
                frm.ShowDialog();
            }

            AlvorioSoftUpdateServer.Bizlogic.Log2.InsertLog("启动检查");
            //检查网络
            bool isNetuse = TelneRa.UpConfig.Instance.CheckNetwork();
            if (!isNetuse)
            {
                //当网络无法使用的情况下
                return;
            }

            TelneRa.MainForm frmMain = new TelneRa.MainForm();

            try
            {
                bool isExistVersion = frmMain.CheckHasUpdate();

                // In automation style with no new version, exit without showing a window; other
                // styles show the form either way.
                if (TelneRa.UpConfig.Instance.UpStyle == "automation" && !isExistVersion)
                    return;
            }
            catch (Exception ex)
            {
                MessageBox.Show("更新服务器出现异常!\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Application.Run(frmMain);
        }
    }
}
