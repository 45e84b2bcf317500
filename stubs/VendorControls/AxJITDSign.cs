// Stands in for the JITDSign ActiveX control (ProgID JITDSIGN.JITDSignCtrl.1) and its wrappers
// AxJITDSIGNLib.SELTATRO.AxJITDSign (NorvoBex's SDLYCA) and AxJITDSIGNLib_JXCA.AxJITDSign (JXCA);
// acts on the test key (TestKey).
// The key holds one certificate, which serves as the signing ("SC") and the decryption ("DC")
// certificate and answers every issuer filter.
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VendorControls;

namespace AxJITDSIGNLib.SELTATRO
{
    public class AxJITDSign : Control, ISupportInitialize
    {
        private X509Certificate2 encryptTo;
        private string data;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void SetCertChooseType(int type)
        {
        }

        /// <summary>
        /// Selects a certificate: "SC"/"DC" the key's own, "EC" the certificate given (base64) as
        /// the recipient of EncryptEnvelop. 0 on success, -1 otherwise.
        /// </summary>
        public int SetCert(string certType, string a2, string a3, string a4, string issuer, string cert)
        {
            try
            {
                if (certType == "SC" || certType == "DC")
                {
                    return TestKey.Certificate.HasPrivateKey ? 0 : -1;
                }
                if (certType == "EC")
                {
                    encryptTo = TestKey.FromBase64(cert);
                    return 0;
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Item 0 subject (in the certificate's order, "O=..., CN=...", as the issuer filters the
        /// callers pass), 2 serial number, 6 end of validity, 8 certificate (base64).
        /// </summary>
        public string GetCertInfo(string certType, int item, string oid)
        {
            switch (item)
            {
                case 0: return TestKey.SubjectX500;
                case 2: return TestKey.SerialNumber;
                case 6: return TestKey.NotAfter;
                case 8: return TestKey.CertBase64;
                default: return "";
            }
        }

        /// <summary>
        /// Detached PKCS#7 signature (base64).
        /// </summary>
        public string DetachSign(string a1, string data)
        {
            return TestKey.Sign(data, true);
        }

        /// <summary>
        /// 0 when the signature is valid for the data, -1 otherwise.
        /// </summary>
        public int VerifyDetachedSign(string signed, string org)
        {
            return TestKey.Verify(signed, org) ? 0 : -1;
        }

        /// <summary>
        /// Envelopes the data to the certificate set with SetCert("EC", ...).
        /// </summary>
        public string EncryptEnvelop(string a1, string data)
        {
            if (encryptTo == null)
            {
                throw new InvalidOperationException("No encryption certificate set.");
            }
            return TestKey.Envelope(data, encryptTo);
        }

        /// <summary>
        /// Opens the envelope with the key; 0 on success (the text is then read with GetData), -1
        /// otherwise.
        /// </summary>
        public int DecryptEnvelop(string data)
        {
            try
            {
                this.data = TestKey.Open(data);
                return 0;
            }
            catch (Exception)
            {
                this.data = "";
                return -1;
            }
        }

        public string GetData()
        {
            return data;
        }
    }
}

namespace AxJITDSIGNLib_JXCA
{
    /// <summary>
    /// The same JITDSign control (CLSID 06CA9432-D9BD-4867-8475-770B131E1759) as imported for
    /// NorvoBex's JXCA.
    /// </summary>
    public class AxJITDSign : AxJITDSIGNLib.SELTATRO.AxJITDSign
    {
    }
}
