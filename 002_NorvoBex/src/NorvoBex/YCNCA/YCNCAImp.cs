/*
 * Adapts a COM cryptography component to the CFCAImp contract by late-binding one instance and
 * calling its members by name through reflection. It covers certificate queries, PKCS#7 signing
 * and verification, and CMS envelope encryption and decryption. Two cached fields record whether
 * the signing and encryption certificates have been selected, so selection is repeated only while
 * the cached result is false or empty. It also emits the HTML object tags and JavaScript that let
 * a browser page call the same component directly. Most members use CryptoAgent without a null
 * check, so CAInit must succeed first; only DataVerifyOnServer creates the object on demand.
 */
using System;
using System.Text;
using NorvoBex.CFCA;
using System.IO;

namespace NorvoBex.YCNCA
{
    /// <summary>
    /// Every server-side call below has the same shape: look up the member by name on CryptoAgent's
    /// runtime type, invoke it with GetProperty binding and the listed arguments, then convert the
    /// returned object with ToString or Convert.ToBoolean.
    /// </summary>
    class YCNCAImp : CFCAImp
    {
        /// <summary>
        /// GetProgID returns this two-element array itself, not a new array per call.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Null until CAInit runs and null again after CAClose. It is typed as object, so no member
        /// is checked at compile time and a misspelled member name only fails at run time.
        /// </summary>
        private object CryptoAgent = null;
        public override int CAInit(int CAType)
        {
            try
            {
                // Looks up the COM class by its CLSID and instantiates it. The same CLSID appears
                // in the object tag built by EpClientObj, so the server and the browser use the
                // same component.
                Type CryptoAgentType = Type.GetTypeFromCLSID(new Guid("5F4D8150-4875-4589-82EC-181479F19D9B"));
                CryptoAgent = Activator.CreateInstance(CryptoAgentType);
                return 1;
            }
            catch
            {
                // Any failure in the lookup or creation is reported as 0 rather than thrown, and
                // CryptoAgent keeps its previous value.
                return 0;
            }
        }
        //CA关闭
        public override void CAClose()
        {
            // After this, calls without a catch throw NullReferenceException until CAInit runs
            // again; DataVerifyOnServer alone recreates the object.
            CryptoAgent = null;
        }

        /// <summary>
        /// Cached outcome of SelectCertificate, shared by CertInit and SignData, so the signing
        /// certificate is selected once per instance unless the call returned false.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Cached string from SelectEncryptCertificate, shared by CertInit and GetEncryptSK; an
        /// empty value means selection has not yet produced a result.
        /// </summary>
        private string Istrue1 = "";


        //Cert初始化
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                // CertType, szSignCert and szEncCert are not read. The return value only reflects
                // exceptions: a selection that returns false or an empty string still yields 1,
                // and any exception, including a null CryptoAgent, yields 0.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "", "", "", "" }));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "", "", "", "" }).ToString();
                }


                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        //  取得指定证书的序列号
        public override string GetCertSN()
        {
            // There is no catch here, so a null CryptoAgent or a failing COM call propagates to
            // the caller.
            Object Is = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "SerialNumber" });
            return Is.ToString();
        }
        //  取得指定证书的证书主题中指定属性的值
        public override string GetCertUnitName()
        {
            try
            {
                Object Is = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "SubjectCN" });
                // The subject CN is split on '@' and the third piece is returned; for "a@b@c" the
                // result is "c". With fewer than three pieces the index throws and the catch
                // returns an empty string.
                return Is.ToString().Split('@')[2];
            }
            catch (Exception)
            {
                return "";
            }
        }
        //  取得指定证书的有效期
        public override string GetCertValidDate()
        {
            Object Is = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "CertTimeTo" });
            return Is.ToString();
        }
        //  取得指定证书的颁发者信息
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is not read; the issuer DN of the signing certificate is always returned.
            return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "IssuerDN" }).ToString();
        }
        //  取得指定证书的证书信息
        public override string GetCertConext()
        {
            // Returns the signing certificate's content as the component renders it;
            // GetCertEncrypt asks the encryption certificate for the same property.
            return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "CertContent" }).ToString();

        }
        // 使用指定证书对消息原文签名
        public override string SignData(string strData, short nDigest)
        {
            // Same lazy selection as CertInit, so SignData also works when CertInit was never
            // called, provided CAInit was.
            if (!Istrue)
            {
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "", "", "" }));
            }
            // nDigest is not read; the digest name is fixed to SHA-1, and the result is the PKCS#7
            // signature string produced by the component.
            return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();

        }
        //  验证消息原文签名结果（Pkcs7分离）
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The component takes the signature first, then the key algorithm, then the
                // original data; strCer, nDigest, strAddress, intPort and intSerVerify are not
                // read.
                var iswith = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { StrDs, "RSA", strOrgData });
                // Returns "1" when the component reports a valid signature, and "0" for an invalid
                // one or for any exception.
                if (Convert.ToBoolean(iswith))
                    return "1";
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }
        // 验证消息原文签名结果（Pkcs7分离）
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component on demand, so server-side verification works even if
                // CAInit was never called on this instance.
                if (CryptoAgent == null)
                {
                    Type CryptoAgentType = Type.GetTypeFromCLSID(new Guid("5F4D8150-4875-4589-82EC-181479F19D9B"));
                    CryptoAgent = Activator.CreateInstance(CryptoAgentType);
                }
                var iswith = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.GetProperty, null,
                           CryptoAgent, new object[] { Ds, "RSA", OrgDate });
                // The codes are the reverse of DataVerify: "0" means verified, and "1" means not
                // verified or an exception occurred.
                if (Convert.ToBoolean(iswith))
                    return "0";

                else
                    return "1";
            }
            catch (Exception)
            {
                return "1";
            }
        }
        //  取得加密公钥证书
        public override string GetCertEncrypt()
        {
            return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { "CertContent" }).ToString();

        }

        //   函数名称：GetEncryptSK
        //   函数作用：使用指定的证书对密钥信息加密；如无证书则使用CA加密信封加密
        //   函数参数：strData 需要加密的数据；
        //             strCertPath  加密证书的路径（BASE64编码中不包括——BEGIN和——END）
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // When strCertPath names an existing file, that certificate is used as the envelope
            // recipient; otherwise the device's own encryption certificate is used.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tGXCGNCA使用软证书加密");
                // Strips the PEM markers and all CR and LF characters, leaving only the Base64
                // body. For example, "-----BEGIN CERTIFICATE-----\r\nABCD\r\n-----END
                // CERTIFICATE-----" becomes "ABCD".
                var enccert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").
               Replace("-----END CERTIFICATE-----", "");
                enccert =enccert.Replace("\r", ""); 
                enccert = enccert.Replace("\n", "");
                // Selects the encryption certificate only if no earlier call has stored a
                // non-empty result.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.GetProperty, null,
                      CryptoAgent, new object[] { "", "", "" }).ToString();
                }
              
                // Builds a CMS envelope for strData addressed to the file's certificate, with RSA
                // for the key and RC4 for the content. Exceptions are not caught.
                Object jm = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { enccert, "RSA", strData, "RC4" });

                return jm.ToString();
            }
            else
            {
                ShowLog("\tYCNCA使用CA锁加密");
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.GetProperty, null,
                      CryptoAgent, new object[] { "", "", "" }).ToString();
                }
               
                // Without a file, the envelope is built by the component using its currently
                // selected encryption certificate, again with RC4 for the content.
                Object jm = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { strData, "RC4" });

                return jm.ToString();
            }

        }

        //   函数名称：GetDecryptSK
        //   函数作用：使用CA解密出密钥
        //   函数参数：strData 需要解密的数据；
        public override string GetDecryptSK(string strData)
        {
            // Opens an envelope produced by the component; nothing here selects a certificate
            // first, and any exception propagates.
            Object jm = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.GetProperty, null,
                       CryptoAgent, new object[] { strData, "RSA", "" });
            return jm.ToString();
        }
        //OA客户端js
        public override StringBuilder EpClientJS()
        {
            StringBuilder Sb = new StringBuilder();
            // UseCustomLayOut is inherited. The two branches define the same EpCaObj methods, but
            // the default branch also copies results into page elements.
            if (UseCustomLayOut)
            {
                // istrue and istrue1 mirror Istrue and Istrue1 in the browser. SignInit and
                // EncryInit select a certificate only while the cached value is false or empty,
                // and call ThrowEx when selection fails.
                Sb.AppendLine("var istrue =false;var istrue1='';");
                Sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                Sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                Sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");

                // Every method reaches the ActiveX objects through $$ by the element ids
                // 'CryptoAgent' and 'ETUCtrl', so the tags from EpClientObj must be on the same
                // page; $$ and ThrowEx must also be defined there.
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Returns the third '@' piece of the subject CN, matching GetCertUnitName on the
                // server.
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[2];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // For a subject CN of "p@X123@Name", ClientSignCertType returns "X" (first
                // character of the second piece) and ClientSignCertNum returns "123" (the rest of
                // it).
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertType = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(0,1);}catch(ex){ThrowEx('!');}}");
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertNum = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(1,cn.split('@')[1].length-1);}catch(ex){ThrowEx('!');}}");
                Sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The device serial comes from the second control, ETUCtrl, not from CryptoAgent.
                Sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('ETUCtrl').GetSN();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID, QianZhangInfo and ReadQianZhangInfo return an empty string, so
                // their catch blocks never run.
                Sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // SignData and SignFile call SignInit first, while VerifyData and VerifyFile do
                // not, because verification does not need a selected certificate.
                Sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // Produces a detached PKCS#7 signature over the file at FilePath, using the same
                // fixed SHA-1 digest as SignData.
                Sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'RSA', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Uses the same component method and RC4 argument as the server's fallback branch
                // of GetEncryptSK, so both sides produce the same kind of envelope.
                Sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA','');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                // Bfjg returns the issuer DN with no try/catch, so errors surface to the caller
                // unchanged.
                Sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                // ReadSealInfo walks the seals loaded in the 'pObj' control. An xh of -1 takes
                // every seal; any other value takes only that index. Each entry is
                // "index-name@@@data|||" with a 1-based index, and the trailing separator is cut
                // off only when the result is longer than 10 characters; otherwise an empty string
                // is returned.
                Sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // CheckPin accepts any input and always returns 1.
                Sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
            }
            else
            {
                // This branch behaves like the custom-layout one, but also writes results into
                // elements whose ids start with the literal token [PID].
                Sb.AppendLine("var istrue =false;var istrue1='';");
                Sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                Sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                Sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");

                // Stores the serial in the [PID]SN element before returning it; the CN, public
                // key, encryption key, device number and validity methods below follow the same
                // pattern with their own elements.
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[2]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertType = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(0,1);}catch(ex){ThrowEx('!');}}");
                Sb.AppendLine("EpCaObj.prototype.ClientSignCertNum = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1].substr(1,cn.split('@')[1].length-1);}catch(ex){ThrowEx('!');}}");
                Sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 = $$('ETUCtrl').GetSN();$$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]DS').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // Records the original data in [PID]OrgData before signing and the signature in
                // [PID]DS afterwards. CertYouXiaoQi also writes to [PID]DS, so whichever runs last
                // leaves its value there.
                Sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'RSA', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");

                Sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                Sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'RSA', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");

                Sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Unlike the custom-layout version, this Decrypt shows an alert when the
                // component's result compares equal to 0, and still returns that result.
                Sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var rtn= $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'RSA','');if(rtn==0)alert('解密失败!');return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                Sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                Sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                // The same seal reader as in the custom-layout branch.
                Sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }

            return Sb;
        }
        //OA用到的客户端组建
        public override StringBuilder EpClientObj()
        {
            StringBuilder Sb = new StringBuilder();
            // Zero-size object tags whose ids are the names the generated JavaScript uses; the
            // first carries the same CLSID that CAInit instantiates on the server.
            Sb.AppendLine("<object classid='clsid:5F4D8150-4875-4589-82EC-181479F19D9B' width='0' height='0' id='CryptoAgent' ></object>");
            Sb.AppendLine("<object classid='clsid:611DB7CE-A914-4699-8A42-FF5961F45EB5' width='0' height='0' id='ETUCtrl'></object>");
            return Sb;
        }

    }
}
