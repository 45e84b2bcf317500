// Stands in for the 金格 signature control (ProgID iSignatureManage.SignatureManageCtrl) and its
// wrapper AxiSignaturePortalLib.AxiSignaturePortal, used by DetectionTool's 金格 for the key's
// device serial.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxiSignaturePortalLib
{
    public class AxiSignaturePortal : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The stand-in shows no messages of its own.
        /// </summary>
        public void WebShowInternalMsg(bool show)
        {
        }

        public string WebGetKeySn()
        {
            return TestKey.DeviceSerial;
        }
    }
}
