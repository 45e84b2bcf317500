// Stands in for the 西部签章 COM class CWCATSALib.CWCATSAClass (ProgID CWCATSA.CWCATSACtrl.1),
// used by DetectionTool's 西部签章 for the key's device serial.
using VendorControls;

namespace CWCATSALib
{
    public class CWCATSAClass
    {
        public string GetSerialNum()
        {
            return TestKey.DeviceSerial;
        }
    }
}
