// Stands in for the FJCA toolkit control (CLSID 01419D2B-9ED5-4FB7-803F-27CC07F35384) and its
// wrapper AxFJCA_FUN_GTLib.AxFJCA_FUN_GT, used by NorvoBex's FJNCA; acts on the test key
// (TestKey). The key holds one certificate, which serves for signing (1) and encryption (2).
using System.ComponentModel;
using System.Security.Cryptography.Pkcs;
using System.Windows.Forms;
using VendorControls;

namespace AxFJCA_FUN_GTLib
{
    public class AxFJCA_FUN_GT : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public bool FJCA_OpenKey()
        {
            return TestKey.Certificate.HasPrivateKey;
        }

        /// <summary>
        /// Serial number of the key's certificate.
        /// </summary>
        public string FJCA_GetKeySerial()
        {
            return TestKey.SerialNumber;
        }

        public string FJCA_GetKeyCN()
        {
            return TestKey.CommonName;
        }

        public string FJCA_GetCertNotAfter()
        {
            return TestKey.NotAfter;
        }

        public string FJCA_ExportUserCert(int which)
        {
            return which == 1 || which == 2 ? TestKey.CertBase64 : "";
        }

        /// <summary>
        /// PKCS#7 signature (base64) that holds the data.
        /// </summary>
        public string FJCA_XSignData(string data)
        {
            return TestKey.Sign(data, false);
        }

        /// <summary>
        /// True when the signature is valid and was made with the certificate given (base64).
        /// </summary>
        public bool FJCA_XVerifySign(string signed, string cert)
        {
            SignedCms cms = TestKey.CheckSigned(signed, null);
            return cms != null && TestKey.SignedBy(cms, cert);
        }

        /// <summary>
        /// Envelopes the data to the certificate given (base64), or to the key's own when it is
        /// empty.
        /// </summary>
        public string FJCA_EncryptByPubkey(string cert, string data)
        {
            return TestKey.Envelope(data, cert == "" ? TestKey.Certificate : TestKey.FromBase64(cert));
        }

        public string FJCA_DecryptDataByPrivateKey(string data)
        {
            return TestKey.Open(data);
        }
    }
}
