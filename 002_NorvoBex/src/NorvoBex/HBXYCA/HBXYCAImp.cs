/*
 * Wraps a certificate client component for signing, verification, envelope encryption and reading
 * certificate details from a user's key, and emits the matching browser markup and script. CAInit
 * creates the component by CLSID into ClientSDK, and most other server-side methods call it
 * through late-bound InvokeMember, so CAInit must succeed before them and CAClose makes them fail
 * afterwards. Certificate getters first call InitSCert or InitECert, which refresh the shared
 * userData and usercert fields from the component's user list and then read an index from
 * usercert. DataVerifyOnServer instead loads a separate interop assembly from disk and calls a
 * server verification class by reflection. EpClientObj and EpClientJS produce object tags and
 * script that repeat the same calls in the browser against an element with id ClientSDK.
 */
using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Web;
using System.IO;
using System.Configuration;

namespace NorvoBex.HBXYCA
{
    internal class HBXYCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so a caller that writes into the returned array changes
        /// this field for every later call on this instance.
        /// </summary>
        string[] ProgIDS = { "HWPOSTIL.HWPostilCtrl.1", "CSVS_C_SDK.1" };
        /// <summary>
        /// Holds the component created in CAInit and is reset by CAClose; while it is null, any
        /// method that calls ClientSDK.GetType() throws NullReferenceException.
        /// </summary>
        private object ClientSDK = null;
        /// <summary>
        /// CA接口调用初始化
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field reference, not a copy.
            return ProgIDS;
        }

        /// <summary>
        /// CA对象调用初始化
        /// </summary>
        /// <returns>成功</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID is emitted in EpClientObj for the element with id ClientSDK, so
                // the server and the browser script call the same component.
                Type cType = Type.GetTypeFromCLSID(new Guid("8DD0214E-C884-4847-90E7-2F49DB3F0A2B"));

                // If the class is not registered, Type.GetTypeFromCLSID still returns a type, and
                // the failure appears here as an exception that the catch turns into 0.
                ClientSDK = Activator.CreateInstance(cType);           

                // 1 means success and 0 means failure; the caller must check this, because later
                // methods do not re-create ClientSDK.
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }

        }
        /// <summary>
        /// CA接口调用退出
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference leaves disposal of the component to the runtime; usercert
            // keeps its last values.
            ClientSDK = null;
        }
        /// <summary>
        /// Raw user list text from the last GetUserData call; it is shared by every certificate
        /// getter and overwritten on each refresh.
        /// </summary>
        string userData = "";
        /// <summary>
        /// Fields of the first entry in the user list. Indices read in this class: 0 is passed as
        /// the certificate key to SOF_GetCertInfo, 1 is parsed for the CN, and 3 is returned or
        /// used as the certificate text.
        /// </summary>
        string[] usercert;
        /// <summary>
        /// Selects which certificates the component lists (SIGN or ENCRYPT), reads the list and
        /// keeps only the first entry. Example: a list "A||B||C||D&amp;&amp;&amp;E||F" gives
        /// usercert = ["A","B","C","D"]. The second entry, E and F, is discarded.
        /// </summary>
        public void GetUserData(string mark)
        {
            // Cleared first so that, if a later call throws, userData does not keep data from the
            // previous policy.
            userData = "";
            // The policy must be set before SOF_GetUserList, because the list depends on it;
            // swapping these two calls would read certificates for the previous policy.
            ClientSDK.GetType().InvokeMember("SOF_SetCertAppPolicy", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { mark });
            // A null result throws NullReferenceException from ToString; the exception is not
            // caught here and reaches the caller.
            userData = ClientSDK.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, ClientSDK, null).ToString();
            // With an empty list, both splits yield [""], so usercert[0] is an empty string and
            // any read of usercert[1] or usercert[3] throws IndexOutOfRangeException.
            usercert = userData.Split(new string[] { "&&&" }, StringSplitOptions.None)[0].Split(new string[]{ "||" }, StringSplitOptions.None);
        }
        /// <summary>
        /// Refreshes usercert from the signing certificate list; every signing-side getter calls
        /// this first, so each getter queries the key again.
        /// </summary>
        public void InitSCert()
        {
            GetUserData("SIGN");
        }
        /// <summary>
        /// Refreshes usercert from the encryption certificate list; it is used by the CN,
        /// encryption-certificate and envelope methods.
        /// </summary>
        public void InitECert()
        {
            GetUserData("ENCRYPT");
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Always reports success and ignores all arguments, without touching ClientSDK.
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            InitSCert();
            // Index 0 of the first signing entry; an empty user list yields an empty string, not
            // an exception.
            return usercert[0];
        }

        /// <summary>
        /// 证书CN
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The encryption list is read here, while GetCertSN and GetCertDN read the signing
                // list, so the CN may come from a different certificate than the serial number.
                InitECert();
                string unitname = usercert[1];
                // If "CN=" is absent, LastIndexOf returns -1, so start becomes 2. The resulting
                // Substring usually throws, and the catch turns that into "".
                int start = unitname.LastIndexOf("CN=") + 3;
                
                // IndexOf must be greater than 0, so an "O=" at the very start counts as absent.
                // Example: "CN=Acme, O=Org, L=City" gives start 3, and ", O=" is at 7, so the
                // result is Substring(3, 4) = "Acme". Without an O part, the text up to ", L=" is
                // taken instead.
                if (unitname.ToUpper().IndexOf("O=") > 0)
                    return unitname.Substring(start, unitname.LastIndexOf(", O=") - start);
                else
                    return unitname.Substring(start, unitname.LastIndexOf(", L=") - start);
            }
            catch (Exception)
            {
                // Any parsing or component failure, including a missing usercert[1] or a negative
                // Substring length, ends up as an empty string rather than an exception.
                return "";
            }
        }
        /// <summary>
        /// 证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Only usercert[0] is needed, as the key for SOF_GetCertInfo; the numeric selector 16
            // is the same one the emitted CertYouXiaoQi script uses.
            InitSCert();
            return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { usercert[0],16 }).ToString();
        }
        /// <summary>
        /// 证书DN
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            InitSCert();
            // Uses selector 5, the same as the emitted Bfjg script; the WhichDN argument is not
            // passed to the component, so the result does not depend on it.
            return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { usercert[0], 5 }).ToString();
        }

        /// <summary>
        /// 获得用于验证的本地证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            InitSCert();
            // Index 3 of the signing entry, the same field that GetCertEncrypt reads from the
            // encryption entry.
            return usercert[3];
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Mode 0 is set before each signature because the emitted SignFile script switches the
            // same kind of component to mode 1; the signing call itself does not refresh usercert.
            ClientSDK.GetType().InvokeMember("SOF_SetP7SignMode", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { 0 });
            // The first argument is an empty string and nDigest is not forwarded, so the digest is
            // whatever the component uses by default.
            return ClientSDK.GetType().InvokeMember("SOF_SignDataByP7", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { "",strData }).ToString();
        }

        /// <summary>
        /// 验证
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
            try
            {
                // Only the signature and the original data are passed; the certificate and server
                // parameters do not affect the result.
                string result = ClientSDK.GetType().InvokeMember("SOF_VerifySignedDataByP7", BindingFlags.InvokeMethod, null, ClientSDK, new object[] { StrDs, strOrgData }).ToString();
                // The component returns "0" on success, and this method inverts that to the
                // caller's convention: "1" for valid, "0" for invalid or on any exception.
                if (result == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// Resolves the server-side verification class from an interop assembly on disk, in the web
        /// application's bin folder or in the desktop application's startup folder.
        /// </summary>
        private Type GetDynCAType()
        {
            string dllPath = "";
            // HttpContext.Current is only non-null during a web request; otherwise, for example in
            // a WinForms host or a background thread, the executable's folder is used.
            if (HttpContext.Current != null)
                dllPath = HttpContext.Current.Server.MapPath("~\\bin");
            else
                dllPath = Application.StartupPath;
            Assembly des;
            try
            {
                // Assembly.LoadFile needs an absolute path. Any load failure, such as a missing
                // file or a bad image, is replaced by a single exception that names the expected
                // file.
                des = Assembly.LoadFile(dllPath + "\\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请从DllImport获取。");
            }

            // GetType returns null rather than throwing when the name does not match, so the null
            // check below is the only guard.
            Type t = des.GetType(" SVS_S_SDK_COMLib.CSVS_S_SDKClass");
            if (t == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return t;
        }
        /// <summary>
        /// 服务器端验证数字签名
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">数字签名结果值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Each call loads the type and creates a fresh instance, so no server-side state is
            // kept between verifications.
            try
            {
                Type t = GetDynCAType();
                object instance = Activator.CreateInstance(t); 
                MethodInfo mi = null;
                mi = t.GetMethod("SOF_SetServerInfo");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                // Expects "host:port" in appSettings. Example: "signhost:9000" gives host
                // "signhost" and port 9000. A missing key throws NullReferenceException, and a
                // value without a colon throws IndexOutOfRangeException; neither is caught below.
                string CAVerifyURL = ConfigurationManager.AppSettings["CAVerifyURL"];
                String[] ss = CAVerifyURL.Split(':');
                // The path and the final 30 are fixed; only the host and the port come from
                // configuration.
                object[] objectList = new object[] { ss[0], Convert.ToInt32(ss[1]), "/hbcaDSS/hbusiness", 30 };
                object obj = mi.Invoke(instance, objectList);
                // The hash method is set only when SOF_SetServerInfo returns 0. On any other
                // value, verification still runs with the component's default hash.
                if (Convert.ToInt32(obj) == 0)
                {
                    mi = t.GetMethod("SOF_SetHashMethod");
                    if (mi == null)
                    {
                        throw new Exception("CA模块函数丢失，请检查。");
                    }
                    object[] objectList2 = new object[] { "SHA1" };

                    mi.Invoke(instance, objectList2);
                }
                // Only the signature Ds is passed; OrgDate and Cer do not reach the component.
                mi = t.GetMethod("SOF_VerifySignedDataPkcs7");

                object[] objectList3 = new object[] { Ds };
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                object obj3 = mi.Invoke(instance, objectList3);
                // The conditional binds looser than ==, so this reads: a bool result is used
                // directly, and otherwise the result is compared with 0. Either way, true yields
                // "0" and false yields "1".
                if (obj3 is bool ? (bool)obj3 : Convert.ToInt32(obj3) == 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }

            }
            catch (TargetInvocationException tiex)
            {
                // Exceptions thrown directly in the try block, such as the "function missing" ones
                // or configuration errors, are not of these two types and propagate unchanged.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (tiex.InnerException != null ? tiex.InnerException.Message : tiex.Message));
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (e.InnerException != null ? e.InnerException.Message : e.Message));
            }
        }

        /// <summary>
        /// 获得加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            InitECert();
            // Index 3 of the encryption entry, as used by GetEncryptSK when no certificate file is
            // given.
            return usercert[3];
        }
        /// <summary>
        /// 信封加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encryptstr="";
            // A readable certificate file takes priority; otherwise the key's own encryption
            // certificate is the recipient.
            if (File.Exists(strCertPath))
            {
                // Only the PEM armour lines are removed; line breaks inside the Base64 body remain
                // in the string passed to the component.
                string az = File.ReadAllText(strCertPath)
                    .Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                encryptstr = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt", BindingFlags.InvokeMethod, null, ClientSDK, 
                    new object[] { az,strData }).ToString();
            }
            else
            {
                // This refreshes usercert to the encryption list as a side effect, so later reads
                // of usercert see encryption data until another Init call runs.
                InitECert();
                string az = usercert[3];
                encryptstr = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt", BindingFlags.InvokeMethod, null, ClientSDK, 
                    new object[] { az,strData }).ToString();
            }
            return encryptstr;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Refreshes usercert from the encryption list before decrypting; the decryption call
            // itself receives only the ciphertext.
            InitECert();
            string az = usercert[3];
            return ClientSDK.GetType().InvokeMember("SOF_EnvelopeDecrypt", BindingFlags.InvokeMethod, null, ClientSDK, 
                new object[] { strData }).ToString();
        }
        /// <summary>
        /// 输出JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The script expects the page to define $$, ThrowEx, EpCaObj and an element with id
            // iWebOA, none of which this class emits; EpClientObj supplies ClientSDK, DJAx and
            // certs_obj.
            StringBuilder sb = new StringBuilder();
            // Both branches emit the same helpers. In this branch the methods only return values,
            // while the other branch also writes each value into page fields whose ids begin with
            // the literal text [PID].
            if (base.UseCustomLayOut == true)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                sb.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum ,userCer;");
                // Mirrors the server-side GetUserData: it sets the policy, reads the list, keeps
                // the first entry before &&& and splits it on ||, so the indices match those used
                // in C#.
                sb.AppendLine("function GetUserData(Mark){ userData =\"\";userCer =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&'); userData = userCer[0].split('||') ;return userData;}");
                sb.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                sb.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return userData[0]; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Unlike the other branch and GetCertUnitName, this branch reads the CN from the
                // signing list and uses lastIndexOf for the O= test.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitSCert(); var unitname = userData[1]; if(unitname.toUpperCase().lastIndexOf('O=') > 0) return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', O=')); else return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); return userData[3]; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); return userData[3];}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('certs_obj').GetKeySN();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); return EndDate; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('ClientSDK').SOF_SetP7SignMode(0); return $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns a boolean (true when the component returns '0'), whereas DataVerify on
                // the server returns the strings "1" and "0".
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");


                // Signs the hash produced by iWebOA.HashFile in mode 1. Because the mode stays set
                // on the component, SignData resets it to 0 before signing.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);$$('ClientSDK').SOF_SetP7SignMode(1); return $$('ClientSDK').SOF_SignDataByP7(\"\", hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,hashValue); return rtn=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Tries the first PIN check and, only if it does not return 1, tries a second
                // check with another provider name; the result of the last check is returned.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var rtn = $$('iWebOA').CheckUserPin(31, pwd, ''); if(rtn!=1) rtn = $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');  return rtn; }");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}");
            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                sb.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum,userCer;");
                sb.AppendLine("function GetUserData(Mark){ userData =\"\";userCer =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&');userData = userCer[0].split('||') ;return userData;}");
                sb.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                sb.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = userData[0]; $$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // The value goes to the [PID]CN field. This branch reads the encryption list, as
                // GetCertUnitName does.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; var rtn =''; if(unitname.toUpperCase().lastIndexOf('O=') > 0) rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', O=')); else rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); var rtn = userData[3]; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); var rtn = userData[3];$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('certs_obj').GetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); var rtn = EndDate; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');;$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                // The original data is written to [PID]OrgData before signing, so the page holds
                // it even if signing then throws.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;$$('ClientSDK').SOF_SetP7SignMode(0); var rtn = $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");


                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);$$('ClientSDK').SOF_SetP7SignMode(1); return $$('ClientSDK').SOF_SignDataByP7(\"\", hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,hashValue); return rtn=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // PIN checking is skipped in this branch: any input is reported as correct.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}");
            }

            return sb;
        }

        /// <summary>
        /// 输出调用对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // All four objects are hidden, with zero size; the ids are the names the emitted
            // script looks up through $$.
            sb.AppendLine("<object classid='clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK' ></object>");
            sb.AppendLine("<object classid='clsid:e3baed06-2188-480c-8c48-7175c00a3c4b' height='0' width='0' id='DssSDK' ></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx' ></object>");
            sb.AppendLine("<object classid='clsid:18201FEF-1AC1-4900-8862-5EC6154BB307' height='0' width='0' id='certs_obj' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            // Returns an empty builder, so callers get no script from this method.
            return sb;
        }
        /// <summary>
        /// AXD控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型：1:ekey，2:UKEY
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed value, independent of the key actually present.
            return "2";
        }
        /// <summary>
        /// 获得服务端证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // Empty string result; together with the methods below, these overrides do no work for
            // this implementation.
            return "";
        }
        /// <summary>
        /// 进行服务端验证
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
        /// 服务端进行签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }
        /// <summary>
        /// 获取指定长度随机数
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
