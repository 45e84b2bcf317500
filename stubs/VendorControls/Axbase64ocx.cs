// Stands in for the base64ocx key control (CLSID 634ADAEE-BEDE-4F10-BB9E-A919CACBD465) and its
// wrapper Axbase64ocxLib.Axbase64ocx, used by NorvoBex's BTCA; acts on the test key (TestKey).
// The key holds one certificate, which serves for signing and encryption.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace Axbase64ocxLib
{
    public class Axbase64ocx : Control, ISupportInitialize
    {
        /// <summary>
        /// Names the key's CSP; the test key answers to any.
        /// </summary>
        public string cspName { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Serial number of the key's certificate.
        /// </summary>
        public string GetSn()
        {
            return TestKey.SerialNumber;
        }

        /// <summary>
        /// End of validity of the certificate given (base64).
        /// </summary>
        public string GetTime(string cert)
        {
            return TestKey.Date(TestKey.FromBase64(cert).NotAfter);
        }

        public string SignCert()
        {
            return TestKey.CertBase64;
        }

        public string EncCert()
        {
            return TestKey.CertBase64;
        }

        /// <summary>
        /// Envelopes the data to the key's certificate.
        /// </summary>
        public string XJCA_EnStr(string data)
        {
            return TestKey.Envelope(data, TestKey.Certificate);
        }

        public string XJCA_DeStr(string data)
        {
            return TestKey.Open(data);
        }
    }
}
