// Stands in for the 翔晟 key control (ProgID OCXTOCHEN.OcxToChenCtrl.1) and its wrapper
// AxOCXTOCHENLib.AxOcxToChen, used by DetectionTool's 老翔晟 and 翔晟 for the key's device serial.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxOCXTOCHENLib
{
    public class AxOcxToChen : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Kind 4 is the key's device serial; the test key has no other.
        /// </summary>
        public string ReadSerial(int kind)
        {
            return kind == 4 ? TestKey.DeviceSerial : "";
        }
    }
}
