/*
 * Runs the CA operations for USB-key certificates by driving two COM controls through late-bound
 * reflection calls, and also emits matching HTML object tags and JavaScript for the browser.
 * CAInit must run first to create the controls held in iTrusPTA and SecureTool, and CAClose drops
 * them. Each certificate operation rescans the key: filterCerts gathers certificates for every
 * issuer DN in ZtbDN, a key-usage filter narrows them to signing or encryption certificates, and
 * InitSCert or InitECert stores the result in the shared AllCerts field, accepting exactly one.
 * The getters then read AllCerts[0], and several of them turn failures into an empty string, false
 * or "0".
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.Text;
using System.Collections;

namespace NorvoBex.SCCA
{
	/// <summary>
	/// Keeps the two COM controls and the latest certificate scan as instance state, so every
	/// override below depends on CAInit having run on this same instance.
	/// </summary>
	internal class SCCAImp : CommonCA
    {
        #region 所需实现的接口

        /// <summary>
        /// Issuer DNs searched on each scan, in this order; filterCerts runs one control query per
        /// entry and GetCertDN returns entry 0. The generated script declares the same list in its
        /// own ZtbDN array, so an issuer added here must also be added to both script variants in
        /// EpClientJS.
        /// </summary>
        private string[] ZtbDN = new string[]{
"C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA",
"C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA",
"C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA",
"C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA","C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA",
"C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA",
"C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA",
"C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA"}
        ;

        //浏览器和USBKey驱动的相关信息
        private string[] ProgIDS = new string[]{"Foxit.FoxitReaderSDKCtrl.3","PTA.iTrusPTA.1"};

        /// <summary>
        /// Certificate-store control created in CAInit; filterCerts reads its Filter and
        /// MyCertificates properties and DataVerify calls its VerifySignature method. It is null
        /// before CAInit and after CAClose.
        /// </summary>
        private object iTrusPTA = null;//控件
        /// <summary>
        /// Control used only for the encryption envelope: GetEncryptSK loads a certificate into it
        /// and encrypts, and GetDecryptSK decrypts with it.
        /// </summary>
        private object SecureTool = null;//控件
        /// <summary>
        /// Set by filterCerts to the issuer list of the latest scan.
        /// </summary>
        private string[] arrayIssuerDN = null;//ZtbDN列表
        /// <summary>
        /// Result of the latest InitSCert or InitECert scan, shared by every getter. An encryption
        /// scan overwrites a signing scan and the reverse, which is why each getter runs its own
        /// scan instead of reading whatever is already here. It is null until the first scan.
        /// </summary>
        private object[] AllCerts = null;//最终的证书列表
        /// <summary>
        /// 获取ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller that writes into the array
            // changes what later calls see.
            return ProgIDS;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID gives a COM type for the class id; if the class is not
                // registered, the failure shows up when CreateInstance runs and lands in the catch
                // below.
                Type t1 = Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                iTrusPTA = Activator.CreateInstance(t1);
                Type t2 = Type.GetTypeFromCLSID(new Guid("0AA5FDF3-548C-4907-96A3-8C12CAC1932D"));
                SecureTool = Activator.CreateInstance(t2);
                // 1 means both controls exist. If the second creation fails, iTrusPTA stays set
                // while SecureTool stays null, and the method still reports 0.
                return 1;
            }
            catch (Exception ex)
            {
                // The dialog is modal, so 0 is returned only after the user dismisses it.
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            // After this, any reflection call on the controls throws NullReferenceException.
            // Methods with a catch turn that into an empty string, false or "0", and methods
            // without one let it reach the caller until CAInit runs again.
            this.iTrusPTA = null;
            this.SecureTool = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Returns 1 whatever the arguments; the certificate is located later, on each
                // call, by InitSCert or InitECert.
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 过滤证书
        /// </summary>
        /// <param name="arrayIssuerDN"></param>
        /// <param name="dateFlag">0-所有,1--有效,2--将失效(30天),3--失效</param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        private object[] filterCerts(string[] arrayIssuerDN, string dateFlag, string serialNumber)
        {
            // Collects matching certificates across all issuer DNs in list order and returns them
            // as an object[] of late-bound certificate items, which is empty when nothing matches.
            ArrayList m_certs = new ArrayList();

            int i = 0;
            this.arrayIssuerDN = arrayIssuerDN;

            // Normalises the serial number: an empty value becomes "0", and a value whose first
            // digit is above 7 gets "00" in front. For example "9a" becomes "009a" while "3f"
            // stays "3f"; the result is lowercased a few steps later.
            if (string.IsNullOrEmpty(serialNumber))
            {
                serialNumber = "0" + serialNumber;
            }
            // Convert.ToInt16 parses the first character as a decimal number, so that character
            // has to be a digit 0-9 for this line not to throw.
            if (Convert.ToInt16(serialNumber.Substring(0, 1)) > 7)
            {
                serialNumber = "00" + serialNumber;
            }

            DataSet dataSet1 = new DataSet();
            serialNumber = serialNumber.ToLower();
            for (i = 0; i < arrayIssuerDN.Length; i++)
            {

                // The filter is cleared and given this pass's issuer before MyCertificates is
                // read, so the read that follows uses this issuer as its filter.
                Object CertFilter = iTrusPTA.GetType().InvokeMember("Filter", BindingFlags.GetProperty, null, iTrusPTA, new object[] { });
                CertFilter.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, CertFilter, new object[] { });
                CertFilter.GetType().InvokeMember("Issuer", BindingFlags.SetProperty, null, CertFilter, new object[] { arrayIssuerDN[i] });
                Object t_Certs = iTrusPTA.GetType().InvokeMember("MyCertificates", BindingFlags.GetProperty, null, iTrusPTA, new object[] { });
                // Count arrives as a COM value, hence the Convert.ToInt32.
                int T_Certs_Count = Convert.ToInt32(t_Certs.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, t_Certs, new object[] { }));
                DateTime now = new DateTime();
                if (T_Certs_Count > 0)
                {
                    int j;
                    // The control's collection is indexed from 1 to Count inclusive, so j starts
                    // at 1.
                    for (j = 1; j <= T_Certs_Count; j++)
                    {
                        object item = t_Certs.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, t_Certs, new object[] { j });

                        object validFromStr = item.GetType().InvokeMember("ValidFrom", BindingFlags.GetProperty, null, item, null);
                        object validToStr = item.GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, item, null);
                        // Convert.ToDateTime parses string values with the current culture; a
                        // value it cannot parse throws and ends the whole scan, which InitSCert
                        // and InitECert turn into false.
                        DateTime validFrom = Convert.ToDateTime(validFromStr);
                        DateTime validTo = Convert.ToDateTime(validToStr);
                        // Date-flag rules, all measured against now: "0" and any unknown flag keep
                        // everything; "1" keeps a certificate only when now lies strictly between
                        // ValidFrom and ValidTo; "2" keeps one whose ValidTo falls within the 30
                        // days after now, so a ValidTo 10 days after now passes and one 40 days
                        // after now fails; "3" keeps one where now is before ValidFrom or after
                        // ValidTo.
                        switch (dateFlag)
                        {
                            case "0":
                                m_certs.Add(item);
                                break;
                            case "1":
                                if (validFrom < now && now < validTo)
                                    m_certs.Add(item);
                                break;
                            case "2":
                                if (validTo.AddDays(-30) < now && now < validTo)
                                    m_certs.Add(item);
                                break;
                            case "3":
                                if (now < validFrom || validTo < now)
                                    m_certs.Add(item);
                                break;
                            default:
                                m_certs.Add(item);
                                break;

                        }

                    }
                }
            }
            // ArrayList.ToArray returns object[], which the key-usage filters take directly.
            return m_certs.ToArray();
        }

        /// <summary>
        /// 过滤证书
        /// </summary>
        /// <param name="arrayCerts">证书列表</param>
        /// <returns>返回所有过滤好的证书</returns> 
        public object[] filterCertsByKeyUsageSignature(object[] arrayCerts)
        {
            // Keeps certificates whose KeyUsage has bit 0x80 set, the X.509 digitalSignature bit
            // in the first key-usage byte. For example, 0xC0 (192) AND 0x80 is nonzero, so that
            // certificate is kept, while 0x30 (48) AND 0x80 is 0, so it is dropped. Order is
            // preserved and an empty input gives an empty output.
            ArrayList alcerts = new ArrayList();
            Int32 DIGITAL_SIGNATURE = 0x80;

            for (int i = 0; i < arrayCerts.Length; i++)
            {
                // 如果为签名证书，arrayCerts[i].KeyUsage结果为 128
                object objArrayCertPros = arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { });
                Int32 intKeyUsageYes = Convert.ToInt32(objArrayCertPros);

                if ((intKeyUsageYes & DIGITAL_SIGNATURE) != 0)
                    alcerts.Add(arrayCerts[i]);
            }

            // 重新赋值到数组
            Object[] tempAryCert = alcerts.ToArray();
            // Only the local parameter is reassigned; the caller's array is left as it was and
            // gets the filtered copy through the return value.
            arrayCerts = null;
            arrayCerts = tempAryCert;

            return arrayCerts;
        }

        public object[] filterCertsByKeyUsageEncipherment(object[] arrayCerts)
        {
            ArrayList alcerts = new ArrayList();

            // Keeps certificates with either KEY_ENCIPHERMENT (0x20) or DATA_ENCIPHERMENT (0x10)
            // set. KeyUsage 0x30 or 0x20 passes and 0x80 alone fails, so a certificate carrying
            // both signature and encipherment bits, such as 0xA0, appears in both filtered lists.
            Int32 DATA_ENCIPHERMENT = 0x10;
            Int32 KEY_ENCIPHERMENT = 0x20;

            for (int i = 0; i < arrayCerts.Length; i++)
            {
                object objArrayCertPros = arrayCerts[i].GetType().InvokeMember("KeyUsage", BindingFlags.GetProperty, null, arrayCerts[i], new object[] { });
                Int32 intKeyUsageYes = Convert.ToInt32(objArrayCertPros);

                if ((intKeyUsageYes & (DATA_ENCIPHERMENT | KEY_ENCIPHERMENT)) != 0)
                {
                    alcerts.Add(arrayCerts[i]);
                }
            }

            // 重新赋值到数组
            Object[] tempAryCert = alcerts.ToArray();
            // As in the signature filter, this changes only the local parameter and not the
            // caller's array.
            arrayCerts = null;
            arrayCerts = tempAryCert;

            return arrayCerts;
        }

        /// <summary>
        /// 证书是否合法
        /// </summary> 
        /// <returns></returns>
        public bool InitSCert()
        {
            // Rescans the key and requires exactly one signing certificate. One gives true with
            // that certificate in AllCerts[0], and none gives false with AllCerts empty. More than
            // one clears AllCerts and throws, and the local catch turns that into false, so the
            // message text never reaches the caller. If the scan itself throws, AllCerts keeps its
            // value from the previous call.
            try
            {
                //获取所有证书
                AllCerts = filterCerts(this.ZtbDN, "0", "");
                //获取签名证书
                AllCerts = filterCertsByKeyUsageSignature(AllCerts);

                if (AllCerts.Length == 1)
                {
                    return true;
                }
                else if (AllCerts.Length > 1)
                {
                    // Emptied so that a following AllCerts[0] read fails instead of picking one of
                    // several certificates.
                    AllCerts = new object[0];
                    throw new Exception("系统检测到您有多把锁，请只插入一把！");
                }
                else
                    return false;
            }
            catch (Exception eSTK)
            {
                return false;
            }
        }

        /// <summary>
        /// 证书是否合法
        /// </summary> 
        /// <returns></returns>
        public bool InitECert()
        {
            // Same contract as InitSCert, but for encryption certificates. It writes the same
            // AllCerts field, so after it runs AllCerts[0] is the encryption certificate.
            try
            {
                //获取所有证书
                AllCerts = filterCerts(this.ZtbDN, "0", "");

                //获取加密证书（strCertInfo）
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
                    return false;
            }
            catch (Exception eSTK)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取客户端服务证书的序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // With zero or several certificates AllCerts is empty, so AllCerts[0] throws and
                // the catch yields an empty string.
                InitSCert();

                Object dSN = AllCerts[0].GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, AllCerts[0], new object[] { });
                // SerialNumber comes back as a COM value and is returned as its ToString text.
                return dSN.ToString();
            }
            catch (Exception eSTK)
            {
                return "";
            }
        }

        /// <summary>
        /// 获取CN
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                InitSCert();
                string fname = AllCerts[0].GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, AllCerts[0], new object[] { }).ToString();
                // Cuts the CN value out of Subject. For example, "O=Org, CN=UnitA, E=x" (length
                // 20) has ", CN=" at index 5, so Substring(10, 20-5-6=9) gives "UnitA, E=". The
                // appended comma guarantees that the next IndexOf finds one, and cutting at the
                // first comma leaves "UnitA".
                fname = fname.Substring(fname.IndexOf(", CN=") + 5, fname.Length - fname.IndexOf(", CN=") - 6) + ',';
                return fname.Substring(0, fname.IndexOf(","));
            }
            catch (Exception eSTK)
            {
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Only the InitSCert result guards the read below; there is no catch, so an exception
            // from the control or from Convert.ToDateTime reaches the caller.
            if (!InitSCert())
                return "";

            // 读取证书有效期
            Object dateStr = AllCerts[0].GetType().InvokeMember("ValidTo", BindingFlags.GetProperty, null, AllCerts[0], null);
            DateTime date = Convert.ToDateTime(dateStr);

            // DateTime.ToString() with no format uses the current culture's general pattern, so
            // the text differs between machines with different regional settings.
            return date.ToString();
        }

        /// <summary>
        /// 获取证书关联DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            InitSCert();
            // Returns the first issuer DN in ZtbDN, whatever certificate the scan found.
            return this.ZtbDN[0].ToString();
        }

        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            if (!InitSCert())
                return "";
            // 读取签名证书
            Object certEncoded = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });

            return certEncoded.ToString();
        }

        /// <summary>
        /// 用签名证书对数据签名
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">摘要算法--SGD_SM3 = 0x0101</param> 
        /// <returns></returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // Signs with AllCerts[0] using the fixed flag 0x04, the same value the generated
                // script's SignData passes. A missing certificate or a control error gives an
                // empty string.
                InitSCert();
                // 读取签名证书
                Object resultData = AllCerts[0].GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { strData, 0x04 });


                return resultData.ToString();
            }
            catch (Exception eSTK)
            {
                return "";
            }
        }

        /// <summary>
        /// 对数据签名进行验证,成功则返回"1"，否则返回"0"
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名证书</param>
        /// <param name="StrDs">待验签数据</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>		
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                InitSCert();
                // Passes the original data and the signature value StrDs with flag 0x01, matching
                // the script's VerifyData. Any non-null result counts as success, "1"; a null
                // result or an exception gives "0".
                Object boolResult = iTrusPTA.GetType().InvokeMember("VerifySignature", BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { strOrgData, StrDs, 0x01 });


                if (boolResult != null)
                    return "1";
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// 服务端的数据签名验证,成功则返回"1"，否则返回"0"
        /// </summary> 
        /// <returns></returns>	
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0", the failure value, for every input.
            return "0";
        }
        /// <summary>
        /// 用加密证书对数据加密
        /// </summary>
        /// <returns></returns> 
        public override string GetCertEncrypt()
        {
            // Runs an encryption-certificate scan, leaving AllCerts holding the encryption
            // certificate, and returns that certificate's encoding without encrypting anything.
            if (!this.InitECert())
                return "";
            // 读取加密证书
            Object certEncoded = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });

            return certEncoded.ToString();
        }

        /// <summary>
        /// 用于产生数字信封（加密密钥）
        /// </summary> 
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encryptCert = string.Empty;
            // A certificate file at strCertPath takes precedence over the key; otherwise the
            // encryption certificate comes from the key. Neither branch has a catch, so file or
            // control errors reach the caller.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSCCA使用软证书加密");
                encryptCert = System.IO.File.ReadAllText(strCertPath);
                // Strips the PEM header, footer and line breaks so the control receives the base64
                // body as a single line.
                encryptCert = encryptCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                encryptCert = encryptCert.Replace("\r", "");
                encryptCert = encryptCert.Replace("\n", "");

                SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { encryptCert });

                Object EncryptData = SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });

                return EncryptData.ToString();
            }
            else
            {
                ShowLog("\tSCCA使用CA锁加密");
                // When this scan leaves AllCerts empty, the AllCerts[0] read below throws to the
                // caller.
                this.InitECert();

                // 读取加密证书
                Object certEncoded = AllCerts[0].GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, AllCerts[0], new object[] { 2 });

                // Both branches set the certificate on SecureTool first and then pass only the
                // data to EncryptMessage.
                SecureTool.GetType().InvokeMember("SetEncryptCertificate", BindingFlags.InvokeMethod, null, SecureTool, new object[] { certEncoded });

                Object EncryptData = SecureTool.GetType().InvokeMember("EncryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });

                return EncryptData.ToString();

            }
        }
        /// <summary>
        /// 用于解数字信封（解密）
        /// </summary>   
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Decryption goes through SecureTool alone; the InitECert call only refreshes
            // AllCerts, and because there is no catch any control error reaches the caller.
            this.InitECert();
            Object resultData = SecureTool.GetType().InvokeMember("DecryptMessage", BindingFlags.InvokeMethod, null, SecureTool, new object[] { strData });


            return resultData.ToString();
        }

        /// <summary>
        /// CA的功能需要实现的JS，写出JS的时候不需要添加try catch和ThrowEx方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the browser script as text. The script reaches the controls through $$ by the
            // ids iTrusPTA, Ax and SecureTool, which are the ids EpClientObj emits.
            StringBuilder str = new StringBuilder();
            // Both branches emit the same functions. The non-custom branch also writes each value
            // it reads into a page element whose id is the literal token [PID] followed by a
            // suffix such as SN, CN or DS, before returning it.
            if (this.UseCustomLayOut)
            {
                str.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA','C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                // Script-side scan: it accepts a single DN string or an array, pads the serial
                // number to an even length and prefixes "00" when its first hex digit is above 7.
                // For example, "abc" becomes "0abc" and stays that way, while "9a" becomes "009a".
                // It then sets the serial number on the filter along with the issuer.
                str.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                // The script filters remove non-matching entries in place with splice and step i
                // back by one, so the element that slides into position i is still checked; they
                // return the same array they were given.
                str.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                str.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                str.AppendLine("var SignCerts=''; var EncCerts='';");
                str.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true; }");
                // The script's InitSCert fills the global SignCerts and returns true even when no
                // certificate is found. With several, it calls ThrowEx inside its own try, and any
                // exception raised there makes the function return false.
                str.AppendLine("function InitSCert() { try {SignCerts = filterCerts(ZtbDN, 0, '');filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                str.AppendLine("function InitECert() { try {EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                str.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();return SignCerts[0].SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; return fname.substring(0, fname.indexOf(','));}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();return SignCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();return EncCerts[0].GetEncodedCert(2);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Formats ValidTo as year-month-day hour:minute:second using getMonth()+1, because
                // JavaScript months count from 0, and without zero padding. A date with month
                // index 2, day 5 and time 9:05:07 yields text ending in "-3-5 9:5:7".
                str.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); return d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The script's SignData and SignFile sign with flag 0x04, and VerifyData and
                // VerifyFile check with 0x01, the same values SignData and DataVerify use in C#.
                str.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {InitSCert();try{ return SignCerts[0].SignMessage(OrgData, 0x04);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
                str.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{InitSCert();return SignCerts[0].SignMessage($$('iWebOA').HashFile(FilePath), 0x04); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {InitSCert();try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                str.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // The script's Decrypt runs no certificate scan, relies on SecureTool alone, and
                // appends the exception's description to its message.
                str.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                str.AppendLine("EpCaObj.prototype.Bfjg = function () {InitSCert();return ZtbDN[0];}");
                // CheckPin maps a falsy CheckUKeyPIN result to 0 and anything else to 1.
                str.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1; }");
            }
            else
            {
                str.AppendLine("var ZtbDN= new Array('C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEB CA','C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA', 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=SCEB CA, CN=SCEB CA','C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEGB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEB CA, CN=SCEB CA', 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=RSA Certificate System, CN=SCEB CA');");
                str.AppendLine("function filterCerts(arrayIssuerDN,dateFlag,serialNumber){var iTrusPTA = $$('iTrusPTA');var m_certs=new Array();var i=0;if(typeof(arrayIssuerDN)=='undefined'){arrayIssuerDN=new Array('')}else if(typeof(arrayIssuerDN)=='string'){arrayIssuerDN=new Array(arrayIssuerDN)}if(typeof(serialNumber)=='undefined')serialNumber='';if((serialNumber.length%2)==1)serialNumber='0'+serialNumber;if(parseInt(serialNumber.substr(0,1),16)>7)serialNumber='00'+serialNumber;serialNumber=serialNumber.toLowerCase();for(i=0;i<arrayIssuerDN.length;i++){var CertFilter=iTrusPTA.Filter;CertFilter.Clear();CertFilter.Issuer=arrayIssuerDN[i];CertFilter.SerialNumber=serialNumber;var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo)m_certs.push(t_Certs(j));break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo)m_certs.push(t_Certs(j));break;case 3:if(now<validFrom||validTo<now)m_certs.push(t_Certs(j));break;default:m_certs.push(t_Certs(j));break}}}} return m_certs;}");
                str.AppendLine("function filterCertsByKeyUsageSignature(arrayCerts){var DIGITAL_SIGNATURE = 0x80;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&DIGITAL_SIGNATURE;if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                str.AppendLine("function filterCertsByKeyUsageEncipherment(arrayCerts){var DATA_ENCIPHERMENT = 0x10;var KEY_ENCIPHERMENT  = 0x20;var KeyUsageYes=true;for(var i=0;i<arrayCerts.length;i++){KeyUsageYes=arrayCerts[i].KeyUsage&(DATA_ENCIPHERMENT|KEY_ENCIPHERMENT);if(!KeyUsageYes){arrayCerts.splice(i,1);i--}}return arrayCerts}");
                str.AppendLine("var SignCerts=''; var EncCerts='';");
                str.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true; }");
                str.AppendLine("function InitSCert() { try {SignCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageSignature(SignCerts); if (SignCerts.length == 1){return true;}else if(SignCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                str.AppendLine("function InitECert() { try {EncCerts = filterCerts(ZtbDN, 0, ''); filterCertsByKeyUsageEncipherment(EncCerts); if (EncCerts.length == 1){return true;}else if(EncCerts.length > 1){ThrowEx('系统检测到您有多把锁，请只插入一把！');} else return true;}catch (ex) { return false;} }");
                // Same function as in the custom branch, except that the value is also stored in
                // the element with id [PID]SN before it is returned. The getters below follow the
                // same pattern, each with its own suffix.
                str.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert();var rtn = SignCerts[0].SerialNumber;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert();var fname = SignCerts[0].Subject; fname = fname.substring(fname.indexOf(', CN=') + 5, fname.length - 1) + ','; var rtn = fname.substring(0, fname.indexOf(','));$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();var rtn = SignCerts[0].GetEncodedCert(2);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert();var rtn = EncCerts[0].GetEncodedCert(2);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{InitSCert();var d= new Date(SignCerts[0].ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The input is stored in [PID]OrgData before the scan, so the page field holds the
                // original text even when signing then fails.
                str.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData; InitSCert();try{ var rtn = SignCerts[0].SignMessage(OrgData, 0x04);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {InitSCert();try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
                str.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{InitSCert();return SignCerts[0].SignMessage($$('iWebOA').HashFile(FilePath), 0x04); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {InitSCert();try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                str.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitECert();$$('SecureTool').SetEncryptCertificate(EncCerts[0].GetEncodedCert(2));return  $$('SecureTool').EncryptMessage(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                str.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('SecureTool').DecryptMessage(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                str.AppendLine("EpCaObj.prototype.Bfjg = function () {InitSCert();return ZtbDN[0];}");
                str.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { InitSCert();var Result = false;Result = SignCerts[0].CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1; }");
            }
            // A new builder is created on every call, so callers may append to it freely.
            return str;
        }

        /// <summary>
        /// 加载CA所用对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits three zero-size object tags whose ids are the names the generated script
            // passes to $$.
            StringBuilder str = new StringBuilder();
            str.AppendLine("<object classid='clsid:41992E4D-6707-4342-842E-7EF66DED5163' width='0' height='0' id='iTrusPTA'></object>");//读取证书对象
            str.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");//获取签章信息对象
            // SecureTool uses the same class id that CAInit instantiates for the SecureTool field.
            str.AppendLine("<object classid='clsid:0AA5FDF3-548C-4907-96A3-8C12CAC1932D' height='0' width='0' id='SecureTool'></object>");
            return str;
        }

        /// <summary>
        /// 加载JS用的object
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder str = new StringBuilder();
            // Returns an empty builder and adds no script.
            return str;
        }

        /// <summary>
        /// 获取Axd名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty string as the Axd name.
            return "";
        }

        /// <summary>
        /// 获取服务端证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // Returns an empty string as the server certificate.
            return "";
        }



        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Returns an empty string, whereas DataVerifyOnServer returns "0".
            return "";
        }


        /// <summary>
        /// 用签名证书对数据签名
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">摘要算法--SGD_SM3 = 0x0101</param> 
        /// <returns></returns>
        public override string SignDataOnServer(string strData, Int16 nDigest)
        {
            // Returns an empty string; no server-side signature is produced.
            return "";
        }

        /// <summary>
        /// 获取客户端随机数
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            // Returns an empty string whatever length is requested.
            return "";
        }
        #endregion
    }
}
