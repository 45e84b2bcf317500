// Stands in for the SZCA PKI key control (CLSID 31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6) and its
// wrappers AxSZCAPKIALib2.AxSZCAPKIA (NorvoBex's SZCA and GDZQCA) and AxSZCAPKIALib.AxSZCAPKIA
// (DetectionTool's 贵安); acts on the test key (TestKey). The key holds one certificate, which
// serves as the signing ("sc") and the encryption ("ec") certificate.
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VendorControls;

namespace AxSZCAPKIALib2
{
    public class AxSZCAPKIA : Control, ISupportInitialize
    {
        private string filter;
        private string filterP1;
        private bool detached;
        private X509Certificate2 envelopTo;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public bool AxInit()
        {
            return TestKey.Certificate.HasPrivateKey;
        }

        /// <summary>
        /// The filter is "usage;ca;...", e.g. "sc;szca;#;#;#;": its first part picks the signing
        /// ("sc") or encryption ("ec") certificate.
        /// </summary>
        public void AxSetCertFilterStr(string filter)
        {
            this.filter = filter;
        }

        public void AxSetCertFilterStrP1(string filter)
        {
            filterP1 = filter;
        }

        /// <summary>
        /// Opens the key's certificate that the filter asks for; false when it asks for none.
        /// </summary>
        public bool AxSetKeyStore()
        {
            return Selects(filter);
        }

        /// <summary>
        /// As AxSetKeyStore for the P1 (envelope) calls; the certificate opened becomes the
        /// recipient of AxEnvelopP1.
        /// </summary>
        public bool AxSetKeyStoreP1()
        {
            if (!Selects(filterP1))
            {
                return false;
            }
            envelopTo = TestKey.Certificate;
            return true;
        }

        /// <summary>
        /// "SN" serial number, "DN" subject, "TIMEE" end of validity.
        /// </summary>
        public string AxGetCertInfo(string item)
        {
            switch (item)
            {
                case "SN": return TestKey.SerialNumber;
                case "DN": return TestKey.SubjectDN;
                case "TIMEE": return TestKey.NotAfter;
                default: return "";
            }
        }

        public string AxGetCertData()
        {
            return TestKey.CertBase64;
        }

        public void AxSetDetach(bool detach)
        {
            detached = detach;
        }

        /// <summary>
        /// PKCS#7 signature (base64), detached when AxSetDetach(true) was called.
        /// </summary>
        public string AxSign(string data)
        {
            return TestKey.Sign(data, detached);
        }

        /// <summary>
        /// The signer's certificate (base64) when the detached signature is valid for the data,
        /// "" otherwise.
        /// </summary>
        public string AxVerifyDetach(string signed, string org)
        {
            System.Security.Cryptography.Pkcs.SignedCms cms = TestKey.CheckSigned(signed, org);
            return cms == null ? "" : Convert.ToBase64String(cms.SignerInfos[0].Certificate.RawData);
        }

        /// <summary>
        /// Takes the certificate given (base64) as the recipient of AxEnvelopP1; false when it is
        /// not one.
        /// </summary>
        public bool AxSetCert(string cert)
        {
            try
            {
                envelopTo = TestKey.FromBase64(cert);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string AxEnvelopP1(string data)
        {
            if (envelopTo == null)
            {
                throw new InvalidOperationException("No certificate to envelope to.");
            }
            return TestKey.Envelope(data, envelopTo);
        }

        public string AxDecodeP1(string data)
        {
            return TestKey.Open(data);
        }

        private static bool Selects(string filter)
        {
            string usage = filter == null ? "" : filter.Split(';')[0].ToLowerInvariant();
            return usage == "sc" || usage == "ec";
        }
    }
}

namespace AxSZCAPKIALib
{
    /// <summary>
    /// The other import of the same control, as DetectionTool uses it for the key's device serial.
    /// </summary>
    public class AxSZCAPKIA : AxSZCAPKIALib2.AxSZCAPKIA
    {
        /// <summary>
        /// Names the key's CSP; the test key answers to any.
        /// </summary>
        public void AxSetCSP(string csp)
        {
        }

        public string AxGetKeySeriesNumber()
        {
            return TestKey.DeviceSerial;
        }
    }
}
