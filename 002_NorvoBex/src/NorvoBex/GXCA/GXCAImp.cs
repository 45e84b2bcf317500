/*
 * Adapts a certificate component that is reached only through late-bound COM reflection calls to
 * the CommonCA interface. It also emits the HTML object tags and JavaScript that repeat the same
 * certificate logic in the browser. CAInit creates the component and the recipient collections.
 * CertInit then picks the current certificate through InitClientCert, which relies on filterCerts.
 * The signing, reading, verifying and encryption methods share the CurCert, RecvCerts and iTrusPTA
 * fields, so CAInit must run first and CertInit must succeed before any method that reads CurCert.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;

namespace NorvoBex.GXCA
{
    class GXCAImp : CommonCA
    {
        /// <summary>
        /// Component instance created in CAInit. It supplies the certificate store, signature
        /// verification and decryption, and DataVerifyOnServer recreates it if it is null.
        /// </summary>
        private object iTrusPTA;
        /// <summary>
        /// Certificate chosen by InitClientCert. It is null until a selection succeeds and keeps
        /// its previous value when a later selection fails.
        /// </summary>
        private object CurCert;
        /// <summary>
        /// Recipient collection for encryption with the hardware key. Every filterCerts call
        /// replaces it with a new empty collection, so after a successful InitClientCert it holds
        /// only CurCert.
        /// </summary>
        private object RecvCerts;
        /// <summary>
        /// Recipient collection for encryption with a certificate file; GetEncryptSK recreates it
        /// on every file-based call.
        /// </summary>
        private object RecvCerts2;
        //支持的控件
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3" ,"PTA.iTrusPTA.1"};
        /// <summary>
        /// Only the first entry is read in C#, by GetCertDN. EpClientJS embeds the same three
        /// strings as a JavaScript array, so an edit here must be repeated there.
        /// </summary>
        private string[] ZtbDN = new string[] {"O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Enterprise Identity CA",
        "O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Individual Identity CA",
        "O=GuangXi Certificate Authority Ltd., OU=For Intranet Using, CN=Guangxi Individual CA for Intranet"};


        /// <summary>
        /// Returns the field array itself, so a caller that writes into it changes the list for
        /// this instance.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns the store certificates whose issuer mentions guangxi, filtered by dateFlag: "0"
        /// keeps all, "1" keeps those now inside their validity window, "2" keeps those expiring
        /// within 30 days, "3" keeps those not yet valid or already expired, and any other string
        /// behaves like "0". All comparisons are strict, so a certificate exactly at a boundary
        /// instant is dropped. Example: ValidTo 10 days ahead passes "1" and "2"; ValidTo 40 days
        /// ahead passes only "1".
        /// </summary>
        private object[] filterCerts(string dateFlag)
        {
            ArrayList r_Certs = new ArrayList();
            // Reads the personal certificate collection from the component; the empty argument
            // array means a plain property get.
            object myCerts = iTrusPTA.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, iTrusPTA, new object[] { }); ;
            // Side effect callers depend on: RecvCerts is reset to an empty collection here, which
            // is why InitClientCert ends with RecvCerts holding only the chosen certificate.
            RecvCerts = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("66F50F46-70A0-4A05-BD5E-FBCC0F9641EC")));
            Int32 count = Convert.ToInt32(myCerts.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, myCerts, new object[] { }));
            DateTime nowTime = DateTime.Now;
            if (count > 0)
            {
                // The COM collection is indexed from 1, so the loop runs 1..count inclusive; a
                // zero count skips the loop and returns an empty array.
                for (int i = 1; i <= count; i++)
                {
                    object cert = myCerts.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, myCerts, new object[] { i });
                    object issuer = cert.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.GetProperty, null, cert, null);
                    string t_issuer = "";
                    // Lower-casing makes the match case-insensitive. Because the test is > 0, a
                    // match at index 0 is not counted, while an issuer such as "o=guangxi ..."
                    // matches at index 2 and passes.
                    t_issuer = issuer.ToString().ToLower();
                    if (t_issuer.IndexOf("guangxi") > 0)
                    {
                        object validFrom = cert.GetType().InvokeMember("ValidFrom", System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        object validTo = cert.GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        // Converts the COM date values with Convert.ToDateTime; a value that
                        // cannot be converted throws and aborts the whole filter.
                        DateTime dValidFrom = Convert.ToDateTime(validFrom);
                        DateTime dValidTo = Convert.ToDateTime(validTo);
                        switch (dateFlag)
                        {
                            case "0"://no filter
                                r_Certs.Add(cert);
                                break;
                            case "1"://valid
                                if (dValidFrom < nowTime && nowTime < dValidTo)
                                {
                                    r_Certs.Add(cert);
                                }
                                break;
                            case "2":
                                // Example: with ValidTo 20 days ahead, ValidTo minus 30 days lies
                                // in the past, so the certificate is kept; once ValidTo has
                                // passed, it is dropped.
                                if (dValidTo.AddDays(-30) < nowTime && nowTime < dValidTo)
                                {
                                    r_Certs.Add(cert);
                                }
                                break;
                            case "3":
                                if (nowTime < dValidFrom || dValidTo < nowTime)
                                {
                                    r_Certs.Add(cert);
                                }
                                break;
                            default:
                                r_Certs.Add(cert);
                                break;
                        }
                    }
                }
            }
            return r_Certs.ToArray();
        }

        /// <summary>
        /// Chooses CurCert from all matching certificates and adds it to RecvCerts. It returns
        /// false for zero or more than two certificates, and in that case leaves CurCert unchanged
        /// but RecvCerts empty.
        /// </summary>
        private bool InitClientCert()
        {
            object[] AllCerts = filterCerts("0");//get all the certs
            //处理证书
            if (AllCerts.Length > 2)
            {
                return false;
            }
            else if (AllCerts.Length == 2)
            {
                // With exactly two certificates, the one whose ValidTo is later wins; on equal
                // dates the second one is chosen because the test is strict.
                DateTime d0 = Convert.ToDateTime(AllCerts[0].GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, AllCerts[0], new object[] { }));
                DateTime d1 = Convert.ToDateTime(AllCerts[1].GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, AllCerts[1], new object[] { }));
                if (d0 > d1)
                    CurCert = AllCerts[0];
                else
                    CurCert = (AllCerts[1]);
                // After this, RecvCerts holds only CurCert, so encryption through RecvCerts
                // targets only the selected certificate.
                RecvCerts.GetType().InvokeMember("add", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts, new object[] { CurCert });
                return true;
            }
            else if (AllCerts.Length == 1)
            {
                CurCert = AllCerts[0];
                RecvCerts.GetType().InvokeMember("add", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts, new object[] { CurCert });
                return true;
            }
            else
            {
                return false;
            }
        }
        //CA端初始化
        public override int CAInit(int CAType)
        {
            // Creates the main component and both recipient collections. Any failure, such as an
            // unregistered CLSID, shows a message box and returns 0 instead of throwing, so
            // callers must check for 1.
            try
            {
                Type Comtype;
                Comtype = System.Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                iTrusPTA = Activator.CreateInstance(Comtype);


                // This same CLSID is instantiated again in filterCerts and GetEncryptSK to make
                // fresh collections.
                Comtype = System.Type.GetTypeFromCLSID(new Guid("66F50F46-70A0-4A05-BD5E-FBCC0F9641EC"));
                RecvCerts = Activator.CreateInstance(Comtype);
                RecvCerts2 = Activator.CreateInstance(Comtype);
              
                return 1;
            }
            catch (System.Exception x)
            {
                MessageBox.Show(x.Message);
                return 0;
            }
        }
        /// <summary>
        /// Drops the references without touching CurCert. Afterwards only DataVerifyOnServer can
        /// recreate iTrusPTA; the other component calls fail until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            iTrusPTA = null;
            RecvCerts = null;
            RecvCerts2 = null;
        }
        /// <summary>
        /// Both certificate arguments and CertType are ignored; selection depends only on what the
        /// store holds. It returns 1 on success, and 0 on a failed selection or an exception, after
        /// showing the message.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitClientCert()) return 1;
                else return 0;
            }
            catch (System.Exception x)
            {
                MessageBox.Show(x.Message);
                return 0;
            }
        }

        /// <summary>
        /// If CurCert is null or the call fails, the error is replaced by a new exception that asks
        /// whether the CA lock is inserted, and the original exception is not attached.
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                object sn = CurCert.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, CurCert, new object[] { });
                return sn.ToString();
            }
            catch (System.Exception)
            {
                throw new Exception("请检查您是否插入了CA锁！");
            }
        }
        /// <summary>
        /// Unlike GetCertSN, a failure here returns an empty string instead of throwing.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                object name = CurCert.GetType().InvokeMember("CommonName", System.Reflection.BindingFlags.GetProperty, null, CurCert, new object[] { });
                return name.ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// There is no catch, so a null CurCert or a conversion failure propagates. The result is
        /// formatted with the current culture's default DateTime format.
        /// </summary>
        public override String GetCertValidDate()
        {
            DateTime d= Convert.ToDateTime(CurCert.GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, CurCert, new object[] { }));
            return d.ToString();
        }
        /// <summary>
        /// WhichDN is ignored; the first issuer DN is returned every time.
        /// </summary>
        public override String GetCertDN(String WhichDN)
        {
            return ZtbDN[0];
        }
        /// <summary>
        /// Makes the same call as GetCertEncrypt, so both return the same encoded form of CurCert.
        /// </summary>
        public override String GetCertConext()
        {
            object ret = CurCert.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, CurCert, new object[] { 2 });
            return ret.ToString();
        }
        /// <summary>
        /// nDigest is ignored; the message is always signed with the fixed flag 0x04 on CurCert,
        /// matching the flag used by the JavaScript SignData.
        /// </summary>
        public override String SignData(String strData, short nDigest)
        {
            object ret = CurCert.GetType().InvokeMember("SignMessage", System.Reflection.BindingFlags.InvokeMethod, null, CurCert, new object[] { strData, 0x04 });
            return ret.ToString();
        }
        /// <summary>
        /// Only strOrgData and StrDs reach the component; the certificate, digest, address, port
        /// and server-verify arguments are unused. It returns "1" when the component returns a
        /// non-null value, and "0" for null or any exception.
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object ret = iTrusPTA.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { strOrgData, StrDs, 1 });

                if (ret != null)
                    return "1";
                return "0";
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// The return codes run opposite to DataVerify: a non-null result gives "0" and a null
        /// result gives "1". Callers must read the two methods differently.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                // Lazily creates the component so that this call works even without CAInit, for
                // example after CAClose.
                if (iTrusPTA == null)
                {
                    Type Comtype;
                    Comtype = System.Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                    iTrusPTA = Activator.CreateInstance(Comtype);
                }

                object ret = iTrusPTA.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { OrgDate, Ds, 1 });
                if (ret != null)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception x)
            {
                // InvokeMember wraps failures inside COM in an inner exception, so the inner
                // message is used when present, appended to the message about missing drivers.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。"+(x.InnerException ?? x).Message);
            }
        }
        /// <summary>
        /// Returns the same encoding as GetCertConext; no separate encryption certificate is read.
        /// </summary>
        public override String GetCertEncrypt()
        {
            object ret = CurCert.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, CurCert, new object[] { 2 });
            return ret.ToString();
        }
        /// <summary>
        /// Encrypts for a certificate file when strCertPath names an existing file, and otherwise
        /// for the certificate on the hardware key. Both paths pass the fixed flag 0x04.
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))//软证书加密
            {
                ShowLog("\tGXCA使用软证书加密");
                // Strips the PEM BEGIN and END marker lines. The remaining base64 body, including
                // its line breaks, is passed to CreateFromStream.
                string sZS = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Type Type0 = System.Type.GetTypeFromCLSID(new Guid("D8E0863D-7643-4553-89AD-A4EBCCDAA710"));
                object cert = Activator.CreateInstance(Type0);
                cert.GetType().InvokeMember("CreateFromStream", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { sZS });

                // A new collection is made on every call, so each encryption has exactly this one
                // file certificate as recipient.
                RecvCerts2 = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("66F50F46-70A0-4A05-BD5E-FBCC0F9641EC")));
                RecvCerts2.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts2, new object[] { cert });
                object ret = RecvCerts2.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts2, new object[] { strData, 0x04 });
                
                return ret.ToString();

            }
            else
            {
                ShowLog("\tGXCA使用CA锁加密");
                // The return value is ignored. If selection fails, RecvCerts is the empty
                // collection that filterCerts just created, and the result then depends on how the
                // component handles no recipients.
                InitClientCert();

                object ret = RecvCerts.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts, new object[] { strData, 0x04 });
                return ret.ToString();
            }
        }

        /// <summary>
        /// Decrypts through the component itself, with flag 1, rather than through CurCert, so
        /// CertInit is not needed first.
        /// </summary>
        public override String GetDecryptSK(String strData)
        {
            object ret = iTrusPTA.GetType().InvokeMember("DecryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new object[] { strData, 1 });
            return ret.ToString();
        }

        /// <summary>
        /// The ids iTrusPTA and Ax are the names the generated JavaScript looks up with $$, so
        /// changing them requires matching changes in EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder VCarsionInfo = new StringBuilder();
            VCarsionInfo.AppendLine("<object classid='clsid:1E0DFFCF-27FF-4574-849B-55007349FEDA' width='0' height='0' id='iTrusPTA'></object>");
            VCarsionInfo.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");

            return VCarsionInfo;
        }

        /// <summary>
        /// Builds browser-side script that mirrors the C# selection and exposes EpCaObj prototype
        /// methods. UseCustomLayOut only decides whether each reader also writes its result into
        /// page fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder SvsJavaScript = new StringBuilder();


            SvsJavaScript.AppendLine("var ZtbDN= new Array('O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Enterprise Identity CA'," +
                                                          "'O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Individual Identity CA'," +
                                                          "'O=GuangXi Certificate Authority Ltd., OU=For Intranet Using, CN=Guangxi Individual CA for Intranet');" +
                                                          "var CurCert;var RecvCerts;");
            // Same filter as the C# filterCerts, but dateFlag is compared as a number and the
            // date-window check uses JSDateAdd. Calls pass 0, so all matching certificates are
            // returned.
            SvsJavaScript.AppendLine("function filterCerts(dateFlag){var m_certs=new Array();var iTrusPTA=$$('iTrusPTA');var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var t_Issuer=t_Certs(j).Issuer;t_Issuer=t_Issuer.toLowerCase();if(t_Issuer.indexOf('guangxi')>0){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo){m_certs.push(t_Certs(j))}break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo){m_certs.push(t_Certs(j))}break;case 3:if(now<validFrom||validTo<now){m_certs.push(t_Certs(j))}break;default:m_certs.push(t_Certs(j));break}}}}return m_certs}");
            // Unlike the C# version, failures call ThrowEx: a store read error, more than two
            // certificates, or none. A fresh RecvCerts is created on every call before the choice
            // is made.
            SvsJavaScript.AppendLine("EpCaObj.prototype.InitClientCert=function(){RecvCerts=new ActiveXObject('PTA.Certificates');try{AllCerts=filterCerts(0)}catch(ex){ThrowEx('证书读取异常，请检查设备是否插好!')}if(AllCerts.length>2){ThrowEx('系统检测到您有多把锁，请只插入一把！')}else if(AllCerts.length==2){var d0=new Date(AllCerts[0].ValidTo);var d1=new Date(AllCerts[1].ValidTo);if(d0>d1)CurCert=AllCerts[0];else CurCert=AllCerts[1];RecvCerts.add(CurCert);return true}else if(AllCerts.length==1){CurCert=AllCerts[0];RecvCerts.add(CurCert);return true}else if(AllCerts.length<1){ThrowEx('证书读取异常，找不到可用的证书!')}}");
            // In the custom layout, each method only returns its value; the else branch also
            // copies the value into page elements whose ids begin with the [PID] token.
            if(this.UseCustomLayOut)
            {
                SvsJavaScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return CurCert.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var fname = CurCert.CommonName; return fname;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return CurCert.GetEncodedCert(2);}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return CurCert.GetEncodedCert(2);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Reads from the Ax object emitted by EpClientObj rather than from CurCert, so it
                // works independently of certificate selection.
                SvsJavaScript.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return CurCert.GetEncodedCert(2);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // getMonth is zero-based, hence the +1. No field is zero-padded, so single-digit
                // months, days and times appear as one digit.
                SvsJavaScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d= new Date(CurCert.ValidTo); return d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return CurCert.SignMessage(OrgData, 0x04);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return CurCert.SignMessage($$('iWebOA').HashFile(FilePath), 0x04); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                // Re-runs InitClientCert before each encryption so that RecvCerts reflects the
                // currently inserted key.
                SvsJavaScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{this.InitClientCert(); return RecvCerts.EncryptMessage(OrgData,0x04);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('iTrusPTA').DecryptMessage(JiaMiData,0x01);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.Bfjg = function () {return ZtbDN[0];}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(5, pwd, '');}");
            }
            else
            {
                // Each reader writes its result into the [PID]-prefixed field before returning it,
                // so that the value reaches the page form.
                SvsJavaScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = CurCert.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = CurCert.CommonName; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = CurCert.GetEncodedCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = CurCert.GetEncodedCert(2); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = CurCert.GetEncodedCert(2); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d= new Date(CurCert.ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores both the original data and the signature, so the page carries the pair
                // needed for later verification.
                SvsJavaScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = CurCert.SignMessage(OrgData, 0x04); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return CurCert.SignMessage($$('iWebOA').HashFile(FilePath), 0x04); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return $$('iTrusPTA').VerifySignature($$('iWebOA').HashFile(FilePath),SinInfo,0x01) != undefined;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{this.InitClientCert(); return RecvCerts.EncryptMessage(OrgData,0x04);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('iTrusPTA').DecryptMessage(JiaMiData,0x01);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.Bfjg = function () {return ZtbDN[0];}");
                SvsJavaScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(5, pwd, '');}");
            }
            return SvsJavaScript;
        }
        /// <summary>
        /// Returns an empty name, as do the other members that follow and return fixed empty
        /// values.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// Always reports type "1", whatever certificate is present.
        /// </summary>
        public override String ZhengShuType()
        {
            return "1";
        }
        public override String GetServerCer()
        {
            return "";
        }
        /// <summary>
        /// Server-side verification, signing and random data are not produced by this class; each
        /// returns an empty string.
        /// </summary>
        public override String DataVerifyOnServer2(String OrgDate, String Cer, String Ds)
        {
            return "";
        }

        public override String SignDataOnServer(String strData, short nDigest)
        {
            return "";
        }
        public override String GetRandomData(int length)
        {
            return "";
        }

    }
}
