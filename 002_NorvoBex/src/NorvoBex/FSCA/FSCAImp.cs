/*
 * Adapts a COM certificate device, reached only through late binding, to the CommonCA contract.
 * CAInit creates the COM object from a fixed CLSID and stores it in GDCACom, and every
 * device-facing method then drives that object through reflection InvokeMember calls, so CAInit
 * must run first. Login opens a device session and asks for the PIN before signing or decrypting,
 * while Login2 opens the session without a PIN and backs CertInit, certificate reads and
 * encryption. Data is Base64-encoded by the device before PKCS#7 signing or enveloping, and
 * DataVerifyOnServer instead sends the signature to a remote service through AGWService, using
 * settings from appSettings. EpClientJS and EpClientObj emit browser script and object tags that
 * repeat the same call sequences against an in-page object with id GDCACom.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Web;
using System.Runtime.InteropServices;

namespace NorvoBex.FSCA
{
    class FSCAImp : CommonCA
    {
        /// <summary>
        /// Holds the COM instance that CAInit creates. It is null before CAInit and after CAClose,
        /// and in that state any method that calls GDCACom.GetType() throws NullReferenceException.
        /// </summary>
        private Object GDCACom;
        /// <summary>
        /// The array has two entries, the second an empty string. GetProgID returns this same array
        /// instance, so a caller that changes an element also changes this field.
        /// </summary>
        private string[] ProgIDS = {"Foxit.FoxitReaderSDKCtrl.3", "" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }




        /// <summary>
        /// CAType is not used. Returns 1 once the instance exists. Returns 0 when the type lookup
        /// or Activator.CreateInstance throws, after a message box shows the exception text.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type MyType =
                    Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                // Activator creates the registered COM class. The field is typed only as Object,
                // so all later calls go through reflection.
                GDCACom = Activator.CreateInstance(MyType);

                return (1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return (0);
            }
        }

        /// <summary>
        /// Drops the reference without calling Finalize on the device. After this, CAInit must run
        /// again before any method that uses GDCACom.
        /// </summary>
        public override void CAClose()
        {
            GDCACom = null;
        }

        /// <summary>
        /// CertType, szSignCert and szEncCert are ignored. The result is 1 when Login2 returns true
        /// and 0 otherwise. It is also 0 when Login2 throws, for example because GDCACom is null,
        /// and in that case the exception text is shown first.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (Login2())
                {
                    return (1);
                }
                else return (0);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return (0);
            }
        }



        /// <summary>
        /// Returns true at once when isLogin(2) reports an open session. Otherwise it runs the
        /// steps in a fixed order: Finalize, detect the device type, set that type, Initialize,
        /// check GetError, ask for the PIN, then call Login(2, pin). Finalize is called again when
        /// GetError is nonzero or the PIN is rejected, but not when the PIN dialog is cancelled.
        /// </summary>
        public Boolean Login()
        {
            object isLoginret = GDCACom.GetType().InvokeMember("GDCA_isLogin",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 });
            if (Convert.ToInt32(isLoginret) != 0)// 0表示已经登录过,-1或正整数表示尚未登录
            {
                // Finalize runs before detection, so any earlier partial session is closed before
                // the device type is read again.
                GDCACom.GetType().InvokeMember("GDCA_Finalize",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                isLoginret = GDCACom.GetType().InvokeMember("GDCA_GetDevicType",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(isLoginret) < 0)//-1表示没有找到载体设备，0表示找到智能锁设备盘符，1表示本地文件路径，2表示U盾。
                {
                    MessageBox.Show("请检查锁是否插好!");
                    return false;
                }
                // The detected value is passed straight back as the device type. Combining
                // InvokeMethod with itself by OR is still just InvokeMethod.
                isLoginret = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType",
                  System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { isLoginret });
                isLoginret = GDCACom.GetType().InvokeMember("GDCA_Initialize",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // The value returned by Initialize is overwritten and never checked. Success is
                // judged only by GetError, and any nonzero code ends the attempt.
                object GetError = GDCACom.GetType().InvokeMember("GetError",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(GetError) != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize",
                        System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
                // 弹出对话框以输入口令
                frmPassWord pwd = new frmPassWord();
                // The PIN form is modal and blocks until closed. Whatever passText holds after OK
                // is sent to GDCA_Login unchanged; a cancel sends nothing.
                if (pwd.ShowDialog() != DialogResult.OK) return false;

                string passText = pwd.passText;
                // 获取口令
                Object retobj = GDCACom.GetType().InvokeMember("GDCA_Login",
                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, passText });
                // Comparing ToString() with "0" accepts the result whether the COM call returns
                // the integer 0 or the string "0". Any other value, including a negative code,
                // takes the wrong-PIN branch. A null result would throw NullReferenceException
                // here.
                if (retobj.ToString() == "0")
                {
                    return true;
                }
                else
                {
                    // On a rejected PIN the session is finalized before the warning is shown and
                    // false is returned.
                    GDCACom.GetType().InvokeMember("GDCA_Finalize",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    MessageBox.Show("密码错误！");
                    return false;
                }
            }
            else return true;
        }
        // 开启重复登陆优化（如果已经登录，直接返回true）
        public Boolean Login2()
        {
            // Detects and initializes the device in the same order as Login but never asks for a
            // PIN. A true result therefore means the device was found and initialized, or already
            // logged in, not that a PIN was accepted. On a GetError failure, GetErrorInfo is
            // called before Finalize.
            object isLoginret = GDCACom.GetType().InvokeMember("GDCA_isLogin",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 });
            if (Convert.ToInt32(isLoginret) != 0)// 0表示已经登录过,-1或正整数表示尚未登录
            {
                GDCACom.GetType().InvokeMember("GDCA_Finalize",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                isLoginret = GDCACom.GetType().InvokeMember("GDCA_GetDevicType",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(isLoginret) < 0)//-1表示没有找到载体设备，0表示找到智能锁设备盘符，1表示本地文件路径，2表示U盾。
                {
                    MessageBox.Show("请检查锁是否插好!");
                    return false;
                }
                isLoginret = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType",
                  System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { isLoginret });
                isLoginret = GDCACom.GetType().InvokeMember("GDCA_Initialize",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                object GetError = GDCACom.GetType().InvokeMember("GetError",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(GetError) != 0)
                {
                     GDCACom.GetType().InvokeMember("GetErrorInfo",
                        System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    GDCACom.GetType().InvokeMember("GDCA_Finalize",//重码情况下，CA退出登录
                        System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
                else return true;
            }
            else return true;

        }
        /// <summary>
        /// Reads the signing certificate (label LAB_USERCERT_SIG, 7) and asks GetCertificateInfo
        /// for item 3. No Login or Login2 call is made first. Exceptions are not caught here,
        /// unlike in GetCertUnitName.
        /// </summary>
        public override string GetCertSN()
        {
            object SignCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            object GetSign = ((Object)GDCACom).GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { SignCert, 3 });
            return GetSign.ToString();
        }
        public override string GetCertUnitName()
        {
            try
            {
                object SignCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                object GetTypeid = ((Object)GDCACom).GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { SignCert, 1, "2.5.4.10", 0 });
                return GetTypeid.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Reads the encryption certificate, not the signing one. It takes 9 characters starting at
        /// index 14 of info item 6 and inserts hyphens after the 5th and 7th characters, so a slice
        /// abcdefghi becomes abcde-fg-hi. A string shorter than 23 characters throws
        /// ArgumentOutOfRangeException, which is not caught.
        /// </summary>
        public override string GetCertValidDate()
        {
            object EncCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
            object GetValidatedate = ((Object)GDCACom).GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { EncCert, 6 });
            string au = GetValidatedate.ToString().Substring(14, 9);
            return au.Substring(0, 5) + '-' + au.Substring(5, 2) + '-' + au.Substring(7, 2);
        }
        /// <summary>
        /// WhichDN is ignored, and the text returned is fixed. Bfjg in the generated script returns
        /// the same string.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
        }
        /// <summary>
        /// Calls Login2 first, then returns the signing certificate read from the device as text.
        /// </summary>
        public override string GetCertConext()
        {
            Login2();
            object SignCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            return SignCert.ToString();
        }
        /// <summary>
        /// Login may open the PIN dialog. Pkcs7Sign receives the label, 4, the signing certificate
        /// and the Base64-encoded strData. nDigest is not passed to the device.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            Login();
            object SignCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            object EncodeData = ((Object)GDCACom).GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
            object SignPkcs7 = ((Object)GDCACom).GetType().InvokeMember("GDCA_Pkcs7Sign", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 4, SignCert, EncodeData });
            return SignPkcs7.ToString();
        }
        /// <summary>
        /// Verifies StrDs against strCer on the device, Base64-decodes the recovered content and
        /// compares it with strOrgData using ordinal, case-sensitive equality. For example, if the
        /// content decodes to "abc" and strOrgData is "ABC", the result is "0". Returns "1" on a
        /// match and "0" on a mismatch or any exception. Only strOrgData, strCer and StrDs are
        /// used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object VerifyData = ((Object)GDCACom).GetType().InvokeMember("GDCA_Pkcs7Verify", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strCer, StrDs });
                String DecodeOrgData = ((Object)GDCACom).GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { VerifyData }).ToString();
                if (DecodeOrgData.Equals(strOrgData))
                {
                    return "1";
                }
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// The result codes are the reverse of DataVerify's. This returns "0" only when the
        /// service's result is 0 and its returned orgData equals OrgDate exactly, and "1"
        /// otherwise. An appSettings key that is absent yields null for that request field.
        /// Exceptions from the service call are not caught.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string VerifyUrl = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            string VerifyAppId = System.Configuration.ConfigurationManager.AppSettings["CAVerifyAppID"];
            string VerifyOperid = System.Configuration.ConfigurationManager.AppSettings["CAVerifyOperID"];
            AGWService aa = new AGWService();
            aa.Url = VerifyUrl;
            P7VerifyReq aaa = new P7VerifyReq();
            aaa.appID = VerifyAppId;
            aaa.operID = VerifyOperid;
            aaa.sigCert = Cer;
            aaa.signedData = Ds;

            P7VerifyResp xx = new P7VerifyResp();
            xx = aa.WS_P7Verify(aaa);
            if (xx.result == 0 && xx.orgData==OrgDate)
            {
                return "0";
            }
            else
            {
                return "1";
            }

        }
        /// <summary>
        /// Calls Login2, then returns the encryption certificate read from the device as text.
        /// </summary>
        public override string GetCertEncrypt()
        {
            Login2();
            object EncCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
            return EncCert.ToString();
        }
        /// <summary>
        /// When strCertPath names an existing file, the data is sealed to that certificate file.
        /// Otherwise it is sealed to the device's encryption certificate. In both branches strData
        /// is Base64-encoded and then passed to SealPkcs7Envelope with 101.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strEnData;

            if (System.IO.File.Exists(strCertPath))
            {

                ShowLog("\tFSCA使用软证书加密");
                string certBase64 = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM header and footer and then the CR and LF characters, leaving
                // only the Base64 body. For example, "-----BEGIN
                // CERTIFICATE-----\r\nXXXX\r\nYYYY\r\n-----END CERTIFICATE-----" becomes
                // "XXXXYYYY". Spaces or tabs inside the file would remain.
                certBase64 = certBase64.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("\r", "");
                certBase64 = certBase64.Replace("\n", "");

                // The device session is needed even for the file certificate, because Base64
                // encoding and enveloping are both COM calls.
                Login2();
                object EncodeData = ((Object)GDCACom).GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                strEnData = ((Object)GDCACom).GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { certBase64, 101, EncodeData }).ToString();

            }
            else
            {
                this.ShowLog("\tFSCA使用CA锁加密");
                Login2();
                object EncCert = ((Object)GDCACom).GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                object EncodeData = ((Object)GDCACom).GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                strEnData = ((Object)GDCACom).GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { EncCert, 101, EncodeData }).ToString();
            }

            return strEnData;
        }
        /// <summary>
        /// Login may open the PIN dialog. The envelope is opened with the encryption label and 5,
        /// and the result is returned as text.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            Login();
            object restoredata = ((Object)GDCACom).GetType().InvokeMember("GDCA_OpenPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 5, strData });
            return restoredata.ToString();
        }

        /// <summary>
        /// Builds JavaScript that adds methods to EpCaObj.prototype, repeating the C# call
        /// sequences against the element with id GDCACom. UseCustomLayOut chooses between two
        /// variants. The first only returns each value. The second also writes each value into a
        /// page field.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder SB = new StringBuilder(); //Js缓存
            // Trailing slashes are trimmed so the path never doubles. An application path of
            // "/app/" gives "/app/pages/pwd.htm?id=..." and a root path of "/" gives
            // "/pages/pwd.htm?id=...". The id is the current millisecond, from 0 to 999.
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            if (UseCustomLayOut)  //改进了自定义的登录界面
            {
                // Same order as the C# Login, but the PIN comes from a modal dialog showing
                // pwd.htm, and failures call ThrowEx instead of showing a message box. A missing
                // device both calls ThrowEx and returns false.
                SB.AppendLine("EpCaObj.prototype.Login = function (){if($$('GDCACom').GDCA_isLogin(2)!=0){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType(); if(KeyType<0){ ThrowEx('请检查锁是否插好!'); return false; }var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false;} " +
                    "var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');" +
                    "if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");//更新Login方法

                // Mirrors the C# Login2: no PIN is asked, and GetErrorInfo is called before
                // Finalize on failure. InitClientCert below simply returns its result.
                SB.AppendLine("EpCaObj.prototype.Login2 = function (){ if($$('GDCACom').GDCA_isLogin(2)!=0){ $$('GDCACom').GDCA_Finalize(); var KeyType=$$('GDCACom').GDCA_GetDevicType(); if(KeyType<0){ ThrowEx('请检查锁是否插好!'); return false; }var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType); ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GetErrorInfo();$$('GDCACom').GDCA_Finalize();return false;} return true; } return true; }");
                SB.AppendLine("EpCaObj.prototype.InitClientCert = function () { return this.Login2(); }");
                SB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.SignCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.EncCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum and QianZhangInfo use the second object, CFAx, rather than GDCACom.
                SB.AppendLine("EpCaObj.prototype.DeviceNum = function () {try {  return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // JavaScript substring takes an end index, so substring(14, 23) selects the same 9
                // characters as the C# Substring(14, 9) in GetCertValidDate.
                SB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Ignores xh and returns an empty string.
                SB.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ this.Login(); return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                // Signs the hash that iWebOA's HashFile returns for the file, not the file
                // contents. VerifyFile compares the verified content with that same hash.
                SB.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {  try{ this.Login(); return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                SB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.Login2(); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { this.Login(); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                SB.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
                // Logs in with the given PIN without first detecting or initializing the device.
                // Returns 1 on success, and 0 after Finalize and ThrowEx otherwise.
                SB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {if($$('GDCACom').GDCA_Login(2,pwd)==0)return 1;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return 0;}}");

            }
            else
            {
                // This Login and the Login2 below are the same text as in the custom-layout
                // branch. Only the reader and signing methods that follow differ.
                SB.AppendLine("EpCaObj.prototype.Login = function (){if($$('GDCACom').GDCA_isLogin(2)!=0){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType(); if(KeyType<0){ ThrowEx('请检查锁是否插好!'); return false; }var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false;} " +
                    "var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');" +
                    "if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");//更新Login方法


                SB.AppendLine(
                    "EpCaObj.prototype.Login2 = function (){ if($$('GDCACom').GDCA_isLogin(2)!=0){ $$('GDCACom').GDCA_Finalize(); var KeyType=$$('GDCACom').GDCA_GetDevicType(); if(KeyType<0){ ThrowEx('请检查锁是否插好!'); return false; }var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType); ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GetErrorInfo();$$('GDCACom').GDCA_Finalize();return false;} return true; } return true; }");

                SB.AppendLine("EpCaObj.prototype.InitClientCert = function () { return this.Login2(); }");
                // From here on, each reader stores its result in the element whose id is '[PID]'
                // followed by a suffix, such as SN, CN or PublicKey, before returning it. [PID] is
                // part of the literal id string in this output.
                SB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn= $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn= $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn= $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn= $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.DeviceNum = function () {try {  var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn= $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn= endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The input is written to [PID]OrgData before Login runs, so that field is filled
                // even when login or signing then throws. The signature goes to [PID]DS.
                SB.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; this.Login(); var rtn= $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                SB.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {  try{ this.Login(); return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                SB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ this.Login2(); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { this.Login(); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                SB.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
                SB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {if($$('GDCACom').GDCA_Login(2,pwd)==0)return 1;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return 0;}}");

            }

            return SB;
        }

        /// <summary>
        /// Emits two zero-size object tags. The first uses the same CLSID as CAInit and has id
        /// GDCACom, which every script call looks up. The second, with id CFAx, serves DeviceNum
        /// and QianZhangInfo.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder SB = new StringBuilder(); //Html插件

            SB.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            SB.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return SB;
        }
        public override string EpClientAxdName()
        {
            return "";//静态页面初始化Axd
        }
        /// <summary>
        /// Returns the constant "2"; the value does not come from the device.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty builder, so this provider adds no script through this member.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder SB = new StringBuilder(); //Js缓存
            
            return SB;
        }

        /// <summary>
        /// This member and the three after it return an empty string and never touch GDCACom.
        /// </summary>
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
