// Stands in for the USB key behind every vendor control in this library: one test key, the
// certificate and private key in stubs/testkey/testkey.pfx (embedded here, with its password from
// stubs/testkey/password.txt). The controls sign, verify, envelope and open with it and answer
// certificate queries from its certificate.
using System;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace VendorControls
{
    internal static class TestKey
    {
        /// <summary>
        /// The device serial of the test key (its hardware number, which no certificate carries).
        /// </summary>
        public const string DeviceSerial = "20480001";

        private static X509Certificate2 key;

        /// <summary>
        /// The key's certificate with its private key, loaded once from the embedded PFX.
        /// </summary>
        public static X509Certificate2 Certificate
        {
            get
            {
                if (key == null)
                {
                    key = new X509Certificate2(ReadResource("testkey.pfx"), Encoding.UTF8.GetString(ReadResource("testkey.password.txt")).Trim());
                }
                return key;
            }
        }

        public static string CertBase64
        {
            get { return Convert.ToBase64String(Certificate.RawData); }
        }

        public static string SerialNumber
        {
            get { return Certificate.SerialNumber; }
        }

        /// <summary>
        /// "CN=Test Key User,O=Security Test": the most specific part first, no space after the
        /// commas.
        /// </summary>
        public static string SubjectDN
        {
            get { return Dn(Certificate.SubjectName, true, ","); }
        }

        /// <summary>
        /// "O=Security Test, CN=Test Key User": in the certificate's own order, ", " between.
        /// </summary>
        public static string SubjectX500
        {
            get { return Dn(Certificate.SubjectName, false, ", "); }
        }

        public static string IssuerDN
        {
            get { return Dn(Certificate.IssuerName, true, ","); }
        }

        public static string CommonName
        {
            get { return Certificate.GetNameInfo(X509NameType.SimpleName, false); }
        }

        public static string NotAfter
        {
            get { return Date(Certificate.NotAfter); }
        }

        public static string Date(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// A certificate given as base64 (DER) text.
        /// </summary>
        public static X509Certificate2 FromBase64(string cert)
        {
            return new X509Certificate2(Convert.FromBase64String(cert));
        }

        /// <summary>
        /// Signs the UTF-8 bytes of data with the key: base64 PKCS#7 (CMS) SignedData, detached or
        /// with the data inside, carrying the key's certificate.
        /// </summary>
        public static string Sign(string data, bool detached)
        {
            SignedCms cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)), detached);
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, Certificate);
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            cms.ComputeSignature(signer, true);
            return Convert.ToBase64String(cms.Encode());
        }

        /// <summary>
        /// Checks a PKCS#7 signature (the signature value against the certificate it carries; the
        /// self-signed test certificate has no chain to check). content is the signed data of a
        /// detached signature, or null when the data is inside. Returns the verified message, or
        /// null when the signature is malformed or does not match.
        /// </summary>
        public static SignedCms CheckSigned(byte[] signature, byte[] content)
        {
            try
            {
                SignedCms cms = content == null ? new SignedCms() : new SignedCms(new ContentInfo(content), true);
                cms.Decode(signature);
                cms.CheckSignature(true);
                return cms;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static SignedCms CheckSigned(string signature, string data)
        {
            try
            {
                return CheckSigned(Convert.FromBase64String(signature), data == null ? null : Encoding.UTF8.GetBytes(data));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static bool Verify(string signature, string data)
        {
            return CheckSigned(signature, data) != null;
        }

        /// <summary>
        /// The data carried by a verified attached signature, as text.
        /// </summary>
        public static string Content(SignedCms cms)
        {
            return Encoding.UTF8.GetString(cms.ContentInfo.Content);
        }

        /// <summary>
        /// True when the verified message was signed with the given certificate (base64).
        /// </summary>
        public static bool SignedBy(SignedCms cms, string cert)
        {
            return Convert.ToBase64String(cms.SignerInfos[0].Certificate.RawData) == cert;
        }

        /// <summary>
        /// Envelopes the UTF-8 bytes of data to the given certificates: base64 PKCS#7 (CMS)
        /// EnvelopedData.
        /// </summary>
        public static string Envelope(string data, params X509Certificate2[] recipients)
        {
            EnvelopedCms cms = new EnvelopedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)));
            CmsRecipientCollection to = new CmsRecipientCollection();
            foreach (X509Certificate2 cert in recipients)
            {
                to.Add(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, cert));
            }
            cms.Encrypt(to);
            return Convert.ToBase64String(cms.Encode());
        }

        /// <summary>
        /// Opens an envelope made to the key's certificate and gives back the text inside.
        /// Throws when it is not one.
        /// </summary>
        public static string Open(string envelope)
        {
            EnvelopedCms cms = new EnvelopedCms();
            cms.Decode(Convert.FromBase64String(envelope));
            cms.Decrypt(new X509Certificate2Collection(Certificate));
            return Encoding.UTF8.GetString(cms.ContentInfo.Content);
        }

        /// <summary>
        /// True when the envelope (base64) is addressed to the key's certificate.
        /// </summary>
        public static bool IsAddressedToKey(string envelope)
        {
            EnvelopedCms cms = new EnvelopedCms();
            cms.Decode(Convert.FromBase64String(envelope));
            foreach (RecipientInfo recipient in cms.RecipientInfos)
            {
                System.Security.Cryptography.Xml.X509IssuerSerial id = (System.Security.Cryptography.Xml.X509IssuerSerial)recipient.RecipientIdentifier.Value;
                if (id.SerialNumber == Certificate.SerialNumber && new X500DistinguishedName(id.IssuerName).Name == Certificate.IssuerName.Name)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Dn(X500DistinguishedName name, bool mostSpecificFirst, string separator)
        {
            string[] parts = name.Decode(X500DistinguishedNameFlags.Reversed | X500DistinguishedNameFlags.UseNewLines)
                .Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (!mostSpecificFirst)
            {
                Array.Reverse(parts);
            }
            return string.Join(separator, parts);
        }

        private static byte[] ReadResource(string name)
        {
            using (Stream s = typeof(TestKey).Assembly.GetManifestResourceStream(name))
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }
    }
}
