/*
 * Implements the CommonCA contract on top of a single COM signing component, created from a fixed
 * CLSID and held in the signx field. CAInit creates that object. The certificate, signing,
 * verification and envelope methods then reach it through late-bound InvokeMember calls, so they
 * need CAInit to have succeeded and CAClose not to have run since. DataVerifyOnServer is the
 * exception and creates the object itself when it is missing. The EpClient methods make no server
 * calls: they return HTML object tags and JavaScript that call the same component in the browser,
 * with two script variants chosen by UseCustomLayOut.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Text;
using System.Configuration;

namespace NorvoBex.SELBEVEX
{
    /// <summary>
    /// 定制版CA接口
    /// </summary>
    class SELBEVEXImp : CommonCA
    {
        /// <summary>
        /// 定制版CA接口
        /// </summary>
        public SELBEVEXImp()
        { 
        }
        /// <summary>
        /// The COM object that every server-side call goes through. It is null until CAInit or
        /// DataVerifyOnServer creates it, and CAClose sets it back to null. Methods other than
        /// DataVerifyOnServer use it without a check, so calling them while it is null throws
        /// NullReferenceException.
        /// </summary>
        private object signx = null;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into the result
        /// changes what later calls return.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// 初始化CA控件
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Resolves the COM type from its CLSID and instantiates it, returning 1 once the
            // object exists. Any failure, such as the class not being registered on the machine,
            // is caught and reported as 0, and signx keeps its previous value.
            try
            {
                Type objType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception ed)
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取CA控件的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 释放掉CA控件
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference. After this, every method except DataVerifyOnServer throws
            // until CAInit runs again.
            signx = null;
        }
        /// <summary>
        ///  初始化签名证书和加密证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <returns></returns>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            // Reports success without touching the component or the certificate strings.
            try
            { 
                return 1;
            }
            catch (Exception ed)
            {
                return 0;
            }
        }
        /// <summary>
        /// 证书编码
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // Unlike GetCertUnitName, nothing is caught here, so a missing component or a null
            // result from the call propagates to the caller.
            return signx.GetType().InvokeMember("ESSClientSignCertSN", BindingFlags.InvokeMethod, null, signx, null).ToString();            
        }
        /// <summary>
        /// 获取注册名
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Reads the subject name and the issuer before any check, so a failure of either
                // call lands in the catch and yields an empty string.
                string cn = signx.GetType().InvokeMember("ESSClientSignCertCN", BindingFlags.InvokeMethod, null, signx, null).ToString();
                string issuer =signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
                string rtn = cn;
                // When the issuer contains the marker in any letter case, the subject is read as
                // '@'-separated fields and the third one is kept: "a@b@c@d" gives "c". A subject
                // with fewer than three fields throws IndexOutOfRangeException, which the catch
                // turns into "".
                if (issuer.ToUpper().Contains("CFCA"))
                {
                    rtn= cn.Split('@')[2];
                }
                return rtn;
            }
            catch (Exception e)
            {
                return "";
            }
        }
        /// <summary>
        /// 获取证书截至日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Returns the deadline text exactly as the component reports it, without parsing it
            // into a date.
            return signx.GetType().InvokeMember("ESSGetCertDeadline", BindingFlags.InvokeMethod, null, signx, null).ToString(); ;
        }
        /// <summary>
        /// 证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            return signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }
        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // SignData reads this same certificate text again before each signature.
            return signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // The signing certificate is fetched on every call and passed with the data and two
            // fixed flags. The browser SignData emitted by EpClientJS uses the same argument
            // order, so server and client signatures are produced the same way.
            string PKCS7 = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            object RtnStr = signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod,
                null, signx, new object[] { strData,PKCS7,0,1 });
            return RtnStr.ToString();
        }
        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData,string strCer,string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            object RtnStr;
            // Only the original data and the signature reach the component. Convert.ToBoolean maps
            // true to "1" and false or a null result to "0"; a string result other than "True" or
            // "False" throws FormatException.
            RtnStr = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod,
                null, signx, new object[] { strOrgData, StrDs,0 });
            if (Convert.ToBoolean(RtnStr)) return "1";
            else return "0";
        }
        /// <summary>
        /// 数据验签后端
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Creates the component on demand, so this method works without a prior CAInit. Unlike
            // in CAInit, a creation failure here is not caught and propagates.
            if (signx == null)
            {
               Type objType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
               signx = Activator.CreateInstance(objType);
            }
            object RtnStr;
            RtnStr = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod,
                null, signx, new object[] { OrgDate, Ds,0 });
            // The mapping is the reverse of DataVerify: a successful verification returns "0" and
            // a failed one returns "1". Callers must therefore read the two methods' results
            // differently.
            if (Convert.ToBoolean(RtnStr)) return "0";
            else return "1";
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // GetEncryptSK also reads this certificate when no certificate file is found at the
            // given path.
            return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }
        /// <summary>
        /// 数字加密，与GetDecryptSK方法配合使用，加密存储值
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn = "";
            string CerInfo;
            // A path naming an existing file selects a certificate from disk. Any other value,
            // including null or empty, makes File.Exists return false, and the component's own
            // encryption certificate is used instead.
            if(File.Exists(strCertPath))
            {
                ShowLog("\tSELBEVEX使用软证书加密");
                // Strips the PEM header, the PEM footer and every line break so that only the
                // base64 body is passed on. "\r\n" is removed first, then any lone "\r" or "\n",
                // which covers files saved with any line-ending style.
                CerInfo = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n","");
                CerInfo = CerInfo.Replace("\r", "");
                CerInfo = CerInfo.Replace("\n", "");
                // Both branches call the envelope method the same way: the data, the certificate
                // text and a fixed flag. The result is meant to be opened again by GetDecryptSK.
                return signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod,
                    null, signx, new object[] { strData ,CerInfo ,0}).ToString();
            }
            else
            {
                ShowLog("\tSELBEVEX使用CA锁加密");
                CerInfo = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                return signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod,
                    null, signx, new object[] { strData,CerInfo,0 }).ToString();
            }
        }
        /// <summary>
        ///  对加密数据进行解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Passes only the enveloped text and a fixed flag, with no certificate. A null result
            // from the component makes ToString throw.
            return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod,null, signx, new object[] { strData,0}).ToString();
        }
        /// <summary>
        /// 客户端辅助代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            // Both branches define the same EpCaObj prototype methods. The custom-layout branch
            // only returns each value, while the other also writes it into a page element whose id
            // begins with the literal text "[PID]"; for example, SignCert stores the certificate
            // in "[PID]PublicKey".
            if (UseCustomLayOut)
            {
                // The setting is spliced into a single-quoted JavaScript literal. If the setting
                // is missing, concatenating null yields an empty string in the generated call.
                string CAVerifyURL = ConfigurationManager.AppSettings["CAVerifyURL"];
                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CAx').GetCAModule('" + CAVerifyURL + "'); return true;} ");
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').ESSClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('CAx').ESSClientSignCertCN(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return  $$('CAx').ESSSignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').ESSEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The device serial and the seal info come from the JSAx object, which EpClientObj
                // emits alongside CAx.
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('JSAx').ReadSerial(-1);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CAx').ESSCertSubjectKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').ESSGetCertDeadline();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('JSAx').ReadSealInfo(); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Mirrors the server-side SignData: the certificate is read from the component,
                // then passed with the same two fixed flags.
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Files are hashed in the browser first, and the hash string is what gets signed.
                // VerifyFile re-hashes the same path, so a file must be unchanged for its
                // signature to verify.
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').ESSEnvelopDecData(JiaMiData, 0); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // CheckPin returns 1 whatever PIN is passed in.
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            else
            {
                string CAVerifyURL = ConfigurationManager.AppSettings["CAVerifyURL"];
                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CAx').GetCAModule('" + CAVerifyURL + "'); return true;} ");
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN();$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert();$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(-1); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to its field before signing, so the field keeps it
                // even if the signing call then throws.
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').ESSEnvelopDecData(JiaMiData, 0); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            return sbJS;
        }
        /// <summary>
        /// 客户端云盾CTRL
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbJS = new StringBuilder();
            // CAx and JSAx are the ids that the script from EpClientJS looks up through $$. The
            // first CLSID is the one CAInit instantiates on the server, and both objects are
            // zero-sized so they take no space on the page.
            sbJS.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            sbJS.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sbJS;
        }
        /// <summary>
        /// js调用中初始化CA对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script-side initialisation is emitted.
            StringBuilder sbJS = new StringBuilder();
            return sbJS;
        }
        public override string EpClientAxdName()
        {
            return "";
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
