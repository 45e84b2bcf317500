/*
 * Adapts certificate operations to a COM client SDK that is created by CLSID and always called by
 * late-bound reflection. CAInit stores the SDK object in ClientSDK. GetUserData sets a SIGN or
 * ENCRYPT policy on it, fetches the user list and keeps the first entry's fields in usercert,
 * which the certificate getters, signing and envelope encryption then read. Server-side
 * verification takes another route: it loads an interop assembly from the application folder and
 * calls it through MethodInfo. EpClientJS and EpClientObj emit browser script and object tags that
 * repeat the same SDK calls on the client page.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Xml.XPath;
using System.IO;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Configuration;
using NorvoBex;
using Microsoft.Win32;
namespace NorvoBex.HBXNCA
{
    /// <summary>
    /// ClientSDK and usercert are instance fields, so every call on one instance shares the SDK
    /// object and the fields of the certificate entry loaded last.
    /// </summary>
    class HBXNCAImp : CommonCA
    {
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        string[] ProgIDS = {"HWPOSTIL.HWPostilCtrl.1", "CSVS_C_SDK.1" };
        /// <summary>
        /// Null until CAInit succeeds, and null again after CAClose. While it is null, calls to
        /// ClientSDK.GetType() throw NullReferenceException; GetCertUnitName and DataVerify catch
        /// that and return "" and "0".
        /// </summary>
        object ClientSDK = null;
        public override int  CAInit(int CAType)
        {
 	        try
            {
                // Uses the same CLSID that EpClientObj writes for the ClientSDK object tag. If the
                // class cannot be created, the exception is caught and CAInit returns 0 instead of
                // 1.
                Type sdkType = Type.GetTypeFromCLSID(new Guid("8DD0214E-C884-4847-90E7-2F49DB3F0A2B"));
                ClientSDK = Activator.CreateInstance(sdkType);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public override void  CAClose()
        {
 	         // Only drops the reference and calls nothing on the SDK, so CAInit must run again
 	         // before any other method here.
 	         ClientSDK = null;
        }
        private string userData ;
        /// <summary>
        /// Holds the fields of the first user entry from the last GetUserData call. Index 0 is
        /// passed back to SOF_GetCertInfo, index 1 is parsed for the CN, and index 3 is returned as
        /// certificate content. It stays null until GetUserData has run.
        /// </summary>
        private string[] usercert;
        public  void GetUserData(string mark)
        {
            userData = "";
            string strUserList = "";
            // The policy is set before the list call, so SOF_GetUserList runs under the SIGN or
            // ENCRYPT mark that was passed in.
            ClientSDK.GetType().InvokeMember("SOF_SetCertAppPolicy",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            ClientSDK,
                                            new object[] { mark });
            strUserList = ClientSDK.GetType().InvokeMember("SOF_GetUserList",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        ClientSDK,
                                                        null).ToString();

            // Entries are separated by "&&&" and fields by "||". Only the first entry is kept. For
            // example, "S1||DN1||x||CERT1&&&S2||..." gives usercert = ["S1","DN1","x","CERT1"].
            string[] strArr = strUserList.Split(new string[] { "&&&" }, StringSplitOptions.None);
            // If the list is empty, strArr[0] is "" and usercert becomes [""], so reading index 1
            // or 3 throws IndexOutOfRangeException.
            usercert = strArr[0].Split(new string[] { "||" }, StringSplitOptions.None);
        }

        public  void InitSCert()
        {
            GetUserData("SIGN");
        }

        public  void InitECert()
        {
            GetUserData("ENCRYPT");
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public override string GetCertSN()
        {
            // Reloads under SIGN before reading, so the serial comes from the signing entry even
            // if an ENCRYPT load ran last.
            InitSCert();
            return usercert[0];
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Loads the ENCRYPT entry; a missing field, a null ClientSDK or a bad substring
                // all fall into the catch and give "".
                InitECert();
                string unitname = usercert[1];
                // Worked example: for "O=Org, CN=Acme, L=Town", "CN=" is at 7, so start is 10 and
                // ", L=" is at 14. The length is 14 - 10 = 4, which gives "Acme". If "CN=" is
                // absent, LastIndexOf returns -1 and start becomes 2.
                int start = unitname.LastIndexOf("CN=") + 3;
                // If ", L=" is absent, the length is negative and Substring throws
                // ArgumentOutOfRangeException, which the catch turns into "".
                return unitname.Substring(start, unitname.LastIndexOf(", L=") - start);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {

           // Does not reload usercert. It reads index 0 from whichever policy was loaded last, so
           // a loader such as GetCertSN must have run first, or usercert is null and this throws.
           // The selector 16 is passed to the SDK unchanged.
           return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        ClientSDK,
                                                        new object[] {usercert[0],16}).ToString();

        }

        public override string GetCertDN(string WhichDN)
        {
            // Like GetCertValidDate, this reads the entry already in usercert without reloading
            // and passes selector 5 to SOF_GetCertInfo.
            return ClientSDK.GetType().InvokeMember("SOF_GetCertInfo",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       ClientSDK,
                                                       new object[] {usercert[0],5}).ToString();
        }

        public override string GetCertConext()
        {
            InitSCert();
            // Index 3 of the SIGN entry is the value EpClientJS's SignCert also returns on the
            // client.
            return usercert[3];
        }

        public override string SignData(string strData, short nDigest)
        {
            // Sets mode 0 on the shared SDK object immediately before signing, so this signature
            // does not inherit a mode set earlier on ClientSDK.
            ClientSDK.GetType().InvokeMember("SOF_SetP7SignMode",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        ClientSDK,
                                                        new object[] {0});
            // The first argument is passed as an empty string and strData goes second. The SDK
            // result is returned as its string form.
            return ClientSDK.GetType().InvokeMember("SOF_SignDataByP7",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        ClientSDK,
                                                        new object[] {"",strData}).ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The signature goes first and the original data second, matching the argument
                // order the generated VerifyData script uses.
                string result = ClientSDK.GetType().InvokeMember("SOF_VerifySignedDataByP7",
                                                    BindingFlags.InvokeMethod,
                                                    null,
                                                    ClientSDK,
                                                    new object[] { StrDs, strOrgData}).ToString();
                // The SDK reports success as "0", and this method flips it to "1" for success. Any
                // other SDK value, or any exception, gives "0".
                if(result=="0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        private Type GetDynCAType()
        {
            string dllPath = "";
            // Under ASP.NET the interop DLL is looked for in the site's bin folder; without an
            // HTTP context, such as in a desktop host, it is looked for in the executable's
            // startup folder.
            if (HttpContext.Current != null)
            {
                dllPath = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                dllPath = System.Windows.Forms.Application.StartupPath;
            }
            Assembly assembly;
            try
            {
                // Any load failure is replaced by a new Exception naming the DLL, and the original
                // exception is not kept as InnerException.
                assembly = Assembly.LoadFile(dllPath + "\\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请从DllImport获取。");
            }

            // GetType returns null when the name does not match, and that case is turned into an
            // exception so callers never get a null Type.
            Type ObjType = assembly.GetType(" SVS_S_SDK_COMLib.CSVS_S_SDKClass");
            if (ObjType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return ObjType;
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type ObjType = GetDynCAType();
                Object ComObj = Activator.CreateInstance(ObjType);

                MethodInfo aMethodInfo=null;
                aMethodInfo = ObjType.GetMethod("SOF_SetServerInfo");
                if (aMethodInfo == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                // The setting is expected as "host:port". For example, "dss.host:8080" splits into
                // ["dss.host","8080"], which becomes the arguments host, 8080, the fixed path and
                // 30. A missing setting or a value without a colon throws an exception that
                // neither catch below handles, so it reaches the caller unchanged.
                string DSSServer =System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                string[] strTemp = DSSServer.Split(':');
                Object[] args = { strTemp[0], Convert.ToInt32(strTemp[1]), "/hbcaDSS/hbusiness", 30 };
                Object result = aMethodInfo.Invoke(ComObj, args);
                // SHA1 is selected only when SOF_SetServerInfo returns 0. Otherwise verification
                // goes ahead without setting a hash method.
                if (Convert.ToInt32(result) == 0)
                {
                    aMethodInfo = ObjType.GetMethod("SOF_SetHashMethod");
                    if (aMethodInfo == null)
                    {
                        throw new Exception("CA模块函数丢失，请检查。");
                    }
                    Object[] args1 = { "SHA1" };
                    aMethodInfo.Invoke(ComObj, args1);
                }
                // The verify call receives only Ds; OrgDate and Cer are not passed to it.
                aMethodInfo = ObjType.GetMethod("SOF_VerifySignedDataPkcs7");

                Object[] args2 = { Ds };
                if (aMethodInfo == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                Object res = aMethodInfo.Invoke(ComObj, args2);
                // A bool result of true returns "0", and a bool result of false returns "1". Any
                // other result returns "0" when it converts to 0 and "1" otherwise.
                if (res is bool ? (bool)res : Convert.ToInt32(res) == 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // MethodInfo.Invoke wraps exceptions thrown inside the SDK in
                // TargetInvocationException. The message from the wrapped exception is appended to
                // a fixed driver-not-installed message.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COMException from Activator.CreateInstance or the calls is reported the same
                // way. It falls back to its own message when it has no inner exception.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
            }
        }

        public override string GetCertEncrypt()
        {
            // Index 3 of the ENCRYPT entry is returned, so this differs from GetCertConext only in
            // the policy loaded.
            InitECert();
            return usercert[3];
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result = "";
            // An existing file at strCertPath takes precedence, and the certificate on the
            // hardware key is used only when no such file exists.
            if (System.IO.File.Exists(strCertPath))
            {
                base.ShowLog("\tHBXNCA使用软证书加密");
                // Only the PEM header and footer lines are removed. The base64 body, including any
                // line breaks, is passed to SOF_EnvelopeEncrypt as the recipient certificate.
                string certp7 = System.IO.File.ReadAllText(strCertPath)
                    .Replace("-----BEGIN CERTIFICATE-----", "")
                    .Replace("-----END CERTIFICATE-----", "");
                result = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt",
                                                      BindingFlags.InvokeMethod,
                                                      null,
                                                      ClientSDK,
                                                      new object[] { certp7, strData }).ToString();
            }
            else
            {
                base.ShowLog("\tHBXNCA使用CA锁加密");
                // Loads the ENCRYPT entry so that usercert[3] holds the encryption certificate
                // from the key before encrypting.
                InitECert();
                string strCert = usercert[3];
                result = ClientSDK.GetType().InvokeMember("SOF_EnvelopeEncrypt",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        ClientSDK,
                                                        new object[] { strCert, strData }).ToString();
            }
            return result;
        }

        public override string GetDecryptSK(string strData)
        {
            // InitECert runs first, which sets the ENCRYPT policy on ClientSDK before the decrypt
            // call; only strData is passed to SOF_EnvelopeDecrypt.
            InitECert();
            string strCert = usercert[3];
            return ClientSDK.GetType().InvokeMember("SOF_EnvelopeDecrypt",
                                                    BindingFlags.InvokeMethod,
                                                    null,
                                                    ClientSDK,
                                                    new object[] { strData }).ToString();
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Both branches define the same functions. The non-custom branch also writes each
            // value into page elements whose ids begin with the literal token [PID], such as
            // [PID]SN and [PID]DS.
            if (base.UseCustomLayOut)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                sb.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum ,userCer;");
                // Parses the client-side user list the same way GetUserData does, splitting on
                // "&&&" and then "||", and leaves the fields in the global userData.
                sb.AppendLine("function GetUserData(Mark){ userData =\"\";userCer =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&'); userData = userCer[0].split('||') ;return userData;}");
                sb.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                sb.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return userData[0]; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Applies the same CN extraction as GetCertUnitName, but a failure raises ThrowEx
                // instead of returning "".
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); return userData[3]; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); return userData[3];}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); return EndDate; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('ClientSDK').SOF_SetP7SignMode(0); return $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns a boolean, rtn == '0', where DataVerify on the server returns "1" or
                // "0".
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // File signing hashes the file through the iWebOA element and signs the hash with
                // mode 1, while SignData signs raw data with mode 0.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);$$('ClientSDK').SOF_SetP7SignMode(1); return $$('ClientSDK').SOF_SignDataByP7(\"\", hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,hashValue); return rtn=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return '1'; }");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}"); 
            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                sb.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum,userCer;");

                sb.AppendLine("function GetUserData(Mark){ userData =\"\";userCer =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userCer = $$('ClientSDK').SOF_GetUserList(); userCer = userCer.split('&&&');userData = userCer[0].split('||') ;return userData;}");
                sb.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                sb.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");

                // Fills [PID]SN as a side effect so the serial reaches the page form as well as
                // the caller.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = userData[0]; $$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; var rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', L=')); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); var rtn = userData[3]; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); var rtn = userData[3];$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); var rtn = EndDate; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');;$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                // Stores the original data in [PID]OrgData before signing and the signature in
                // [PID]DS after, so both go back with the page.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;$$('ClientSDK').SOF_SetP7SignMode(0); var rtn = $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0'; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);$$('ClientSDK').SOF_SetP7SignMode(1); return $$('ClientSDK').SOF_SignDataByP7(\"\", hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,hashValue); return rtn=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return '1'; }");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}");
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();


            // Hidden zero-size objects whose ids ClientSDK, DssSDK and DJAx are the names the
            // script from EpClientJS looks up with $$. ClientSDK uses the same CLSID that CAInit
            // creates on the server.
            sb.AppendLine("<object classid='clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK' ></object>");
            sb.AppendLine("<object classid='clsid:e3baed06-2188-480c-8c48-7175c00a3c4b' height='0' width='0' id='DssSDK' ></object>");
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Returns an empty builder, so no extra script is added for this provider.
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
        #region 统一接口新增加的
        /// <summary>
        /// 获取服务器证书,不同证书系统差异极大,一般不会用到,仅公共自建系统需要用到
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // Each of the four members in this region returns an empty string regardless of its
            // arguments.
            return "";
        }
        /// <summary>
        /// 验证签名,不同证书系统差异极大,一般不会用到,公共自建系统需要用到
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate,string Cer,string Ds)
        {
            return "";
        }
        /// <summary>
        /// 服务器签名,不同证书系统差异极大,一般不会用到,公共自建系统需要用到
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }
        /// <summary>
        /// 获取随机数,不同证书系统差异极大,一般不会用到,公共自建系统需要用到
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            return "";
        }
        #endregion
    }
}
