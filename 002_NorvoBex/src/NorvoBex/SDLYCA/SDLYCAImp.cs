/*
 * Serves the CommonCA operations through the axJITDSign1 control, which CAInit takes from a new
 * Form1 and CAClose drops. Most methods first call SetCert with a slot name and treat a zero
 * result as success. "SC" serves signing and certificate details, "DC" serves decryption and "EC"
 * is loaded just before encryption. After a successful SetCert, a method reads GetCertInfo or
 * calls DetachSign, EncryptEnvelop or DecryptEnvelop; on a nonzero result most return "" instead.
 */
using System;
using System.Text;
using AxJITDSIGNLib.SELTATRO;
namespace NorvoBex.SDLYCA
{
    internal class SDLYCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this field itself, so every caller shares the same array instance.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "JITDSIGN.JITDSignCtrl.1" };

        /// <summary>
        /// Methods without a catch throw NullReferenceException while this is null, before CAInit
        /// or after CAClose. CertInit returns 0 in that case and GetCertUnitName returns "".
        /// </summary>
        public AxJITDSign axJITDSign1;

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Any exception while building the form or reading its control makes CAInit return
                // 0; otherwise it returns 1.
                Form1 f = new Form1();
                axJITDSign1 = f.axJITDSign1;
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public override void CAClose()
        {
            axJITDSign1 = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Choose type 1 is set only here, so later SetCert calls in other methods run with
                // whatever type was last set.
                axJITDSign1.SetCertChooseType((1));
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == (0))
                {
                    return 1;//插入sin锁
                }
                return 0;

            }
            catch (Exception ex)
            {
                return 0;//未找到sin锁
            }
        }

        public override string GetCertSN()
        {
            if (axJITDSign1.SetCert("SC", "", "", "", "", "") == (0))
            {
                return axJITDSign1.GetCertInfo("SC", 2, "");
            }
            else
                return "";
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    // For info text "C=CN, CN=Unit", IndexOf gives 6 and the start is 9, so the
                    // result is "Unit". If "CN=" is absent, IndexOf gives -1 and the text from
                    // index 2 onward is returned.
                    return axJITDSign1.GetCertInfo("SC", 0, "").Substring(axJITDSign1.GetCertInfo("SC", 0, "").IndexOf("CN=") + 3);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            if (axJITDSign1.SetCert("SC", "", "", "", "", "") == (0))
            {
                return axJITDSign1.GetCertInfo("SC", 6, "");
            }
            else
                return "";
        }

        public override string GetCertDN(string WhichDN)
        {
            // The same fixed string is returned for any WhichDN, without using the control.
            return "CN = SDCA Root Authority C = CN";
        }

        public override string GetCertConext()
        {
            if (axJITDSign1.SetCert("SC", "", "", "", "", "") == (0))
            {
                return axJITDSign1.GetCertInfo("SC", 8, "");
            }
            else
                return "";
        }

        public override string SignData(string strData, short nDigest)
        {
            if (axJITDSign1.SetCert("SC", "", "", "", "", "") == (0))
            {
                // DataVerify checks this detached result with VerifyDetachedSign against the same
                // original data.
                return axJITDSign1.DetachSign("", strData);
            }
            else
                return "";
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // No SetCert call comes first here; only a zero result maps to "1".
            if (axJITDSign1.VerifyDetachedSign(StrDs, strOrgData) == (0))
            {
                return "1";
            }
            else
                return "0";
        }

        public override string GetCertEncrypt()
        {
            // This is the same value that GetEncryptSK copies into "EC" when no certificate file
            // exists.
            if (axJITDSign1.SetCert("DC", "", "", "", "", "") == (0))
            {
                return axJITDSign1.GetCertInfo("DC", 8, "");
            }
            else
                return "";
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSDLYCA使用软证书加密");
                // PEM text such as "-----BEGIN CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END
                // CERTIFICATE-----" becomes "AAAABBBB" after the markers and line breaks are
                // removed.
                string strCert = System.IO.File.ReadAllText(strCertPath)
                    .Replace("-----BEGIN CERTIFICATE-----", "")
                    .Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                // "EC" is set from the cleaned text, and EncryptEnvelop is called on strData right
                // after.
                axJITDSign1.SetCert("EC", "", "", "", "", strCert);
                return axJITDSign1.EncryptEnvelop("", strData);
            }
            else
            {
                ShowLog("\tSDLYCA使用CA锁加密");
                if (axJITDSign1.SetCert("DC", "", "", "", "", "") == (0))
                {
                    // This branch fills "EC" from the "DC" info value, where the file branch fills
                    // it from the file's text; both then call EncryptEnvelop the same way.
                    string Ispass = axJITDSign1.GetCertInfo("DC", 8, "");

                    axJITDSign1.SetCert("EC", "", "", "", "", Ispass);

                    return axJITDSign1.EncryptEnvelop("", strData);
                }
                else
                {
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            if (axJITDSign1.SetCert("DC", "", "", "", "", "") != (0))
            {
                return "";
            }
            else
            {
                // GetData is read only after DecryptEnvelop returns 0, so the order of these two
                // calls must be kept.
                int iret = axJITDSign1.DecryptEnvelop(strData);

                if (iret == 0)
                {
                    string strTemp = axJITDSign1.GetData();
                    return strTemp;
                }
                else
                    return "";
            }
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;

        }

        public override string GetServerCer()
        {
            return "";
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
