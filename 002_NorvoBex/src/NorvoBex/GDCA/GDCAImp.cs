/*
 * Wraps a COM signing device object behind the CommonCA members, calling it only by member name
 * through late-bound InvokeMember, and also emits the browser script and object tag that repeat
 * the same calls in the page. CAInit creates the object and must run before any member that
 * touches GDCACom, and CAClose drops it again. Most certificate, signing and verification members
 * first call Login(0). Login runs the finalize, detect, initialize and PIN sequence only when the
 * device reports no login or when a re-login is forced. Envelope encryption uses either a
 * certificate file on disk or the device's encryption certificate.
 */
using System;
using System.Text;
using System.Web;
namespace NorvoBex.GDCA
{
    class GDCAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM instance set by CAInit and cleared by CAClose. Every device call resolves
        /// its member by name at run time, so a misspelt or absent member fails only when that call
        /// executes.
        /// </summary>
        private object GDCACom;

        // 定义控件名称数组
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "" };
        /// <summary>
        /// Returns the ProgIDS field itself, not a copy, so a caller that changes an element
        /// changes what later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Returns 1 when the COM object is created and 0 on any exception. The CAType argument
        /// does not affect the result.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // This CLSID is the same one EpClientObj puts in the page's object tag, so the
                // server and browser paths drive the same component.
                Type TCom = Type.GetTypeFromCLSID(new Guid("FD65BEA2-28A2-4BBD-86A0-18752BB826CD"));

                GDCACom = Activator.CreateInstance(TCom);
                return 1;
            }
            catch (Exception exp)
            {
                // The error is shown in a message box. On failure GDCACom keeps its previous
                // value, which is null if CAInit has never succeeded.
                System.Windows.Forms.MessageBox.Show(exp.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, members that call GDCACom.GetType() throw NullReferenceException until
            // CAInit runs again. Those with a catch return "" or "0" instead.
            GDCACom = null;
        }

        /// <summary>
        /// The certificate arguments are not read; the result depends only on Login(0). That is 1
        /// when the device is already logged in or the PIN is accepted, and 0 otherwise or on an
        /// exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (this.Login(0))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message);
                return 0;
            }
        }

        /// <summary>
        /// type 1 forces the full login sequence. Any other value logs in only when GDCA_isLogin(2)
        /// returns nonzero. Message boxes and the PIN dialog make this an interactive call.
        /// </summary>
        public bool Login(int type)
        {
            Type TCom = GDCACom.GetType();
            object isLogin = TCom.InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 });
            // Example: type 0 with isLogin 0 skips to the final return true. type 0 with isLogin
            // 3, or type 1 with any isLogin, runs the whole sequence below.
            if (Convert.ToInt32(isLogin) != 0 || type == 1)
            {
                // Finalizing first means device detection and initialization start from a closed
                // session, even when a session was open before.
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                object KeyType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A negative device type ends the login with a message. No second Finalize is
                // needed here because the session was already finalized above.
                if (Convert.ToInt32(KeyType) < 0)
                {
                    System.Windows.Forms.MessageBox.Show("请检查锁是否插好!");
                    return false;
                }
                // The device type just detected is passed back in before Initialize. The results
                // of both calls are overwritten and not checked; success is judged only by
                // GetError below.
                object ret1 = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { KeyType });
                ret1 = GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                object InitError = GDCACom.GetType().InvokeMember("GetError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A nonzero error from initialization finalizes the device again and returns false
                // without showing the PIN dialog.
                if (Convert.ToInt32(InitError) != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
                frmPassWord fPW = new frmPassWord();
                // The dialog is modal, so the PIN is read only after the user closes it; a
                // cancelled dialog ends the login without trying a PIN.
                if (fPW.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;

                string pass = fPW.passText;
                object res = GDCACom.GetType().InvokeMember("GDCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, pass });
                // The login result is compared by its string form, so a numeric 0 from the COM
                // call counts as success.
                if (res.ToString() == "0")
                {
                    return true;
                }
                else
                {
                    // A rejected PIN finalizes the session, so the next Login call finds the
                    // device not logged in and asks again.
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    System.Windows.Forms.MessageBox.Show("密码错误！");
                    return false;
                }

            }
            // Reached only when the device already reports a login and type is not 1.
            return true;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // Logs in first; the label read and OID lookups that follow depend on an open device
            // session.
            this.Login(0);
            object signCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            object firstCertSN = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { signCert, 2, "1.2.86.21.1.1", 0 });
            object secondCertSN = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { signCert, 2, "1.2.86.21.1.3", 0 });
            // The value for the second OID comes first in the result. For example, lookups giving
            // "AB" for the first OID and "12" for the second return "12AB".
            String rtnStr = secondCertSN.ToString() + firstCertSN.ToString();
            return rtnStr;
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Any exception from login, the label read or the lookup gives "". Login may still
                // have shown its own message boxes before that.
                this.Login(0);
                object signCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                object firstCertSN = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { signCert, 1, "2.5.4.10", 0 });
                return firstCertSN.ToString();
            }
            catch (Exception)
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
            this.Login(0);
            object encCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
            object signCert = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { encCert, 6 });
            // Takes 9 characters starting at index 14 of the certificate info text and inserts
            // dashes after the 5th and 7th. For example "ABCDEFGHI" becomes "ABCDE-FG-HI". Info
            // shorter than 23 characters throws ArgumentOutOfRangeException, which this method
            // does not catch.
            string endTime = signCert.ToString().Substring(14, 9);
            return endTime.Substring(0, 5) + '-' + endTime.Substring(5, 2) + '-' + endTime.Substring(7, 2);
        }
        /// <summary>
        /// 获取证书Subject信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // Returns this fixed issuer string whatever WhichDN is, without touching the device.
            // Bfjg in the emitted script returns the same text.
            return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
        }
        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            this.Login(0);
            object signCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            // The certificate is returned in whatever string form the label read produces.
            return signCert.ToString();
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            this.Login(0);

            object signCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            // The input is Base64-encoded by the COM object before signing, so the PKCS#7 output
            // covers the encoded form of strData.
            object b64EncData = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
            object p7SignedData = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 4, signCert, b64EncData });
            return p7SignedData.ToString();
        }
        /// <summary>
        /// 签名验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                this.Login(0);


                // GDCA_Pkcs7Verify takes the certificate and the signed data and yields the signed
                // content, which is then Base64-decoded. The result is "1" only if the decoded
                // text equals strOrgData exactly, using an ordinal, case-sensitive string
                // comparison.
                object b64EncLocalData = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strCer, StrDs });
                string deBase64Data = GDCACom.GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { b64EncLocalData }).ToString();

                if (deBase64Data.Equals(strOrgData))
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
                // Any exception, including a failed verification that throws, gives "0". A
                // mismatch and an error therefore look the same to the caller.
                return "0";
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            this.Login(0);
            object encCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
            return encCert.ToString();
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string res;
            // An existing file at strCertPath selects the file certificate. Any other path,
            // including a null or missing one, falls through to the device's encryption
            // certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGDCA使用软证书加密");
                // Removes the PEM header, footer and line breaks so only the Base64 body is passed
                // to the envelope call. Example: a file with the BEGIN line, two Base64 lines and
                // the END line becomes one unbroken Base64 string.
                string cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");    
                object b64EncData = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                string encData = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { cert, 101, b64EncData }).ToString();

                res = encData;

            }
            else
            {
                ShowLog("\tGDCA使用CA锁加密");
                // Reads the encryption certificate from the device without calling Login first.
                // The read uses whatever session earlier calls left open.
                object encCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });

                object b64EncData = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                string encData = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { encCert, 101, b64EncData }).ToString();

                res = encData;
            }
            return res;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Opens the envelope with the device's encryption key label. There is no Login call,
            // so the device must already be logged in from an earlier call.
            object decData = GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 5, strData });

            return decData.ToString();
        }

        #region 前台插件代码
        /// <summary>
        /// Builds JavaScript that adds methods to EpCaObj.prototype. Each method drives the page
        /// element with id GDCACom, which EpClientObj emits, by calling the same COM members the
        /// server-side methods call.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // Trimming the trailing '/' avoids a doubled slash: an application path of "/" gives
            // "/pages/pwd.htm", and "/app/" gives "/app/pages/pwd.htm". The id parameter is the
            // current millisecond, 0 to 999.
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') +
                "/pages/pwd.htm?id=" + DateTime.Now.Millisecond +
                "&Title=输入口令&Info=请输入设备的用户口令:";

            // Both branches define the same set of methods. The non-custom branch also writes most
            // results into page elements whose ids contain the literal text [PID].
            if (UseCustomLayOut)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return this.Login(0); }");
                // The script Login follows the same sequence and conditions as the C# Login above.
                // The PIN comes from a modal dialog at the URL built above, and errors are raised
                // through ThrowEx rather than a message box.
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                // Login2 differs from Login only in its always-true condition, which forces the
                // full sequence on every call, and in taking the PIN dialog's URL and size from
                // its caller.
                sb.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                // Unlike GetCertSN, which joins two OID values, the script serial number comes
                // from GDCA_GetCertificateInfo with selector 3 on the signing certificate.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { return '';}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // JavaScript substring(14, 23) takes the same 9 characters as C# Substring(14, 9),
                // so this gives the same dashed result as GetCertValidDate.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                // Signs the file hash that the element with id iWebOA returns, through SignData,
                // so Login(0) runs twice: once here and once inside SignData.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.Login(0); try{ return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Encrypt and Decrypt do not call Login; Decrypt2 is the same as Decrypt except
                // that it logs in first.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");

                sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");

                // The same fixed issuer string that GetCertDN returns.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return this.Login(0); }");
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                sb.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                // Each value is written to its page field before it is returned. If the lookup
                // throws, the field is left unchanged and ThrowEx is called.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn = ''; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to its page field before signing, so that field is
                // set even when the signing call then throws.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.Login(0); try{ return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");

                sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
            }
            
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // A zero-sized object tag whose id GDCACom is the name the emitted script's
            // $$('GDCACom') lookups use.
            sb.AppendLine("<object classid='clsid:FD65BEA2-28A2-4BBD-86A0-18752BB826CD' height='0' width='0' id='GDCACom'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 1--铉识证书  2----广东CA证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // The value is fixed and does not depend on the device or its certificate.
            return "2";
        }

        #endregion


        #region 未实现的方法
        #region JS
        /// <summary>
        /// Returns an empty builder, so no script is emitted.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }
        #endregion

        public override string GetServerCer()
        {
            return "";
        }


        #region 服务端签名与验签
        /// <summary>
        /// This and the other members below return "" without using their arguments or the device.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }
        #endregion

        public override string GetRandomData(int length)
        {
            return "";
        }
        #endregion
    }
}
