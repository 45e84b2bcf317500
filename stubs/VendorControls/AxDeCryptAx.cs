// Stands in for the CFCA decryption control (ProgID DECRYPTAX.DeCryptAxCtrl.1) and its wrapper
// AxDECRYPTAXLib.AxDeCryptAx, used by NorvoBex's CFCA (and YCCA, YCNCA through it); acts on the
// test key (TestKey).
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxDECRYPTAXLib
{
    public class AxDeCryptAx : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The certificate (base64) the envelope is addressed to, when it is the key's; "" when
        /// the envelope is for another certificate.
        /// </summary>
        public string GetCertFromTwiceEncryptedSK(string sk)
        {
            return TestKey.IsAddressedToKey(sk) ? TestKey.CertBase64 : "";
        }

        public string GetDeCryptSK(string sk)
        {
            return TestKey.Open(sk);
        }
    }
}
