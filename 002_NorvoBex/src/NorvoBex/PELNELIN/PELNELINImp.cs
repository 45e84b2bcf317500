/*
 * Wraps a COM cryptographic control, created late-bound from a fixed CLSID, behind the CommonCA
 * contract. On the server side it signs, verifies, encrypts, decrypts and reads certificate
 * fields. It also emits the HTML object tags and JavaScript that drive the same control in a
 * browser. Every server call goes through the shared CryptoAgent instance via reflection
 * InvokeMember, so CAInit (or DataVerifyOnServer, which creates the instance itself) must run
 * before the other calls. The Istrue and Istrue1 fields remember whether the signing and
 * encryption certificates were selected, so the selection dialogs run once per instance instead of
 * on every operation.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
namespace NorvoBex.PELNELIN
{
    /// <summary>
    /// CommonCA implementation for one certificate device; every member is an override, and the
    /// server-side work is done entirely through the COM object held in CryptoAgent.
    /// </summary>
    internal class PELNELINImp : CommonCA
    {
        /// <summary>
        /// Two empty program IDs, handed out unchanged by GetProgID.
        /// </summary>
        string[] ProgIDS = { "", "" };

        /// <summary>
        /// Late-bound COM instance; it is null until CAInit or DataVerifyOnServer creates it and
        /// null again after CAClose. Methods other than those two dereference it without a check,
        /// so calling them first throws NullReferenceException, apart from the few wrapped in
        /// try/catch.
        /// </summary>
        object CryptoAgent = null;
        /// <summary>
        /// True once SelectCertificate has returned a value that converts to true. A false result
        /// leaves it false, so the next CertInit or SignData asks again.
        /// </summary>
        bool Istrue = false;
        /// <summary>
        /// Result of SelectEncryptCertificate; while it is empty, the encryption selection is
        /// repeated by CertInit and GetEncryptSK.
        /// </summary>
        string Istrue1 = "";

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }
        /// <summary>
        /// 初始化密码设备
        /// </summary>
        public override int CAInit(int CAType)
        {
            //创建一个控件实例
            try
            {
                // Resolves the COM type from its CLSID; the same CLSID appears in the object tag
                // written by EpClientObj. If the class is not registered or creation fails, the
                // catch turns the exception into 0.
                Type oType = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9")); //方式一
                //create a object
                CryptoAgent = Activator.CreateInstance(oType);
                // Returns 1 for success and 0 for failure, as CertInit does.
                return 1;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 释放密码设备
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference, with no explicit COM release, and leaves Istrue and
            // Istrue1 as they are. A later CAInit therefore skips certificate selection if it
            // already succeeded once.
            CryptoAgent = null;
        }
        /// <summary>
        /// 初始化证书 这个证书是完整路径证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            //调用签名和证书
            try
            {
                // The CSP name has to be set before either selection call, because those calls run
                // against the provider selected here. The parameters CertType, szSignCert and
                // szEncCert are not used.
                CryptoAgent.GetType().InvokeMember("SetSM2CSPName", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "HSIC SKF CSP For HD Provider" }).ToString();
                if (!Istrue)
                {
                    // Convert.ToBoolean turns a null result into false and parses a returned
                    // string such as "True". Any other non-convertible result throws and is caught
                    // below, so the method returns 0.
                    Istrue = Convert.ToBoolean(((object)CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    // If a previous call already stored a non-empty encryption certificate, this
                    // selection is skipped.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
              
                // 1 means the three calls did not throw; it does not check that either selection
                // actually found a certificate.
                return 1;
            }
            catch(Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取证书数列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // The field name passed to GetSignCertInfo picks which attribute of the signing
            // certificate comes back. The other getters below differ only in this string.
            object Val = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { "SerialNumber" }));
            return Val.ToString();
        }
        /// <summary>
        /// 获取证书使用者单位
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Expects a SubjectCN containing '@' and returns the part after the first one. For
                // example, "abc@Unit@x" splits into ["abc","Unit","x"] and gives "Unit".
                object Val = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { "SubjectCN" }));
                String CN = Val.ToString();
                return CN.Split('@')[1];
            }
            catch (Exception ex)
            {
                // Reached when the CN has no '@' (index 1 is out of range), when the control is
                // missing, or when the call fails. Callers see an empty string, not an exception.
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Returns the CertTimeTo field as the control formats it; no date parsing is done
            // here.
            object Val = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { "CertTimeTo" }));
            return Val.ToString();
        }
        /// <summary>
        /// 返回证书发行人颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // Always reads IssuerDN; the WhichDN argument is not passed to the control.
            object Val = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { "IssuerDN" }));
            return Val.ToString();
        }
        /// <summary>
        /// 返回证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // The certificate content string is returned as-is; EpClientJS's SignCert reads the
            // same field on the client.
            object Val = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { "CertContent" }));
            return Val.ToString();
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(String strData, short nDigest)
        {
            // Same lazy selection as CertInit, so signing also works when CertInit was not called.
            // Unlike CertInit, this method has no try/catch, so exceptions reach the caller.
            if (!Istrue)
            {
                Istrue = Convert.ToBoolean(((object)CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" })));
            }
            // Passes the literal digest name "SHA-1" and false to SignMsgPKCS7; nDigest is not
            // forwarded. The client-side JS SignData makes the identical call.
            object Val = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { strData, "SHA-1", false }));
            return Val.ToString();
        }
        /// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // The argument order is signature first, then "SM2", then the original data.
                // strCer, nDigest, strAddress, intPort and intSerVerify are not used.
                Object Result = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { StrDs, "SM2", strOrgData });
                // Returns "1" when the control's result converts to true and "0" otherwise. Any
                // exception, including a null CryptoAgent, also yields "0".
                if (Convert.ToBoolean(Result))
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
        /// 服务器端数据验证
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the control on demand, so server-side verification works without a prior
                // CAInit. The instance is then kept for later calls.
                if (CryptoAgent == null)  //方式一
                {
                    Type oType = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    //create a object
                    CryptoAgent = Activator.CreateInstance(oType);
                }
                // Same verification call as DataVerify, and Cer is not used.
                Object Result = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { Ds, "SM2", OrgDate });
                // The codes are the opposite of DataVerify: here "0" means the signature verified,
                // and "1" means it failed or an exception occurred.
                if (Convert.ToBoolean(Result))
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                return "1";
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            //Get the encrypt certificate content.
            object Val = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { "CertContent" }));
            // Reads the encryption certificate content without selecting it first; if no
            // encryption certificate has been selected yet, this depends on the control's state.
            return Val.ToString();
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            object Val;
            // An existing file path means the recipient certificate comes from a file; any other
            // value, including null or empty, takes the device branch.
            if (File.Exists(strCertPath))//是软证书
            {
                ShowLog("\tZHYCA使用软证书加密");
                // Strips the PEM header and footer lines, then CR and LF, leaving only the base64
                // body. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAQ==".
                String Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cert = Cert.Replace("\r", "");
                Cert = Cert.Replace("\n", "");
                // The encryption certificate is selected even in the file branch, before the
                // ByCert call.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                // Envelopes strData for the certificate read from the file, passing "SM2" and
                // "RC4" as the algorithm names.
                Val = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { Cert, "SM2", strData, "RC4" }));
                return Val.ToString();
            }
            else//CA锁
            {
                ShowLog("\tZHYCA使用CA锁加密");
                if (string.IsNullOrEmpty(Istrue1))
                {
                    // The device branch needs a selected encryption certificate, because
                    // EncryptMsgCMSEnvelopeEx receives only the data and "RC4".
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                Val = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { strData, "RC4" }));
                return Val.ToString();
            }
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Opens a CMS envelope with "SM2", using whatever key the control has access to;
            // nothing is selected here first.
            object Val = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, (new object[] { strData, "SM2" }));
            return Val.ToString();
        }
        /// <summary>
        /// js代码 客户端直接调用js代码加签解密加签
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds a JavaScript block that defines EpCaObj prototype methods calling the page's
            // CryptoAgent and JSAx objects. EpClientObj emits the object tags with those ids.
            StringBuilder sb = new StringBuilder();
            // Both branches define the same functions. The branch taken when UseCustomLayOut is
            // false also writes results into page elements whose ids start with the literal token
            // [PID]: SN, CN, PublicKey, EPublicKey, DeviceNum, QZ, DS and OrgData.
            if (UseCustomLayOut)
            {
                // Client-side counterparts of Istrue and Istrue1. SignInit and EncryInit below
                // repeat the lazy selection used in CertInit and SignData, and call ThrowEx when
                // selection fails.
                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                // InitClientCert sets the same CSP name as CertInit before selecting the signing
                // certificate.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CryptoAgent').SetSM2CSPName('HSIC SKF CSP For HD Provider'); SignInit();return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Takes the part after the first '@' in SubjectCN, matching GetCertUnitName on the
                // server.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // SignData makes the same SignMsgPKCS7 call as the server method, so client and
                // server signatures use the same arguments.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'SM2', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Decrypt is the only wrapper that adds the exception's description to its
                // message.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                // CheckPin calls an object with id iWebOA, which EpClientObj does not emit.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(19, pwd, 'HSIC SKF CSP For HD Provider');}");
                sb.AppendLine("EpCaObj.prototype.GetLocalSignature = function(rtn){ return $$('JSAx').XSReadLineTime(rtn); };");
            }
            else
            {
                // Same definitions as the first branch; from here on, only the functions that
                // store values into [PID] elements differ.
                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CryptoAgent').SetSM2CSPName('HSIC SKF CSP For HD Provider'); SignInit();return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // CertYouXiaoQi writes the expiry date into [PID]DS. SignData later overwrites
                // that same element with the signature.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]DS').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data before signing, so the page holds both the input and,
                // after the call, the signature.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'SM2', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(19, pwd, 'HSIC SKF CSP For HD Provider');}");
                sb.AppendLine("EpCaObj.prototype.GetLocalSignature = function(rtn){ return $$('JSAx').XSReadLineTime(rtn); };");
            }
            // The builder is returned unfinished, so callers can append more script.
            return sb;
        }
        /// <summary>
        /// 初始化客户端控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size object tags make the page load both ActiveX controls without showing them;
            // the ids match the names used in EpClientJS.
            sb.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
        }
        /// <summary>
        /// 客户端控件name
        /// </summary>
        public override string EpClientAxdName()
        {
            // This implementation supplies no control name; the controls are identified only by
            // the ids in EpClientObj.
            return "";
        }
        /// <summary>
        /// 证书类型 2是单证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // The value is a string because callers receive it as text.
            return "2";
        }
        /// <summary>
        /// 客户端服务端直接调用插件代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this implementation adds no JavaScript for that path.
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        public override string GetServerCer()
        {
            // No server certificate is provided; this and the following overrides return empty
            // strings.
            return "";
        }
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Unlike DataVerifyOnServer, this performs no verification and returns "", which is
            // neither of the "0"/"1" codes.
            return "";
        }
        public override string SignDataOnServer(string strData, short nDigest)
        {
            // No server-side signing is done; strData and nDigest are ignored.
            return "";
        }
        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            // Returns "" for every length, including zero or negative values.
            return "";
        }
    }
}
