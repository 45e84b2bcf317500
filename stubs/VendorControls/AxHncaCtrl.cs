// Stands in for the HNCA key control (ProgID HNCACTRL.HncaCtrlCtrl.1) and its wrappers
// AxHncaCtrlLib.AxHncaCtrl (NorvoBex's HNCA) and AxHncaCtrlLibN.AxHncaCtrl (DetectionTool's 郑州,
// through NorvoBex.HNNCA.Form1); acts on the test key (TestKey). The key holds one certificate,
// which serves as the signing ("SC") and the encryption ("EC") certificate.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxHncaCtrlLib
{
    public class AxHncaCtrl : Control, ISupportInitialize
    {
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
        /// Selects the key's signing ("SC") or encryption ("EC") certificate: 0 on success, -1
        /// otherwise.
        /// </summary>
        public int SetCert(string certType, string a2, string a3, string a4, string a5, string a6)
        {
            return certType == "SC" || certType == "EC" ? 0 : -1;
        }

        /// <summary>
        /// Item 0 subject, 2 serial number, 6 end of validity, 8 certificate (base64), 9 device
        /// serial.
        /// </summary>
        public string GetCertInfo(int item, string oid)
        {
            switch (item)
            {
                case 0: return TestKey.SubjectDN;
                case 2: return TestKey.SerialNumber;
                case 6: return TestKey.NotAfter;
                case 8: return TestKey.CertBase64;
                case 9: return TestKey.DeviceSerial;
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
        /// Envelopes the data to the certificate given (base64).
        /// </summary>
        public string EncryptEnvelop(string data, string cert)
        {
            return TestKey.Envelope(data, TestKey.FromBase64(cert));
        }

        public string DecryptEnvelop(string data)
        {
            return TestKey.Open(data);
        }
    }
}

namespace AxHncaCtrlLibN
{
    /// <summary>
    /// The newer import of the same control, with SetCertEx (certificate type plus algorithm).
    /// </summary>
    public class AxHncaCtrl : AxHncaCtrlLib.AxHncaCtrl
    {
        public int SetCertEx(string certType, string a2, string a3, string a4, string a5, string a6, string algorithm)
        {
            return SetCert(certType, a2, a3, a4, a5, a6);
        }
    }
}
