/*
 * Adapts a client-side signing component, reached through COM late binding, to the CommonCA
 * contract. CAInit creates the COM object and stores it in signx. Each certificate, signing,
 * verification and envelope method then calls a method by name on that object with InvokeMember
 * and returns the result as a string. CAClose drops the reference, so those calls need a
 * successful CAInit first and throw a null reference otherwise. EpClientObj and EpClientJS produce
 * the browser side of the same component: object tags with ids CAx and JSAx, and JavaScript that
 * calls the same method names on them.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.IO;
namespace NorvoBex.QUAMERIA
{
    /// <summary>
    /// 实现CommonCA类中的抽象方法
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule")]
    internal class QUAMERIAImp : CommonCA
    {
        /// <summary>
        /// Late-bound instance of the COM component. It is null until CAInit succeeds and again
        /// after CAClose, and most methods below dereference it without a null check.
        /// </summary>
        private object signx = null;
        /// <summary>
        /// GetProgID hands out this array of two empty entries unchanged. Every caller gets the
        /// same array, so a caller that writes into it changes what later calls see.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        /// <summary>
        /// Resolves the COM class from its CLSID and instantiates it. Returns 1 on success and 0
        /// when creation throws, for example when the class is not registered on this machine.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(type);             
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

        public override void CAClose()
        {
            // Only releases the reference and calls nothing on the component. Later calls through
            // signx throw until CAInit runs again.
            signx = null;
             
        }
        /// <summary>
        /// Asks the component to load its CA module list from a fixed address and treats any
        /// non-empty reply as success. A null reply makes ToString throw, which is caught like any
        /// other failure and gives 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                string cna_url = signx.GetType().InvokeMember("GetCAModule", BindingFlags.InvokeMethod, null, signx,
                    new object[] { "http://203.0.113.10:8080/calist/CaList" }).ToString();
                if (!string.IsNullOrEmpty(cna_url))
                    return 1;
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the serial number of the signing certificate. There is no catch here, unlike
        /// GetCertUnitName, so a component failure reaches the caller as an exception.
        /// </summary>
        public override string GetCertSN()
        {
            return signx.GetType().InvokeMember("ESSClientSignCertSN", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }
        /// <summary>
        /// The component returns the signer name as fields joined by '@', and the third field is
        /// returned: "x@y@Unit" yields "Unit". With fewer than three fields the index throws and
        /// the catch turns it into an empty string. The browser-side ClientSignCertCN picks the
        /// same field.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string CertSubject = signx.GetType().InvokeMember("ESSClientSignCertCN", BindingFlags.InvokeMethod, null, signx, null).ToString();
                string cn = CertSubject;
                string[] cns = cn.Split('@');
                string sDescribe = cns[2].ToString();
                return sDescribe;
            }
            catch (Exception)
            {
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            return signx.GetType().InvokeMember("ESSGetCertDeadline", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }

        /// <summary>
        /// Returns the issuer reported by the component whatever WhichDN holds. The browser-side
        /// Bfjg reads the same value.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }

        /// <summary>
        /// Returns the signing certificate as the component encodes it, the same value SignData
        /// fetches before signing.
        /// </summary>
        public override string GetCertConext()
        {
            return signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString(); 
        }
        /// <summary>
        /// Fetches the signing certificate first because ESSSignData takes it as its second
        /// argument. The trailing 0 and 1 match the browser-side SignData, so server and client
        /// signatures are produced with the same call.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {                   
                string szSignCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                return signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod,null, signx,
                                   new object[] { strData, szSignCert, 0, 1 }).ToString();
           
        }
 
        /// <summary>
        /// Only the original data and the signature are passed to ESSVerifyData. Convert.ToBoolean
        /// turns the COM result into a flag: a boolean true or a nonzero number gives "1", and
        /// false or zero gives "0". Exceptions are not caught.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {              
                object vv = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod,null, signx, new object[] { strOrgData, StrDs, 0 });
                if (Convert.ToBoolean(vv))
                    return "1";
                else
                    return "0";           
        }

        /// <summary>
        /// Returns the fixed string "0" without contacting the component, the same value DataVerify
        /// uses for a failed check.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }


        public override string GetCertEncrypt()
        {
            return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
        }
        /// <summary>
        /// Chooses the recipient certificate. An existing file at strCertPath takes precedence;
        /// otherwise the encryption certificate held by the device is used. Either way the data is
        /// enveloped with ESSEnvelopEncData and the flag 0.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string secret = "";
            if (System.IO.File.Exists(strCertPath))
            {
                this.ShowLog("\tSCDZCA使用软证书加密");
                string context = File.ReadAllText(strCertPath);
                // Strips the PEM header and footer and then every line break, so only the base64
                // body is passed. For example "-----BEGIN CERTIFICATE-----\nMIIB\nAQ==\n-----END
                // CERTIFICATE-----" becomes "MIIBAQ==". The Windows pair is removed first and the
                // lone \r and \n after it, which also covers files saved with Unix or old Mac
                // endings.
                context = context.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");

                context = context.Replace("\r", "");
                context = context.Replace("\n", "");
                return signx.GetType().InvokeMember("ESSEnvelopEncData",BindingFlags.InvokeMethod,null,signx,
                    new object[] { strData, context, 0 }).ToString();
                
            }
            else
            {
                this.ShowLog("\tSCDZCA使用CA锁加密");
                string strCert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();

                return signx.GetType().InvokeMember("ESSEnvelopEncData",BindingFlags.InvokeMethod,null, signx,
                    new object[] { strData, strCert, 0 }).ToString();
            }

        }
        /// <summary>
        /// Opens an envelope with the component's own decryption key. The result comes back
        /// unchecked, whereas the browser-side Decrypt alerts on an empty result.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx,
            new object[] { strData, 0 }).ToString();
        }
        /// <summary>
        /// Returns JavaScript that adds methods to EpCaObj.prototype. Each method calls the element
        /// with id CAx or JSAx emitted by EpClientObj, or the element iWebOA for file hashing, and
        /// passes a message to ThrowEx on error. The two branches differ in that the default layout
        /// also copies most results into page fields.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (UseCustomLayOut)
            {
                // CAVerifyURL is pasted verbatim inside single quotes in the script, so the
                // setting must not contain a quote or a line break. A missing key concatenates as
                // an empty string, giving GetCAModule('').
                string CAVerifyURL = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CAx').GetCAModule('" + CAVerifyURL + "'); return true;} ");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').ESSClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN(); return rtn.split('@')[2]; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ return  $$('CAx').ESSSignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').ESSEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CAx').ESSCertSubjectKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').ESSGetCertDeadline();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // File signing hashes the file through iWebOA and signs that hash with the same
                // arguments as SignData. VerifyFile repeats the hash, so a file changed after
                // signing fails verification.
                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // Decrypt reloads the CA module list before decrypting. An empty result is
                // reported with an alert but still returned.
                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').GetCAModule('" + CAVerifyURL + "');var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') alert('解密失败！'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            else
            {
                // The default layout uses the same URL. The wrappers below also write values into
                // fields whose ids start with the [PID] placeholder, such as [PID]SN, [PID]OrgData
                // or [PID]DS, so the page form carries the certificate data and signature.
                string CAVerifyURL = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CAx').GetCAModule('" + CAVerifyURL + "'); return true;} ");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert();$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').GetCAModule('" + CAVerifyURL + "');var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') alert('解密失败！'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            return sb;
        }

        /// <summary>
        /// Emits the two zero-size object tags the generated script relies on. The CAx classid is
        /// the same CLSID that CAInit instantiates on the server, so both sides call the same
        /// component.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder, so no extra script is supplied by this class.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            return sb;
        }
       
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Constant certificate type reported by this class.
        /// </summary>
        public override string ZhengShuType()
        {
            return "1";
        }
        /// <summary>
        /// This member and the three after it return empty strings without touching signx, so they
        /// also work before CAInit.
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
