/*
 * Wraps a certificate COM control, reached only through late-bound reflection, to read
 * certificates, sign, verify and envelope-encrypt data for the CommonCA contract, and builds the
 * matching browser-side HTML and JavaScript. CAInit creates the control and stores it in
 * g_clsHEBCA, which every certificate method reads; CAClose clears it again. Most readers ask the
 * control for the signing certificate at index 0, while the validity date and GetCertEncrypt use
 * the encryption certificate. Server-side verification is delegated to SvsManager. EpClientObj
 * emits object tags whose ids ('HBObj', 'certMgrObj') are the ones the EpClientJS scripts call.
 */
using System;
using System.Text;
using System.Windows;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Reflection;
using System.Windows.Forms;

namespace NorvoBex.HBNCA
{
    /// <summary>
    /// Every COM call below goes through Type.InvokeMember on the runtime type of the returned
    /// object, so member names are only checked at run time and a misspelt name surfaces as an
    /// exception from the call.
    /// </summary>
    class HBNCAImp : CommonCA
    {
        //定义控件对象，指向证书控件的对象
        object g_clsHEBCA = null;

        /// <summary>
        /// The two ProgIDs handed out by GetProgID; that method returns this same array instance,
        /// so a caller that writes into it changes the field.
        /// </summary>
        string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "HebcaP11X.CertMgr.1"};

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //初始化控件对象
        public override int CAInit(int CAType)
        {
            // Creates the control from its CLSID and sets its Licence property before any other
            // call, which the certificate methods rely on; returns 1 on success, or shows the
            // exception text in a message box and returns 0.
            try
            {
                //创建控件对象
                Type hebcaType = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                // Activator.CreateInstance throws if the CLSID is not registered on this machine,
                // which lands in the catch and yields 0.
                g_clsHEBCA = Activator.CreateInstance(hebcaType);
                // 设置控件许可
                hebcaType.InvokeMember("Licence", BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty, null, g_clsHEBCA, new object[1]{
                    "HEBCA_LICENCE_PLACEHOLDER"});
                return 1;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference; the COM object is released whenever the runtime collects
            // it, and later certificate calls fail until CAInit runs again.
            g_clsHEBCA = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        public override String GetCertSN()    //获得指定证书的序列号
        {
            try
            {   //获取证书序列号
                // GetSignCert(0) picks the first signing certificate; if g_clsHEBCA is null or no
                // certificate is present, the exception is swallowed and the method returns "".
                object Cert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { 0 });
                object result = Cert.GetType().InvokeMember("GetSerialNumberHex", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, Cert, new object[0]);
                return result.ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        public override String GetCertUnitName()
        {
            try
            {   //获取证书o字段
                object Cert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { 0 });
                // Reads subject item index 0 of the signing certificate; any failure, including a
                // null result from the control, gives "".
                object result = Cert.GetType().InvokeMember("GetSubjectItem", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Cert, new object[1] { 0 });
                return result.ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the NotAfter property (GetProperty, not a method call) from the encryption
        /// certificate rather than the signing one; there is no catch here, so a COM failure
        /// reaches the caller, and the string format is whatever ToString of the returned value
        /// yields.
        /// </summary>
        public override String GetCertValidDate()
        {
            //读取加密证书
            object Cert = g_clsHEBCA.GetType().InvokeMember("GetEncryptCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { 0 });
            //获取证书终止日期
            object strValidDate = Cert.GetType().InvokeMember("NotAfter", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, Cert, new object[0]);
            return strValidDate.ToString();
        }
        public override String GetCertDN(String WhichDN)
        {   //获取证书dn 
            // Returns the whole subject string of the signing certificate.
            object Cert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { 0 });
            object strDate = Cert.GetType().InvokeMember("GetSubject", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, Cert, new object[0]);
            return strDate.ToString();
        }

        /// <summary>
        /// Returns the signing certificate as base64 text via GetCertB64.
        /// </summary>
        public override String GetCertConext()
        {
            object Cert = g_clsHEBCA.GetType().InvokeMember("GetSignCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { 0 });
            object result = Cert.GetType().InvokeMember("GetCertB64", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, Cert, new object[0]);
            return result.ToString();
        }

        /// <summary>
        /// Lets the control select a signing certificate, then calls SignText(strData, 1); the
        /// browser-side SignData script makes the same SelectSignCert and SignText(...,1) calls, so
        /// signatures from server and client are produced the same way.
        /// </summary>
        public override String SignData(String strData, short nDigest)
        {
            //选择签名证书
            object certFile = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[0]);
            //签名数据
            object result = certFile.GetType().InvokeMember("SignText", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, certFile, new object[2] { strData, 1 });
            return result.ToString();
        }

        /// <summary>
        /// Success is judged solely by VerifySignatureText not throwing: it returns "1" when the
        /// call completes and "0" for any exception, including a malformed base64 certificate in
        /// strCer.
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                //选择验证证书
                object certFile = g_clsHEBCA.GetType().InvokeMember("CreateCertFromB64", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { strCer });
                // The verification uses the same mode argument 1 as SignText, so it matches
                // signatures made by SignData.
                certFile.GetType().InvokeMember("VerifySignatureText", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, certFile, new object[3] { strOrgData, StrDs, 1 });
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Maps SvsManager's integer result to text: 0 gives "0", any other value gives "1". Errors
        /// are not swallowed; both catch blocks rethrow with the driver-missing message prefixed.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                int iverify = SvsManager.VerifyCertSign(Encoding.UTF8.GetBytes(OrgDate), Cer, Ds);
                if (iverify == 0) return "0";
                else return "1";
            }
            catch (System.Reflection.TargetInvocationException Cex)
            {
                // This branch reads InnerException.Message directly, while the COMException branch
                // below falls back to the exception's own Message when there is no inner
                // exception.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + Cex.InnerException.Message);
            }
            catch (System.Runtime.InteropServices.COMException Cex)
            {
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (Cex.InnerException != null ? Cex.InnerException.Message : Cex.Message));
            }
        }

        public override String GetCertEncrypt()
        {
            // Returns the encryption certificate (index 0) as base64, the counterpart of
            // GetCertConext for the signing certificate.
            object Cert = g_clsHEBCA.GetType().InvokeMember("GetEncryptCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[1] { 0 });
            object result = Cert.GetType().InvokeMember("GetCertB64", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Cert, new object[0]);
            return result.ToString();
        }

        /// <summary>
        /// Chooses the recipient certificate by file presence: if strCertPath names an existing
        /// file it is used as a soft certificate, otherwise the control selects an encryption
        /// certificate from the device. Both paths build a fresh PKCS#7 object, add one recipient
        /// and return EnvelopB64(strData, 0).
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            String ret;
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tHBNCA使用软证书加密");
                // Strips the PEM header and footer and then all CR and LF characters, so a file
                // holding the header line, two base64 lines and the footer becomes one continuous
                // base64 string, the form AddRecipientCert is given in the device branch as well.
                string cer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cer = cer.Replace("\r", "");
                cer = cer.Replace("\n", "");
                object Pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                Pkcs7.GetType().InvokeMember("AddRecipientCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Pkcs7, new object[1] { cer });
                ret = Pkcs7.GetType().InvokeMember("EnvelopB64", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Pkcs7, new object[2] { strData, 0 }).ToString();
            }
            else
            {
                ShowLog("\tHBNCA使用CA锁加密");
                // Cert is reused: first the selected certificate object, then its base64 text,
                // which is why ToString() is applied when adding the recipient.
                object Cert = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, null);//选择加密证书
                Cert = Cert.GetType().InvokeMember("GetCertB64", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Cert, null);                 //获取证书b64编码数据
                object Pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
                Pkcs7.GetType().InvokeMember("AddRecipientCert", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Pkcs7, new object[1] { Cert.ToString() });
                ret = Pkcs7.GetType().InvokeMember("EnvelopB64", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, Pkcs7, new object[2] { strData, 0 }).ToString();
            }
            return ret;
        }

        /// <summary>
        /// Each call creates a new PKCS#7 object and unwraps strData with UnEnvelopB64; any COM
        /// failure propagates to the caller.
        /// </summary>
        public override String GetDecryptSK(String strData)       //解密数据
        {
            object Pkcs7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, g_clsHEBCA, null);
            String ret = Pkcs7.GetType().InvokeMember("UnEnvelopB64", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod, null, Pkcs7, new object[1] { strData }).ToString();
            return ret;
        }

        /// <summary>
        /// Builds the same set of EpCaObj prototype methods in both branches. With UseCustomLayOut
        /// true they only return values; otherwise each reader also writes its result into a page
        /// element whose id starts with the literal token [PID]. The scripts call the control
        /// objects by the ids emitted in EpClientObj.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sJsSb = new StringBuilder();
            if (this.UseCustomLayOut == true)
            {
                // Adds a Date.format helper used by CertYouXiaoQi: for pattern 'MM' and month 3,
                // ('00'+3) is '003' and substr(1) leaves '03'; a single-letter token like 'M'
                // gives the value unpadded, and 'yyyy' keeps all four year digits because
                // substr(4-4) starts at 0.
                sJsSb.AppendLine("Date.prototype.format = function (fmt){ var o = { 'M+': this.getMonth() + 1, 'd+': this.getDate(), 'h+': this.getHours(), 'm+': this.getMinutes(), 's+': this.getSeconds(),  'q+': Math.floor((this.getMonth() + 3) / 3), 'S': this.getMilliseconds()}; if (/(y+)/.test(fmt)) fmt = fmt.replace(RegExp.$1, (this.getFullYear() + '').substr(4 - RegExp.$1.length));  for (var k in o) if (new RegExp('(' + k + ')').test(fmt)) fmt = fmt.replace(RegExp.$1, (RegExp.$1.length == 1) ? (o[k]) : (('00' + o[k]).substr(('' + o[k]).length))); return fmt;}");
                sJsSb.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';return true;} ");
                sJsSb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('certMgrObj').GetSignCert(0).GetSerialNumberHex();}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('certMgrObj').GetSignCert(0).GetSubjectItem(0);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('certMgrObj').GetSignCert(0).GetCertB64();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('certMgrObj').GetEncryptCert(0).GetCertB64();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('certMgrObj').GetSignCert(0).GetSubjectItem(7);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // The validity date comes from the encryption certificate's NotAfter, matching
                // GetCertValidDate on the server side, and is reformatted as yyyy-MM-dd.
                sJsSb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d2 = new Date($$('certMgrObj').GetEncryptCert(0).NotAfter); return d2.format('yyyy-MM-dd');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Joins all seal pictures as 'n-name@@@pic' separated by '|||'. The string starts
                // as '|||' and the first entry adds no separator, so substr(3) removes exactly
                // that prefix: two seals a and b give '1-a@@@p|||2-b@@@q'. The xh argument is not
                // read.
                sJsSb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var picObj = eval('(' + $$('HBObj').GetAllSealPicB64() + ')'); var strPic='|||'; for(var i=0;i<picObj.sealPicInfo.length;i++) { if(picObj.sealPicInfo.length==1) strPic += eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic; else strPic += (i>0?'|||':'')+eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic; } return strPic.substr(3);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // A cancellation, recognised by the exact exception message text, returns an empty
                // signature instead of raising ThrowEx.
                sJsSb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';var cert = $$('certMgrObj').SelectSignCert(); return cert.SignText(OrgData,1);}catch(ex){ if(ex.message=='用户取消操作') return ''; else ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';var c = $$('certMgrObj').CreateCertFromB64(SingCerInfo); var r = c.VerifySignatureText(OrgData,SinInfo,1);return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath); var cert = $$('certMgrObj').SelectSignCert(); return cert.SignText(hashValue,1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{var hashValue = $$('iWebOA').HashFile(FilePath); var c = $$('certMgrObj').CreateCertFromB64(SingCerInfo); var r = c.VerifySignatureText(hashValue,SinInfo,1);return true; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var c=$$('certMgrObj').GetEncryptCertCount();var pkcs7 = $$('certMgrObj').CreatePkcs7();pkcs7.AddRecipientCert($$('certMgrObj').SelectEncryptCert().GetCertB64());return pkcs7.EnvelopB64(OrgData, 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // In this layout an empty decryption result triggers an alert and the function
                // returns undefined rather than an empty string.
                sJsSb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';var pkcs7 = $$('certMgrObj').CreatePkcs7();var rtn = pkcs7.UnEnvelopB64(JiaMiData);if (rtn.length==0) alert(\"解密失败\"); else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Sets a different licence string before the PIN check, then logs in, out and in
                // again on certificate 0; any exception, such as a wrong PIN, returns 0, otherwise
                // 1.
                sJsSb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('certMgrObj').Licence = 'HEBCA_PIN_LICENCE_PLACEHOLDER';$$('certMgrObj').GetCert(0).Login(pwd);$$('certMgrObj').GetCert(0).Logout();$$('certMgrObj').GetCert(0).Login(pwd); return 1; }catch(ex){ return 0;}}");
                sJsSb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('certMgrObj').GetSignCert(0).GetSubject();}");
            }
            else
            {
                sJsSb.AppendLine("Date.prototype.format = function (fmt){ var o = { 'M+': this.getMonth() + 1, 'd+': this.getDate(), 'h+': this.getHours(), 'm+': this.getMinutes(), 's+': this.getSeconds(),  'q+': Math.floor((this.getMonth() + 3) / 3), 'S': this.getMilliseconds()}; if (/(y+)/.test(fmt)) fmt = fmt.replace(RegExp.$1, (this.getFullYear() + '').substr(4 - RegExp.$1.length));  for (var k in o) if (new RegExp('(' + k + ')').test(fmt)) fmt = fmt.replace(RegExp.$1, (RegExp.$1.length == 1) ? (o[k]) : (('00' + o[k]).substr(('' + o[k]).length))); return fmt;}");
                sJsSb.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';return true;} ");
                sJsSb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSerialNumberHex();$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSubjectItem(0);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetCertB64();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('certMgrObj').GetEncryptCert(0).GetCertB64();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('certMgrObj').GetSignCert(0).GetSubjectItem(7);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d2 = new Date($$('certMgrObj').GetEncryptCert(0).NotAfter); var rtn = d2.format('yyyy-MM-dd');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var picObj = eval('(' + $$('HBObj').GetAllSealPicB64() + ')'); var strPic='|||'; for(var i=0;i<picObj.sealPicInfo.length;i++) { if(picObj.sealPicInfo.length==1) strPic += eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic; else strPic += (i>0?'|||':'')+eval(i+1)+'-'+picObj.sealPicInfo[i].sealName+'@@@'+picObj.sealPicInfo[i].sealPic; } var rtn = strPic.substr(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Besides returning the signature, stores the input in [PID]OrgData and the
                // signature in [PID]DS; on cancellation DS is set to '' so the field is cleared
                // rather than left holding an earlier value.
                sJsSb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';var cert = $$('certMgrObj').SelectSignCert(); var rtn = cert.SignText(OrgData,1);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ if(ex.message=='用户取消操作') {var rtn2 = '';$$('[PID]DS').value=rtn2; return rtn2;} else ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';var c = $$('certMgrObj').CreateCertFromB64(SingCerInfo); var r = c.VerifySignatureText(OrgData,SinInfo,1);return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath); var cert = $$('certMgrObj').SelectSignCert(); return cert.SignText(hashValue,1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{var hashValue = $$('iWebOA').HashFile(FilePath); var c = $$('certMgrObj').CreateCertFromB64(SingCerInfo); var r = c.VerifySignatureText(hashValue,SinInfo,1);return true; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sJsSb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var c=$$('certMgrObj').GetEncryptCertCount();var pkcs7 = $$('certMgrObj').CreatePkcs7();pkcs7.AddRecipientCert($$('certMgrObj').SelectEncryptCert().GetCertB64());return pkcs7.EnvelopB64(OrgData, 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sJsSb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('certMgrObj').Licence = 'HEBCA_LICENCE_PLACEHOLDER';var pkcs7 = $$('certMgrObj').CreatePkcs7();return pkcs7.UnEnvelopB64(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Unlike the custom layout, no licence is set here, so the check relies on
                // InitClientCert or an earlier call having already set one on certMgrObj.
                sJsSb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ $$('certMgrObj').GetCert(0).Login(pwd);$$('certMgrObj').GetCert(0).Logout();$$('certMgrObj').GetCert(0).Login(pwd); return 1; }catch(ex){ return 0;}}");
                sJsSb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('certMgrObj').GetSignCert(0).GetSubject();}");
            }
            return sJsSb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sObjSb = new StringBuilder();
            // Both tags are zero-sized so they add nothing visible; their ids are the names every
            // EpClientJS function looks up.
            sObjSb.AppendLine("<object classid='CLSID:6EE0E832-A96C-480C-AE0A-EB35A9BB9651' width='0' height='0' id='HBObj'></object>");
            // Uses the same CLSID as CAInit, so the browser and the server talk to the same
            // control.
            sObjSb.AppendLine("<object classid='CLSID:59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9' width='0' height='0' id='certMgrObj'></object>");

            return sObjSb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sJsObjSb = new StringBuilder();

            return sJsObjSb;
        }

        public override String EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 华北CA返回证书类型
        /// </summary>
        /// <returns></returns>
        public override String ZhengShuType()
        {
            return "2";
        }

        public override string GetServerCer()
        {
            return "";
        }

        public override String DataVerifyOnServer2(String OrgDate, String Cer, String Ds)
        {
            return "";
        }

        public override String SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
