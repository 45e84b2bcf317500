/*
 * Wraps an ActiveX key control behind the CommonCA overrides so callers can open a hardware key,
 * read certificate details, sign, verify, encrypt and decrypt. CAInit must run first: it creates
 * Form1 and borrows the control hosted on it, and the other key-backed methods call that control
 * directly. CAClose drops the reference. The field b records whether the key has been opened, so
 * CertInit opens it only once. EpClientObj and EpClientJS emit an HTML object tag and JavaScript
 * prototype methods that drive the same control by id inside a page, and several server-side and
 * auxiliary members return fixed empty or constant strings.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.FJNCA
{
    class FJNCAImp : CommonCA
    {
        /// <summary>
        /// Null until CAInit runs and null again after CAClose, so any key method called outside
        /// that window throws a NullReferenceException. Only CertInit, GetCertUnitName, SignData
        /// and DataVerify catch it.
        /// </summary>
        public AxFJCA_FUN_GTLib.AxFJCA_FUN_GT axFJCA_FUN_GT1 = null;
        /// <summary>
        /// Typed as object because FJCA_OpenKey returns object, and Convert.ToBoolean reads it as a
        /// flag. It starts false, and once it holds true, CertInit skips reopening the key.
        /// </summary>
        private object b = false;
        Form1 frm = null;
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later calls return.
        /// </summary>
        string[] ProgIDS = { "","" };

        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            // CAType is ignored and the result is always 1. The form is only constructed here, not
            // shown, and serves as the host whose embedded control is reused.
            frm = new Form1();
            axFJCA_FUN_GT1 = frm.axFJCA_FUN_GT1;
            return 1;
        }

        public override void CAClose()
        {
            axFJCA_FUN_GT1 = null;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // On the first call the key is opened and the control's result is cached in b. For
                // example, if the control returns true, this returns 1, and a second call returns
                // 1 without touching the control. If the control returns false, b stays false and
                // the next call tries again. The certificate arguments are not used.
                if (Convert.ToBoolean(b) == false)
                {
                    b = axFJCA_FUN_GT1.FJCA_OpenKey();
                    if (Convert.ToBoolean(b) == true)
                        return 1;
                    else
                        return 0;
                }
                else
                    return 1;
            }
            catch (Exception e)
            {
                // Any exception, including a call before CAInit, is shown to the user and reported
                // as 0, leaving b unchanged.
                MessageBox.Show(e.Message);
                return 0;
            }
        }

        public override string GetCertSN()
        {
           
            // Unlike GetCertUnitName, exceptions from the control propagate to the caller here.
            object o = axFJCA_FUN_GT1.FJCA_GetKeySerial();
            return o.ToString();
        }

        public override string GetCertUnitName()
        {
            try
            {
                object o = axFJCA_FUN_GT1.FJCA_GetKeyCN();
                return o.ToString();
            }
            catch (Exception)
            {
                // A failed read is reported as an empty name rather than an exception, so callers
                // must treat "" as no name.
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            object o = axFJCA_FUN_GT1.FJCA_GetCertNotAfter();
            return o.ToString();
        }

        public override string GetCertDN(string WhichDN)
        {
            // Returns this fixed issuer DN whatever WhichDN asks for; the JavaScript Bfjg function
            // emits the same text.
            return "C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA";
        }

        public override string GetCertConext()
        {
            object o = axFJCA_FUN_GT1.FJCA_ExportUserCert(1);//1签名证书，2加密证书
            return o.ToString();
        }

        /// <summary>
        ///签名
        /// </summary>
        /// <param name="strData">待签名的数据</param>
        /// <param name="nDigest">数字摘要算法 0表示MD2算法，1表示MD5算法，2表示SHA-1算法</param>
        /// <returns>签名后的电子签名结果</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The signature comes back as whatever string the control's result converts to.
                object o = axFJCA_FUN_GT1.FJCA_XSignData(strData);
                return o.ToString();
            }
            catch (Exception)
            {
                // On failure the user is asked to check that the key is inserted. An empty string
                // is returned, so callers must treat "" as a failed signature.
                MessageBox.Show("签名失败，请检查锁是否插好！");
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"> 签名原文</param>
        /// <param name="strCer">签名时所用证书</param>
        /// <param name="StrDs">签名结果</param>
        /// <param name="nDigest">数字摘要算法 0表示MD2算法，1表示MD5算法，2表示SHA-1算法</param>
        /// <param name="strAddress">CA证书注册地址</param>
        /// <param name="intPort">CA证书注册端口</param>
        /// <param name="intSerVerify">服务方式</param>
        /// <returns>返回1表示签名结果正确，否则签名核验失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control receives the signature and the certificate, and its result is read
                // as a boolean: true maps to "1", false to "0".
                object o = axFJCA_FUN_GT1.FJCA_XVerifySign(StrDs, strCer);
                if ((Convert.ToBoolean(o) == true))
                    return "1";
                else
                    return "0";
            }
            catch
            {
                // Any exception also yields "0", so callers cannot tell a control error from a
                // signature that does not match.
                return "0";
            }
        }


        /// <summary>
        /// 验证签名服务端
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名后的数据</param>
        /// <returns>１成功，０失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            object o = axFJCA_FUN_GT1.FJCA_ExportUserCert(2);//1签名证书，2加密证书
            return o.ToString();
        }

        /// <summary>
        /// 获取加密后的对称密钥
        /// </summary>
        /// <param name="strData">对称密钥明文</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // File.Exists is false for a null, empty or missing path, so any of those falls
            // through to the key-based branch below.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tFJNCA使用软证书加密");
                // Reduces a PEM file to its bare base64 body. A file with the BEGIN line, three
                // base64 lines and the END line becomes one continuous base64 string once the
                // markers and the CR and LF characters are removed.
                String sCertDate = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                sCertDate = sCertDate.Replace("\r", "");
                sCertDate = sCertDate.Replace("\n", "");
                object o1 = axFJCA_FUN_GT1.FJCA_EncryptByPubkey(sCertDate, strData);
                return o1.ToString();
            }

            ShowLog("\tFJNCA使用CA锁加密");
            // Passing an empty certificate string is the path the log line records as encrypting
            // with the CA key, which matches the JavaScript Encrypt function.
            object o = axFJCA_FUN_GT1.FJCA_EncryptByPubkey("", strData);
            return o.ToString();
        }

        /// <summary>
        /// 获取解密后的对称密钥
        /// </summary>
        /// <param name="strData">密文对称密钥</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // No try here, so control exceptions reach the caller. Unlike the JavaScript Decrypt,
            // this does not reopen the key first.
            object o = axFJCA_FUN_GT1.FJCA_DecryptDataByPrivateKey(strData);
            return o.ToString();
        }

        /// <summary>
        /// 通用密钥KEY，调用JS获取
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            
            StringBuilder retStr = new StringBuilder();
            // Both branches emit the same set of prototype methods. The custom-layout variant only
            // returns values, while the other also copies each value into page elements.
            if (UseCustomLayOut)
            {
                // The page-level b plays the same once-only role as the C# field: InitClientCert
                // opens the key until one call succeeds, then returns the cached result.
                retStr.AppendLine("var b = false;");
                retStr.AppendLine("EpCaObj.prototype.InitClientCert = function () {  if(!b) b = $$('FJCAToolKits').FJCA_OpenKey();  return b; }");
                retStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('FJCAToolKits').FJCA_GetKeySerial(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('FJCAToolKits').FJCA_GetKeyCN();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('FJCAToolKits').FJCA_ExportUserCert(1); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('FJCAToolKits').FJCA_ExportUserCert(2);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('FJCAToolKits').FJCA_GetKeyDevID(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('FJCAToolKits').FJCA_GetCertKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { return '';}");
                retStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('FJCAToolKits').FJCA_GetCertNotAfter();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('FJCAToolKits').FJCA_XSignData(OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('FJCAToolKits').FJCA_XVerifySign(SinInfo,SingCerInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                retStr.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('FJCAToolKits').FJCA_XSignData(hashValue); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try { var hashValue = $$('iWebOA').HashFile(FilePath); return $$('FJCAToolKits').FJCA_XVerifySign(SinInfo,SingCerInfo); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                retStr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('FJCAToolKits').FJCA_EncryptByPubkey('',OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // The key is reopened before each decryption, and the error text passes
                // ex.description from the script engine on to the user.
                retStr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('FJCAToolKits').FJCA_OpenKey(); return $$('FJCAToolKits').FJCA_DecryptDataByPrivateKey(JiaMiData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                retStr.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA';}");
                // Returns 1 when the control accepts the password and 0 otherwise, without
                // catching exceptions.
                retStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if($$('FJCAToolKits').FJCA_OpenKeyWithPsw(pwd)){ return 1;}return 0;}");
            }
            else
            {
                // Element ids are built from the literal [PID] prefix plus a suffix. For example,
                // SignData stores OrgData in [PID]OrgData and the signature in [PID]DS before
                // returning it, so those elements must exist on the page.
                retStr.AppendLine("var b = false;");
                retStr.AppendLine("EpCaObj.prototype.InitClientCert = function () {  if(!b) b = $$('FJCAToolKits').FJCA_OpenKey();  return b; }");
                retStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('FJCAToolKits').FJCA_GetKeySerial();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('FJCAToolKits').FJCA_GetKeyCN(); $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('FJCAToolKits').FJCA_ExportUserCert(1); $$('[PID]PublicKey').value = rtn;return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('FJCAToolKits').FJCA_ExportUserCert(2); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('FJCAToolKits').FJCA_GetKeyDevID(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('FJCAToolKits').FJCA_GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}");
                retStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('FJCAToolKits').FJCA_GetCertNotAfter(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('FJCAToolKits').FJCA_XSignData(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('FJCAToolKits').FJCA_XVerifySign(SinInfo,SingCerInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                retStr.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('FJCAToolKits').FJCA_XSignData(hashValue); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try { var hashValue = $$('iWebOA').HashFile(FilePath); return $$('FJCAToolKits').FJCA_XVerifySign(SinInfo,SingCerInfo); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                retStr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('FJCAToolKits').FJCA_EncryptByPubkey('',OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                retStr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('FJCAToolKits').FJCA_OpenKey(); return $$('FJCAToolKits').FJCA_DecryptDataByPrivateKey(JiaMiData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                retStr.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA';}");
                retStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if($$('FJCAToolKits').FJCA_OpenKeyWithPsw(pwd)){ return 1;}return 0;}");
            }

            return retStr;
        }

        /// <summary>
        /// 通用密钥KEY，调用JS获取
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {

            StringBuilder ret = new StringBuilder();
           // The zero-sized object's id must match the $$('FJCAToolKits') lookups in EpClientJS,
           // which is how the emitted script reaches the control.
           ret.Append("<object classid='CLSID:01419D2B-9ED5-4FB7-803F-27CC07F35384' height='0' width='0' id='FJCAToolKits'></object>");
            return ret;
        }
        /// <summary>
        /// 返回Axd的名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty name is returned, and nothing here depends on it.
            return "";
        }

        /// <summary>
        /// 返回证书的类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // A fixed type code; nothing in this class varies it.
            return "2";
        }

        /// <summary>
        /// 通用密钥KEY，调用JS获取
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing is appended for this variant.
            StringBuilder retStr = new StringBuilder();


            return retStr;
        }

        /// <summary>
        /// /获取服务端证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // No server certificate is provided; callers receive an empty string.
            return "";
        }

        /// <summary>
        /// 验证签名服务端
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名后的数据</param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Always returns an empty string, regardless of the arguments.
            return "";
        }

        /// <summary>
        /// 服务端签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            // No server-side signing is done here; the data and digest arguments are ignored and
            // "" is returned.
            return "";
        }


        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            // The requested length is ignored, and an empty string comes back for every value.
            return "";
        }
    }
}
