// Stands in for the vendor .NET library EStamper (EStamper.UI.MainForm, the 广东信鉴易 stamp viewer
// that DetectionTool shows in a panel, and EStamper.UI.Dialog.AppPreferences): shows which file
// it opened.
using System.Windows.Forms;
using VendorControls;

namespace EStamper.UI
{
    public class MainForm : UserControl
    {
        /// <summary>
        /// The stand-in has no buttons, so there is none to show or hide.
        /// </summary>
        public void Ep_SetButttonVisible(int index, bool visible)
        {
        }

        public void OpenFile(string path)
        {
            FileView.Show(this, path);
        }
    }
}

namespace EStamper.UI.Dialog
{
    public class AppPreferences
    {
        private static readonly AppPreferences instance = new AppPreferences();

        public static AppPreferences Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The user's button images; the stand-in has none.
        /// </summary>
        public string UserButton
        {
            get { return ""; }
        }
    }
}
