/*
 * Wraps a COM certificate control in the CommonCA interface, creating it from a class id and
 * driving it entirely through late-bound reflection calls. CAInit creates the control and stores
 * it in the shared signx field. The methods that sign, verify, envelope or read certificate
 * information all call through that field, so CAInit must succeed before they run; only
 * DataVerifyOnServer creates the control itself when the field is null, and CAClose drops it.
 * Certificate reads follow a fixed order: set the dialog mode, set a selection mode, call
 * selectcert, then read GetCurrentUsedCertInfo with a numeric code. EpClientObj and EpClientJS
 * emit HTML object tags and page JavaScript that repeat the same control call sequences in the
 * browser.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;


namespace NorvoBex.CEGN_OCA
{
    /// <summary>
    /// The control reports success as the string "0". Each method compares against that text and
    /// turns it into its own return value, an empty string, or a message box.
    /// </summary>
    class CEGN_OCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance rather than a copy, so a caller that changes
        /// an element changes what later calls see.
        /// </summary>
        private String[] ProgIDS = {"Foxit.FoxitReaderSDKCtrl.3","SIGNX.SignXCtrl.1" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Late-bound control instance. It is null until CAInit succeeds and becomes null again
        /// after CAClose. It is public, so code outside the class can read or replace it.
        /// </summary>
        public object signx = null;

        /// <summary>
        /// Looks up the COM type registered under the class id and instantiates it; CAType is not
        /// consulted. Returns 1 on success and 0 if lookup or creation throws, and signx keeps its
        /// previous value in that case.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type typeA = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                signx = Activator.CreateInstance(typeA);

                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Only clears the reference. The control is created again by CAInit, or by
        /// DataVerifyOnServer when it finds signx null.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
        }

        /// <summary>
        /// Sets the certificate-selection dialog mode to 1 before a selection. Any exception,
        /// including one caused by a null signx, is swallowed after a message box, so the calling
        /// method goes on to its next control call.
        /// </summary>
        public void InitDialogMode()
        {
            try
            {
                signx.GetType().InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
            }
            catch (Exception)
            {
                MessageBox.Show("初始化证书选择模式失败！");
            }
        }
        /// <summary>
        /// Certificates are chosen interactively through selectcert inside each query, so nothing
        /// is prepared here and 1 is returned whatever the arguments are.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {            
            return 1;
        }

        /// <summary>
        /// Runs the selection sequence with selection mode 0 and returns info code 4 as text.
        /// Unlike GetCertUnitName, it lets exceptions from the control reach the caller.
        /// </summary>
        public override String GetCertSN()
        {
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 });
            signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
            return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 4 }).ToString();           
        }
        /// <summary>
        /// Same sequence as GetCertSN but reads info code 8. Any exception thrown anywhere in the
        /// sequence yields an empty string instead.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 8 }).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Selects under mode 1 instead of 0 before reading info code 6. The generated JavaScript
        /// CertYouXiaoQi uses the same mode and the same code.
        /// </summary>
        public override String GetCertValidDate()
        {
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 1 });
            signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
            return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 6 }).ToString();            
        }

        /// <summary>
        /// Ignores WhichDN and returns a fixed distinguished-name string. The generated Bfjg
        /// function in EpClientJS returns the same text.
        /// </summary>
        public override String GetCertDN(string WhichDN)
        {            
            return "CN = CEGN_OCA O = SIC S = BeiJing C = CN";
        }
       
        /// <summary>
        /// Reads info code 9 after selecting under mode 0. GetCertEncrypt reads the same code under
        /// mode 1, and the JavaScript SignCert and EncCert functions mirror this pair.
        /// </summary>
        public override string GetCertConext()
        {
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 });
            signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
            return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 9 }).ToString();           
        }

        /// <summary>
        /// Sets the dialog mode directly rather than through InitDialogMode, so a failure there
        /// throws instead of showing a box. nDigest is not used, and sign always receives "1" as
        /// its second argument.
        /// </summary>
        public override String SignData(string strData, short nDigest)
        {
            signx.GetType().InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });            
            signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 0 });

            // Example: if selectcert returns "0" and sign returns "0", the text from GetSignResult
            // is returned. If selectcert returns any other code, signing is skipped and the caller
            // gets an empty string after the failure box.
            if ("0" == signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString())
            {
                if ("0" == signx.GetType().InvokeMember("sign", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[2] { strData, "1" }).ToString())
                {
                    return signx.GetType().InvokeMember("GetSignResult", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                else
                {
                    MessageBox.Show("签名失败！");
                    return "";
                }
            }
            else
            {
                MessageBox.Show("签名失败！");
                return "";
            }          
        }

        /// <summary>
        /// Passes the signature before the certificate, the same order the JavaScript VerifyData
        /// uses. A "0" result maps to "1" and anything else to "0". The digest, address, port and
        /// server-verify arguments are unused.
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {           
            string strReturn = signx.GetType().InvokeMember("VerifySign", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[5] {strOrgData, StrDs, strCer,"1","0" }).ToString();
            if (strReturn == "0") return "1";
            else return "0";
        }

        /// <summary>
        /// Creates the control itself when signx is null, so this method works without CAInit. Its
        /// mapping is the reverse of DataVerify: a "0" from VerifySign returns "0", and any other
        /// result returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            if (signx == null)
            {
                Type typeA = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                signx = Activator.CreateInstance(typeA);
            }            
            string strReturn = signx.GetType().InvokeMember("VerifySign", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[5] { OrgDate, Ds, Cer, "1", "0" }).ToString();
            if (strReturn == "0") return "0";
            else return "1";           
        }

        /// <summary>
        /// Same sequence as GetCertConext but with selection mode 1. The device branch of
        /// GetEncryptSK performs this same read before enveloping.
        /// </summary>
        public override String GetCertEncrypt()
        {            
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 1 });
            signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
            return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 9 }).ToString();           
        }

        /// <summary>
        /// Seals strData into an envelope using one of two certificate sources. If strCertPath
        /// names an existing file, that file is read as a PEM certificate; otherwise the
        /// certificate is read from the device through the selection sequence. In both cases
        /// SealEnvelope must return "0" before GetSealEnvelopeData is returned; otherwise a box is
        /// shown and an empty string returned.
        /// </summary>
        public override String GetEncryptSK(string strData, String strCertPath)
        {            
            // Only the device branch assigns this.
            string EnvStr = "";

            if (System.IO.File.Exists(strCertPath))
            {
                 ShowLog("\tCEGN_OCA使用软证书加密");

                String certPubKey = System.IO.File.ReadAllText(strCertPath);                
                // Removes the PEM header and footer markers and then every CR and LF, leaving only
                // the base64 body on one line. Example: "-----BEGIN
                // CERTIFICATE-----\r\nABCD\r\nEFGH\r\n-----END CERTIFICATE-----" becomes
                // "ABCDEFGH".
                certPubKey = certPubKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certPubKey = certPubKey.Replace("\r", "");
                certPubKey = certPubKey.Replace("\n", "");

                // The file branch uses no selection sequence, so the device and its dialog are not
                // touched.
                if ("0" == signx.GetType().InvokeMember("SealEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[3] { strData, certPubKey, "1" }).ToString())
                {
                    return signx.GetType().InvokeMember("GetSealEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                else
                {
                    MessageBox.Show("加密失败！");
                    return "";
                }            
            }
            else //CA锁
            {
                ShowLog("\tCEGN_OCA使用CA锁加密");
                // Sets the dialog mode directly, bypassing InitDialogMode, so an exception here
                // reaches the caller.
                signx.GetType().InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

                // If this read returns an empty string, it is treated as failure and SealEnvelope
                // is never called.
                EnvStr = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 9 }).ToString();

                if ("" != EnvStr)
                {
                    if ("0" == signx.GetType().InvokeMember("SealEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[3] { strData, EnvStr, "1" }).ToString())
                    {
                        return signx.GetType().InvokeMember("GetSealEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                    }
                    else
                    {
                        MessageBox.Show("加密失败！");
                        return "";
                    }
                }
                else
                {
                    MessageBox.Show("加密失败！");
                    return "";
                }
            }
        }

        /// <summary>
        /// Passes strData to OpenEnvelope. Only a "0" result leads to GetEnvelopeData with argument
        /// 0. Any other code returns an empty string without a message box, unlike the encrypt and
        /// sign paths.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            string rull = signx.GetType().InvokeMember("OpenEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[1] {strData }).ToString();
            if ("0" == rull)
            {
                return signx.GetType().InvokeMember("GetEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[1] { 0 }).ToString();
            }
            else return "";
        }
        
        /// <summary>
        /// Builds JavaScript that defines EpCaObj prototype functions. These reach the page
        /// controls by element id: 'signx' and 'Ax', which EpClientObj emits, and an 'iWebOA'
        /// element, which EpClientObj does not emit. Both branches define the same functions with
        /// the same control call order; they differ only in whether results are also written into
        /// form fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // Custom layout: every function only returns its value and writes no form fields.
            if (this.UseCustomLayOut)//自定义版式 不涉及业务相关输入域变写
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                js.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(8); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");                
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");                
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile sets the dialog mode but not the selection mode. It hashes the file
                // through HashFile only after selectcert returns 0, then signs that hash instead
                // of the file contents.
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';$$('signx').SetSelectCertDialogMode(1);if(0==$$('signx').selectcert()){hashvalue=$$('iWebOA').HashFile(FilePath);if(0==$$('signx').sign(hashvalue,'1')){return $$('signx').GetSignResult()}else{alert('签名失败!')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('signx').VerifySign(hashvalue,SignInfo,SingCerInfo,'1','0')==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A nonzero OpenEnvelope code is placed in the thrown Error, and the catch reports
                // it in the message through ex.description.
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(2, pwd, '');}");
            }
            else
            {
                // Default layout: the certificate and device readers and SignData also copy their
                // results into inputs whose ids start with the [PID] token, such as SN, CN,
                // PublicKey, EPublicKey, DeviceNum, CK, QZ and YXQ.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                js.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}"); 
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(8); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}");                
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");                
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert(); var rtn = $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the input in the OrgData field before signing. It then writes the
                // signature to the DS field, or an empty string if an alert was shown, because rtn
                // starts as empty.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0); var rtn = '';if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){ rtn = document.getElementById('signx').GetSignResult(); }else{alert('签名失败！')}}else{alert('签名失败！')} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';$$('signx').SetSelectCertDialogMode(1);if(0==$$('signx').selectcert()){hashvalue=$$('iWebOA').HashFile(FilePath);if(0==$$('signx').sign(hashvalue,'1')){return $$('signx').GetSignResult()}else{alert('签名失败!')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('signx').VerifySign(hashvalue,SignInfo,SingCerInfo,'1','0')==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                // Same as the custom-layout Encrypt. It uses selection mode 1 and code 9 like
                // EncCert, then seals with '1' as the C# GetEncryptSK does.
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(2, pwd, '');}");
            }
            return js;
        }

        /// <summary>
        /// Emits two zero-size object tags with ids 'Ax' and 'signx'. The signx tag uses the same
        /// class id that CAInit instantiates, and these ids are the names the EpClientJS functions
        /// look up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder js = new StringBuilder();
            js.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            js.AppendLine("<object classid='CLSID:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' id='signx' viewastext width='0' height='0'></object>");
            return js;
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
                
        /// <summary>
        /// Returns an empty builder, so this member adds no script.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();            
            return js;
        }

        /// <summary>
        /// Returns the fixed type code "2" for this implementation.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// This method and the remaining server and random-data members return empty strings
        /// without using their arguments or the control.
        /// </summary>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        public override string GetServerCer()
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
