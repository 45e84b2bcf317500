/*
 * Wraps a COM crypto component, created from a fixed CLSID, in the CommonCA contract, so server
 * code and browser pages can sign, verify, encrypt and decrypt with a certificate from a
 * plugged-in key device or from a certificate file. Server methods reach the component only
 * through late-bound InvokeMember calls on the CryptoAgent field, so CAInit must succeed first.
 * Until then every call meets a null field: methods with a catch return "", "0" or 0, and the rest
 * throw. Certificate selection is cached in Istrue and Istrue1 and done lazily by CertInit and
 * SignData, while the encrypt and decrypt methods reselect on every call. EpClientObj and
 * EpClientJS emit matching object tags and script, so the browser drives the same component under
 * the same element ids.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Web.UI;
using System.IO;

namespace NorvoBex.SDLCCA
{
    /// <summary>
    /// All state lives in the instance, so each new instance selects its certificates again before
    /// it first signs.
    /// </summary>
    internal class SDLCCAImp:CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; CAInit does not use these names and creates the component
        /// from its CLSID instead.
        /// </summary>
        private string[] ProgIDS = { "HEBStore.HEBSignObject", "JITDSIGN.JITDSignCtrl.1" };

        /// <summary>
        /// Late-bound COM instance, null before a successful CAInit and after CAClose. Every member
        /// is called by name through InvokeMember, so a misspelled member name fails only at run
        /// time.
        /// </summary>
        private object CryptoAgent = null;

        /// <summary>
        /// Holds the boolean result of SelectCertificate. Once it is true, CertInit and SignData
        /// skip selection for the rest of the instance's life; a false result stays false, so the
        /// next call tries again.
        /// </summary>
        private bool Istrue = false;//Is initialized
        /// <summary>
        /// Holds the string returned when the encryption certificate is selected; empty means not
        /// yet selected, which is the test CertInit uses. GetEncryptSK and GetDecryptSK overwrite
        /// it on every call.
        /// </summary>
        private string Istrue1 = "";//Encryption certificate initialized

        private string SignCertType = "";
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 once the instance exists. If the CLSID is not registered, CreateInstance
        /// throws, 0 is returned and CryptoAgent keeps its previous value.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                 Type o = Type.GetTypeFromCLSID(new Guid ("88BE7301-91C1-4DD7-9705-44C782273E07"));
                 CryptoAgent = Activator.CreateInstance(o);
                return 1;
            }
            catch
            {
                 return 0;
            }
        }

        /// <summary>
        /// Only the reference is dropped; Istrue and Istrue1 keep their values, so after a later
        /// CAInit the cached selection state carries over to the new instance.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
        }
        /// <summary>
        /// Selects the signing certificate and then the encryption certificate, each only if it is
        /// not cached yet, passing three empty strings. The method returns 0 only on an exception,
        /// so a false SelectCertificate result still yields 1 and leaves Istrue false for a retry.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!Istrue) { Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })); }
                // If the component returns null here, ToString throws a NullReferenceException,
                // which the catch turns into 0.
                if (string.IsNullOrEmpty(Istrue1)) { Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString(); }
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// A null result or a missing CryptoAgent makes ToString or InvokeMember throw, and the
        /// catch maps that to "", the same value as an empty serial number.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object Ispass = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });
                if (!string.IsNullOrEmpty(Ispass.ToString()))
                {
                    return Ispass.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                object Ispass = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" });
                string s = Ispass.ToString();
                // Keeps the text after the first '@', cuts it at the first '|', then drops its
                // first character. For example "a@:Unit|x" gives ":Unit|x", then ":Unit", then
                // "Unit". Without an '@', index [1] throws; with an empty segment, Substring(1)
                // throws; both cases return "".
                return s.Split('@')[1].Split('|')[0].ToString().Substring(1);
            }
            catch (Exception ex)
            { return ""; }
        }

        /// <summary>
        /// Unlike GetCertSN, this getter and the next three have no try/catch, so a null
        /// CryptoAgent or a null result throws to the caller.
        /// </summary>
        public override string GetCertValidDate()
        {
            object Ispass = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" });
            return Ispass.ToString();
        }

        /// <summary>
        /// Always asks the component for the IssuerDN item of the signing certificate.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            object Ispass = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" });
            return Ispass.ToString();
        }

        public override string GetCertConext()
        {
            object Ispass = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });
            return Ispass.ToString();
        }

        /// <summary>
        /// Selects the signing certificate lazily, as CertInit does, then calls SignMsgPKCS7 with
        /// "SHA-1" and true. DataVerify checks the result from the signature alone, through the
        /// Attached verifier. Exceptions are not caught here.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            if (!Istrue) { Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })); }
            object Ispass = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", true });
            return Ispass.ToString();
        }

        /// <summary>
        /// Verification needs only the attached signature StrDs and the "RSA" argument. The result
        /// is "1" when the component's answer converts to true, and "0" when it is false or when
        /// anything throws, including a null CryptoAgent.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                 object IsOk = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "RSA" });
                if (Convert.ToBoolean(IsOk) == true) return "1";
                return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Base64-decodes Ds and passes the bytes to P7Verify on the svsapi singleton. It returns
        /// "0" when P7Verify returns nonzero and "1" when it returns zero, when Ds is not valid
        /// Base64, or on any other exception. Callers that use both verifiers must handle their
        /// different result codes.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                byte[] signeddata = Convert.FromBase64String(Ds);
                svsapi.Svsapi psvsapi = svsapi.Svsapi.GetInstance();
                int isok = psvsapi.P7Verify(signeddata);
                if (Convert.ToBoolean(isok)) return "0";
                return "1";
            }catch (Exception ex) { return "1"; }
        }

        /// <summary>
        /// No selection happens here, unlike GetEncryptSK and GetDecryptSK; the result depends on
        /// which encryption certificate was selected last.
        /// </summary>
        public override string GetCertEncrypt()
        {
            object Ispass = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });
            return Ispass.ToString();
        }

        /// <summary>
        /// Chooses the encryption certificate by whether strCertPath names an existing file;
        /// File.Exists returns false for a null or empty path, so those cases use the device. In
        /// both branches, the string from the selection call replaces Istrue1, so a later CertInit
        /// skips its own selection. Exceptions are not caught.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                // The log message says a soft certificate file is used for encryption.
                ShowLog("\tSDLCCA使用软证书加密");
                // Strips the PEM markers and then all CR and LF characters, leaving the bare
                // Base64 body. For example "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB".
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strCert, "RSA" }).ToString();
                object Ispass = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" });
                return Ispass.ToString();
            }
            else
            {
                // The log message says the key device is used for encryption.
                ShowLog("\tSDLCCA使用CA锁加密");
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                object Ispass = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" });
                return Ispass.ToString();
            }
        }

        /// <summary>
        /// Always selects the encryption certificate from the device again before
        /// DecryptMsgCMSEnvelopeEx with "RSA", whatever file certificate GetEncryptSK selected
        /// before.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
            object strRet = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RSA" });
            return strRet.ToString();
        }

        /// <summary>
        /// Builds browser script that adds methods to EpCaObj.prototype and reaches the page
        /// objects by id through $$. Both branches define the same functions with the same calls.
        /// The non-custom branch also writes most results into page fields whose ids start with the
        /// literal text "[PID]". SignInit and EncryInit copy the server's caching on the client,
        /// but they call ThrowEx when selection fails, where CertInit only returns a code.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                // These script variables play the role of Istrue and Istrue1 and are reset on each
                // page load.
                sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' and '|' parsing as GetCertUnitName, so browser and server
                // return the same unit name from one SubjectCN.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');var cn1 = cn.split('@')[1].split('|')[0]; return cn1.substring(1);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('Ax').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return $$('Ax').GetSignImage(3);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeOut');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Calls SignInit first, so a page that never called InitClientCert still selects a
                // certificate before it signs.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, 'RSA');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{  return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'RSA' ,FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}");
            }
            else
            {
                // In this layout each getter also stores its result in the matching [PID] field,
                // in addition to returning it.
                sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // The key identifier is always empty; this branch also clears its field.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= $$('Ax').GetSignImage(3); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to its field before signing and the signature only
                // after it succeeds. If signing throws, the OrgData field is filled and the DS
                // field keeps its old value.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo,'RSA' );}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'RSA' ,FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}");
            }
            return sb;
        }

        /// <summary>
        /// Emits zero-size object tags. The CryptoAgent CLSID is the one CAInit uses, so browser
        /// and server drive the same component. The ids CryptoAgent and Ax must stay in step with
        /// the $$ lookups in EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string ZhengShuType()
        {
            return "2";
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
