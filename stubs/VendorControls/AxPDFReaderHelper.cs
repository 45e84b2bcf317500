// Stands in for the iWebPDF helper control (ProgID ISIGNATUREPORTAL.iSignaturePortalCtrl.1) and
// its wrapper AxiWebPDFHelperLib.AxPDFReaderHelper, used by DetectionTool's 新金格 for the key's
// device serial.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxiWebPDFHelperLib
{
    public class AxPDFReaderHelper : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public string WebGetKeySN()
        {
            return TestKey.DeviceSerial;
        }
    }
}
