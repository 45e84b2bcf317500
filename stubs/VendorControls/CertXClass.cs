// Stands in for the HSICCertX COM class HSICCERTXLib.CertXClass (ProgID HSICCertX.CertX.1), used
// by DetectionTool's 新点多签章 and 安徽多签章 for the key's device serial.
using VendorControls;

namespace HSICCERTXLib
{
    public class CertXClass
    {
        /// <summary>
        /// Device serial of the key at this index; the test key is the only one (index 0).
        /// </summary>
        public string Epoint_GetDevSN(int index)
        {
            return index == 0 ? TestKey.DeviceSerial : "";
        }
    }
}
