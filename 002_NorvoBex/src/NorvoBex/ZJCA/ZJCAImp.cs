/*
 * Implements the CommonCA contract by driving COM components through late-bound reflection rather
 * than compiled interop types. CAInit creates five component instances and stores them in fields,
 * and every other server-side member reaches them by name through InvokeMember. Certificate reads,
 * signing and decryption go through GetCert, which takes the token of the first device in the
 * collection and picks a certificate by its intended-usage label. EpClientJS and EpClientObj emit
 * browser script and object tags that repeat the same logic against page objects with the same
 * names. CAInit must succeed before the other server-side calls, and CAClose drops the instances.
 */
using Alvorio.BasicParam;
using Alvorio.BasicParam.Certificate;
using Seal.Tool;
using System;
using System.Text;
using System.Configuration;
using System.Windows.Forms;
using SealServiceClientLib;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Reflection;
namespace NorvoBex.ZJCA
{
    class ZJCAImp : CommonCA
    {

        /// <summary>
        /// Returned as is by GetProgID, so a caller that writes into the array changes what later
        /// calls see.
        /// </summary>
        private string[] ProgIDS = new string[] { "PlugIn.PDF.1", "" };

        /// <summary>
        /// All five stay null until CAInit runs, and CAClose sets them back to null; any method
        /// that reads one before then throws NullReferenceException. The instances are shared
        /// across calls, so each FromString or Encrypt overwrites the state the previous call left
        /// in Signx, Certificate or EnvelopedData.
        /// </summary>
        private object cAobj = null;
        private object Signx = null;
        private object EnvelopedData = null;
        private object Certificate = null;
        private object ocxTGSeal = null;


        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates each component from its class id in the order shown. If any creation throws, the
        /// method returns 0, and the components created before the failure stay in their fields
        /// while the rest stay null. It returns 1 only when all five were created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                System.Type TCAobj = System.Type.GetTypeFromCLSID(new Guid("C47F0EB9-0571-4E59-A744-1839D452CB74"));
                cAobj = System.Activator.CreateInstance(TCAobj);

                System.Type TSignx = System.Type.GetTypeFromCLSID(new Guid("43C57AE6-C0C0-4ECE-A90F-23449AA5DCC9"));
                Signx = System.Activator.CreateInstance(TSignx);

                System.Type EnvelopedDataT = System.Type.GetTypeFromCLSID(new Guid("6D7737BD-F384-4E27-9111-C3EEE730EC6A"));
                EnvelopedData = System.Activator.CreateInstance(EnvelopedDataT);

                System.Type CertificateT = System.Type.GetTypeFromCLSID(new Guid("13CFBADE-5408-4D80-B8F0-5F1D85E2C20E"));
                Certificate = System.Activator.CreateInstance(CertificateT);

                System.Type ocxTGSealT = System.Type.GetTypeFromCLSID(new Guid("773426DD-10F4-4404-A9BF-454AE383A85C"));
                ocxTGSeal = System.Activator.CreateInstance(ocxTGSealT);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Only clears the references; CAInit has to run again before any member that uses the
        /// fields.
        /// </summary>
        public override void CAClose()
        {
            cAobj = null;
            Signx = null;
            EnvelopedData = null;
            Certificate = null;
            ocxTGSeal = null;
        }

        /// <summary>
        /// Requires exactly one device in the collection: a Count of 0 or of 2 or more throws, and
        /// only a Count of 1 returns 1. GetCert, SignData and GetDecryptSK always read Item(0), so
        /// they depend on this check.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            object countObj = cAobj.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty,null, cAobj, null);
            int count = Convert.ToInt32(countObj);
            if (count == 0)
            {
                throw new Exception("请检查您的锁是否插好！");
            }
            if (count > 1)
            {
                throw new Exception("您插入了多把锁！");
            }
            return 1;
        }

        /// <summary>
        /// Reads the token of the first device, reads CertificateCount once, then walks indexes 0
        /// to count-1. It compares each certificate's KeyIntendUsage text exactly with usage and
        /// returns the first match. It returns null when nothing matches or the count is 0. An
        /// empty device collection makes the Item(0) read throw instead of returning null.
        /// </summary>
        public object GetCert(string usage)
        {
            object certsObj = cAobj.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cAobj, new object[] { 0 });
            object CertTokenObj = certsObj.GetType().InvokeMember("Token", System.Reflection.BindingFlags.GetProperty, null, certsObj, null);

            object cerCountObj = CertTokenObj.GetType().InvokeMember("CertificateCount", System.Reflection.BindingFlags.GetProperty, null, CertTokenObj, null);
            for (int i = 0; i < Convert.ToInt32(cerCountObj); i++)
            {
                object CertObj = CertTokenObj.GetType().InvokeMember("GetCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CertTokenObj, new object[] { i });
                object usageObj = CertObj.GetType().InvokeMember("KeyIntendUsage", System.Reflection.BindingFlags.GetProperty, null, CertObj, null);
                if (usageObj.ToString() == usage)
                {
                    return CertObj;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetCertUnitName, this lets any COM or lookup exception reach the caller; it gives
        /// "" only when there is no certificate with the signing label ("签名").
        /// </summary>
        public override string GetCertSN()
        {
            object signCertObj = GetCert("签名");
            if (signCertObj != null)
            {
                return signCertObj.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, signCertObj, null).ToString();
            }
            return "";
        }

        public override string GetCertUnitName()
        {
            // Every failure here, including a missing device or an uninitialised cAobj, becomes
            // "", the same result as a missing signing certificate.
            try
            {
                object signCertObj = GetCert("签名");
                if (signCertObj != null)
                {
                    return signCertObj.GetType().InvokeMember("CommonName", System.Reflection.BindingFlags.GetProperty, null, signCertObj, null).ToString();
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The date does not come from the certificate itself. The method passes the signing
        /// certificate's serial number, with two fixed string arguments, to the seal component's
        /// GetServiceEDate, and returns that result as text.
        /// </summary>
        public override string GetCertValidDate()
        {
            object signCertObj = GetCert("签名");
            if (signCertObj != null)
            {
                object sn = signCertObj.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, signCertObj, null).ToString();
                return ocxTGSeal.GetType().InvokeMember("GetServiceEDate", System.Reflection.BindingFlags.InvokeMethod, null, ocxTGSeal, new object[] { "gtinterface", "SEAL_SERVICE_PASSWORD", sn }).ToString();
            }
            return "";
        }
        public override string GetCertDN(string WhichDN)
        {
            object signCertObj = GetCert("签名");
            if (signCertObj != null)
            {
                // The issuer string is returned whatever WhichDN holds.
                return signCertObj.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.GetProperty, null, signCertObj, null).ToString();
            }
            return "";
        }

        /// <summary>
        /// The text comes from the certificate's own COM toString member, matched by name.
        /// DataVerify compares this same form of text against strCer, so a value taken from here
        /// can be passed back there.
        /// </summary>
        public override string GetCertConext()
        {
            object signCertObj = GetCert("签名");
            if (signCertObj != null)
            {
                return signCertObj.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, signCertObj, null).ToString();
            }
            return "";
        }

        /// <summary>
        /// The signing certificate lookup only decides whether to sign. The signature itself comes
        /// from the token's Sign member with the fixed second argument 6, and its COM ToString
        /// gives the returned text. Without a signing certificate the result is "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            object signCertObj = GetCert("签名");
            if (signCertObj != null)
            {
                object Certs = cAobj.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cAobj, new object[] { 0 });
                object CertToken = Certs.GetType().InvokeMember("Token", System.Reflection.BindingFlags.GetProperty, null, Certs, null);
                object result = CertToken.GetType().InvokeMember("Sign", System.Reflection.BindingFlags.InvokeMethod, null, CertToken, new object[] { strData, 6 });
                return result.GetType().InvokeMember("ToString", System.Reflection.BindingFlags.InvokeMethod, null, result, null).ToString();
            }
            return "";
        }

        /// <summary>
        /// Loads the signature text into the shared Signx and compares its embedded certificate's
        /// toString exactly with strCer. Only after that match does it call Verify on the original
        /// data. It returns "1" only when both checks pass. A certificate mismatch, a false Verify,
        /// or any exception (for example from malformed StrDs) gives "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Signx.GetType().InvokeMember("FromString", System.Reflection.BindingFlags.InvokeMethod, null, Signx, new object[] { StrDs });
                object cert = Signx.GetType().InvokeMember("Certificate", System.Reflection.BindingFlags.GetProperty, null, Signx, null);
                string certInfo = cert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, cert, null).ToString();
                if (certInfo.Equals(strCer))
                {
                    object result = Signx.GetType().InvokeMember("Verify", System.Reflection.BindingFlags.InvokeMethod, null, Signx, new object[] { strOrgData });
                    if (Convert.ToBoolean(result))
                    {
                        return "1";
                    }
                }
                return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns the encryption-labelled certificate ("加密") in its toString form, or "" when the
        /// token holds none.
        /// </summary>
        public override string GetCertEncrypt()
        {
            object encCertObj = GetCert("加密");
            if (encCertObj != null)
            {
                return encCertObj.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, encCertObj, null).ToString();
            }
            return "";
        }

        /// <summary>
        /// Chooses the recipient certificate by path. An existing file at strCertPath is used;
        /// otherwise, including a null or empty path, for which File.Exists is false, the device's
        /// encryption certificate is used. The result is "" only when the file is absent and the
        /// device has no encryption certificate. Exceptions from the COM calls are not caught.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strRlt = "";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tZJCA使用软证书加密");
                string certStr = System.IO.File.ReadAllText(strCertPath);
                // Strips the PEM marker lines and all CR and LF characters so that only the base64
                // body is passed to FromString. For example, "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAbCd\r\n-----END CERTIFICATE-----" becomes
                // "MIIBAbCd". Other whitespace, such as spaces or tabs, is left in.
                certStr = certStr.Replace("-----BEGIN CERTIFICATE-----", "");
                certStr = certStr.Replace("-----END CERTIFICATE-----", "");
                certStr = certStr.Replace("\r", "");
                certStr = certStr.Replace("\n", "");
                Certificate.GetType().InvokeMember("FromString", System.Reflection.BindingFlags.InvokeMethod, null, Certificate, new object[] { certStr });
                // Encrypt takes the shared Certificate component as the recipient, so FromString
                // must run first; the enveloped message is then read out through its COM ToString.
                EnvelopedData.GetType().InvokeMember("Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, new object[] { strData, Certificate });
                strRlt = EnvelopedData.GetType().InvokeMember("ToString", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, null).ToString();
            }
            else
            {
                ShowLog("\tZJCA使用CA锁加密");
                object encCertObj = GetCert("加密");
                if (encCertObj != null)
                {
                    object certObj = encCertObj.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, encCertObj, null);
                    // The device certificate goes through its toString text and back through
                    // FromString, so that Encrypt receives the same kind of Certificate component
                    // on both paths.
                    Certificate.GetType().InvokeMember("FromString", System.Reflection.BindingFlags.InvokeMethod, null, Certificate, new object[] { certObj });
                    EnvelopedData.GetType().InvokeMember("Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, new object[] { strData, Certificate });
                    strRlt = EnvelopedData.GetType().InvokeMember("ToString", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, null).ToString();
                }
            }
            return strRlt;
        }

        /// <summary>
        /// The encryption certificate only has to exist; decryption runs on the device token with
        /// its own key, and "" is returned when the token has no encryption-labelled certificate.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            object encCertObj = GetCert("加密");
            if (encCertObj != null)
            {
                object Certs = cAobj.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cAobj, new object[] { 0 });
                object CertToken = Certs.GetType().InvokeMember("Token", System.Reflection.BindingFlags.GetProperty, null, Certs, null);
                return CertToken.GetType().InvokeMember("Decrypt", System.Reflection.BindingFlags.InvokeMethod, null, CertToken, new object[] { strData }).ToString();
            }
            return "";
        }

        /// <summary>
        /// Builds the browser-side script, which calls the page objects by the ids that EpClientObj
        /// emits. The CAVerifyURL setting is split on ':' and its first two parts are embedded in
        /// QianZhangInfo: for example "sealhost:9000" gives ip 'sealhost' and port '9000'. A
        /// missing setting throws on Split, and a value with no colon throws when urlArr[1] is
        /// read.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();            


            string ZJCAUrl = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            string[] urlArr = ZJCAUrl.Split(':');

            // The two branches define the same script functions. The non-custom branch also copies
            // most results into page fields whose ids carry a literal [PID] prefix before
            // returning them.
            if (UseCustomLayOut)
            {

                // Init mirrors CertInit. GetCert mirrors the server-side GetCert, except that with
                // no match it ends without a return and so yields undefined. The callers' cert==
                // null tests are still true in that case, because undefined == null in script.
                sb.AppendLine("function Init(){if ($$('cAobj').Count == 0)ThrowEx('证书初始化失败！');if ($$('cAobj').Count > 1)ThrowEx('您插入了多把锁！');}");


                sb.AppendLine("function GetCert(usage){ var cers=$$('cAobj').Item(0).Token;for(var i=0;i<cers.CertificateCount;i++){var cer=cers.GetCertificate(i);if(cer.KeyIntendUsage==usage){return cer}}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                // Each getter runs Init, finds the certificate, and throws through ThrowEx with an
                // empty message when none is found. The surrounding catch then replaces that
                // message with its own, so the caller sees the message from the catch.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); return cert.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');return cert.CommonName;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');return cert.toString();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{Init();var cert =GetCert('加密');if (cert== null)ThrowEx('');return cert.toString();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{Init(); var cers=$$('cAobj').Item(0).Token;return cers.SN;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); return cert.KeyIdentifier;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                // Passes the configured ip and port, with the signing certificate's serial number,
                // to the seal component's GetPic, and returns whatever that returns.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var certSN= cert.SerialNumber;var ip='" + urlArr[0] + "';var port='" + urlArr[1] + "';var result=$$('ocxTGSeal').GetPic('gtinterface','SEAL_SERVICE_PASSWORD',ip,port,certSN);return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var certSN= cert.SerialNumber;var result=$$('ocxTGSeal').GetServiceEDate('gtinterface','SEAL_SERVICE_PASSWORD',certSN);return result;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.CertificateValid = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');return cert.ValidUntil;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


                // Reads from the Ax page object, which only EpClientObj creates; the server side
                // has no matching instance.
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // As in the server-side SignData, the certificate lookup does not affect the
                // result; signing always uses the first device token with the argument 6.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{Init();var cert =GetCert('签名');var cers=$$('cAobj').Item(0).Token;return cers.Sign(OrgData, 6).ToString()}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var L=$$('Signx');L.FromString(SinInfo);var cert=L.Certificate;if(cert.toString()==SingCerInfo){var re=L.Verify(OrgData);return re}else{return false}}catch(ex){ThrowEx('数据验签出现异常!');}}");


                // Signs the file's hash from the iWebOA page object's HashFile, not the file
                // contents, so VerifyFile must hash the same file the same way before it verifies.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);Init();var cert =GetCert('签名');var cers=$$('cAobj').Item(0).Token;return cers.Sign(hashvalue, 6).ToString()}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);;var L=$$('Signx');L.FromString(SignInfo);var cert=L.Certificate;if(cert.toString()==SingCerInfo){var re=L.Verify(hashvalue);return re}else{return false}}catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Follows the device path of GetEncryptSK: the encryption certificate's text is
                // loaded into the Certificate page object, which then serves as the recipient for
                // EnvelopedData.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{Init();var cert =GetCert('加密');var AY=$$('EnvelopedData');var Q=$$('Certificate');Q.FromString(cert.toString());AY.Encrypt(OrgData,Q);return AY.ToString();}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");


                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{Init();var cers=$$('cAobj').Item(0).Token;return cers.Decrypt(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); return cert.Issuer;}catch(ex){ThrowEx('读取信息出现异常，请检查锁是否插好!');}}");

                // Posts the certificate common name as 'sn' to the last path segment plus
                // "/Validate": a pathname "/app/Page.aspx" gives the url "Page.aspx/Validate". The
                // request is asynchronous, and the values returned in success and error go back to
                // jQuery, so the function itself returns nothing.
                sb.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ var str = location.pathname; var idname = str.substr(str.lastIndexOf(\"/\") + 1); var sn = this.ClientSignCertCN(); $.ajax({ type: \"Post\", url: idname+\"/Validate\", data: \"{'sn':'\" + sn + \"' }\",contentType: \"application/json; charset=utf-8\",dataType: \"json\", success: function (data) { return data; },error: function (err) { return err; }})};");

            }
            else
            {
                sb.AppendLine("function Init(){if ($$('cAobj').Count == 0)ThrowEx('证书初始化失败！');if ($$('cAobj').Count > 1)ThrowEx('您插入了多把锁！');}");

                sb.AppendLine("function GetCert(usage){ var cers=$$('cAobj').Item(0).Token;for(var i=0;i<cers.CertificateCount;i++){var cer=cers.GetCertificate(i);if(cer.KeyIntendUsage==usage){return cer}}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                // Besides returning the serial number, it stores it in the [PID]SN field; the
                // later getters in this branch do the same with their own [PID] fields.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var rtn= cert.SerialNumber;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');var rtn= cert.CommonName;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');var rtn= cert.toString();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{Init();var cert =GetCert('加密');if (cert== null)ThrowEx('');var rtn= cert.toString();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{Init(); var cers=$$('cAobj').Item(0).Token;var rtn= cers.SN;$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var rtn= cert.KeyIdentifier;$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var certSN= cert.SerialNumber;var ip='" + urlArr[0] + "';var port='" + urlArr[1] + "';var rtn=$$('ocxTGSeal').GetPic('gtinterface','SEAL_SERVICE_PASSWORD',ip,port,certSN);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var certSN= cert.SerialNumber;var rtn=$$('ocxTGSeal').GetServiceEDate('gtinterface','SEAL_SERVICE_PASSWORD',certSN);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.CertificateValid = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');return cert.ValidUntil;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // The original data is written to [PID]OrgData before Init runs, so that field is
                // set even if signing then fails. The signature goes to [PID]DS only on success.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;Init();var cert =GetCert('签名');var cers=$$('cAobj').Item(0).Token;var rtn= cers.Sign(OrgData, 6).ToString();$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var L=$$('Signx');L.FromString(SinInfo);var cert=L.Certificate;if(cert.toString()==SingCerInfo){var re=L.Verify(OrgData);return re}else{return false}}catch(ex){ThrowEx('数据验签出现异常!');}}");

                
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);Init();var cert =GetCert('签名');var cers=$$('cAobj').Item(0).Token;return cers.Sign(hashvalue, 6).ToString()}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);;var L=$$('Signx');L.FromString(SignInfo);var cert=L.Certificate;if(cert.toString()==SingCerInfo){var re=L.Verify(hashvalue);return re}else{return false}}catch(ex){ThrowEx('文件验签出现异常!');}}");

                
                // Apart from the message in its catch, this function matches the Encrypt of the
                // custom branch.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{Init();var cert =GetCert('加密');var AY=$$('EnvelopedData');var Q=$$('Certificate');Q.FromString(cert.toString());AY.Encrypt(OrgData,Q);return AY.ToString();}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");


                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{Init();var cers=$$('cAobj').Item(0).Token;return cers.Decrypt(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); return cert.Issuer;}catch(ex){ThrowEx('读取信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ var str = location.pathname; var idname = str.substr(str.lastIndexOf(\"/\") + 1); var sn = this.ClientSignCertCN(); $.ajax({ type: \"Post\", url: idname+\"/Validate\", data: \"{'sn':'\" + sn + \"' }\",contentType: \"application/json; charset=utf-8\",dataType: \"json\", success: function (data) { return data; },error: function (err) { return err; }})};");
            }
            return sb;
        }

        /// <summary>
        /// Emits zero-size object tags whose ids match the names the script looks up with $$. Five
        /// of them use the same class ids that CAInit creates on the server; Ax appears only here.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            sb.AppendLine("<object classid='clsid:773426DD-10F4-4404-A9BF-454AE383A85C' height='0' width='0' id='ocxTGSeal'  ></object>");
            sb.AppendLine("<object classid='clsid:C47F0EB9-0571-4E59-A744-1839D452CB74' height='0' width='0' id='cAobj'  ></object>");
            sb.AppendLine("<object classid='clsid:43C57AE6-C0C0-4ECE-A90F-23449AA5DCC9' height='0' width='0' id='Signx'  ></object>");
            sb.AppendLine("<object classid='clsid:6D7737BD-F384-4E27-9111-C3EEE730EC6A' height='0' width='0' id='EnvelopedData'></object>");
            sb.AppendLine("<object classid='clsid:13CFBADE-5408-4D80-B8F0-5F1D85E2C20E' height='0' width='0' id='Certificate'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Loads the interop assembly from the application's startup folder and returns its
        /// signed-data type. It throws with a message naming the file when the load fails, and a
        /// separate message when the type is absent.
        /// </summary>
        private Type GetDynCAType()
        {
            string svspath = "";
            svspath = Application.StartupPath;
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFile(svspath + "\\Interop.ZJCAPILib.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.ZJCAPILib.dll]丢失，请从DllImport获取。");
            }
            Type CAType = assembly.GetType("ZJCAPILib.SignedDataClass");
            if (CAType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return CAType;
        }
        /// <summary>
        /// Uses a separately loaded type instead of the Signx field, so it does not need CAInit.
        /// Its result codes are the reverse of DataVerify: "0" means verified, and "1" means no
        /// signer certificate, a certificate text different from Cer, or a failed Verify.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type CAType = GetDynCAType();

                // FromString and Verify are looked up before use, and a missing one throws, so an
                // interop assembly without those members fails with a clear message instead of a
                // null reference.
                MethodInfo SignxMenth = CAType.GetMethod("FromString");
                if (SignxMenth == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }

                object svsObj = Activator.CreateInstance(CAType);
                object[] parameters;
                parameters = new object[] { Ds };
                object SignOBj = SignxMenth.Invoke(svsObj, parameters);

                object signerCert = CAType.InvokeMember("Certificate", System.Reflection.BindingFlags.GetProperty, null, svsObj, null);
                if (signerCert == null)
                {
                    return "1";
                }
                object signerCertInfo = signerCert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, signerCert, null);
                if (signerCertInfo == null || !signerCertInfo.ToString().Equals(Cer))
                {
                    return "1";
                }

                MethodInfo VerifyMenth = CAType.GetMethod("Verify");
                if (VerifyMenth == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                parameters = new object[] { OrgDate };
                object RltOBj = VerifyMenth.Invoke(svsObj, parameters);
                // Verify's result is cast straight to Boolean; a value of another type throws
                // InvalidCastException, which neither catch handles.
                if ((Boolean)RltOBj)
                    return "0";
                else
                    return "1";
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Exceptions raised inside the COM calls arrive wrapped as
                // TargetInvocationException and are rethrown with the inner message appended.
                // Exceptions from GetDynCAType are plain Exception and pass through unchanged.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message);
            }
            catch (COMException Ex)
            {
                // A COMException, such as an unregistered class during CreateInstance, gets the
                // same message, with the inner message when there is one and its own message
                // otherwise.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message));
            }

        }

        /// <summary>
        /// Returns an empty builder, so this implementation adds no script for that variant.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// The members from here to the end return empty values: no server certificate, second
        /// server verification, server signing or random data is produced.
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
