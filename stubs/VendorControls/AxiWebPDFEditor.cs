// Stands in for the 安证通 PDF editor control (ProgID PDFREADER_OCX.PDFReader_OCXCtrl.1) and its
// wrapper AxiWebPDFEditorLib.AxiWebPDFEditor, used by DetectionTool's 安证通 for the key's device
// serial.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxiWebPDFEditorLib
{
    public class AxiWebPDFEditor : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public string GetKeyID()
        {
            return TestKey.DeviceSerial;
        }
    }
}
