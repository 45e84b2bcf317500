/*
 * Adapts a COM crypto agent, created from a fixed CLSID, to the CommonCA interface, and also emits
 * matching browser script and object tags. CAInit creates the agent and must run before the other
 * server-side methods, which call it late-bound through InvokeMember. CAClose drops it, and only
 * DataVerifyOnServer recreates it when it is null. Certificate selection state lives in Istrue and
 * Istrue1: CertInit and SignData fill them lazily, and the encryption paths refresh them.
 * EpClientObj places the same agent and a second control on the page under the ids CryptoAgent and
 * DJAx, and the script from EpClientJS looks up those ids to make the same calls in the browser.
 */
using System;
using System.Text;
using System.IO;

namespace NorvoBex.RALVILIN
{
    class RALVILINImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that writes into it changes
        /// what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[]{"HWPOSTIL.HWPostilCtrl.1", "CryptoKit.CryptoAgent.1"};
        /// <summary>
        /// This is the late-bound COM instance: it is null until CAInit succeeds and null again
        /// after CAClose. Most methods call through it without a null check, so while it is null
        /// they either throw or fall into their catch.
        /// </summary>
        private object CryptoAgent;

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Any exception while resolving the CLSID or creating the object is reported as
                // the return code 0 rather than thrown.
                Type objClass = Type.GetTypeFromCLSID(new Guid("21F5993D-0B0E-458C-897B-880D428D5C17"));
                CryptoAgent = Activator.CreateInstance(objClass);
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public override void CAClose()
        {
            // This only drops the reference. Istrue and Istrue1 keep their values, so after a
            // later CAInit, CertInit and SignData do not select the certificates again until those
            // fields are reset.
            CryptoAgent = null;
        }

        /// <summary>
        /// Becomes true once SelectCertificate reports success. While it is true, CertInit and
        /// SignData skip the signing-certificate selection.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the string returned by SelectEncryptCertificate; empty means no encryption
        /// certificate has been selected yet. CertInit checks it, while GetEncryptSK and
        /// GetDecryptSK overwrite it on every call.
        /// </summary>
        private string Istrue1 = "";
        private string SignCertType = "";

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Each selection runs only while its cached value is unset, so repeated calls do
                // not select again. The method returns 1 even when SelectCertificate yields false
                // or the encryption selection yields an empty string. It returns 0 only on an
                // exception, for example when CryptoAgent is still null.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    // If the agent returns null, ToString throws here and the catch turns that
                    // into 0.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }

        }

        public override string GetCertSN()
        {
            try
            {
                Object SignCertInfo;
                SignCertInfo = CryptoAgent.GetType().InvokeMember(
                    "GetSignCertInfo", 
                    System.Reflection.BindingFlags.InvokeMethod, 
                    null, 
                    CryptoAgent, 
                    new Object[] { "SerialNumber" });
                // A null reply throws in ToString and an empty reply falls through; both give an
                // empty string, so callers see "" for any failure.
                if (!string.IsNullOrEmpty(SignCertInfo.ToString()))
                {
                    return SignCertInfo.ToString();
                }
                return "";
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
                Object UnitName;
                String[] SignCertInfo;
                UnitName = CryptoAgent.GetType().InvokeMember(
                    "GetSignCertInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    CryptoAgent,
                    new Object[] { "SubjectCN" });
                // For a SubjectCN of "name@unit@x", Split gives ["name","unit","x"] and "unit" is
                // returned. With no '@' in the name, index 1 is out of range and the catch returns
                // "".
                SignCertInfo = UnitName.ToString().Split('@');
                return SignCertInfo[1];
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            // Unlike the two getters above, this method has no try, so a null agent or a null
            // reply reaches the caller as an exception.
            Object SignCertInfo;
            SignCertInfo = CryptoAgent.GetType().InvokeMember(
                "GetSignCertInfo",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { "CertTimeOut" });
            return SignCertInfo.ToString();

        }

        public override string GetCertDN(string WhichDN)
        {
            // Queries the IssuerDN field of the signing certificate; like GetCertValidDate, it
            // lets exceptions propagate.
            return CryptoAgent.GetType().InvokeMember(
                "GetSignCertInfo",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { "IssuerDN" }).ToString();
        }

        public override string GetCertConext()
        {
            // Returns the CertContent field of the signing certificate; GetCertEncrypt makes the
            // same request for the encryption certificate.
            return CryptoAgent.GetType().InvokeMember(
                "GetSignCertInfo",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { "CertContent" }).ToString();
        }

        public override string SignData(string strData, short nDigest)
        {
            // Repeats CertInit's lazy selection so that signing works without a prior CertInit;
            // unlike CertInit, a failure here is not caught.
            if (!Istrue)
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
            }
            // Passes the digest name SHA-1 and false as the third argument, the same values the
            // SignData script in EpClientJS uses.
            return CryptoAgent.GetType().InvokeMember(
                "SignMsgPKCS7",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { strData,"SHA-1", false }).ToString();
        }

        public override string  DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Object intRet;
                // The detached signature StrDs goes first, then the name RSA, then the signed
                // data. The reply is read as a boolean: true gives "1", and false or any exception
                // gives "0".
                intRet = CryptoAgent.GetType().InvokeMember(
                    "VerifyMsgSignaturePKCS7Detached",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    CryptoAgent,
                    new Object[] { StrDs, "RSA", strOrgData });
                if (Convert.ToBoolean(intRet))
                    return "1";
                return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Performs the same check as DataVerify but with the opposite codes: "0" when the
        /// signature verifies, and "1" when it does not or anything throws.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // This is the only method that recreates the agent when it is null, so it works
                // without a prior CAInit or after CAClose.
                if (CryptoAgent == null)
                {
                    Guid CLSID = new Guid("21F5993D-0B0E-458C-897B-880D428D5C17");
                    Type objClass = Type.GetTypeFromCLSID(CLSID);
                    CryptoAgent = Activator.CreateInstance(objClass);
                }
                Object intRet;
                intRet = CryptoAgent.GetType().InvokeMember(
                    "VerifyMsgSignaturePKCS7Detached",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    CryptoAgent,
                    new Object[] { Ds, "RSA", OrgDate });
                if (Convert.ToBoolean(intRet))
                    return "0";
                return "1";
            }
            catch (Exception ex) 
            {
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            // No certificate selection happens here, and exceptions propagate to the caller.
            return CryptoAgent.GetType().InvokeMember(
                "GetEncryptCertInfo",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { "CertContent" }).ToString();
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // If a file exists at strCertPath, the data is encrypted to that certificate.
            // Otherwise the agent's selected encryption certificate is used, and each branch logs
            // which path it took.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tBJSHCA使用软证书加密");
                // Strips the PEM BEGIN and END lines, then every CR and LF, leaving a single
                // base64 line. For example, a header, two body lines and a footer become the two
                // body lines joined together.
                string cer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cer = cer.Replace("\r", "");
                cer = cer.Replace("\n", "");
                // The cleaned certificate is passed first, followed by the names RSA and RC4
                // around the data.
                object cipher = CryptoAgent.GetType().InvokeMember(
                    "EncryptMsgCMSEnvelope_ByCert",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    CryptoAgent,
                    new Object[] { cer, "RSA", strData, "RC4" });
                return cipher.ToString();
            }
            else
            {
                ShowLog("\tBJSHCA使用CA锁加密");
                // Selects the encryption certificate again on every call, overwriting Istrue1
                // instead of checking its cached value, before the envelope call.
                Istrue1 = CryptoAgent.GetType().InvokeMember(
                ("SelectEncryptCertificate"),
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { "", "", "" }).ToString();
                object cipher = CryptoAgent.GetType().InvokeMember(
                  ("EncryptMsgCMSEnvelope"),
                  System.Reflection.BindingFlags.InvokeMethod,
                  null,
                  CryptoAgent,
                  new Object[] { strData, "RC4" });
                return cipher.ToString();
            }
        }

        public override string GetDecryptSK(string strData)
        {
            // As in GetEncryptSK, the encryption certificate is selected again on every call. A
            // null reply from DecryptMsgCMSEnvelope would throw at ToString, since nothing here
            // catches it.
            Istrue1 = CryptoAgent.GetType().InvokeMember(
                ("SelectEncryptCertificate"),
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                CryptoAgent,
                new Object[] { "", "", "" }).ToString();
            Object Decrpyt = CryptoAgent.GetType().InvokeMember(
                 ("DecryptMsgCMSEnvelope"),
                 System.Reflection.BindingFlags.InvokeMethod,
                 null,
                 CryptoAgent,
                 new Object[] { strData, "RSA" });
            return Decrpyt.ToString();
        }

        public override StringBuilder EpClientJS()
        {
            // Builds script that defines SignInit, EncryInit and the EpCaObj.prototype methods,
            // repeating the server-side calls in the browser. The script reaches the controls
            // through the ids from EpClientObj and relies on $$, ThrowEx and EpCaObj existing
            // where it runs.
            StringBuilder JS = new StringBuilder();
            // With UseCustomLayOut, each method only returns its value. The other branch also
            // writes each value into an element whose id begins with the literal [PID] token, for
            // example [PID]SN for the serial number.
            if (UseCustomLayOut)
            {
                // These are script-side copies of Istrue and Istrue1. SignInit and EncryInit
                // select a certificate only once, and they call ThrowEx when selection fails,
                // whereas CertInit returns 1 regardless.
                JS.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                JS.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                JS.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                JS.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' split as GetCertUnitName, but in script a CN without '@'
                // yields undefined instead of an exception.
                JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum and QianZhangInfo query the DJAx control rather than CryptoAgent.
                JS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID');}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeOut');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile hashes the file through the element iWebOA and signs the hash;
                // VerifyFile hashes the same way before verifying, so both sides work on the hash
                // rather than the file contents.
                JS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SignInfo, 'RSA' ,hashValue);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                JS.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(25, pwd, '');}");
            }
            else
            {
                JS.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
                JS.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                JS.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                JS.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var rtn = cn.split('@')[1]; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent'); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit(); var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER'); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID');$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut'); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // In this branch, the original data is stored in [PID]OrgData before signing and
                // the signature in [PID]DS afterwards; VerifyData and the methods after it are
                // identical to the custom-layout branch.
                JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                JS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SignInfo, 'RSA' ,hashValue);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, 'RSA');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                JS.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(25, pwd, '');}");
            }
            return JS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder JS = new StringBuilder();
            // These zero-size object tags give the ids CryptoAgent and DJAx that the EpClientJS
            // script looks up. The first CLSID is the same one CAInit instantiates on the server.
            JS.AppendLine("<object classid='clsid:21F5993D-0B0E-458C-897B-880D428D5C17' width='0' height='0' id='CryptoAgent' ></object>");
            JS.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' width='0' height='0' id='DJAx' ></object>");
            return JS;
        }


        /// <summary>
        /// These overrides return fixed values: an empty name, the type "2", an empty script, and
        /// empty strings for the server certificate, the second verification, server signing and
        /// random data.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder JS = new StringBuilder();

            return JS;
        }

        /// <summary>
        /// Each of these server-side calls returns an empty string, whatever arguments it receives.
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
