/*
 * Wraps a COM component that is created from a fixed CLSID and reached only through late-bound
 * reflection calls, so that the CommonCA operations run against a hardware key: reading
 * certificate fields, PKCS#7 signing and verifying, and sealing and opening envelopes. CAInit has
 * to create the COM instance before any other method runs, and CAClose drops it; the other
 * COM-based members all work on that one shared object. Most operations first call Login(0), which
 * re-initializes the device and asks for a PIN only when the COM object's login check returns
 * nonzero. Server-side verification goes through a web service whose address comes from app
 * settings. A second group of members emits browser script and object tags that repeat the same
 * COM call sequences on the client.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Web.Configuration;
using System.Resources;
using System.Runtime.InteropServices;
namespace NorvoBex.NORTEDOR
{
    /// <summary>
    /// Implements the CommonCA members for this key type. Apart from the empty ProgIDS array, the
    /// only state is the COM reference in GDCACom, and most members below either drive that object
    /// or return fixed text.
    /// </summary>
    class NORTEDORImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later calls return.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Late-bound COM object that is null until CAInit succeeds and null again after CAClose.
        /// Every member call on it is made by name through InvokeMember, so a wrong name or
        /// argument count only shows up at run time.
        /// </summary>
        object GDCACom;
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }
        /// <summary>
        /// CAType is not used; the method returns 1 when the COM instance is created and 0
        /// otherwise.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID is emitted in the first object tag of EpClientObj, so the server
                // and the page create the same COM class.
                Type aType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(aType);
                return 1;
            }
            catch (Exception e)
            {
                // On failure the message is shown and GDCACom keeps its previous value, which is
                // null on a first call; later methods would then throw NullReferenceException when
                // they touch it.
                System.Windows.Forms.MessageBox.Show(e.Message);
                return 0;
            }



        }
        /// <summary>
        /// Only the reference is dropped; GDCA_Finalize is not called here, so a device login made
        /// through Login is not ended by this method.
        /// </summary>
        public override void CAClose()
        {
            GDCACom = null;
        }
        /// <summary>
        /// CertType, szSignCert and szEncCert are ignored. The result is Login(0) mapped to 1 or 0,
        /// and any exception from the COM calls shows its message and yields 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (Login(0))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception e)
            {
                System. Windows.Forms.MessageBox.Show(e.Message);
                return 0;
            }
        }
        /// <summary>
        /// With type 0, returns true without doing anything when GDCA_isLogin(2) yields 0. With
        /// type 1, or any nonzero check result, it runs the full sequence: finalize, detect and set
        /// the device type, initialize, check GetError, ask for the PIN, then GDCA_Login. Every
        /// false return follows a GDCA_Finalize call, either the one at the start or a second one,
        /// so the next Login starts from a finalized state. Exceptions from the COM calls are not
        /// caught here.
        /// </summary>
        public bool Login(int type)
        {
            Object ret = null;
            Object ret1 = null;
            Object ret2 = null;
            Object ret3 = null;

            ret = GDCACom.GetType().InvokeMember("GDCA_isLogin",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 });
            // Convert.ToInt32 on the returned object turns a null result into 0, so a null result
            // also takes the skip path.
            if(Convert.ToInt32(ret) != 0 || type==1)
            {
                //登录
                GDCACom.GetType().InvokeMember("GDCA_Finalize",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // Because the session is finalized just above, type detection, setting and
                // initialization always start from a closed state, even when type 1 is passed
                // while a session is open.
                Object keyType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                // A negative device type is treated as no key present. The user is told to check
                // that the key is plugged in, and false is returned without a second finalize.
                if (Convert.ToInt32(keyType) < 0)
                {
                    System.Windows.Forms.MessageBox.Show("请检查锁是否插好!");
                    return false;
                }

                // The detected type is passed back unchanged. The return values of this call and
                // of GDCA_Initialize are not checked; GetError below is the only check on
                // initialization.
                Object ret11 = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { keyType });

                ret11 = GDCACom.GetType().InvokeMember("GDCA_Initialize",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                Object errNu = GDCACom.GetType().InvokeMember("GetError",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                // A nonzero error count means initialization failed, so the session is finalized
                // again before false is returned.
                if (Convert.ToInt32(errNu) != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }

                // The PIN comes from a modal form. Whatever passText holds after OK is sent as
                // is, including an empty value if the user typed nothing; a cancel sends nothing.
                frmPassWord pass = new frmPassWord();
                if (pass.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                string pswd = pass.passText;

                // The argument 2 matches the one given to GDCA_isLogin above and to GDCA_Login in
                // the page script.
                ret2 = GDCACom.GetType().InvokeMember("GDCA_Login",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, pswd });

                // The result is compared as text, so any value whose string form is not "0" counts
                // as a wrong PIN. A null result throws NullReferenceException here instead.
                if (ret2.ToString() != "0")
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    System.Windows.Forms.MessageBox.Show("密码错误！");
                    return false;
                }
                return true;
            }
            // Reached when the login check gives 0 and type is 0: the existing session is reused
            // without a prompt.
            return true;
            
        }
        public override string GetCertSN()
        {
            // Here and in the other methods that start with Login(0), the Boolean result is not
            // used. The reads below still run after a failed or cancelled login, and whatever the
            // COM object then returns or throws decides the outcome.
            this.Login(0);
            // Reads the signing certificate stored under LAB_USERCERT_SIG. The returned object is
            // passed unconverted to both OID lookups.
            Object ret = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });

            // Neither lookup is inside a try block, so a COM failure, or a null result reaching
            // ToString below, propagates to the caller.
            Object ret2 = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { ret, 2, "1.2.86.21.1.1",0 });

            Object ret4 = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { ret, 2, "1.2.86.21.1.3", 0 });

            // The serial is the value for OID 1.2.86.21.1.3 followed by the value for
            // 1.2.86.21.1.1, the order of GDCA's GetCertSN. The client script DeviceNum joins
            // the same pair the other way round.
            String rtn = ret4.ToString() + ret2.ToString();

            return rtn;
        }
        public override string GetCertUnitName()
        {
            try
            {
                this.Login(0);
                Object ret = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });

                Object ret2 = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID",
                    System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { ret, 1, "2.5.4.10", 0 });

                return ret2.ToString();
            }
            catch (Exception e1)
            {
                // Any exception, including one from Login or from a null lookup result, becomes an
                // empty string, so callers cannot tell a missing field from a failure.
                return "";
            }
        }
        /// <summary>
        /// Takes the validity text from the encryption certificate (LAB_USERCERT_ENC), not the
        /// signing one, by calling GDCA_GetCertificateInfo with 6. The page script's CertYouXiaoQi
        /// slices the same text.
        /// </summary>
        public override string GetCertValidDate()
        {
            this.Login(0);
            Object cert2 = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
               System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
            Object ret1 = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { cert2, 6 });
            // The info string must be at least 23 characters long, or Substring throws
            // ArgumentOutOfRangeException, which is not caught. Characters 14 through 22 are kept.
            string sTime = ret1.ToString().Substring(14, 9);
            // The 9-character slice is split into 5, 2 and 2 characters joined with hyphens, so
            // "abcdefghi" becomes "abcde-fg-hi". The script version takes everything from index 7
            // for the last part, which gives the same result for a 9-character slice.
            String rtn = sTime.Substring(0, 5) + '-' + sTime.Substring(5, 2) + '-' + sTime.Substring(7, 2);
            return rtn;
        }
        /// <summary>
        /// WhichDN is ignored. The same fixed distinguished-name string is returned for every
        /// request, identical to the one the page script's Bfjg returns.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
        }
        /// <summary>
        /// Returns the signing certificate label as text, the same value that SignData passes to
        /// GDCA_Pkcs7Sign.
        /// </summary>
        public override string GetCertConext()
        {
            this.Login(0);
            Object ret = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
            String cert = ret.ToString();
            return cert;
        }
        /// <summary>
        /// nDigest is ignored. The COM object Base64-encodes the data first, and the encoded text
        /// goes to GDCA_Pkcs7Sign together with the signing certificate. The page script's SignData
        /// uses the identical sequence, so browser and server signatures are produced by the same
        /// calls.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            this.Login(0);

            Object cert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });

            Object des = GDCACom.GetType().InvokeMember("GDCA_Base64Encode",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });

            
           
            Object cms = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 4, cert, des });

            return cms.ToString();
        }
        /// <summary>
        /// Only strCer and StrDs are used, so verification always runs locally through the COM
        /// object; nDigest, strAddress, intPort and intSerVerify are ignored. Returns "1" when the
        /// Base64-decoded content from the verify call equals strOrgData in an exact ordinal
        /// comparison. Returns "0" on a mismatch or on any exception, including a null result from
        /// the verify call.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                
                this.Login(0);
                Object ret = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify",
           System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strCer, StrDs });

                // Undoes the Base64 step that SignData applies before signing. Example: signing
                // "abc" sends its Base64 form; if the verify call returns that form, decoding
                // yields "abc" and the method returns "1".
                string strPlain = GDCACom.GetType().InvokeMember("GDCA_Base64Decode",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { ret }).ToString();

                if (strPlain.Equals(strOrgData))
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
        /// Sends the certificate and signature to the web service named by CAVerifyURL, with the
        /// ids from CAVerifyAppID and CAVerifyOperID; all three settings are read on every call.
        /// Returns "0" when the service result is 0 and its orgData equals OrgDate, and "1" for any
        /// other result or a mismatch. These codes are the opposite of DataVerify's. Exceptions
        /// from the web call are not caught.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string ca_WebService = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            string ca_appID = System.Configuration.ConfigurationManager.AppSettings["CAVerifyAppID"];
            string ca_operID = System.Configuration.ConfigurationManager.AppSettings["CAVerifyOperID"];

            AGWService agw = new AGWService();
            agw.Url = ca_WebService;

            P7VerifyReq gdca_P7VerifyReq = new P7VerifyReq();
            gdca_P7VerifyReq.appID = ca_appID;
            gdca_P7VerifyReq.operID = ca_operID;
            gdca_P7VerifyReq.sigCert = Cer;
            gdca_P7VerifyReq.signedData = Ds;

            P7VerifyResp gdca_P7VerifyResp = new P7VerifyResp();
            // The empty response created on the line above is replaced by the service reply; a
            // null reply would throw at the result check.
            gdca_P7VerifyResp = agw.WS_P7Verify(gdca_P7VerifyReq);
            if (gdca_P7VerifyResp.result == 0)
            {
                // String == is an ordinal, case-sensitive comparison; a null orgData matches only
                // a null OrgDate.
                if (gdca_P7VerifyResp.orgData == OrgDate)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            else
            {
                return "1";
            }
        }
        /// <summary>
        /// Uses the same label and arguments as GetCertValidDate and the fallback branch of
        /// GetEncryptSK, returning the encryption certificate as text.
        /// </summary>
        public override string GetCertEncrypt()
        {
            this.Login(0);
            Object ret = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });

            String rtn = ret.ToString();
            return rtn;
        }
        /// <summary>
        /// Seals strData in a PKCS#7 envelope for one of two recipients: the PEM file at
        /// strCertPath when it exists, otherwise the encryption certificate on the key. Neither
        /// branch calls Login. File.Exists returns false for a null, empty or unreachable path, so
        /// those cases fall back to the key's certificate instead of throwing.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strDecrypt;
            Object des;
            Object desEnv;
            if (File.Exists(strCertPath))
            {

                // Only the exact BEGIN and END lines and CR/LF characters are removed, leaving the
                // Base64 body on one line. Example: "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAbCd\r\n-----END CERTIFICATE-----" becomes
                // "MIIBAbCd". Spaces, tabs or other header styles stay and reach the COM call
                // unchanged.
                string strLines = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strLines = strLines.Replace("\r", "");
                strLines = strLines.Replace("\n", "");
                // The data is Base64-encoded before sealing, as in SignData. Both branches and the
                // page script's Encrypt pass the same argument 101.
                des = GDCACom.GetType().InvokeMember("GDCA_Base64Encode",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                desEnv = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strLines, 101, des });

                strDecrypt = desEnv.ToString();
            }
            else
            {
                // In this fallback branch, the certificate object read from the label is passed
                // directly instead of a text body taken from a file.
                Object ret = GDCACom.GetType().InvokeMember("GDCA_ReadLabel",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                des = GDCACom.GetType().InvokeMember("GDCA_Base64Encode",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                desEnv = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope",
                System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { ret, 101, des });

                strDecrypt = desEnv.ToString();
            }

            return strDecrypt;
        }
        /// <summary>
        /// Opens the envelope with the encryption certificate label and returns an empty result as
        /// it is. Unlike the page script's Decrypt2, this method does not call Login first.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            Object des = GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope",
            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 5, strData });

            return des.ToString();
        }
        #region 客户端脚本相关的部分
        /// <summary>
        /// Builds the EpCaObj page-script methods as JavaScript text. They reach the COM object
        /// through $$('GDCACom') and the seal reader through $$('pObj'), so the ids emitted by
        /// EpClientObj must keep those names. Both branches emit the same COM call sequences, so a
        /// change to one sequence has to be made in both branches and in the C# methods above.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Builds the PIN-page address: ApplicationPath loses any trailing '/', so "/" gives
            // "/pages/pwd.htm" and "/app" gives "/app/pages/pwd.htm". The id is
            // DateTime.Now.Millisecond, a value from 0 to 999. Title and Info are appended without
            // URL encoding, and HttpContext.Current must be set.
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" +  DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            if (UseCustomLayOut)
            {
                // InitClientCert delegates to the script Login, whose steps and return values
                // mirror the C# Login, with window.showModalDialog in place of frmPassWord.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return this.Login(0); }");
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                // The 1==1 in its condition means Login2 always finalizes, re-initializes and
                // prompts through the given path, whatever the login check returns.
                sb.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.1',0)+$$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.3',0);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Uses the same 14-to-23 slice and 5/2/rest split as GetCertValidDate. JavaScript
                // substring does not throw on a short string, so a short input gives a shorter
                // result rather than an error.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.Login(0); try{ return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // In this branch an empty result shows an alert and the function returns
                // undefined. Decrypt, unlike Decrypt2, does not call Login.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { var rtn=\"\"; rtn= $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);  if(rtn ==\"\") alert(\"解密失败,请使用正确的锁解密\"); else return rtn;} catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ var rtn =$$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn ==\"\") alert(\"解密失败,请使用正确的锁解密\"); else return rtn;}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");

                // When LoadSignature(true) is falsy, ReadSealInfo collects seals from the pObj
                // control: xh of -1 takes every seal, any other value only index xh. Each seal
                // adds "n-name@@@data|||" with n counted from 1, and the last "|||" is removed, so
                // two seals give "1-a@@@x|||2-b@@@y". Text of 10 characters or fewer returns '',
                // so a single entry such as "1-a@@@x|||" yields ''.
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if($$('GDCACom').GDCA_Login(2,pwd)==0) return 1; else 0; }");
            }
            else
            {
// This branch emits the same methods but also stores most read and sign results in page fields
// whose ids start with the literal [PID], emitted unchanged. For example, SignData fills
// [PID]OrgData before signing and [PID]DS after.
sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return this.Login(0); }");
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + url + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                sb.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.1',0)+$$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.3',0); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = ReadSealInfo(-1);$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.Login(0); try{ return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // Unlike the custom-layout Decrypt, this version still returns rtn after the alert
                // when it is empty.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { var rtn= $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn =='') alert(\"解密失败,请使用正确的锁解密\"); return rtn; } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ var rtn= $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn =='') alert(\"解密失败,请使用正确的锁解密\"); return rtn;}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");

                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if($$('GDCACom').GDCA_Login(2,pwd)==0) return 1; else 0; }");
            }
            return sb;
        }
        /// <summary>
        /// Emits zero-size COM object tags for the page script. GDCACom uses the CLSID that CAInit
        /// creates on the server, and pObj is the control that ReadSealInfo reads.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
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
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        #endregion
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
