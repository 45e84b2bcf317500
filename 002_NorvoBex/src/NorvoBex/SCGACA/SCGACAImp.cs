/*
 * Wraps two COM components, reached by late binding, so the program can read, sign with and
 * encrypt to a certificate held on an inserted key. It also emits the same logic as browser
 * script. CAInit creates both components and must run before any other member, since every later
 * call dispatches through them by name with InvokeMember; CAClose drops them. Certificate lookups
 * go through filterCerts, which collects store entries for each issuer DN in ZtbDN, then through a
 * key-usage filter: InitSCert keeps signing-capable entries and InitECert encipherment-capable
 * ones, both stored in the shared AllCerts field. Each getter re-runs one of these and reads
 * AllCerts[0], so the latest Init call decides which certificate a member sees.
 */
using System;
using System.Runtime.InteropServices;//调用到dll里的一些方法
using System.Windows.Forms;
using System.Collections;
using NorvoBex.SCCA;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Security;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Management;
using System.Web.UI;


namespace NorvoBex.SCGACA
{
    /// <summary>
    /// Overrides the SCCAImp operations with calls into the COM objects held in iTrusPTA and
    /// SecureTool; none of the members below hold a typed reference to them, so every property and
    /// method name is resolved by string at run time.
    /// </summary>
    class SCGACAImp : SCCAImp
    {
        /// <summary>
        /// COM object created in CAInit from a fixed CLSID; it supplies the certificate store
        /// (Filter, MyCertificates) and VerifySignature, and is null before CAInit and after
        /// CAClose.
        /// </summary>
        private Object iTrusPTA;
        /// <summary>
        /// Second COM object created in CAInit; it is used only for SetEncryptCertificate,
        /// EncryptMessage and DecryptMessage.
        /// </summary>
        private Object SecureTool;
        /// <summary>
        /// Set by filterCerts to the issuer list it was last given; nothing else in the class reads
        /// it back.
        /// </summary>
        private string[] arrayIssuerDN;
        /// <summary>
        /// Result of the most recent InitSCert or InitECert, shared by every getter that reads
        /// element 0. It is replaced on each call and set to an empty array when more than one
        /// certificate matches.
        /// </summary>
        Object[] AllCerts;
        /// <summary>
        /// Issuer DNs that filterCerts searches in order; certificates found under earlier entries
        /// come first in AllCerts. The same list is repeated inside the script built by EpClientJS,
        /// so the two copies must be kept in step.
        /// </summary>
        private string[] ZtbDN = new string[] { "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA", "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA", "C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA", "C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA", "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA", "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA", "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA", "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA" };
        /// <summary>
        /// Two ProgIDs handed to callers through GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "PTA.iTrusPTA.1" };


        /// <summary>
        /// Returns the shared ProgIDS array itself, not a copy, so a caller that writes into it
        /// changes what later callers receive.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        //CA初始化函数
        public override int CAInit(int CAType)
        {
            try
            {
                // Both objects are created from CLSIDs rather than ProgIDs; if a class is not
                // registered the failure lands in the catch below and CAInit reports 0.
                System.Type myType = System.Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                iTrusPTA = System.Activator.CreateInstance(myType);

                System.Type SecureToolType = System.Type.GetTypeFromCLSID(new Guid("0AA5FDF3-548C-4907-96A3-8C12CAC1932D"));
                SecureTool = System.Activator.CreateInstance(SecureToolType);

                // 1 means both objects were created; any exception from either creation gives 0
                // after the message box.
                return 1;
            }
            catch (Exception ex)
            {
                // Shows the error in a WinForms message box, so a failure here blocks until the
                // user dismisses it.
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        //Ca关闭函数
        public override void CAClose()
        {
            // After this, any member that dispatches through these fields throws a
            // NullReferenceException until CAInit runs again.
            iTrusPTA = null;
            SecureTool = null;
        }

        //证书初始化函数
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Does no work and ignores CertType and both certificate strings; certificates are
                // located on demand by InitSCert and InitECert instead.
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Collects certificates for each issuer in arrayIssuerDN and narrows them by the validity
        /// rule in dateFlag. For every issuer it clears the store filter, sets Issuer and then
        /// reads MyCertificates, so each pass reads the store after that issuer has been set.
        /// Results are concatenated in issuer order, and a certificate matching two listed issuers
        /// would appear twice. dateFlag "0" or any unknown value keeps every entry.
        /// </summary>
        private object[] filterCerts(string[] arrayIssuerDN, string dateFlag, string serialNumber)
        {
            ArrayList m_certs = new ArrayList();
            this.arrayIssuerDN = arrayIssuerDN;
            if (string.IsNullOrEmpty(serialNumber))
            {
                serialNumber = '0' + serialNumber;
            }

            if (Convert.ToInt16(serialNumber.Substring(0, 1)) > 7)
            {
                serialNumber = "00" + serialNumber;
            }

            DataSet CertFilter = new DataSet();

            serialNumber = serialNumber.ToLower();
            // An empty arrayIssuerDN skips the loop and yields an empty array.
            for (int i = 0; i < arrayIssuerDN.Length; i++)
            {
                //获取系统证书库
                object iTrusPTA_Filter = iTrusPTA.GetType().InvokeMember("Filter", System.Reflection.BindingFlags.GetProperty, null, iTrusPTA, new object[] { });
                iTrusPTA_Filter.GetType().InvokeMember("Clear", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA_Filter, new object[] { });
                iTrusPTA_Filter.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.SetProperty, null, iTrusPTA_Filter, new object[] { arrayIssuerDN[i] });
                Object iTrusPTA_Filter_MyCerts = iTrusPTA.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, iTrusPTA, new object[] { });

                // Count comes back as a variant, so it is converted before use; a count of zero
                // skips the inner loop for this issuer.
                int T_Count = Convert.ToInt32(iTrusPTA_Filter_MyCerts.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, iTrusPTA_Filter_MyCerts, new object[] { }));

                DateTime nowDate = new DateTime();
                if (T_Count > 0)
                {
                    // The certificate collection is indexed from 1 through Count inclusive, which
                    // is why j starts at 1.
                    for (int j = 1; j <= T_Count; j++)
                    {
                        object obj = iTrusPTA_Filter_MyCerts.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, iTrusPTA_Filter_MyCerts, new object[] { j });
                        object dtMyCertsValidFrom = obj.GetType().InvokeMember("ValidFrom", System.Reflection.BindingFlags.GetProperty, null, obj, null);
                        object dtMyCertsValidTo = obj.GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, obj, null);
                        DateTime validFrom = Convert.ToDateTime(dtMyCertsValidFrom);
                        DateTime validTo = Convert.ToDateTime(dtMyCertsValidTo);

                        // Each case ends in continue, which moves on to the next certificate in
                        // the for loop; break would have the same effect here because nothing
                        // follows the switch.
                        switch (dateFlag)
                        {
                            //0标识所有
                            case "0":
                                m_certs.Add(obj);
                                continue;

                            //1标识有效期内
                            case "1":
                                if (validFrom < nowDate && nowDate < validTo)
                                    m_certs.Add(obj);
                                continue;

                            //2标识在有效期到期前30天内
                            case "2":
                                // Keeps a certificate whose expiry lies within the next 30 days:
                                // for a ValidTo of 31 March, the window opens on 1 March, and the
                                // current time must fall after that and before expiry.
                                if (validTo.AddDays(-30) < nowDate && nowDate < validTo)
                                    m_certs.Add(obj);
                                continue;

                            //3标识证书无效
                            case "3":
                                // Keeps certificates outside their validity window, either not yet
                                // valid or already expired; this is the complement of case "1"
                                // except at the exact boundary instants.
                                if (nowDate < validFrom || validTo < nowDate)
                                    m_certs.Add(obj);
                                continue;

                            //默认返回所有
                            default:
                                m_certs.Add(obj);
                                continue;

                        }

                    }

                }
            }

            // Returns a plain object array holding the COM certificate objects, which the
            // key-usage filters take as input.
            return m_certs.ToArray();
        }

        /// <summary>
        /// Keeps only certificates whose KeyUsage value has the X.509 digitalSignature bit (0x80)
        /// set. KeyUsage is read as a variant, turned into text and parsed as an int, so a
        /// non-numeric value throws a FormatException out of this method.
        /// </summary>
        public object[] filterCertsByKeyUsageSignature(object[] arrayCerts)
        {
            ArrayList m_arrayCerts = new ArrayList();

            const int DIGITAL_SIGNATURE = 0x80;
            //验证密钥用法
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                object KeyUsage = arrayCerts[i].GetType().InvokeMember("KeyUsage", System.Reflection.BindingFlags.GetProperty, null, arrayCerts[i], new object[] { });
                string t_KeyUsage = KeyUsage.ToString();
                int KeyUsageYes = Convert.ToInt32(t_KeyUsage);
                // Example: KeyUsage 0xA0 (160) gives 160 & 0x80 = 0x80, so it is kept; 0x30 (48)
                // gives 0 and is dropped.
                if ((KeyUsageYes & DIGITAL_SIGNATURE) != 0)
                    m_arrayCerts.Add(arrayCerts[i]);
            }

            // The input array is not changed; a new array with the kept entries, in their original
            // order, is returned.
            arrayCerts = m_arrayCerts.ToArray();
            return arrayCerts;
        }

        /// <summary>
        /// Keeps certificates whose KeyUsage has either the dataEncipherment (0x10) or
        /// keyEncipherment (0x20) bit set. It is parsed the same way as in the signature filter.
        /// </summary>
        public object[] filterCertsByKeyUsageEncipherment(object[] arrayCerts)
        {
            ArrayList m_arrayCerts = new ArrayList();

            const int DATA_ENCIPHERMENT = 0x10;
            const int KEY_ENCIPHERMENT = 0x20;
            //验证密钥用法
            for (int i = 0; i < arrayCerts.Length; i++)
            {
                object KeyUsage = arrayCerts[i].GetType().InvokeMember("KeyUsage", System.Reflection.BindingFlags.GetProperty, null, arrayCerts[i], new object[] { });
                string t_KeyUsage = KeyUsage.ToString();
                int KeyUsageYes = Convert.ToInt32(t_KeyUsage);
                // Example: 0xA0 (160) & 0x30 = 0x20, so it is kept; 0x80 (128) & 0x30 = 0, so a
                // signing-only certificate is dropped.
                if ((KeyUsageYes & (DATA_ENCIPHERMENT | KEY_ENCIPHERMENT)) != 0)
                {
                    m_arrayCerts.Add(arrayCerts[i]);
                }
            }

            arrayCerts = m_arrayCerts.ToArray();
            return arrayCerts;

        }



        //判断锁是不是这个证书
        public bool InitSCert()
        {
            try
            {
                // Passes all listed issuers with dateFlag "0" and an empty serial number, so every
                // certificate under those issuers is a candidate whatever its dates.
                AllCerts = filterCerts(ZtbDN, "0", "");
                AllCerts = filterCertsByKeyUsageSignature(AllCerts);

                // Exactly one match leaves it in AllCerts[0]; zero matches also returns true but
                // leaves AllCerts empty, so callers that read element 0 must check the length or
                // catch the exception.
                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    // With several signing certificates present, AllCerts is cleared before
                    // throwing, so no later read picks one of them by accident.
                    AllCerts = new object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                    return true;

            }
            catch (Exception ex)
            {
                // The multiple-key exception and any COM or parsing error all end here as false,
                // and the message text is not passed on.
                return false;
            }
        }

        //判断锁是不是这个证书
        public bool InitECert()
        {
            try
            {

                AllCerts = filterCerts(ZtbDN, "0", "");
                AllCerts = filterCertsByKeyUsageEncipherment(AllCerts);

                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    AllCerts = new object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                    return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the serial number from the single signing certificate; with none found, or
        /// several, AllCerts[0] throws and the catch returns an empty string. InitSCert's return
        /// value is not checked.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                InitSCert();
                // SerialNumber is returned in whatever text form the COM object gives; it is not
                // normalised here.
                Object SerialNumber = AllCerts[0].GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, AllCerts[0], new object[] { });
                return SerialNumber.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the CN value from the signing certificate's Subject, or an empty string when no
        /// single certificate is found.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitSCert();
                string subject = AllCerts[0].GetType().InvokeMember("Subject", System.Reflection.BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
                // Takes everything after the first ", CN=" except the final character of the
                // subject, then appends a comma so the next line always finds one. Example: "C=CN,
                // CN=Acme, OU=D" has ", CN=" at 4, giving Substring(9, 19 - 4 - 6 = 9) = "Acme,
                // OU=", and then "Acme, OU=,".
                subject = subject.Substring(subject.IndexOf(", CN=") + 5, subject.Length - subject.IndexOf(", CN=") - 6) + ',';
                // Cuts at the first comma, so the earlier example yields "Acme".
                return subject.Substring(0, subject.IndexOf(","));
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's ValidTo as text formatted by DateTime.ToString under
        /// the current culture, or an empty string when AllCerts is empty. This method has no
        /// try/catch, so a conversion failure reaches the caller.
        /// </summary>
        public override string GetCertValidDate()
        {
            InitSCert();
            // This check covers both the zero-certificate case and the several-certificate case,
            // because InitSCert empties AllCerts in the latter.
            if (AllCerts == null || AllCerts.Length == 0)
                return "";
            Object dtCertValidDate = AllCerts[0].GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, AllCerts[0], null);
            DateTime d = Convert.ToDateTime(dtCertValidDate);
            return d.ToString();
        }

        /// <summary>
        /// Ignores WhichDN and the certificate found by InitSCert, and always returns the first
        /// issuer DN in ZtbDN.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            InitSCert();
            return ZtbDN[0].ToString();
        }

        /// <summary>
        /// Returns the signing certificate as exported by GetEncodedCert with argument 2, or an
        /// empty string when no single certificate was found.
        /// </summary>
        public override string GetCertConext()
        {
            InitSCert();
            if (AllCerts == null || AllCerts.Length == 0)
                return "";
            // The script in EpClientJS calls GetEncodedCert with the same argument for SignCert
            // and EncCert, so both sides export the same encoding.
            Object strGetCert = AllCerts[0].GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
            return strGetCert.ToString();
        }

        /// <summary>
        /// Signs strData with the signing certificate and returns the component's output as text;
        /// nDigest is not used. Any failure, including no certificate being found, returns an empty
        /// string.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSCert();

                // Fixed option flags passed to SignMessage.
                int opt = 100;
                Object strSignData = AllCerts[0].GetType().InvokeMember("SignMessage", System.Reflection.BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { strData, opt });
                return strSignData.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Checks a signature with the store component and returns "1" or "0" as text; only
        /// strOrgData and StrDs are used, and the certificate, digest, address, port and
        /// server-verify arguments are ignored.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                InitSCert();
                // A non-null result from VerifySignature counts as success, which matches the
                // script's "!= undefined" test in EpClientJS; any exception counts as failure.
                Object VerifyResult = iTrusPTA.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { strOrgData, StrDs, 1 });
                if (VerifyResult != null)
                {
                    //签章数据真实可靠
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

        /// <summary>
        /// Server-side verification is not performed; this always reports "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Like GetCertConext, but exports the encipherment certificate chosen by InitECert.
        /// </summary>
        public override string GetCertEncrypt()
        {
            InitECert();
            if (AllCerts == null || AllCerts.Length == 0)
                return "";
            Object strGetCert = AllCerts[0].GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
            return strGetCert.ToString();
        }

        /// <summary>
        /// Encrypts strData either to a certificate file at strCertPath or, when no file exists
        /// there, to the encipherment certificate on the key. A null or empty path makes
        /// File.Exists return false, so the key branch is taken.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\t" + "SCCA使用软证书加密");
                string scrtFile = System.IO.File.ReadAllText(strCertPath);
                // Strips the PEM header and footer lines and all line breaks, leaving only the
                // base64 body as one string for SetEncryptCertificate.
                scrtFile = scrtFile.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                scrtFile = scrtFile.Replace("\r", "");
                scrtFile = scrtFile.Replace("\n", "");
                SecureTool.GetType().InvokeMember("SetEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, SecureTool, new object[] { scrtFile });
                Object strEncryptData = SecureTool.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });
                return strEncryptData.ToString();
            }
            else
            {
                ShowLog("\t" + "SCCA使用CA锁加密");
                // With no single encipherment certificate, AllCerts is empty and the next line
                // throws IndexOutOfRangeException, which reaches the caller because this method
                // has no try/catch.
                InitECert();
                Object strGetCert = AllCerts[0].GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });
                SecureTool.GetType().InvokeMember("SetEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, SecureTool, new object[] { strGetCert });
                Object strEncryptData = SecureTool.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });
                return strEncryptData.ToString();
            }
        }

        /// <summary>
        /// Hands strData to SecureTool.DecryptMessage and returns the result as text. InitECert
        /// refreshes AllCerts first, but the decrypt call itself does not take a certificate
        /// argument.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            InitECert();
            Object strDecryptData = SecureTool.GetType().InvokeMember("DecryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });
            return strDecryptData.ToString();
        }

        /// <summary>
        /// Builds browser script that repeats the lookup, signing and encryption logic against page
        /// objects fetched with $$, using the same issuer list and key-usage bits as the C# code.
        /// The two branches define the same functions; the non-custom branch also writes each value
        /// it reads into a page field whose id starts with [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strb = new StringBuilder();
            // UseCustomLayOut is inherited from SCCAImp and selects whether results are only
            // returned or are also written into page fields.
            if (UseCustomLayOut)
            {
                strb.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA','C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                // Unlike the C# version, this script pads an odd-length serial number, prefixes
                // "00" when its first hex digit is above 7, and sets it on the filter. dateFlag is
                // compared as a number, so callers pass 0 rather than "0".
                strb.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                strb.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                strb.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                strb.AppendLine("var SignCerts=''; var EncCerts='';");
                strb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true; }");
                // The script filters remove rejected entries from the array in place with splice,
                // so SignCerts and EncCerts already hold the filtered list after these calls.
                strb.AppendLine("function InitSCert() { try { SignCerts = filterCerts(ZtbDN, 0, '');filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                strb.AppendLine("function InitECert() { try { EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                strb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();return SignCerts[0].SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; return fname.substring(0, fname.indexOf(','));}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();return SignCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();return EncCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); return d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Signing options are built by OR-ing the named flag values, so the result is one
                // bitmask passed to SignMessage.
                strb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {InitSCert();try{ var OUTPUT_BASE64 = 0x04; var\tFUNCOPT_NOALERT\t= 0x80000000; var opt = OUTPUT_BASE64|FUNCOPT_NOALERT ;var MIN_CERTSTORE = 0x40; opt = opt|MIN_CERTSTORE;return SignCerts[0].SignMessage(OrgData, opt);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
                strb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{InitSCert(); var OUTPUT_BASE64 = 0x64; var FUNCOPT_NOALERT = 0x80000000; var opt = OUTPUT_BASE64|FUNCOPT_NOALERT ; return SignCerts[0].SignMessage($$('iWebOA').HashFile(FilePath), opt); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {InitSCert();try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                strb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strb.AppendLine("EpCaObj.prototype.Bfjg = function () {InitSCert();return ZtbDN[0];}");
                strb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1; }");

            }
            else
            {
                // Same issuer list as the custom-layout branch; changes to the DNs must be made in
                // all three copies.
                strb.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA','C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                strb.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                strb.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                strb.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                strb.AppendLine("var SignCerts=''; var EncCerts='';");
                strb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true; }");
                strb.AppendLine("function InitSCert() { try {SignCerts = filterCerts(ZtbDN, 0, '');filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                strb.AppendLine("function InitECert() { try {EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                // Each getter in this branch also stores its return value in a page field such as
                // [PID]SN before returning it, so later form logic can read the field instead of
                // calling the key again.
                strb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();var rtn = SignCerts[0].SerialNumber;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; var rtn = fname.substring(0, fname.indexOf(','));$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();var rtn = SignCerts[0].GetEncodedCert(2);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();var rtn = EncCerts[0].GetEncodedCert(2);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Copies the input into [PID]OrgData before signing and the signature into [PID]DS
                // afterwards, so both values are kept on the page together.
                strb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData; InitSCert();try{ var OUTPUT_BASE64 = 0x04; var\tFUNCOPT_NOALERT\t= 0x80000000; var opt = OUTPUT_BASE64|FUNCOPT_NOALERT ;var MIN_CERTSTORE = 0x40; opt = opt|MIN_CERTSTORE;var rtn = SignCerts[0].SignMessage(OrgData, opt);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
                strb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{InitSCert(); var OUTPUT_BASE64 = 0x64; var FUNCOPT_NOALERT = 0x80000000; var opt = OUTPUT_BASE64|FUNCOPT_NOALERT ; return SignCerts[0].SignMessage($$('iWebOA').HashFile(FilePath), opt); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {InitSCert();try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                strb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                strb.AppendLine("EpCaObj.prototype.Bfjg = function () {InitSCert();return ZtbDN[0];}");
                strb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1; }");
            }

            return strb;
        }

    }
}
