/*
 * Adapts a COM client SDK to the CommonCA interface: CAInit creates the SDK object by CLSID, and
 * the signing, verifying and envelope methods call its SOF_ members through late-bound reflection.
 * Certificate getters first refresh the shared usercert array by choosing the SIGN or ENCRYPT
 * policy and splitting the SDK's user list on "||", then read positions 0, 1 or 3 from it. CAInit
 * must run before any SDK call, and CAClose clears the object again. EpClientObj and EpClientJS
 * emit page markup and browser script that make the same SDK calls on the client side.
 */
using System;
using System.Text;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Configuration;

namespace NorvoBex.ZALROVEL
{
    class ZALROVELImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so a caller receives this array itself rather than a copy.
        /// </summary>
        private string[] ProgIDS = { "PlugIn.PDF", "CSVS_C_SDK.1" };
        /// <summary>
        /// Created by CAInit and cleared by CAClose; every SDK call below starts with
        /// ClientSDK.GetType(), so calling them while this is null throws NullReferenceException.
        /// </summary>
        System.Object ClientSDK = null;
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID reads the registered COM class, and CreateInstance starts it;
                // if either throws, the catch reports failure as 0 instead of 1.
                Type tyClientSDK = Type.GetTypeFromCLSID(new System.Guid("8DD0214E-C884-4847-90E7-2F49DB3F0A2B"));
                ClientSDK = Activator.CreateInstance(tyClientSDK);
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public override void CAClose()
        {
            // Dropping the reference leaves the COM object for the runtime to release; later calls
            // need CAInit again.
            ClientSDK = null;
        }

        #region 个性化函数：获取用户数据（证书列表）
        /// <summary>
        /// Raw "||"-separated text from SOF_GetUserList, overwritten on each GetUserData call.
        /// </summary>
        string userData;
        /// <summary>
        /// Split form of userData, shared by every getter and rebuilt by each InitSCert or
        /// InitECert; it holds the last policy requested, or null after a failed read.
        /// </summary>
        string[] usercert;
        /// <summary>
        /// Applies the certificate policy given by mark, then reads the user list for that policy,
        /// so the contents of usercert depend on which Init method ran last.
        /// </summary>
        public void GetUserData(string mark)
        {
            try
            {
                userData = "";

                // The policy has to be set before SOF_GetUserList, because the list that follows
                // is read under it.
                ClientSDK.GetType().InvokeMember(
                    "SOF_SetCertAppPolicy",
                    BindingFlags.InvokeMethod,
                    null,
                    ClientSDK,
                    new object[] { mark }
                );

                userData = ClientSDK.GetType().InvokeMember(
                    "SOF_GetUserList",
                    BindingFlags.InvokeMethod,
                    null,
                    ClientSDK,
                    null
                ).ToString();
                // StringSplitOptions.None keeps empty fields, so positions stay fixed: "a||b||||d"
                // gives ["a","b","","d"] and index 3 is still "d".
                usercert = userData.Split(new string[] { "||" }, StringSplitOptions.None);
            }
            catch (Exception ex)
            {
                // On any failure the array is cleared before rethrowing, so code that reads
                // usercert afterwards sees null rather than entries from an earlier policy.
                usercert = null;
                throw;
            }
        }

        public void InitSCert()
        {
            // Exceptions from GetUserData propagate to the caller here.
            GetUserData("SIGN");
        }
        public void InitECert()
        {
            try
            {
                // Any exception is swallowed, so when the read fails callers continue with
                // usercert set to null and get a NullReferenceException at the index they read.
                GetUserData("ENCRYPT");
            }
            catch (Exception ex)
            {
            }
        }

        #endregion 个性化函数：获取用户数据（证书列表）

        /// <summary>
        /// Returns 1 for every input; the certificate arguments aren't read.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Position 0 of the SIGN list is returned as the serial number; any failure, including too
        /// few fields, yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                InitSCert();
                return usercert[0];
            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// Reads position 1 of the ENCRYPT list, which holds a distinguished-name string, and
        /// returns the text between the last "CN=" and the last ", OU=".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitECert();
                string unitname = usercert[1];
                // Example: for "O=X, CN=Acme, OU=Dept", LastIndexOf("CN=") is 5, so start is 8,
                // and ", OU=" sits at 12, so Substring(8, 4) gives "Acme". If ", OU=" is missing
                // or comes before CN=, the length is negative, Substring throws and the catch
                // returns "".
                int start = unitname.LastIndexOf("CN=") + 3;
                return unitname.Substring(start, unitname.LastIndexOf(", OU=") - start);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Asks the SDK for info code 16 of the first SIGN entry, the same code the generated
        /// script stores as EndDate; exceptions aren't caught here.
        /// </summary>
        public override string GetCertValidDate()
        {
            InitSCert();
            return ClientSDK.GetType().InvokeMember(
                "SOF_GetCertInfo",
                BindingFlags.InvokeMethod,
                null,
                ClientSDK,
                new object[] { usercert[0], 16 }
            ).ToString();
        }

        /// <summary>
        /// The result doesn't depend on WhichDN: every call requests info code 5 for the first SIGN
        /// entry, the code the script stores as userDN.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            InitSCert();
            return ClientSDK.GetType().InvokeMember(
                "SOF_GetCertInfo",
                BindingFlags.InvokeMethod,
                null,
                ClientSDK,
                new object[] { usercert[0], 5  }
            ).ToString();
        }
        /// <summary>
        /// Position 3 of the SIGN list carries the certificate text; failures propagate to the
        /// caller.
        /// </summary>
        public override string GetCertConext()
        {
            InitSCert();
            return usercert[3];
        }

        // 数据签名
        public override string SignData(string strData, short nDigest)
        {
            // Mode 0 is set on the shared SDK object right before signing so that SOF_SignDataByP7
            // runs in that mode; nDigest isn't passed on, and the empty first argument goes to the
            // SDK unchanged.
            ClientSDK.GetType().InvokeMember(
                "SOF_SetP7SignMode",
                BindingFlags.InvokeMethod,
                null,
                ClientSDK,
                new object[] { 0 }
            );

            return ClientSDK.GetType().InvokeMember(
                "SOF_SignDataByP7",
                BindingFlags.InvokeMethod,
                null,
                ClientSDK,
                new object[] { "", strData }
            ).ToString();
        }

        /// <summary>
        /// Only StrDs and strOrgData reach the SDK; the certificate, address, port and
        /// server-verify arguments aren't used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string ret = ClientSDK.GetType().InvokeMember(
                    "SOF_VerifySignedDataByP7",
                    BindingFlags.InvokeMethod,
                    null,
                    ClientSDK,
                    new object[] { StrDs, strOrgData }
                ).ToString();
                // The SDK reports success as "0", and this method maps it to the interface's "1";
                // any other reply, or an exception, becomes "0".
                if (ret == "0")
                    return "1";
                return "0";
                
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        /// <summary>
        /// Locates the interop assembly beside the application and returns its SDK class type,
        /// throwing a descriptive exception when the file or the type can't be found.
        /// </summary>
        private Type GetDynCAType()
        {
            string dll = "";
            // Inside a web request the site's bin folder is used; otherwise the executable's
            // startup folder is.
            if (HttpContext.Current != null)
                dll = HttpContext.Current.Server.MapPath("~\\bin");
            else
                dll = Application.StartupPath;
             Assembly assembly;
            try
            {
                // LoadFile needs an absolute path, which MapPath and StartupPath both give; any
                // load failure is replaced with the message telling where to get the DLL.
                assembly = Assembly.LoadFile(dll + "\\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw (new Exception("CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请从DllImport获取。"));
            }

            // GetType returns null instead of throwing when the name isn't in the assembly, hence
            // the explicit check.
            Type SVS_S_SDK_COMLib = assembly.GetType("SVS_S_SDK_COMLib.CSVS_S_SDKClass");
            if (SVS_S_SDK_COMLib == null)
            {
                throw (new Exception("CA模块丢失，请检查。"));
            }
            return SVS_S_SDK_COMLib;
        }

        /// <summary>
        /// Returns "0" for every input.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }


        /// <summary>
        /// Reads position 3 of the ENCRYPT list; because InitECert swallows failures, a failed read
        /// shows up here as a NullReferenceException.
        /// </summary>
        public override string GetCertEncrypt()
        {
            InitECert();
            return usercert[3];
        }

        //加密对称密钥
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strRet = "";

            // A certificate file at strCertPath is preferred; only when none exists does the
            // method use the encryption certificate from the device list.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tHBDYCA使用软证书加密");
                // Removing the PEM header and footer leaves the Base64 body, line breaks included,
                // which is passed to the SDK as the recipient certificate.
                string cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                // 软证书加密
                strRet = ClientSDK.GetType().InvokeMember(
                    "SOF_EnvelopeEncrypt",
                    BindingFlags.InvokeMethod,
                    null,
                    ClientSDK,
                    new object[] { cert, strData }
                ).ToString();
            }
            else
            {
                ShowLog("\tHBDYCA使用CA锁加密");
                // Refreshes usercert under the ENCRYPT policy so that position 3 is the encryption
                // certificate rather than the signing one.
                InitECert();
                string encCert = usercert[3];


                // CA锁加密
                strRet = ClientSDK.GetType().InvokeMember(
                    "SOF_EnvelopeEncrypt",
                    BindingFlags.InvokeMethod,
                    null,
                    ClientSDK,
                    new object[] { encCert, strData }
                ).ToString();
            }

            return strRet;
        }

        //解密对称密钥
        public override string GetDecryptSK(string strData)
        {
            // SOF_EnvelopeDecrypt receives only strData; reading the ENCRYPT list first still
            // means a failed read surfaces as an exception at usercert[3].
            InitECert();
            string encCert = usercert[3];

            return ClientSDK.GetType().InvokeMember(
                "SOF_EnvelopeDecrypt",
                BindingFlags.InvokeMethod,
                null,
                ClientSDK,
                new object[] { strData }
            ).ToString();
        }

        /// <summary>
        /// Builds browser script that adds CA methods to EpCaObj.prototype; both branches repeat
        /// the C# logic with the same "||" split and field positions, and the non-custom branch
        /// also writes each result into a form field whose id starts with the "[PID]" token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsBuilder = new StringBuilder();

            // In custom layout the functions only return values; the other branch additionally
            // fills page inputs.
            if (UseCustomLayOut)
            {
                // Init calls ConnectDevice twice: a result of 0 is reported as an initialization
                // failure and a result above 1 as more than one device plugged in.
                jsBuilder.AppendLine("function Init(){if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') == 0)ThrowEx('证书初始化失败！');if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') > 1)ThrowEx('您插入了多把锁！');}");
                jsBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                string ZALROVEL_QZVerifyURL = ConfigurationManager.AppSettings["QianZhangVerifyURL"];
                // The setting must be host:port; for "host:8080", ip becomes 'host' and port
                // '8080'. A missing setting throws NullReferenceException, and a value without a
                // colon makes ipport[1] throw IndexOutOfRangeException.
                string[] ipport = ZALROVEL_QZVerifyURL.Split(':');
                jsBuilder.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum;");

                // The script's userData is global, so like usercert in C# it holds whichever
                // policy's list was read last.
                jsBuilder.AppendLine("function GetUserData(Mark){ userData =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userData = $$('ClientSDK').SOF_GetUserList(); userData = userData.split('||') ;return userData;}");
                jsBuilder.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                jsBuilder.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");

                jsBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return userData[0]; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Same CN= to ", OU=" slicing as GetCertUnitName; JavaScript substring takes an
                // end index, not a length.
                jsBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; return unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', OU=')); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); return userData[3]; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); return userData[3];}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ InitSCert();var certID = userData[0];var strSerial = $$('ClientSDK').SOF_GetKeySN(certID);return strSerial;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); return EndDate; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


                // ip and port are pasted into the script as quoted literals, so a quote character
                // in the setting would break the generated script.
                jsBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                    "try{" +
                    "Init();" +
                    "InitSCert();" +
                    "var certSN= userData[0];" +
                    "var ip='" + ipport[0] + "';" +
                    "var port='" + ipport[1] + "';" +
                    "var result=$$('ocxTGSeal').GetPic('gtinterface','SEAL_PASSWORD_PLACEHOLDER',ip,port,certSN);" +
                    "if(result.length<20){result= '';}" +
                    "return result;}" +
                    "catch(ex){ThrowEx('读取签章信息出现异常!');}}");

                // Mirrors SignData: mode 0, then a PKCS#7 signature over the raw data.
                jsBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('ClientSDK').SOF_SetP7SignMode(0); return $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Hashes the file locally and signs the hash in mode 1; the non-custom branch
                // signs the file hash in mode 0.
                jsBuilder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);$$('ClientSDK').SOF_SetP7SignMode(1); return $$('ClientSDK').SOF_SignDataByP7(\"\", hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,hashValue); return rtn=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                jsBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                jsBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return '1'; }");
                jsBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}");
            }
            else
            {
                // Same setup as the custom branch; the functions below differ only in also writing
                // results into the "[PID]"-prefixed fields.
                jsBuilder.AppendLine("function Init(){if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') == 0)ThrowEx('证书初始化失败！');if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') > 1)ThrowEx('您插入了多把锁！');}");
                jsBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                string ZALROVEL_QZVerifyURL = ConfigurationManager.AppSettings["QianZhangVerifyURL"];
                string[] ipport = ZALROVEL_QZVerifyURL.Split(':');
                jsBuilder.AppendLine("var certID, certID2, SignCertB64, CryptCertB64, IssuerDN, userDN, EndDate ,userData , DeviceNum;");

                jsBuilder.AppendLine("function GetUserData(Mark){ userData =\"\";$$('ClientSDK').SOF_SetCertAppPolicy(Mark); userData = $$('ClientSDK').SOF_GetUserList(); userData = userData.split('||') ;return userData;}");
                jsBuilder.AppendLine("function InitSCert(){ GetUserData(\"SIGN\"); return userData;}");
                jsBuilder.AppendLine("function InitECert(){ GetUserData(\"ENCRYPT\") ; return userData;}");

                // The value is stored in the SN field before it is returned, so the form carries
                // it on submission.
                jsBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn = userData[0];$$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitECert(); var unitname = userData[1]; var rtn = unitname.substring(unitname.lastIndexOf('CN=') + 3, unitname.lastIndexOf(', OU=')); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.SignCert = function () { try{ InitSCert(); var rtn = userData[3]; $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.EncCert = function () { try{ InitECert(); var rtn = userData[3]; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ InitSCert();var certID = userData[0];var strSerial = $$('ClientSDK').SOF_GetKeySN(certID);var rtn = strSerial; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn= ''; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ InitSCert(); EndDate = $$('ClientSDK').SOF_GetCertInfo(userData[0], 16); var rtn = EndDate; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                jsBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                    "try{" +
                    "Init();" +
                    "InitSCert();" +
                    "var certSN= userData[0];" +
                    "var ip='" + ipport[0] + "';" +
                    "var port='" + ipport[1] + "';" +
                    "var result=$$('ocxTGSeal').GetPic('gtinterface','SEAL_PASSWORD_PLACEHOLDER',ip,port,certSN);" +
                    "if(result.length<20){result= '';} var rtn = result; $$('[PID]QZ').value=rtn; return rtn;}" +
                    "catch(ex){ThrowEx('读取签章信息出现异常!');}}");

                jsBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; $$('ClientSDK').SOF_SetP7SignMode(0); var rtn = $$('ClientSDK').SOF_SignDataByP7(\"\", OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,OrgData); return rtn=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Unlike the custom branch, this SignFile sets mode 0 before signing the hash.
                jsBuilder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);$$('ClientSDK').SOF_SetP7SignMode(0); return $$('ClientSDK').SOF_SignDataByP7(\"\", hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); var rtn = $$('ClientSDK').SOF_VerifySignedDataByP7(SinInfo,hashValue); return rtn=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");
                jsBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeEncrypt(EncCert, OrgData);if (rtn.length==0) alert(\"加密失败\"); else return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                jsBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ InitECert(); var EncCert = userData[3]; var rtn = $$(\"ClientSDK\").SOF_EnvelopeDecrypt(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                jsBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return '1'; }");
                jsBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { InitSCert(); userDN = $$('ClientSDK').SOF_GetCertInfo(userData[0], 5); return userDN;}");
            }
            

            return jsBuilder;
        }

        /// <summary>
        /// Emits zero-sized object tags whose ids are the names the generated script passes to $$;
        /// the ClientSDK tag uses the same CLSID that CAInit creates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objBuilder = new StringBuilder();

            objBuilder.AppendLine("<object classid='clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK' ></object>");
            objBuilder.AppendLine("<object classid='clsid:e3baed06-2188-480c-8c48-7175c00a3c4b' height='0' width='0' id='DssSDK' ></object>");

            objBuilder.AppendLine("<object classid='clsid:20F0BFAA-97F3-4795-A493-6F2588D92B21' height='0' width='0' id='tgsign' ></object>");
            objBuilder.AppendLine("<object classid='clsid:773426DD-10F4-4404-A9BF-454AE383A85C' height='0' width='0' id='ocxTGSeal' ></object>");

            return objBuilder;
        }

        /// <summary>
        /// Returns an empty builder, so this CA adds no script through this path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed type code "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// Like the stubs below, returns an empty string without contacting the SDK.
        /// </summary>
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
