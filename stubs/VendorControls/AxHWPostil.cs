// Stands in for the 点聚 HWPostil control (ProgID HWPOSTIL.HWPostilCtrl.1) and its wrapper
// AxHWPOSTILLib.AxHWPostil, used by DetectionTool's 点聚 for the key's device serial.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxHWPOSTILLib
{
    public class AxHWPostil : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// "GET_KEY_SERIALNUMBER" is the key's device serial; the stand-in has no other value.
        /// </summary>
        public string GetValue(string name)
        {
            return name == "GET_KEY_SERIALNUMBER" ? TestKey.DeviceSerial : "";
        }
    }
}
