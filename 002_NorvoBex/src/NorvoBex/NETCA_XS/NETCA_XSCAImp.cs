/*
 * Adapts a certificate-based signing and encryption service to the CommonCA contract by driving a
 * COM component, created from a fixed CLSID, through late-bound InvokeMember calls on the shared
 * CryptoAgent field. CAInit, or the lazy creation in DataVerifyOnServer, must run before the other
 * members that use CryptoAgent, and CAClose drops that reference. Certificate selection is cached
 * in two fields, so once a pick succeeds the signing and encryption certificates are not chosen
 * again. Signing, verification, decryption and the certificate queries all read the selected
 * signing certificate. The class also emits browser-side JavaScript and object tags that make the
 * same calls against the same component in the page.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

namespace NorvoBex.NETCA_XS
{
    /// <summary>
    ///  国家之信SVS系列业务代理CA模块
    /// </summary>
    class NETCA_XSCAImp : CommonCA
    {
        /// <summary>
        /// 获取提供商默认特征码数组
        /// </summary>
        /// <returns></returns>
        override public string[] GetProgID()
        {

            return ProgIDS;
        }

        #region 提供商变量定义
        /// <summary>
        /// Both entries are empty strings, and GetProgID hands out this same array instance on
        /// every call.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// Late-bound COM instance shared by every member. It is null until CAInit or
        /// DataVerifyOnServer creates it, and CAClose sets it back to null. After that, members
        /// that call it outside a try block throw NullReferenceException.
        /// </summary>
        private object CryptoAgent = null;
        #endregion

        /// <summary>
        ///  CA初始化函数
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        override
        public int CAInit(int CAType)
        {
            try
            {
                // Resolves the COM class registered under this CLSID. EpClientObj emits the same
                // CLSID in the CryptoAgent object tag, so the server side and the page use one
                // component.
                Type ctype = Type.GetTypeFromCLSID(new Guid("43D6811F-686B-469B-8703-DEACEFC0E9EB"));
                // If creation throws, the catch below returns 0 and CryptoAgent keeps whatever
                // value it had before.
                CryptoAgent = Activator.CreateInstance(ctype);
                return 1;
            }
            catch
            {
                // 0 reports failure, while the 1 above reports that the COM object was created.
                return 0;
            }
        }

        /// <summary>
        ///  CA释放函数
        /// </summary>
        override
         public void CAClose()
        {
            // Only the managed reference is released. Istrue and Istrue1 are not reset here, so
            // after a later CAInit, CertInit and SignData skip the selection calls if they had
            // already succeeded.
            CryptoAgent = null;
        }

        /// <summary>
        /// Cached outcome of SelectCertificate for signing. Once it is true, the selection call is
        /// skipped. While it is false, CertInit and SignData make the call again.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Cached text returned by SelectEncryptCertificate. An empty value means no encryption
        /// certificate has been picked yet, so CertInit and both branches of GetEncryptSK call the
        /// selection again.
        /// </summary>
        private string Istrue1 = "";
        /// <summary>
        /// 证书列表弹出框函数
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        override
        public int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // The COM result is converted with Convert.ToBoolean. A value it cannot convert
                // throws and ends in the catch, which returns 0.
                if (!Istrue)
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                // This check does not depend on the signing result, so a signing pick that
                // returned false without throwing does not stop the encryption pick.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                // Returns 1 whenever neither call throws, even if SelectCertificate gave false or
                // SelectEncryptCertificate gave an empty string. CertType, szSignCert and
                // szEncCert are not read.
                return 1;
            }
            catch (Exception)
            { return 0; }
        }



        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        override
        public string GetCertSN()
        {
            // There is no try block here, so a COM failure or a null CryptoAgent reaches the
            // caller. GetCertUnitName, by contrast, turns any exception into an empty string.
            object result = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });
            return result.ToString();
        }

        /// <summary>
        /// 获取证书主体
        /// </summary>
        /// <returns></returns>
        override
        public string GetCertUnitName()
        {
            try
            {
                // Asks for the signing certificate's SubjectCN field. An exception from the call
                // or from ToString on a null result is caught, and the method returns "".
                object result = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" });
                return result.ToString();
            }
            catch (Exception)
            { return ""; }
        }

        /// <summary>
        /// 获取证书有效期日期
        /// </summary>
        /// <returns></returns>
        override
        public string GetCertValidDate()
        {
            // Returns the CertTimeTo field of the signing certificate as whatever text the COM
            // result converts to. No date parsing happens here.
            object result = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" });
            return result.ToString();
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        override
        public string GetCertDN(string WhichDN)
        {
            // Queries the IssuerDN field of the signing certificate and returns its text. The
            // page-side Bfjg function in EpClientJS reads the same field.
            object result = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" });
            return result.ToString();
        }





        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns></returns>
        override
        public string GetCertConext()
        {
            // Returns the signing certificate content as the component supplies it. EpClientJS's
            // SignCert asks for the same CertContent field in the browser.
            object result = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });
            return result.ToString();
        }

        #region 客户端数字签名验签名

        /// <summary>
        /// 客户端数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        override public String SignData(String strData, Int16 nDigest)
        {
            // Uses the same lazy selection as CertInit, so SignData works without a prior
            // CertInit. Here a conversion or COM exception is not caught and reaches the caller.
            if (!Istrue)
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));

            // Signs with "SHA-1" whatever nDigest holds and passes false as the third argument.
            // The page-side SignData in EpClientJS passes true to the same method.
            object result = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false });
            return result.ToString();
        }

        /// <summary>
        /// 客户端验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        override public string DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // The signing certificate's CertType is read first and passed as the second
                // argument of the detached verification. If that read fails, the catch returns
                // "0". strCer, nDigest, strAddress, intPort and intSerVerify are not read.
                string CertType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();
                object result = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, CertType, strOrgData });
                // Client-side return convention: "1" means the signature verified, and "0" means
                // it did not or something threw.
                if (Convert.ToBoolean(result))
                    return "1";
                else
                    return "0";
            }
            catch { return "0"; }
        }

        #region 服务器端签名验签
        /// <summary>
        /// Server-side detached verification using the same two calls as DataVerify but with the
        /// opposite return code. It returns "0" when the signature verifies, and "1" when it does
        /// not or anything throws. Cer is not read.
        /// </summary>
        override
        public string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the COM object on demand, so this method can run without CAInit. The new
                // instance stays in CryptoAgent and is reused by later calls.
                if (CryptoAgent == null)
                {
                    Type jsax = Type.GetTypeFromCLSID(new Guid("43D6811F-686B-469B-8703-DEACEFC0E9EB"));
                    CryptoAgent = Activator.CreateInstance(jsax);
                }
                string CertType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();
                object result = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, CertType, OrgDate });
                // Example: a result that converts to true returns "0", and false returns "1".
                if (Convert.ToBoolean(result))
                    return "0";
                else
                    return "1";
            }
            catch (Exception)
            { return "1"; }
        }

        /// <summary>
        /// These server-side members, and GetRandomData below, return an empty string for every
        /// input and never touch CryptoAgent.
        /// </summary>
        override
        public string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        override
        public string SignDataOnServer(string strData, Int16 nDigest)
        {
            return "";
        }

        override
        public string GetServerCer()
        {
            return "";
        }
        #endregion
        #endregion

        #region 客户端加密解密
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        override
        public string GetCertEncrypt()
        {
            object result = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });
            return result.ToString();
        }

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        override
        public string GetEncryptSK(string strData, string strCertPath)
        {
            // A path naming an existing file selects the certificate-file branch. Any other value,
            // including null or an empty string, falls through to the device branch below.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tNETCA_XS使用软证书加密");
                // Strips the BEGIN and END CERTIFICATE markers from the PEM text, and the next two
                // lines remove carriage returns and line feeds. The result is a single line of
                // Base64 body; for example "-----BEGIN
                // CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----" becomes
                // "AAAABBBB".
                string Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cert = Cert.Replace("\r", "");
                Cert = Cert.Replace("\n", "");
                // The encryption certificate selection is still made once on this branch, before
                // the envelope call that takes the file's certificate.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                // The stripped certificate text, the data and the algorithm names "SM2" and "RC4"
                // are passed as given. The result text is returned unchanged, and exceptions reach
                // the caller.
                object result = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Cert, "SM2", strData, "RC4" });
                return result.ToString();
            }
            else
            {
                // Without a file, the envelope call receives no certificate, only the data and
                // "RC4". The selection below is triggered first while Istrue1 is still empty.
                ShowLog("\tNETCA_XS使用CA锁加密");
                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                object result = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" });
                return result.ToString();
            }

        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        override
        public string GetDecryptSK(string strData)
        {
            // Decryption uses the signing certificate's CertType, the same value the verification
            // methods pass. Exceptions and a null CryptoAgent reach the caller.
            string type = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertType" }).ToString();
            object result = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, type });
            return result.ToString();
        }
        #endregion

        override
        public string GetRandomData(int length)
        {
            return "";
        }

        /// <summary>
        /// 客户端事件js代码段
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strLine = new StringBuilder();
            // UseCustomLayOut comes from the base class. Both branches define the same JavaScript
            // globals and EpCaObj prototype functions; the default branch also copies most results
            // into page elements.
            if (UseCustomLayOut)
            {
                // These are the page-side counterparts of Istrue and Istrue1. SignInit and
                // EncryInit call the selection methods until one succeeds, and raise ThrowEx with
                // a message on failure.
                strLine.AppendLine("var istrue =false;var istrue1='';");

                strLine.AppendLine("function SignInit(){" +
                              "if(!istrue){" +
                              "istrue=$$('CryptoAgent').SelectCertificate('','','');" +
                              "if(!istrue){ThrowEx('初始化签名证书失败！！');}" +
                              "}}");
                strLine.AppendLine("function EncryInit(){" +
                              "if(istrue1==''){" +
                              "istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');" +
                              "if(istrue1==''){ThrowEx('初始化加密证书失败！！');}" +
                              "}}");

                // Only InitClientCert calls SignInit, and only EncCert calls EncryInit. The other
                // functions query CryptoAgent or JSAx directly, and inside try/catch turn errors
                // into ThrowEx messages.
                strLine.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                strLine.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber'); } catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('CryptoAgent').GetSignCertInfo('SubjectCN');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.SignCert = function() { try{ return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.EncCert = function() { try{ EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
                strLine.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { return '';}");

                strLine.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeTo');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Page-side verification calls the attached PKCS7 form with only the signature and
                // the CertType, so OrgData and SingCerInfo are not passed. The server-side methods
                // use the detached form with the original data.
                strLine.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, type); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile hashes the file through the iWebOA object and signs that hash string,
                // not the file content.
                strLine.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', true);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SignInfo, type);}catch(ex){ThrowEx('文件验签出现异常!');} }");
                strLine.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, type);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strLine.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CryptoAgent').GetSignCertInfo('IssuerDN'); }");
            }
            else
            {
                // The default layout emits the same selection helpers and the same flags as the
                // custom branch.
                strLine.AppendLine("var istrue =false;var istrue1='';");

                strLine.AppendLine("function SignInit(){" +
                             "if(!istrue){" +
                             "istrue=$$('CryptoAgent').SelectCertificate('','','');" +
                             "if(!istrue){ThrowEx('初始化签名证书失败！！');}" +
                             "}}");
                strLine.AppendLine("function EncryInit(){" +
                             "if(istrue1==''){" +
                             "istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');" +
                             "if(istrue1==''){ThrowEx('初始化加密证书失败！！');}" +
                             "}}");

                strLine.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                // Each getter in this branch stores its result in the element whose id is the
                // literal "[PID]" followed by a suffix such as SN, CN or PublicKey, then returns
                // the same value.
                strLine.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;} catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');$$('[PID]CN').value=rtn; return rtn;  }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.EncCert = function() { try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent');$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
                strLine.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // CertSubjectKeyID always yields an empty string and writes that empty value into
                // the CK field.
                strLine.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { var rtn = '';$$('[PID]CK').value=rtn; return rtn;}");

                strLine.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeTo');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // SignData records the input in the OrgData field before signing and the signature
                // in the DS field afterwards. A throw from the signing call leaves only OrgData
                // written.
                strLine.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{  $$('[PID]OrgData').value=OrgData; var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, type); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                strLine.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', true);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SignInfo, type);}catch(ex){ThrowEx('文件验签出现异常!');} }");
                strLine.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strLine.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var type = $$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, type);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strLine.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CryptoAgent').GetSignCertInfo('IssuerDN'); }");
            }
            return strLine;
        }

        /// <summary>
        /// 客户端object对象代码段
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strLine = new StringBuilder();
            // Emits hidden zero-size object tags with the ids CryptoAgent and JSAx, which are the
            // names the EpClientJS script looks up with $$. The first tag uses the same CLSID as
            // CAInit.
            strLine.AppendLine("<object classid='clsid:43D6811F-686B-469B-8703-DEACEFC0E9EB' height='0' width='0' id='CryptoAgent' ></object>");
            strLine.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return strLine;
        }

        /// <summary>
        /// Returns a new, empty StringBuilder on each call, so no extra script is produced here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strLine = new StringBuilder();
            return strLine;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
