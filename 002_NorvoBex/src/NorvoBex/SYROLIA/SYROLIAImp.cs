/*
 * Wraps a COM crypto agent behind the CommonCA contract. The agent is created by class id and
 * driven only through late-bound reflection calls, so the rest of the program can read certificate
 * fields, sign, verify, encrypt and decrypt through it. CAInit must run first: apart from
 * DataVerifyOnServer, every member that calls the agent uses CryptoAgent without a null check, and
 * CAClose drops it again. Signing and encryption certificate selections are cached in Istrue and
 * Istrue1, which CertInit, SignData and the encryption methods read and overwrite. EpClientObj and
 * EpClientJS emit browser object tags and script that repeat the same agent calls against page
 * objects with matching ids.
 */
using System;
using System.Text;
using System.Reflection;

namespace NorvoBex.SYROLIA
{
    internal class SYROLIAImp: CommonCA
    {
        
        /// <summary>
        /// Returned unchanged by GetProgID; both entries are empty strings.
        /// </summary>
        string[] ProgIDS = {"", "" };
        /// <summary>
        /// Late-bound COM instance. It is null until CAInit succeeds or DataVerifyOnServer creates
        /// it, and CAClose sets it back to null.
        /// </summary>
        object CryptoAgent = null;
        /// <summary>
        /// Becomes true once a signing-certificate selection returns true. It stays false after a
        /// failed selection, so the next CertInit or SignData call tries again.
        /// </summary>
        bool Istrue = false;
        /// <summary>
        /// Text result of the last encryption-certificate selection. While it is empty, CertInit
        /// still makes a selection; GetEncryptSK and GetDecryptSK overwrite it on every call.
        /// </summary>
        string Istrue1 = "";
        /// <summary>
        /// Filled by DataVerify just before verifying and read only within that call.
        /// </summary>
        string SignCertType = "";
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Returns 1 when the agent instantiates and 0 otherwise; CAType is not consulted.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Any exception from the lookup or the activation leaves CryptoAgent unchanged and
                // makes the method return 0.
                Type type = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                CryptoAgent = Activator.CreateInstance(type);
                return 1;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Only drops the reference. Later agent calls then either throw NullReferenceException or,
        /// where they are caught, return their failure value; DataVerifyOnServer is the exception
        /// and recreates the agent.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
        }
        /// <summary>
        /// Selects the signing certificate and then the encryption certificate, each with the same
        /// fixed filter string and only if not already selected. It returns 1 even when a selection
        /// reported false or empty text, and 0 only when a call throws, for example because
        /// CryptoAgent is null. None of the arguments are used.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null, CryptoAgent, new object[] { "日照公共资源", "", "" }));

                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null, CryptoAgent, new object[] { "日照公共资源", "", "" }).ToString();
                }

                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Like the other plain getters here, this passes a field name to GetSignCertInfo and
        /// returns the answer as text. There is no try block, so a missing agent or device surfaces
        /// to the caller as an exception.
        /// </summary>
        public override string GetCertSN()
        {

            var s = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "SerialNumber" });
            return s.ToString();
        }
        public override string GetCertUnitName()
        {
            try
            {
                var strCer = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "SubjectCN" });



                // Example: a subject of "name@XUnit|more" splits at '@' to "XUnit|more", at '|' to
                // "XUnit", and loses its first character to give "Unit". A subject without '@'
                // fails the index, and an empty middle part fails in Substring; the catch turns
                // both into "".
                return strCer.ToString().Split('@')[1].Split('|')[0].ToString().Substring(1);
            }
            catch (Exception)
            {
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            var s = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "CertTimeOut" });
            return s.ToString();
        }
        /// <summary>
        /// WhichDN is not consulted; the agent is always asked for the IssuerDN field.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
        }
        public override string GetCertConext()
        {
            return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "CertContent" }).ToString();
        }
        /// <summary>
        /// Signs strData as an attached PKCS#7 message with SHA-1, whatever nDigest is. If no
        /// signing certificate is selected yet, it selects with three empty-string arguments
        /// instead of the filter string CertInit passes. Signing goes ahead even when that
        /// selection returns false.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            if (!Istrue)
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "", "", "" }));
            }
            var s = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { strData, "SHA-1", true });

            return s.ToString();
        }

     

        /// <summary>
        /// Verifies StrDs as an attached PKCS#7 signature. strOrgData, strCer, nDigest and the
        /// server arguments are not used. Returns "1" when verification succeeds and "0" when it
        /// fails or anything throws.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                // The type passed to verification comes from the locally selected signing
                // certificate, not from strCer.
                SignCertType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "CertType" }).ToString();
               

               
                    var b = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { StrDs, SignCertType });
                    if (Convert.ToBoolean(b))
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
        /// Verifies Ds the same way but with the type fixed to "RSA", and creates the agent on
        /// demand if CAInit has not run. The result encoding is the reverse of DataVerify: "0"
        /// means the signature verified, and "1" means it did not or a call threw.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (CryptoAgent == null)
                {

                    Type type = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                    CryptoAgent = Activator.CreateInstance(type);
                }

                var s = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { Ds, "RSA" });
                if (Convert.ToBoolean(s))
                    return "0";
                else
                    return "1";
            }
            catch (Exception)
            {
                return "1";
            }
        }
        public override string GetCertEncrypt()
        {
            var s = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "CertContent" });
            return s.ToString();
        }
        /// <summary>
        /// Envelopes strData with RC4 for a single recipient certificate. If strCertPath names an
        /// existing file, the file's certificate is selected; otherwise the device certificate is
        /// selected with the usual filter. Either way Istrue1 is overwritten, so a later CertInit
        /// skips its own encryption selection. No exceptions are caught here.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tRZCA使用软证书加密");
                // Example: a file containing "-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END
                // CERTIFICATE-----\r\n" becomes "MIIB..." once both markers are removed and the CR
                // and LF characters are deleted, leaving the bare base64 body the agent is given.
                string Cer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cer = Cer.Replace("\r", "");
                Cer = Cer.Replace("\n", "");
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { Cer, "RSA" }).ToString();

                var s2 = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { strData, "RC4" });
                return s2.ToString();
            }
            else
            {
                ShowLog("\tRZCA使用CA锁加密");
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "日照公共资源", "", "" }).ToString();
                var s2 = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { strData, "RC4" });
                return s2.ToString();
            }
         
        }

        /// <summary>
        /// Reselects the device encryption certificate before every decryption, so the result does
        /// not depend on which certificate GetEncryptSK selected last.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { "日照公共资源", "", "" }).ToString();
            var s = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, CryptoAgent, new object[] { strData, "RSA" });
            return s.ToString();
        }

        /// <summary>
        /// Builds script text with two branches. Both define SignInit and EncryInit, which cache
        /// selections in page globals the way Istrue and Istrue1 do here, and both attach the same
        /// EpCaObj.prototype methods. The branch used when UseCustomLayOut is false also copies
        /// each result into page elements whose ids contain the literal [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                #region
                sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                // Unlike CertInit, which returns 1 regardless, the script helpers call ThrowEx
                // when a selection comes back false or empty.
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('日照公共资源','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('日照公共资源','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' and '|' parsing as GetCertUnitName, but any failure reaches
                // ThrowEx instead of yielding an empty string.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');var cn1 = cn.split('@')[1].split('|')[0]; return cn1.substring(1);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // Device number and seal data come from the pExt and pObj objects, not
                // CryptoAgent; these ids must match the tags EpClientObj writes.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeOut');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Like DataVerify, this verifies with the type of the currently selected
                // certificate; OrgData and SingCerInfo are not used.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ SignCertType =$$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, SignCertType);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ SignCertType =$$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, SignCertType ,FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Unlike GetDecryptSK, the script Decrypt makes no certificate selection before
                // decrypting.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");

                // Its loop runs only when LoadSignature(true) returns a falsy value. With xh set
                // to -1 every seal is read; otherwise only index xh. Each seal adds its 1-based
                // number, '-', its name and '@@@', then its image value with the first 65
                // characters dropped, decoded with the seal serial number and re-encoded, then
                // '|||'. Longer than 10 characters, the trailing '|||' is cut; otherwise '' is
                // returned. Example: seals A and B give "1-A@@@<a>|||2-B@@@<b>".
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // Returns 1 for any pwd; no PIN call is made.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
                #endregion
            }
            else
          { 
            sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
            sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('日照公共资源','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('日照公共资源','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
            // If a target element is absent, the value write throws inside the try, so ThrowEx
            // runs even though the certificate read itself succeeded.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // OrgData is written to its element before signing, so the page keeps the input even
            // if signing then fails.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ SignCertType =$$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, SignCertType);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ SignCertType =$$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, SignCertType ,FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData,'RSA'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");

            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
             
          }
            return sb;
        }

        /// <summary>
        /// Emits three zero-size object tags. The first uses the same CLSID as CAInit, and the ids
        /// CryptoAgent, pObj and pExt are the names the EpClientJS script looks up with $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");

            return sb;
        }

        public override string EpClientAxdName()
        {

            return "";
        }

        /// <summary>
        /// Returns an empty builder, so this path adds no script.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
           

            return sb;
        }

        public override string ZhengShuType()
        {
            return "2";

        }

        /// <summary>
        /// These server-side members return an empty string without touching CryptoAgent, so
        /// callers get no certificate, verification result, signature or random data from them.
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
