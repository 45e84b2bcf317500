// Stands in for the TZ PDF viewer control and its wrapper AxTZPDFViewerLib.AxTZPDFViewer,
// DetectionTool's viewer for 陕西同智伟业: shows which file it opened.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxTZPDFViewerLib
{
    public class AxTZPDFViewer : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void OpenFile(string path, string a2)
        {
            FileView.Show(this, path);
        }
    }
}
