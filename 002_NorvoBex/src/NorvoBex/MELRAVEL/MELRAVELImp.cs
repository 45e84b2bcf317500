/*
 * Wraps two COM components, created from fixed CLSIDs through late-bound reflection, to implement
 * the CommonCA operations for locating certificates, signing, verifying, encrypting and
 * decrypting. CAInit must run first, because every certificate lookup and crypto call goes through
 * the iTrusPTA and SecureTool instances it creates, and CAClose drops them. Lookups flow from
 * filterCerts, which gathers certificates for each issuer DN in ZtbDN, into a key-usage filter,
 * and the result lands in the shared AllCerts field. Each public getter re-runs InitSCert or
 * InitECert, so AllCerts always reflects the kind of certificate most recently requested.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Reflection;
using System.Data;
using Microsoft.Win32;

namespace NorvoBex.MELRAVEL
{
    /// <summary>
    /// 实现CommonCA类中的抽象方法
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule")]
    internal class MELRAVELImp : CommonCA
    {
        /// <summary>
        /// Certificate store object; its Filter and MyCertificates properties drive the lookups,
        /// and it also verifies signatures.
        /// </summary>
        object iTrusPTA;
        /// <summary>
        /// Second COM object, used only for message encryption and decryption with a certificate
        /// set on it beforehand.
        /// </summary>
        object SecureTool;
        /// <summary>
        /// Holds the issuer list from the most recent filterCerts call; it is overwritten on each
        /// call.
        /// </summary>
        string[] arrayIssuerDN;
        /// <summary>
        /// Shared result of the last InitSCert or InitECert; getters read AllCerts[0], so the first
        /// matching certificate is the one used.
        /// </summary>
        object[] AllCerts;

        /// <summary>
        /// Issuer DNs searched in order by filterCerts; certificates from every listed issuer are
        /// merged into one list.
        /// </summary>
        private string[] ZtbDN ={ "C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA", "C=CN, O=四川省数字证书认证管理中心有限公司, OU=绵阳市CA, CN=绵阳市CA", "C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA" };
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "PTA.iTrusPTA.1" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try 
            {
                // Both objects are created by CLSID, so a missing COM registration throws here;
                // the catch shows the message and returns 0 instead of 1.
                Type type = Type.GetTypeFromCLSID(new Guid("F1F0506B-E2DC-4910-9CFC-4D7B18FEA5F9"));
                iTrusPTA = Activator.CreateInstance(type);
                Type type1 = Type.GetTypeFromCLSID(new Guid("0AA5FDF3-548C-4907-96A3-8C12CAC1932D"));
                SecureTool = Activator.CreateInstance(type1);
                return 1; 
            }
            catch (Exception ex)
            { System.Windows.Forms.MessageBox.Show(ex.Message); return 0; }
        }

        /// <summary>
        /// Later calls that touch iTrusPTA or SecureTool fail until CAInit is called again.
        /// </summary>
        public override void CAClose()
        {
            iTrusPTA = null;
            SecureTool = null;
        }
        /// <summary>
        /// Always reports success; certificate state is loaded lazily by the getters, not here.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Returns certificates issued by any of the given DNs whose validity window matches
        /// dateFlag. The serialNumber argument is normalized but not compared against any
        /// certificate.
        /// </summary>
        private object[] filterCerts(string[] arrayIssuerDN, string dateFlag, string serialNumber)
        {
            ArrayList objList = new ArrayList();
            this.arrayIssuerDN = arrayIssuerDN;
            //锁有前两位不为0的情况
            if (String.IsNullOrEmpty(serialNumber))
                serialNumber = '0' + serialNumber;
            // A leading digit above 7 gets "00" prepended, for example "8a1f" becomes "008a1f" and
            // then stays lowercase; a non-digit first character makes Convert.ToInt16 throw.
            if(Convert.ToInt16(serialNumber.Substring(0,1))>7)
                serialNumber ="00"+ serialNumber;
            DataSet ds = new DataSet();
            serialNumber = serialNumber.ToLower();
            for (int i = 0; i < this.arrayIssuerDN.Length; i++)
            {
                // The filter is cleared and given a single issuer before MyCertificates is read,
                // so each pass of the loop sees only that issuer's certificates.
                object Filter = iTrusPTA.GetType().InvokeMember("Filter", BindingFlags.GetProperty, null, iTrusPTA, new object[] { });
                Filter.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, Filter, new object[] { });
                Filter.GetType().InvokeMember("Issuer", BindingFlags.SetProperty, null, Filter, new object[] { arrayIssuerDN[i] });
                object myCertificates = iTrusPTA.GetType().InvokeMember("MyCertificates", BindingFlags.GetProperty, null, iTrusPTA, new object[] { });
                int Count = Convert.ToInt32(myCertificates.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, myCertificates, new object[] { }));
                
                DateTime Now = DateTime.Now;
                if (Count > 0)
                {
                    // The collection is indexed from 1, so Item is read for j = 1..Count and the
                    // loop ends once j passes Count.
                    for (int j = 1; true; j++)
                    {
                        if (j > Count) break;
                        object Cert = myCertificates.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, myCertificates,
                                                                            new object[] { j });
                        object DateFrom = Cert.GetType().InvokeMember("ValidFrom", BindingFlags.GetProperty, null, Cert, null);
                        object DateTo = Cert.GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, Cert, null);
                        DateTime FromTime = Convert.ToDateTime(DateFrom);
                        DateTime ToTime = Convert.ToDateTime(DateTo);

                        // Unknown flags fall back to including every certificate, the same as "0".
                        switch (dateFlag)
                        {
                            case "0":
                                objList.Add(Cert);
                                break;
                            case "1"://已生效
                                if (FromTime < Now && Now < ToTime)
                                    objList.Add(Cert);
                                break;
                            // Keeps certificates whose expiry is under 30 days away: one expiring
                            // in 10 days has ToTime-30 twenty days in the past, so both tests
                            // pass.
                            case "2"://即将过期，30天
                                if (ToTime.AddDays(-30) < Now && Now < ToTime)
                                    objList.Add(Cert);
                                break;
                            // Also keeps certificates that are not yet valid, not only those
                            // already expired.
                            case "3"://已过期
                                if (Now < FromTime || ToTime < Now)
                                    objList.Add(Cert);
                                break;
                            default:
                                objList.Add(Cert);
                                break;
                        }
                    }
                }
            }

            return objList.ToArray();
        }
        public object[] filterCertsByKeyUsageSignature(object[] arrayCerts)
        {

            ArrayList objList = new ArrayList();
            // A certificate is kept when this bit is set in its KeyUsage value; for example 0xC0 &
            // 0x80 = 0x80 > 0 keeps it, while 0x20 drops it.
            int KeyUsageConstants = 0x080;
            for (int i = 0; i < arrayCerts.Length; i++)
            {
            object cVal = arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { });
            int x = Convert.ToInt32(cVal);
            if ((x & KeyUsageConstants) > 0) 
                objList.Add(arrayCerts[i]);
        }
            arrayCerts = objList.ToArray();
            return arrayCerts;
     }
        public object[] filterCertsByKeyUsageEncipherment(object[] arrayCerts)
        {

            ArrayList objList = new ArrayList();
            int KeyUsageConstants1 = 0x010;
            int KeyUsageConstants2 = 0x020;
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                object cVal = arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { });
                int x = Convert.ToInt32(cVal);
                // Either bit qualifies: KeyUsage 0x20 gives 0x20 & 0x30 = 0x20 and is kept, while
                // 0x80 gives 0 and is dropped.
                if ((x & (KeyUsageConstants1 | KeyUsageConstants2 )) > 0)
                    objList.Add(arrayCerts[i]);
            }
            arrayCerts = objList.ToArray();
            return arrayCerts;
        }
       
          /// <summary>
          /// Loads signing certificates into AllCerts. It returns true for zero or one match; with
          /// several it shows the warning and returns false, but AllCerts still holds all of them,
          /// and callers ignore the result and use the first.
          /// </summary>
          public  bool InitSCert()
        {
            try
            {
                // "0" disables date filtering, so expired certificates are included too.
                AllCerts = this.filterCerts(this.ZtbDN, "0", "");
                AllCerts =this.filterCertsByKeyUsageSignature(AllCerts);
                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                return true;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
          }

          /// <summary>
          /// Same as InitSCert but keeps certificates whose key usage allows encipherment.
          /// </summary>
          public bool InitECert()
          {
              try
              {
                  AllCerts = this.filterCerts(this.ZtbDN, "0","");
                  AllCerts = this.filterCertsByKeyUsageEncipherment(AllCerts);
                  if (AllCerts.Length == 1)
                  {
                      return true;
                  }
                  else if (AllCerts.Length > 1)
                  {
                      throw new Exception("系统检测到您有多把锁，请只插入一把！");
                  }
                  return true;

              }
              catch (Exception ex)
              {
                  System.Windows.Forms.MessageBox.Show(ex.Message);
                  return false;
              }
          }
        
        /// <summary>
        /// With no signing certificate, AllCerts[0] throws and the catch turns it into an empty
        /// string.
        /// </summary>
        public override string GetCertSN()
        {
            
            try
            {
                InitSCert();
                object SerialNumber = AllCerts[0].GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }); //公钥证书序列号
                return SerialNumber.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        public override string GetCertUnitName()
        {

            try
            {
                InitSCert();
                String cn = AllCerts[0].GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
                // Takes the text after ", CN=", appends a comma and cuts at the first comma. For
                // "O=Y, CN=Name, E=z" the substring is "Name, E=", which becomes "Name, E=," and
                // then "Name".
                cn = cn.Substring(cn.IndexOf(", CN=") + 5, cn.Length - cn.IndexOf(", CN=") - 6) + ',';
                return cn.Substring(0, cn.IndexOf(","));
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Unlike GetCertSN, this checks for an empty result instead of relying on a catch, and
        /// returns the expiry formatted with the current culture.
        /// </summary>
        public override string GetCertValidDate()
        {
            InitSCert();
            if (AllCerts == null || AllCerts.Length == 0)
                return "";
            object DateTo = AllCerts[0].GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, AllCerts[0], null);
           return Convert.ToDateTime(DateTo).ToString();
        }

        /// <summary>
        /// Returns the first configured issuer DN regardless of WhichDN or of which certificate was
        /// found.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            InitSCert();            
            return ZtbDN[0].ToString();
        }

        public override string GetCertConext()
        {
            InitSCert();
            if (AllCerts == null || AllCerts.Length == 0)
                return "";
            // The argument 2 is passed straight to the component's encoding method; its string
            // result is returned unchanged.
            object cert = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
            return cert.ToString(); 
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSCert();
                uint options = 0;
                // The assignments combine to 4 | 64 | 0x80000000 = 0x80000044, the flag value
                // handed to SignMessage.
                options = 4;
                options |= 0x80000000;
                options |= 64;
                object str64d = AllCerts[0].GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { strData, options });
                return str64d.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Only strOrgData and StrDs reach the verifier; the result is "1" for any non-null return
        /// and "0" for a null return or any exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                InitSCert();
                object vv = iTrusPTA.GetType().InvokeMember("VerifySignature", BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { strOrgData, StrDs, 1 });
                if (vv != null)
                {
                        return "1"; 
                }
                return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Same as GetCertConext but reads the encryption certificate, because InitECert replaces
        /// AllCerts first.
        /// </summary>
        public override string GetCertEncrypt()
        {
            InitECert();
            if (AllCerts == null || AllCerts.Length == 0)
                return "";
            object cert = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
            return cert.ToString();
        }
        /// <summary>
        /// An existing file path selects a certificate file; otherwise the encryption certificate
        /// found through iTrusPTA is used. Exceptions, including finding no certificate, propagate
        /// to the caller.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            if (System.IO.File.Exists(strCertPath))
            {
                this.ShowLog("\tMELRAVEL使用软证书加密");
                String context = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM header, footer and line breaks so only the base64 body is passed
                // to SetEncryptCertificate.
                context = context.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                context = context.Replace("\r", "");
                context = context.Replace("\n", "");
                SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { context });
                object secret = SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });
                return secret.ToString();
            }
            else
            {
                this.ShowLog("\tMELRAVEL使用CA锁加密");
                // Refreshes AllCerts to encryption certificates so index 0 is not a leftover
                // signing certificate.
                this.InitECert();
                object cert1 = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
                SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { cert1 });
                object secret = SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });
                return secret.ToString();
            }
        }
        /// <summary>
        /// InitECert runs first, but SecureTool receives no certificate here; decryption relies on
        /// the component's own key selection.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            InitECert();
            object SrcData = SecureTool.GetType().InvokeMember("DecryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });
            return SrcData.ToString();

        }
        /// <summary>
        /// Returns an empty builder, so there is no client script to emit.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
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
