/*
 * Maps the CommonCA operations onto an ActiveX control taken from a new Form1 instance. CAInit
 * must run before any method that uses the control, because the field starts as null and CAClose
 * sets it back to null. Most certificate reads first select a certificate with SetCert, using "SC"
 * in most places and "EC" in GetCertEncrypt. They then read a numeric field through GetCertInfo.
 * Control status codes are translated so that a result of 0 becomes 1 or "1". Several server-side
 * members return empty values.
 */
using System;
using System.Text;
using AxHncaCtrlLib;
using System.Windows.Forms;

namespace NorvoBex.HNCA
{
    class HNCAImp : CommonCA
    {
        /// <summary>
        /// Null until CAInit succeeds; any method that uses it before then throws
        /// NullReferenceException.
        /// </summary>
        public AxHncaCtrlLib.AxHncaCtrl axHncaCtrl1 = null;
        /// <summary>
        /// GetProgID returns this same array instance, so callers share it.
        /// </summary>
        private string[] ProgIDS = new string[] { "HWPOSTIL.HWPostilCtrl.1", "HNCACTRL.HncaCtrlCtrl.1" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                Form1 frm = new Form1();
                axHncaCtrl1 = frm.axHncaCtrl1;
                
                
                // Returns 1 on success and 0 if creating the form throws.
                return 1;
            }
            catch (Exception )
            {
                return 0;
            }
        }

        public override void CAClose()
        {
            axHncaCtrl1 = null;
        }

        /// <summary>
        /// All three parameters are ignored; success means SetCert returned exactly 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {

            try
            {

                axHncaCtrl1.SetCertChooseType(1);
                int iRes = axHncaCtrl1.SetCert("SC", "", "", "", "", "");
                if (iRes == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception )
            {
                return 0;
            }
        }

        public override string GetCertSN()
        {
            // The SetCert result is ignored here, whereas SignData checks it.
            axHncaCtrl1.SetCert("SC", "", "", "", "", "");
            string sn = axHncaCtrl1.GetCertInfo(2, "");

            return sn;
        }

        public override string GetCertUnitName()
        {
            try
            {
                axHncaCtrl1.SetCert("SC", "", "", "", "", "");
                string ret = axHncaCtrl1.GetCertInfo(0, "");
                // Takes the text between "CN=" and ",O=". For "C=CN,CN=Alpha,O=Beta", the start is
                // 5+3=8 and the length is 13-8=5, giving "Alpha". If ",O=" is absent, the length
                // becomes negative, Substring throws, and the method returns "".
                return ret.Substring(ret.IndexOf("CN=") + 3, ret.IndexOf(",O=") - (ret.IndexOf("CN=") + 3));
            }
            catch (Exception )
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            // Does not call SetCert first, so it reads field 6 from whichever certificate the
            // control last selected.
            string validdate = axHncaCtrl1.GetCertInfo(6, "");
            return validdate;
        }

        public override string GetCertDN(string WhichDN)
        {

            // Returns this fixed string whatever WhichDN is.
            return "CN = HNCA O = HNCA L = ZZ S = HN C = CN";
        }

        public override string GetCertConext()
        {
            axHncaCtrl1.SetCert("SC", "", "", "", "", "");
            string context = axHncaCtrl1.GetCertInfo(8, "");

            return context;
        }

        public override string SignData(string strData, short nDigest)
        {
            int iRes = axHncaCtrl1.SetCert("SC", "", "", "", "", "");
            // Only negative codes count as failure here, while CertInit treats any nonzero code as
            // failure.
            if (iRes < 0)
            {
                MessageBox.Show("初始化证书失败！");
                return "";
            }

            string sign = axHncaCtrl1.DetachSign("", strData);

            return sign.ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Yields "1" only for a result of 0, and "0" for any other result or exception.
                // strCer, nDigest and the server arguments are not used.
                int iret = axHncaCtrl1.VerifyDetachedSign(StrDs, strOrgData);
                if (iret == 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            // Selects the "EC" certificate rather than "SC", then reads the same field 8 as
            // GetCertConext.
            axHncaCtrl1.SetCert("EC", "", "", "", "", "");
            string context = axHncaCtrl1.GetCertInfo(8, "");

            return context;
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {

            // If the file exists, the PEM markers and line breaks are stripped. For example,
            // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAB==\r\n-----END CERTIFICATE-----" becomes
            // "MIIBAB==" before it reaches EncryptEnvelop.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tHNCA使用软证书加密");
                string cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                string ret = axHncaCtrl1.EncryptEnvelop(strData, cert);
                
                return ret;
            }
            else
            {
                ShowLog("\tHNCA使用CA锁加密");
                // A negative code returns "" silently, with no message box as in SignData.
                int iRes = axHncaCtrl1.SetCert("SC", "", "", "", "", "");
                if (iRes < 0)
                {
                    return "";
                }
                string context = axHncaCtrl1.GetCertInfo(8, "");
                string ret = axHncaCtrl1.EncryptEnvelop(strData, context);
                
                return ret;
            }
        }
        public override string GetDecryptSK(string strData)
        {

            // Passes the envelope straight to the control and returns its result unchanged.
            string ret = axHncaCtrl1.DecryptEnvelop(strData);
            
            return ret;
        }


        /// <summary>
        /// This and the remaining overrides return an empty builder or an empty string without
        /// touching the control.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {

            StringBuilder Js = new StringBuilder();

            return Js;
        }

        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// 验证签名数据（业务应用服务端验证签名使用）
        /// </summary>
        /// <param name="OrgDate">原始数据</param>
        /// <param name="Cer">Cer编码</param>
        /// <param name="Ds">签名值</param>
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
