/*
 * Adapts the shared CommonCA contract to a COM signing component, reached by late-bound reflection
 * calls on one instance held in signx. CAInit creates that instance from a class id, and CertInit
 * then registers a license and loads the module list. The certificate, signing, verifying and
 * envelope encryption members forward to named members of that same object. CAClose drops the
 * instance, and members that use it fail until CAInit runs again, except DataVerifyOnServer, which
 * recreates it on demand. EpClientObj and EpClientJS produce the browser-side counterpart: object
 * tags for the same component and JavaScript prototype methods that make equivalent calls in the
 * page.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Reflection;

namespace NorvoBex.GARVANIX
{
    /// <summary>
    /// Keeps no state beyond the COM instance and the fixed ProgID array, so every server-side
    /// certificate operation depends on signx being set.
    /// </summary>
    class GARVANIXImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM object created by CAInit or by DataVerifyOnServer. It is null before
        /// initialisation and after CAClose, and members that use it without a try block then throw
        /// NullReferenceException.
        /// </summary>
        private object signx = null;
        /// <summary>
        /// Returned as-is by GetProgID, so all callers share this one array instance. Both entries
        /// are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "" ,""};

        /// <summary>
        /// CAType is not used. Returns 1 once the component is instantiated and 0 if creation
        /// throws. GetTypeFromCLSID yields a type even for an unregistered id, so a missing
        /// registration surfaces from Activator.CreateInstance and lands in the catch.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type factoryType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(factoryType);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Only releases the reference and does not call anything on the component first.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
        }

        /// <summary>
        /// Parameters are unused. If signx is null, the NullReferenceException is caught and 0 is
        /// returned. Success is judged only by the module-list call returning a non-empty string.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The returned value is converted to a string and discarded. Only an exception
                // here, including ToString on a null result, changes the outcome to 0.
                signx.GetType().InvokeMember("AddLicense", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { "YOUR_ESS_LICENSE_KEY" }).ToString();
                string str = signx.GetType().InvokeMember("GetCAModule", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { "http://203.0.113.10:8080/calist/CaList" }).ToString();
                if (!string.IsNullOrEmpty(str))
                    return 1;
                else
                    return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public override string GetCertSN()
        {
            // Not wrapped in try, so a missing instance or a failing COM call propagates to the
            // caller.
            return signx.GetType().InvokeMember("ESSClientSignCertSN", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
        } 

        /// <summary>
        /// Returns the subject common name, or, for certain issuers, one '@'-separated field of it.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string str = signx.GetType().InvokeMember("ESSClientSignCertCN", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
                string dn = signx.GetType().InvokeMember("ESSGetCertIssuer", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
                string str1 = str;
                // When the upper-cased issuer contains the fixed marker text, the CN is split on
                // '@' and index 2 is taken, so 'a@b@c@d' gives 'c'. A CN with fewer than three
                // fields throws IndexOutOfRangeException, which the catch turns into an empty
                // string, as it does for any COM failure.
                if (dn.ToUpper().Contains("CFCA"))
                    str1 = str.Split('@')[2];
                else
                    return str;
                return str1;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            // Returns whatever date text the component produces, unparsed. Failures propagate
            // because there is no try block.
            return signx.GetType().InvokeMember("ESSGetCertDeadline", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
        }

        /// <summary>
        /// WhichDN is ignored. The issuer string is always returned, which is the same value
        /// GetCertUnitName tests.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return signx.GetType().InvokeMember("ESSGetCertIssuer", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
        }


        /// <summary>
        /// Returns the signing certificate text. SignData fetches the same value again before each
        /// signature.
        /// </summary>
        public override string GetCertConext()
        {
            return signx.GetType().InvokeMember("ESSSignCert", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
        }

        /// <summary>
        /// nDigest is not forwarded. The data is signed with the signing certificate, read fresh on
        /// each call, plus the fixed trailing arguments 0 and 1, which are the same arguments the
        /// JavaScript SignData passes.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            string strCert = signx.GetType().InvokeMember("ESSSignCert", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
            return signx.GetType().InvokeMember("ESSSignData", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { strData, strCert, 0, 1 }).ToString();
        }

        /// <summary>
        /// Only the original data and the signature are passed on. The certificate, digest,
        /// address, port and server-verify arguments are unused. A true result maps to "1" and
        /// false to "0", and a null result counts as false under Convert.ToBoolean.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            object objResult;
            objResult = signx.GetType().InvokeMember("ESSVerifyData", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { strOrgData, StrDs, 0 });
            if (Convert.ToBoolean(objResult))
                return "1";
            else
                return "0";

        }

        /// <summary>
        /// Creates the component itself when signx is null, so it works without CAInit, though
        /// CertInit's license step does not run here. Its mapping is the reverse of DataVerify:
        /// true gives "0" and false gives "1", so callers of the two test different values for
        /// success.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            if (signx == null)
            {
                Type factoryType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(factoryType);
            }
            // Cer is not used. Verification relies only on the data and the signature Ds.
            object objVerifyResult = signx.GetType().InvokeMember("ESSVerifyData", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { OrgDate, Ds, 0 });
            if (Convert.ToBoolean(objVerifyResult))
                return "0";
            else
                return "1";

        }

        public override string GetCertEncrypt()
        {
            // Returns the token's encryption certificate. The token branch of GetEncryptSK and the
            // JavaScript Encrypt read the same member.
            return signx.GetType().InvokeMember("ESSEncCert", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
        }



        /// <summary>
        /// Chooses between a certificate file and the token by whether strCertPath names an
        /// existing file. A null, empty or missing path falls to the token branch, since
        /// File.Exists returns false for those.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            //判断CA锁的加密方式
            string resultEncrypt = "";
            if (System.IO.File.Exists(strCertPath))//文件路径
            {
                ShowLog("\tSELBEVEX使用软证书加密");
                // Strips the PEM armour and line breaks so only the base64 body remains. Lines
                // '-----BEGIN CERTIFICATE-----', 'MIIB...', '-----END CERTIFICATE-----' become
                // 'MIIB...'. Windows pairs are removed first, and the lone \r and \n replacements
                // that follow catch other line endings.
                string strEncCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                strEncCert = strEncCert.Replace("\r", "");
                strEncCert = strEncCert.Replace("\n", "");
                // Calls the envelope member with the data, the certificate text and a fixed 0, the
                // same argument shape as the token branch below.
                resultEncrypt = (signx.GetType().InvokeMember("ESSEnvelopEncData", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { strData, strEncCert, 0 })).ToString();
            }
            else
            {
                ShowLog("\tSELBEVEX使用CA锁加密");
                string strCert = signx.GetType().InvokeMember("ESSEncCert", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, null).ToString();
                resultEncrypt = (signx.GetType().InvokeMember("ESSEnvelopEncData", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { strData, strCert, 0 })).ToString();
            }
            return resultEncrypt;

        }

        /// <summary>
        /// Decrypts with the token's key and passes no certificate. The result is returned as-is,
        /// whereas the browser-side Decrypt alerts on an empty result.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            return signx.GetType().InvokeMember("ESSEnvelopDecData", (BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public), null, signx, new object[] { strData, 0 }).ToString();
        }

        /// <summary>
        /// Builds JavaScript that overrides EpCaObj prototype methods so the page calls the tags
        /// 'CAx' and 'DeviceAx' emitted by EpClientObj, plus 'iWebOA' for file hashing and PIN
        /// checks. Both branches define the same set of methods. The default branch also writes
        /// most results into page fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJs = new StringBuilder();
            // UseCustomLayOut is inherited. When it is set, the generated functions only return
            // values and touch no form fields.
            if (UseCustomLayOut)
            {
                // A missing CQSLicenseKey setting yields null, which C# concatenation turns into
                // an empty JavaScript string literal.
                string layout = System.Configuration.ConfigurationManager.AppSettings["CQSLicenseKey"];
                sbJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {  $$('CAx').AddLicense('" + layout + "'); $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList');return true;} ");
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').ESSClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Mirrors GetCertUnitName, but the test here is lastIndexOf(...) > 0, so a marker
                // at the very start of the issuer text does not trigger the split in the page,
                // while Contains on the server does.
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN(); var dn = $$('CAx').ESSGetCertIssuer(); if(dn.toUpperCase().lastIndexOf('CFCA')>0) return rtn.split('@')[2];else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return  $$('CAx').ESSSignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').ESSEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DeviceAx').Alvorio_GetDevSN(0);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CAx').ESSCertSubjectKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').ESSGetCertDeadline();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // QianZhangInfo always returns an empty string, and its xh argument is unused.
                sbJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // Repeats the license and module-list steps before decrypting, so it does not
                // depend on InitClientCert having run in the page. An empty result raises an alert
                // and is still returned.
                sbJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + layout + "'); $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') { alert('解密失败！！');  return rtn;} else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sbJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(28, pwd, '');}");
                sbJs.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            else
            {
                // Reads the same setting again, separately for this branch.
                string layout = System.Configuration.ConfigurationManager.AppSettings["CQSLicenseKey"];
                sbJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {  $$('CAx').AddLicense('" + layout + "'); $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList');return true;} ");
                // Each id written as '[PID]SN', '[PID]CN' and so on keeps the literal [PID] token,
                // because this method leaves it unreplaced.
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN();var dn = $$('CAx').ESSGetCertIssuer(); var rtn1 = ''; if(dn.toUpperCase().lastIndexOf('CFCA')>0) rtn1 = rtn.split('@')[2];else rtn1 = rtn;$$('[PID]CN').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the input in the OrgData field before signing and the result in the DS
                // field after. A failed signing therefore leaves OrgData updated but DS unchanged.
                sbJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The verification, file, encryption, decryption, PIN and issuer functions from
                // here on match the custom-layout branch and write no fields.
                sbJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sbJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + layout + "'); $$('CAx').GetCAModule('http://203.0.113.10:8080/calist/CaList'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);if(rtn==''){ alert('解密失败！！'); return rtn; } else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sbJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(28, pwd, '');}");
                sbJs.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            return sbJs;

        }

        /// <summary>
        /// Emits zero-sized object tags whose ids 'CAx' and 'DeviceAx' are the names EpClientJS
        /// looks up with $$. The first class id is the same one CAInit instantiates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder fDomHtml = new StringBuilder();
            fDomHtml.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            fDomHtml.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            return fDomHtml;
        }
        /// <summary>
        /// Returns an empty builder, so this adapter contributes no script through this member.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJs = new StringBuilder();

            return sbJs;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Constant type code returned to the base contract.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// The server certificate, second server verification, server signing and random data
        /// members all return empty strings, which callers receive without any error.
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
