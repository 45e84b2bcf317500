/*
 * Wraps a COM certificate control, created from a fixed CLSID and driven only through late-bound
 * reflection calls, to read the signing and encryption certificates on a USB key. It uses them to
 * sign, verify, and seal or open digital envelopes. CAInit must run first, because every other
 * call goes through MainX. The signing and encryption certificate objects are cached in SnCert and
 * EnCert. GetCert and GetEnCert fill these caches the first time a getter needs them, and CertInit
 * clears both. EpClientJS and EpClientObj emit browser script and an object tag that repeat the
 * same key lookup, signing and envelope steps against the same control in the page.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Web.Services;
using System.Management;
using System.Runtime.InteropServices;
using System.Reflection;
namespace NorvoBex.IXVIVEL
{
    class IXVIVELImp:CommonCA
    {
        /// <summary>
        /// COM instance created by CAInit; null before that call and after CAClose, so any method
        /// that reaches it through MainX.GetType() then throws NullReferenceException.
        /// </summary>
        object MainX = null;
        /// <summary>
        /// Signing certificate object cached by GetCert; each getter loads it on first use and
        /// reuses it until CertInit clears it.
        /// </summary>
        object SnCert = null;
        /// <summary>
        /// Encryption certificate object cached by GetEnCert; GetCertEncrypt, GetEncryptSK and
        /// GetDecryptSK load it lazily, and CertInit clears it.
        /// </summary>
        object EnCert = null;
        /// <summary>
        /// Returned as-is by GetProgID; the same array instance is handed out each time, so a
        /// caller that writes into it changes what later callers see.
        /// </summary>
        string[] ProgIDS = { "","SignerX.FormSigner.1" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        } 

        #region"公用组件调用"

        #region"CSP基本调用"
        /// <summary>
        /// CA 初始化 
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // A failure here is reported in a message box and turned into a return of 0 instead of
            // an exception, so callers must check the result before using any other member.
            try
            {
                //动态初始化CA
                Type newType = Type.GetTypeFromCLSID(System.Guid.Parse("EC336339-69E2-411A-8DE3-7FF7798F8307"));
                // The CLSID is the same one EpClientObj writes into the page's object tag, so the
                // server side and the browser drive the same control; if the class cannot be
                // instantiated, CreateInstance throws and the catch below handles it.
                MainX = Activator.CreateInstance(newType);
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            // The parameters are not read; the method only drops both cached certificates so that
            // the next getter reloads them from the key, and since assigning null cannot throw it
            // returns 1.
            try
            {
                SnCert = null;
                EnCert = null;
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// CA退出
        /// </summary>
        public override void CAClose()
        {
            // Only MainX is cleared; SnCert and EnCert keep their objects, so a getter called
            // after CAClose still answers from the cache, while any call that needs MainX fails.
            MainX = null;
        }
        /// <summary>
        /// 获得签名证书
        /// </summary>
        public void GetCert()
        {
            // Each call builds a fresh certificate collection from MainX and narrows it by filters
            // before loading; the result is cached in SnCert only if exactly one certificate
            // matches.
            object ccx = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance", BindingFlags.InvokeMethod, null, MainX, null);
            // The key-usage filter value 33 is what separates this lookup from GetEnCert, which
            // passes 31 with otherwise identical steps; if both used the same value, SnCert and
            // EnCert would come from the same lookup.
            ccx.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, ccx, new object[] {"33"});
            ccx.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, ccx, new object[] { "0" });
            ccx.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, ccx, new object[] { "1" });
            // Only certificates whose issuer contains this full DN text are loaded; the browser
            // version of GetCert filters on a much shorter substring, so the two sides can match
            // different sets.
            ccx.GetType().InvokeMember("CF_Issuer_Contains", BindingFlags.SetProperty, null, ccx, new object[] { "C=CN, S=湖南省, L=长沙市, O=湖南省数字认证服务中心有限公司, OU=HUNCA, CN=HUNCA" });
            // Load returns how many certificates pass the filters; for example, with two keys
            // inserted the count is 2, the second exception is thrown, and SnCert stays null, so
            // the next getter tries again.
            var count = ccx.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, ccx, null);
            if (Convert.ToInt32(count) == 0)
            {
                throw new Exception("请检查锁是否已经插入！");
            }
            else if (Convert.ToInt32(count) > 1)
            {
                throw new Exception("您插入了多把KEY，请拔掉一把！");
            }
            // The single match's SHA-1 thumbprint is read, the collection is loaded once more, and
            // Find by that thumbprint yields the object that is cached; the browser GetCert
            // follows the same order.
            var cert = ccx.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, ccx, new object[] { 0 });
            var certID = cert.GetType().InvokeMember("ThumbprintSHA1", BindingFlags.GetProperty, null, cert, null);
            ccx.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, ccx,null);
            SnCert = ccx.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, ccx, new object[] { certID });
        }
        /// <summary>
        /// Same steps as GetCert, except the key-usage filter is 31 and the result goes into
        /// EnCert.
        /// </summary>
        public void GetEnCert()
        {
            
            object ccx = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance", BindingFlags.InvokeMethod, null, MainX, null);
            ccx.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, ccx, new object[] { "31" });
            ccx.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, ccx, new object[] { "0" });
            ccx.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, ccx, new object[] { "1" });
            ccx.GetType().InvokeMember("CF_Issuer_Contains", BindingFlags.SetProperty, null, ccx, new object[] { "C=CN, S=湖南省, L=长沙市, O=湖南省数字认证服务中心有限公司, OU=HUNCA, CN=HUNCA" });
            var count = ccx.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, ccx, null);
            if (Convert.ToInt32(count) == 0)
            {
                throw new Exception("请检查锁是否已经插入！");
            }
            else if (Convert.ToInt32(count) > 1)
            {
                throw new Exception("您插入了多把KEY，请拔掉一把！");
            }
            var cert = ccx.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, ccx, new object[] { 0 });
            var certID = cert.GetType().InvokeMember("ThumbprintSHA1", BindingFlags.GetProperty, null, cert, null);
            ccx.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, ccx, null);
           EnCert = ccx.GetType().InvokeMember("Find", BindingFlags.InvokeMethod, null, ccx, new object[] { certID });
        }
        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // No try block here, so a missing key or several keys make GetCert's exception reach
            // the caller.
            if (SnCert == null)
            {
                GetCert();
            }
            object re =  SnCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, SnCert, null);
            return re.ToString();
        }
        /// <summary>
        /// 取签名证书使用者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Any failure, including GetCert finding no key, is swallowed by the catch below
                // and returned as an empty string.
                if (SnCert == null)
                {
                    GetCert();
                }
                var sub = SnCert.GetType().InvokeMember("Subject", BindingFlags.GetProperty, null, SnCert, null).ToString();
                string str2;
                // Takes the text between the first "G=" and ", CN="; e.g. "C=CN, G=Alpha Co,
                // CN=Bob" gives start 6+2=8 and length 16-6-2=8, so "Alpha Co". If "G=" is absent,
                // IndexOf gives -1 and the slice runs from index 1 up to ", CN="; if ", CN=" is
                // absent or comes first, the length is negative, Substring throws, and "" is
                // returned.
                str2 = sub.Substring(sub.IndexOf("G=") + 2, sub.IndexOf(", CN=") - sub.IndexOf("G=") - 2);
                return str2.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            if (SnCert == null)
            {
                GetCert();
            }
            // The date is returned exactly as the control formats it; the browser CertYouXiaoQi
            // additionally turns the first two '/' into '-', so the two sides can return different
            // text for the same certificate.
            object re = SnCert.GetType().InvokeMember("NotAfterSystemTime", BindingFlags.GetProperty, null, SnCert, null);
            return re.ToString();
        }

        /// <summary>
        /// 获得设备DN项
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            if (SnCert == null)
            {
                GetCert();
            }
            // Returns the signing certificate's whole Issuer string, the same value the browser
            // Bfjg returns.
            object re = SnCert.GetType().InvokeMember("Issuer", BindingFlags.GetProperty, null, SnCert, null);
            return re.ToString();
        }

        /// <summary>
        /// 获取记录所有相关信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            if (SnCert == null)
            {
                GetCert();
            }
            // Returns the certificate's Content property as text, matching what the browser
            // SignCert returns.
            object re = SnCert.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, SnCert, null);
            return re.ToString();
        }

        /// <summary>
        /// 原文明文签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Exceptions from the key lookup or from signing are caught below, so a missing key, a
            // null signature and a failure all come back as an empty string.
            try
            {
                if (SnCert == null)
                {
                    GetCert();
                }
                // strData is passed to PKCS1String as given, while DataVerify and the browser
                // VerifyData Base64-encode the original before PKCS1Verify.
                var sign = SnCert.GetType().InvokeMember("PKCS1String", BindingFlags.InvokeMethod, null, SnCert,new object[] {strData});
                if (sign != null)
                {
                    return sign.ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 验证签名(将原文Base64编码)
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Verification needs only MainX and the certificate text passed in, not the key or
            // SnCert.
            try
            {
                //验证签名
                var ccx = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance", BindingFlags.InvokeMethod, null, MainX, null);
                ccx.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, ccx, new object[] { "0" });
                ccx.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, ccx, new object[] { "1" });
                var Base64X = MainX.GetType().InvokeMember("CreateBase64XInstance", BindingFlags.InvokeMethod, null, MainX, null);
                // The original text is Base64-encoded by the control's own Base64 helper before
                // verification, and that encoded form is what PKCS1Verify checks against StrDs.
                var data = Base64X.GetType().InvokeMember("EncodeString", BindingFlags.InvokeMethod, null, Base64X, new object[] { strOrgData });
                // strCer must be Base64 certificate text, the same form GetCertConext and the
                // browser SignCert return.
                var cert = ccx.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod, null, ccx, new object[] { strCer });
                cert.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, cert, new object[] { "0" });
                cert.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, cert, new object[] { "1" });
                var res = cert.GetType().InvokeMember("PKCS1Verify", BindingFlags.InvokeMethod, null, cert, new object[] { StrDs, data });
                // The control reports success as 0, and this maps it to the string "1"; e.g. a
                // result of 0 returns "1", any other value returns "0", and an exception also
                // returns "0".
                if (Convert.ToInt32(res) == 0)
                {
                    return "1";

                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 取加密证书，未初始化时初始化证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Without a try, a failure in GetEnCert (no key or several keys) reaches the caller.
            if (EnCert == null)
            {
                GetEnCert();
            }
            var re = EnCert.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, EnCert, null);
            return re.ToString();
        }

        /// <summary>
        /// 使用加密证书封装数字信封,客户端调用
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath">加密公钥证书</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string re = "";
            // Which branch runs depends only on whether strCertPath names an existing file; a
            // missing or mistyped path falls back to the key's encryption certificate without an
            // error.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHNYZCA使用软证书加密");
                
                // Strips the PEM header and footer, then the CR and LF characters, to leave bare
                // Base64 for CreateCertificateBase64; e.g. "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB". Other
                // whitespace is left in place.
                var filecontext = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----","");
                filecontext = filecontext.Replace("\r", "");
                filecontext = filecontext.Replace("\n", "");
                var ccx = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance", BindingFlags.InvokeMethod, null, MainX, null);
                var cert = ccx.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod, null, ccx, new object[] { filecontext });
                var Base64X = MainX.GetType().InvokeMember("CreateBase64XInstance", BindingFlags.InvokeMethod, null, MainX, null);
                // The data is Base64-encoded before sealing; GetDecryptSK decodes after opening,
                // so the two must keep this pairing.
                var data = Base64X.GetType().InvokeMember("EncodeString", BindingFlags.InvokeMethod, null, Base64X, new object[] { strData });
                re = cert.GetType().InvokeMember("EnvSeal", BindingFlags.InvokeMethod, null, cert, new object[] { data }).ToString();
             }
            else
            {
                ShowLog("\tHNYZCA使用CA锁加密");
                if (EnCert == null)
                {
                    GetEnCert();
                }
                var Base64X = MainX.GetType().InvokeMember("CreateBase64XInstance", BindingFlags.InvokeMethod, null, MainX, null);
                var data = Base64X.GetType().InvokeMember("EncodeString", BindingFlags.InvokeMethod, null, Base64X, new object[] { strData });
                // The envelope is sealed with the key's encryption certificate; the result is the
                // control's return value as a string.
                re = EnCert.GetType().InvokeMember("EnvSeal", BindingFlags.InvokeMethod, null, EnCert,new object[] { data }).ToString();
            }
            return re;
        }
       
        /// <summary>
        /// 解密工具,服务器端使用
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Opens an envelope with the key's encryption certificate and reverses the Base64 step
            // that GetEncryptSK applied before sealing.
            if (EnCert == null)
            {
                GetEnCert();
            }
            EnCert.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, EnCert, new object[] {"0" });
            EnCert.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, EnCert, new object[] {"1" });
            var Base64X = MainX.GetType().InvokeMember("CreateBase64XInstance", BindingFlags.InvokeMethod, null, MainX, null);
            // A null result from EnvOpen becomes an empty string; the browser Decrypt instead
            // tests for an empty string.
            var data = EnCert.GetType().InvokeMember("EnvOpen", BindingFlags.InvokeMethod, null,EnCert, new object[] { strData });
            if (data != null)
            {
               var  re1 = Base64X.GetType().InvokeMember("DecodeString", BindingFlags.InvokeMethod, null, Base64X, new object[] { data });
                return re1.ToString();
            }
            else return "";
        }

        #endregion

        #region"B/S接口平台客户端接口"
        /// <summary>
        /// 多浏览器可用的JS文件内容,含CA提供商
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            StringBuilder sbTemp = new StringBuilder();

            return sbTemp;
        }
        #region"服务器端"

        /// <summary>
        /// 获取服务证书BASE64(服务器端用),如果是不同书证书，请在此进行区分
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// 验证签名(将原文No Base64编码)
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        /// <summary>
        /// 在服务器端对数据进行签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// 获取指定长度对称密钥，用于服务器端生成。如果是长密钥密文，可以系用数字信封实现
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            return "";
        }
        #endregion
        #region"客户端"
        /// <summary>
        /// 返回客户端页面中需要的JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbTemp = new StringBuilder();
            // UseCustomLayOut picks between two script variants: the first only returns each
            // value, while the second also writes it into a page field whose id carries the
            // literal "[PID]" prefix written here.
            if (UseCustomLayOut)
            {
                // Page-level globals that mirror SnCert and EnCert; InitClientCert clears them the
                // way CertInit clears the server fields.
                sbTemp.AppendLine("var EnCert ;"
                + "var SnCert;");
                // The browser lookup sets Quiet and DEBUG after Load rather than before, filters
                // on the shorter issuer substring, and calls $$ and ThrowEx, which the page must
                // provide.
                sbTemp.AppendLine("function GetCert() { var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.CF_KeyUsage = '33';"
                + "ccx.CF_Issuer_Contains='湖南';"
                + "var count=ccx.Load();"
                + "ccx.Quiet='0';"
                + "ccx.DEBUG='1';"
                + "if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} "
                + "else if(count>1){ThrowEx('您插入了多把锁！');}"
                + "var certID=ccx.GetAt(0).ThumbprintSHA1;"
                + "ccx.Load();"
                + "SnCert= ccx.Find(certID);}");
                sbTemp.AppendLine("function GetEnCert() {var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.CF_KeyUsage = '31';"
                + "ccx.CF_Issuer_Contains='湖南';"
                + "var count=ccx.Load();"
                + "ccx.Quiet='0';"
                + "ccx.DEBUG='1';if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} "
                + "else if(count>1){ThrowEx('您插入了多把锁！');}"
                + "var certID=ccx.GetAt(0).ThumbprintSHA1;"
                + "ccx.Load();"
                + "EnCert= ccx.Find(certID);}");
                // Returns true after clearing both globals, so the next call reloads the
                // certificates from the key.
                sbTemp.AppendLine("EpCaObj.prototype.InitClientCert = function () {SnCert = null; EnCert = null;return true;}");
                sbTemp.AppendLine(
                "EpCaObj.prototype.ClientSignCertSN = function () {try{if(!SnCert){GetCert();}return SnCert.SerialNumber; }"
                + "catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");


                // Uses the same G=/CN= markers as GetCertUnitName, but JavaScript substring takes
                // an end index and swaps or clamps bad bounds; e.g. with ", CN=" missing, indexOf
                // gives -1, which is clamped to 0, and the prefix before "G=" plus two characters
                // is returned instead of an error.
                sbTemp.AppendLine(
                "EpCaObj.prototype.ClientSignCertCN = function () {try{if(!SnCert){GetCert();}var sub= SnCert.Subject;var temp = sub.substring(sub.indexOf('G=') + 2, sub.indexOf(', CN='));return temp; }"
                + "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sbTemp.AppendLine(
                "EpCaObj.prototype.SignCert = function () {try{if(!SnCert){GetCert();}return SnCert.Content; }"
                + "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");


                sbTemp.AppendLine(
                "EpCaObj.prototype.EncCert = function(){try{if(!EnCert){GetEnCert();}return EnCert.Content; }"
                + "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");


                // Splits the container name on U+F8F5 and returns the second part; if the
                // separator is absent, devInfo[1] is undefined and is returned without an
                // exception.
                sbTemp.AppendLine(
                "EpCaObj.prototype.DeviceNum = function () {try{if(!SnCert){GetCert();}var devInfo = SnCert.ContainerName.split('\uF8F5');return devInfo[1]; }"
                + "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}"); 

                // Returns an empty string.
                sbTemp.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");

                sbTemp.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return '';}"
                + "catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");


                // JavaScript replace with a string pattern replaces only the first match, so two
                // calls convert two slashes; e.g. "a/b/c" becomes "a-b-c".
                sbTemp.AppendLine(
                "EpCaObj.prototype.CertYouXiaoQi = function () {try{if(!SnCert){GetCert();}return SnCert.NotAfterSystemTime.replace('/','-').replace('/','-');}"
                + "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


                sbTemp.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(!SnCert){GetCert();}"
                + "var reslut=SnCert.PKCS1String(OrgData);if(reslut != null){ return reslut; }else{return '';}}"
                + "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                // Returns a boolean (res==0), whereas the server DataVerify returns the strings
                // "1" and "0".
                sbTemp.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.Quiet='0';ccx.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();var data=Base64X.EncodeString(OrgData);"
                + "var cert=ccx.CreateCertificateBase64(SingCerInfo);cert.Quiet='0';cert.DEBUG='1';var res=cert.PKCS1Verify(SinInfo,data);"
                + "return res==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");


                // Signs the hash that the page element 'iWebOA' computes for the file, not the
                // file content itself.
                sbTemp.AppendLine(
                "EpCaObj.prototype.SignFile = function (FilePath) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);if(!SnCert){GetCert();}"
                + "var reslut=SnCert.PKCS1String(hashvalue);if(reslut != null){ return reslut; }else{return '';}}"
                + "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");


                // Verification hashes the file the same way and Base64-encodes the hash, as
                // VerifyData does with plain text.
                sbTemp.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);"
                + "var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.Quiet='0';ccx.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();"
                + "var data=Base64X.EncodeString(hashvalue);var cert=ccx.CreateCertificateBase64(SingCerInfo);cert.Quiet='0';cert.DEBUG='1';var res=cert.PKCS1Verify(SignInfo,data);"
                + "return res==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");


                // Base64-encodes before sealing, matching the server's GetEncryptSK, so
                // GetDecryptSK and Decrypt can reverse it.
                sbTemp.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(!EnCert){GetEnCert();}var Base64X=$$('MainX').CreateBase64XInstance();"
                + "var data=Base64X.EncodeString(OrgData);return EnCert.EnvSeal(data);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");


                // Calls GetEnCert on every use rather than only when EnCert is empty, so each
                // decryption reloads the certificate from the key.
                sbTemp.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetEnCert();EnCert.Quiet='0';EnCert.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();"
                + "var result=EnCert.EnvOpen(JiaMiData);if(result!=''){return Base64X.DecodeString(result)}else{return '';}"
                + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sbTemp.AppendLine(
                "EpCaObj.prototype.Bfjg = function () {try{ if(!SnCert){GetCert();}return SnCert.Issuer;}catch(ex){ThrowEx('读取证书DN项出现异常，请检查锁是否插好!');}}");


                // Passes the number 16 and a provider name to iWebOA's CheckUserPin and returns
                // its result unchanged.
                sbTemp.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}");
            }
            else
            {
                // Same functions as above, but each getter also writes its result into a "[PID]"
                // field.
                sbTemp.AppendLine("var EnCert ;"
                + "var SnCert;");
                sbTemp.AppendLine("function GetCert() { var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.CF_KeyUsage = '33';"
                + "ccx.CF_Issuer_Contains='湖南';"
                + "var count=ccx.Load();ccx.Quiet='0';ccx.DEBUG='1';"
                + "if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} "
                + "else if(count>1){ThrowEx('您插入了多把锁！');}"
                + "var certID=ccx.GetAt(0).ThumbprintSHA1;"
                + "ccx.Load();SnCert= ccx.Find(certID);}");
                sbTemp.AppendLine("function GetEnCert() {var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.CF_KeyUsage = '31';"
                + "ccx.CF_Issuer_Contains='湖南';"
                + "var count=ccx.Load();"
                + "ccx.Quiet='0';"
                + "ccx.DEBUG='1';if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} "
                + "else if(count>1){ThrowEx('您插入了多把锁！');}"
                + "var certID=ccx.GetAt(0).ThumbprintSHA1;"
                + "ccx.Load();"
                + "EnCert= ccx.Find(certID);}");
                sbTemp.AppendLine("EpCaObj.prototype.InitClientCert = function () {SnCert = null; EnCert = null;return true;}");
                
                // Fills the [PID]SN field before returning the serial number.
                sbTemp.AppendLine(
                "EpCaObj.prototype.ClientSignCertSN = function () {try{if(!SnCert){GetCert();} var rtn = SnCert.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbTemp.AppendLine(
                "EpCaObj.prototype.ClientSignCertCN = function () {try{if(!SnCert){GetCert();} var sub= SnCert.Subject;var temp = sub.substring(sub.indexOf('G=') + 2, sub.indexOf(', CN='));var rtn = temp; $$('[PID]CN').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbTemp.AppendLine(
                "EpCaObj.prototype.SignCert = function () {try{if(!SnCert){GetCert();} var rtn = SnCert.Content; $$('[PID]PublicKey').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}"); 
                sbTemp.AppendLine(
                "EpCaObj.prototype.EncCert = function(){try{if(!EnCert){GetEnCert();} var rtn = EnCert.Content; $$('[PID]EPublicKey').value=rtn;return rtn;}"
                + "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sbTemp.AppendLine(
                "EpCaObj.prototype.DeviceNum = function () {try{if(!SnCert){GetCert();}var devInfo = SnCert.ContainerName.split('\uF8F5');var rtn = devInfo[1]; $$('[PID]DeviceNum').value=rtn;return rtn;}"
                + "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}"); 
                sbTemp.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { var rtn = '';$$('[PID]CK').value=rtn;return rtn;}");
                sbTemp.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = '';$$('[PID]QZ').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}"); 
                sbTemp.AppendLine(
                "EpCaObj.prototype.CertYouXiaoQi = function () {try{if(!SnCert){GetCert();} var rtn = SnCert.NotAfterSystemTime.replace('/','-').replace('/','-');$$('[PID]YXQ').value=rtn; return rtn;}"
                + "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Writes the original text into [PID]OrgData before signing, then puts the
                // signature, or an empty string when it is null, into [PID]DS.
                sbTemp.AppendLine(
                "EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; if(!SnCert){GetCert();} var reslut=SnCert.PKCS1String(OrgData);var rtn = reslut; if(rtn != null){ "
                + "$$('[PID]DS').value=rtn; return rtn; }else{ $$('[PID]DS').value=''; return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sbTemp.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.Quiet='0';ccx.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();"
                + "var data=Base64X.EncodeString(OrgData);var cert=ccx.CreateCertificateBase64(SingCerInfo);cert.Quiet='0';cert.DEBUG='1';var res=cert.PKCS1Verify(SinInfo,data);"
                + "return res==0;}"
                + "catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbTemp.AppendLine(
                "EpCaObj.prototype.SignFile = function (FilePath) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);if(!SnCert){GetCert();}"
                + "var reslut=SnCert.PKCS1String(hashvalue);if(reslut != null){ return reslut; }else{return '';}}"
                + "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sbTemp.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);"
                + "var ccx=$$('MainX').CreateCertificateCollectionXInstance();"
                + "ccx.Quiet='0';ccx.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();var data=Base64X.EncodeString(hashvalue);"
                + "var cert=ccx.CreateCertificateBase64(SingCerInfo);cert.Quiet='0';cert.DEBUG='1';var res=cert.PKCS1Verify(SignInfo,data);"
                + "return res==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbTemp.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(!EnCert){GetEnCert();}var Base64X=$$('MainX').CreateBase64XInstance();"
                + "var data=Base64X.EncodeString(OrgData);return EnCert.EnvSeal(data);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
                // As in the other variant, the certificate is reloaded on every call and an empty
                // envelope result yields an empty string.
                sbTemp.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetEnCert();EnCert.Quiet='0';EnCert.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();"
                + "var result=EnCert.EnvOpen(JiaMiData);if(result!=''){return Base64X.DecodeString(result)}else{return '';}"
                + "}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sbTemp.AppendLine(
                "EpCaObj.prototype.Bfjg = function () {try{ if(!SnCert){GetCert();}return SnCert.Issuer;}catch(ex){ThrowEx('读取证书DN项出现异常，请检查锁是否插好!');}}");
                sbTemp.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}");

            }
            return sbTemp;
        }

        /// <summary>
        /// 返回需要在客户端页面中添加的object控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbTemp = new StringBuilder();
            // The zero-sized object's id 'MainX' is the name the emitted script looks up with
            // $$('MainX'), and its CLSID matches the one CAInit instantiates.
            sbTemp.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' height='0' width='0' id='MainX'></object>");
            return sbTemp;
        }

        /// <summary>
        /// 获取客户端页面需要的JS库名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion
        #region"接口定义"
       
        /// <summary>
        /// 证书种类
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // 2 表示湖南CA证书
            return "2";
        }
        #endregion "接口定义"
        #endregion
        #endregion


    }
}
