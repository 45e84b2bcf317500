// Stands in for the vendor library class AXSecurityLib.SignedMessage, used on the server side by
// NorvoBex's JLCA to check a PKCS#7 signature and read its signer and content.
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using VendorControls;

namespace AXSecurityLib
{
    public class SignedMessage
    {
        public bool Detached { get; set; }

        /// <summary>
        /// The self-signed test certificate has no chain, so this adds nothing.
        /// </summary>
        public bool CheckedCertificates { get; set; }

        public X509Certificate2 SignerCertificate { get; private set; }

        public byte[] SignedContent { get; private set; }

        /// <summary>
        /// Checks a base64 signature; content is the data of a detached one. When it verifies, the
        /// signer's certificate and the signed data are kept.
        /// </summary>
        public bool VerifyString(string signed, string content)
        {
            SignedCms cms = TestKey.CheckSigned(signed, Detached ? content : null);
            if (cms == null)
            {
                return false;
            }
            SignerCertificate = cms.SignerInfos[0].Certificate;
            SignedContent = cms.ContentInfo.Content;
            return true;
        }
    }
}
