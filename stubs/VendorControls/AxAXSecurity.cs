// Stands in for the AXSecurity key control (CLSID F5A1E785-0D4A-4E07-A3E7-15B1D3AF52E6) and its
// wrapper AxAXSECURITYLib.JL.AxAXSecurity, used by NorvoBex's JLCA; acts on the test key
// (TestKey). The key holds one certificate, for signing (usage 1) and encryption (usage 2).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VendorControls;

namespace AxAXSECURITYLib.JL
{
    public class AxAXSecurity : Control, ISupportInitialize
    {
        private readonly List<X509Certificate2> recipients = new List<X509Certificate2>();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Opens the key's certificate when subject is empty or part of its subject.
        /// </summary>
        public bool OpenCert(int type, string subject, int usage)
        {
            return Matches(subject);
        }

        /// <summary>
        /// Item 1 subject, 2 serial number, 3 issuer, 5 certificate (base64).
        /// </summary>
        public string GetCertInfo(int item, string oid)
        {
            switch (item)
            {
                case 1: return TestKey.SubjectDN;
                case 2: return TestKey.SerialNumber;
                case 3: return TestKey.IssuerDN;
                case 5: return TestKey.CertBase64;
                default: return "";
            }
        }

        public string GetCertEndDate()
        {
            return TestKey.Certificate.NotAfter.ToString("yyyy-MM-dd");
        }

        public void SetSignerCert(int type, string subject)
        {
            if (!Matches(subject))
            {
                throw new ArgumentException("No certificate with subject " + subject + " on the key.");
            }
        }

        /// <summary>
        /// PKCS#7 signature (base64), holding the data unless detached.
        /// </summary>
        public string SignString(string data, bool detached)
        {
            return TestKey.Sign(data, detached);
        }

        /// <summary>
        /// Checks a signature; org is the data of a detached one, and, when given, the data that
        /// an attached one must hold. The self-signed test certificate has no chain, so checkCert
        /// adds nothing.
        /// </summary>
        public bool VerifyString(string signed, bool detached, bool checkCert, string org)
        {
            SignedCms cms = TestKey.CheckSigned(signed, detached ? org : null);
            return cms != null && (detached || org == "" || TestKey.Content(cms) == org);
        }

        public void RemoveAllCertEncodes()
        {
            recipients.Clear();
        }

        /// <summary>
        /// Adds a certificate (base64) to the recipients of the envelope.
        /// </summary>
        public void AddCertEncode(string certBase64)
        {
            recipients.Add(TestKey.FromBase64(certBase64));
        }

        public string PubKeyEncryptString(string data)
        {
            return TestKey.Envelope(data, recipients.ToArray());
        }

        /// <summary>
        /// Adds the key's certificate with this subject to the recipients of the envelope.
        /// </summary>
        public void AddRecipientCert(int type, string subject)
        {
            if (!Matches(subject))
            {
                throw new ArgumentException("No certificate with subject " + subject + " on the key.");
            }
            if (!recipients.Contains(TestKey.Certificate))
            {
                recipients.Add(TestKey.Certificate);
            }
        }

        public string EncryptString(string data)
        {
            return TestKey.Envelope(data, recipients.ToArray());
        }

        public string DecryptString(string data)
        {
            return TestKey.Open(data);
        }

        private static bool Matches(string subject)
        {
            return string.IsNullOrEmpty(subject) || TestKey.SubjectDN.Contains(subject);
        }
    }
}
