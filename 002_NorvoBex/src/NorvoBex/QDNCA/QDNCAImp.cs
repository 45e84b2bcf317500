/*
 * Connects a CA key's COM component to the CommonCA interface. Server-side methods create the
 * component by CLSID, log in to the key, and call its members by name through Type.InvokeMember.
 * EpClientJS and EpClientObj emit browser script and object tags that make the same calls in the
 * page. CAInit must run first, because every method except DataVerifyOnServer uses GDCACom without
 * creating it, and CAClose clears it again. Signing and envelope sealing Base64-encode the input
 * before passing it in. Verification decodes the component's output and compares it with the
 * original text.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace NorvoBex.QDNCA
{
    /// <summary>
    /// Implements the CommonCA contract on top of one late-bound COM object. Methods that have
    /// nothing to do with this component return empty strings or fixed values.
    /// </summary>
    class QDNCAImp:CommonCA
    {
        /// <summary>
        /// GetProgID returns these two ProgIDs; CAInit does not use them.
        /// </summary>
        string[] ProgIDS={"iWebPDF.PDFReader","Atl_com.Gdca.1"};
        /// <summary>
        /// Held as a plain object, so every call goes through reflection by member name. It is null
        /// until CAInit succeeds and again after CAClose.
        /// </summary>
        Object GDCACom;

         /// <summary>
         /// Returns the field's own array, so if a caller changes an element, later calls see that
         /// change.
         /// </summary>
         public override string [] GetProgID()
        {
             return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID and CreateInstance throw when the class is not registered or
                // cannot start; the catch below turns that into 0.
                Type objPrimes = System.Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB")); //Atl_com.Gdca.1
                GDCACom = Activator.CreateInstance(objPrimes);
                return 1;
            }
            catch (Exception Ex)
            {
                // The error is shown in a blocking message box and reported as 0, and GDCACom
                // keeps its previous value, which is null on a first call.
                MessageBox.Show(Ex.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only the reference is dropped. Until CAInit runs again, Login and the methods built
            // on it throw NullReferenceException; DataVerifyOnServer creates a new instance
            // instead.
            GDCACom = null;
        }

        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // CertType and both certificate strings are ignored, so the result depends only on
                // Login(0). An exception, for example from a null GDCACom, is shown and becomes 0.
                if (Login(0))
                    return 1;
                else
                    return 0;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
                return 0;
            }
        }

        //广东CA初化始及登陆Key函数
        public bool Login(int type) //登陆CA key
        {
            // Returns true at once when GDCA_isLogin(2) reports 0 and type is not 1. Otherwise it
            // resets the session, detects and initializes the device, asks for a PIN, and logs in.
            // Every failure after the reset calls GDCA_Finalize again before returning false,
            // except when the PIN dialog is cancelled.
            Type myType = GDCACom.GetType();
            object result = myType.InvokeMember(
                "GDCA_isLogin",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { 2 });

            // type == 1 forces a full re-login even when the key already reports a login; callers
            // here always pass 0.
            if (Convert.ToInt32(result) != 0 || type == 1)
            {
                // Finalizing first means a half-open session is closed before the device is
                // detected again.
                myType.InvokeMember(
                "GDCA_Finalize",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { });
                // The detected type is passed unchanged to GDCA_SetDeviceType below.
                object DeviceType = myType.InvokeMember(
                    "GDCA_GetDevicType",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { });

                // A negative type means no usable device. Nothing has been initialized at this
                // point, so there is no Finalize before returning.
                if (Convert.ToInt32(DeviceType) < 0)
                {
                    MessageBox.Show("请检查锁是否插好!");
                    return false;
                }
                else
                {
                    // result1 is overwritten and never checked; initialization success is judged
                    // only by GetError afterwards.
                    object result1 = myType.InvokeMember(
                        "GDCA_SetDeviceType",
                        BindingFlags.InvokeMethod,
                        null,
                        GDCACom,
                        new object[] { DeviceType });

                    result1 = myType.InvokeMember(
                        "GDCA_Initialize",
                        BindingFlags.InvokeMethod,
                        null,
                        GDCACom,
                        new object[] { });

                    object result2 = myType.InvokeMember(
                        "GetError",
                        BindingFlags.InvokeMethod,
                        null,
                        GDCACom,
                        new object[] { });

                    // Any non-zero error code ends the attempt. Finalize is called so the next
                    // Login starts from a reset session.
                    if (Convert.ToInt32(result2) != 0) //判断是否初化始成功
                    {
                        myType.InvokeMember(
                            "GDCA_Finalize",
                            BindingFlags.InvokeMethod,
                            null,
                            GDCACom,
                            new object[] { });
                        return false;
                    }

                    // A modal dialog that blocks the calling thread until the user closes it.
                    // Whatever passText holds after OK, including an empty string, is sent as the PIN.
                    frmPassWord frmpass = new frmPassWord();
                    // Cancelling returns false without GDCA_Finalize, so the device stays
                    // initialized but not logged in.
                    if (frmpass.ShowDialog() != DialogResult.OK) return false;
                    string psstmp = frmpass.passText;

                    // The first argument, 2, matches the value given to GDCA_isLogin above.
                    object oLoginRt = myType.InvokeMember(
                        "GDCA_Login",
                        BindingFlags.InvokeMethod,
                        null,
                        GDCACom,
                        new object[] { 2, psstmp });

                    // Compares the text form, so a numeric 0 or the string "0" both count as
                    // success. A null return would throw here.
                    if (oLoginRt.ToString() == "0")
                        return true;
                    else
                    {
                        // A wrong PIN resets the session, so the next call goes through device
                        // detection again.
                        myType.InvokeMember(
                            "GDCA_Finalize",
                            BindingFlags.InvokeMethod,
                            null,
                            GDCACom,
                            new object[] { });
                        MessageBox.Show("密码错误！");
                        return false;
                    }
                }
            }
            // Reached only when the key already reports a login and type is not 1.
            return true;

        }
        //读取签章证书
        public override string GetCertSN()
        {
            // The Login result is discarded, so the reads below run even when login failed or was
            // cancelled. No exception is caught here.
            Login(0);
            Type myType = GDCACom.GetType();
            object sin = myType.InvokeMember(
                "GDCA_ReadLabel",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_SIG", 7 });  //签名证书   

            // Takes the signing certificate read from the key and asks for item 3 of its info. A
            // null result makes ToString throw.
            object result = myType.InvokeMember(
                "GDCA_GetCertificateInfo",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { sin, 3 });
            return result.ToString();
        }
        public override string GetCertUnitName()
        {
            // Unlike its siblings, any failure here, including a null GDCACom, becomes an empty
            // string.
            try
            {
                Login(0);
                Type myType = GDCACom.GetType();
                object sin = myType.InvokeMember(
                    "GDCA_ReadLabel",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { "LAB_USERCERT_SIG", 7 });

                object result = myType.InvokeMember(
                    "GDCA_GetInfoByOID",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { sin, 1, "2.5.4.3", 0 });

                return result.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            // Login result ignored, as in GetCertSN.
            Login(0);
            Type myType = GDCACom.GetType();

            // 获取证书有效期
            object sin = myType.InvokeMember(
                "GDCA_ReadLabel",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_ENC", 8 });  //加密证书

            // This reads the encryption certificate, not the signing certificate used by
            // GetCertSN.
            object result = myType.InvokeMember(
                "GDCA_GetCertificateInfo",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { sin, 6 });  //返回证书有效期

            // Needs at least 23 characters of output; a shorter string throws
            // ArgumentOutOfRangeException.
            string refstr = result.ToString().Substring(14, 9);

            // Dashes are inserted after the fifth and seventh characters. For example, a slice
            // "ABCDEFGHI" becomes "ABCDE-FG-HI".
            return refstr.Substring(0, 5) + "-" + refstr.Substring(5, 2) + "-" + refstr.Substring(7, 2);
        }

        /// <summary>
        /// 获取证书详细信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is ignored and the key is not read; the same fixed text is returned every
            // time.
            return "CN = GZCA Root CA OU = Root CA O = GZCA Certificate Authority L = Guiyang S = Guizhou C = CN";
        }

        public override string GetCertConext()
        {
            Login(0);
            Type myType = GDCACom.GetType();
            //签名证书
            object sin = myType.InvokeMember(
                "GDCA_ReadLabel",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_SIG", 7 });
            // Returns the signing certificate exactly as GDCA_ReadLabel gives it, converted with
            // ToString.
            return sin.ToString();
        }

        public override string SignData(String strData, short nDigest) //调用CA 的Key和登陆CA的Key 签名
        {
            // nDigest is not used. The digest choice is whatever the fixed argument 4 to
            // GDCA_Pkcs7Sign selects.
            Login(0);

            Type myType = GDCACom.GetType();

            //签名证书
            object sin = myType.InvokeMember(
                "GDCA_ReadLabel",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_SIG", 7 });

            //原文Base64编码
            object oB64 = myType.InvokeMember(
                "GDCA_Base64Encode",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { strData });

            //先用国密P1接口签名
            object result = myType.InvokeMember(
                "GDCA_Pkcs7Sign",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_SIG", 4, sin, oB64 });
            // The signature output is returned as the component's text; nothing is decoded or
            // checked.
            return result.ToString();
        }

        public override string DataVerify(String strOrgData, String strCer, String StrDs, short nDigest,
                                   string strAddress, short intPort, short intSerVerify)//签名后的数据验证
        {
            try
            {
                // nDigest, strAddress, intPort and intSerVerify are not used; only strCer and
                // StrDs reach the component.
                Login(0);
                Type myType = GDCACom.GetType();
                // The verify call returns the signed payload, which was Base64-encoded at signing
                // time in SignData, so it is decoded before the comparison.
                object pRt = myType.InvokeMember(
                    "GDCA_Pkcs7Verify",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { strCer, StrDs });

                string strRt = myType.InvokeMember(
                    "GDCA_Base64Decode",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { pRt }).ToString();

                // Ordinal, case-sensitive comparison. "1" means the payload equals strOrgData.
                if (strRt.Equals(strOrgData))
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


                // Any failure, such as a bad signature, a missing component or a null return, is
                // reported as "0", the same as a mismatch.
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // This is the only method that creates the component itself, so it works without
            // CAInit. It does not log in, and the instance stays in GDCACom.
            if (GDCACom == null)
            {
                Type objPrimes = System.Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB")); //Atl_com.Gdca.1
                GDCACom = Activator.CreateInstance(objPrimes);
            }
            Type myType = GDCACom.GetType();

            object pRt = myType.InvokeMember(
                "GDCA_Pkcs7Verify",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { Cer, Ds });

            string strRt = myType.InvokeMember(
                "GDCA_Base64Decode",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { pRt }).ToString();
            // The meaning is the reverse of DataVerify: here "0" means the payload matches and "1"
            // means it does not. Exceptions are not caught.
            if (strRt.Equals(OrgDate)) return "0"; else return "1";
        }

        public override string GetCertEncrypt()
        {
            Login(0);
            Type myType = GDCACom.GetType();

            //加密证书
            object sin = myType.InvokeMember(
                "GDCA_ReadLabel",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_ENC", 8 });
            // Returns the encryption certificate text read from the key, after a Login whose
            // result is ignored.
            return sin.ToString();

        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;

            // File.Exists returns false for null, empty or missing paths, so any of these uses the
            // certificate on the key instead.
            if (File.Exists(strCertPath)) //使用软证书，PEM文件去掉头尾
            {
                ShowLog("\tQDNCA使用软证书加密");
                // Removing the armor lines and then all CR and LF leaves only the Base64 body. For
                // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQ==\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAQ==".
                string pem = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                //去除换行
                pem = pem.Replace("\r", "");
                pem = pem.Replace("\n", "");

                // This branch neither logs in nor creates the component, so GDCACom must already
                // be set by CAInit or DataVerifyOnServer.
                Type myType = GDCACom.GetType();

                //原文Base64编码
                object oB64 = myType.InvokeMember(
                    "GDCA_Base64Encode",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { strData });

                //返回Base64后的加密Key
                result = myType.InvokeMember(
                    "GDCA_SealPkcs7Envelope",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { pem, 101, oB64 }).ToString();

            }
            else
            {
                // ShowLog messages distinguish the two branches in the log.
                ShowLog("\tQDNCA使用CA锁加密");
                Login(0);
                Type myType = GDCACom.GetType();

                //加密证书
                object sin = myType.InvokeMember(
                    "GDCA_ReadLabel",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { "LAB_USERCERT_ENC", 8 });

                //原文Base64编码
                object oB64 = myType.InvokeMember(
                    "GDCA_Base64Encode",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { strData });

                //返回Base64后的加密Key
                result = myType.InvokeMember(
                    "GDCA_SealPkcs7Envelope",
                    BindingFlags.InvokeMethod,
                    null,
                    GDCACom,
                    new object[] { sin, 101, oB64 }).ToString();

            }

            // Both branches use the same sealing call with 101 and a Base64 payload; only the
            // certificate source differs.
            return result;
        }
        public override string GetDecryptSK(string strData)
        {
            // Unlike the encrypt path, the label name itself is passed, so the key uses its own
            // encryption key. strData goes in unchanged.
            Login(0);
            Type myType = GDCACom.GetType();

            //加密证书
            object result = myType.InvokeMember(
                "GDCA_OpenPkcs7Envelope",
                BindingFlags.InvokeMethod,
                null,
                GDCACom,
                new object[] { "LAB_USERCERT_ENC", 5, strData });

            return result.ToString();
        }
        public override StringBuilder EpClientJS()
        {
            // The script defines methods on EpCaObj and finds page objects through $$ by the ids
            // that EpClientObj emits. ThrowEx and $$ are used here but not defined in this script.
            StringBuilder ClientJS = new StringBuilder();
            // Both branches define the same methods. Only the other branch also copies results
            // into page fields whose ids start with the literal text "[PID]".
            if (UseCustomLayOut)
            {

                // InitClientCert only runs Login(0), which initializes the device but never asks
                // for a PIN.
                ClientJS.AppendLine(
                @"EpCaObj.prototype.InitClientCert = function () {return this.Login(0);}");

                // Login repeats the C# Login steps in the browser but stops before the PIN prompt.
                // It returns true once initialization succeeds.
                ClientJS.AppendLine(//GDCA_isLogin方法第二参数无效的， 参数指定为 2，只检测设备是否登陆。
                @"EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");

                // LoginPwd adds the PIN prompt through window.showModalDialog on pwd.htm under the
                // application path. The URL is built from HttpContext.Current while this runs, so
                // it needs an active request. Now.Millisecond (0–999) varies the id parameter from
                // one call to the next.
                ClientJS.AppendLine(@"EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('"+System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/')+@"/pages/pwd.htm?id="+System.DateTime.Now.Millisecond+@"&Title=输入口令&Info=请输入设备的用户口令:', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");



                // The same label and info index as GetCertSN, so server and browser read the same
                // certificate item.
                ClientJS.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () { try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}"); //JS获取证书序列号
                ClientJS.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () { try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}"); //JS获取使用者CN
                ClientJS.AppendLine(@"EpCaObj.prototype.SignCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                ClientJS.AppendLine(@"EpCaObj.prototype.EncCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}"); //读取加密证书

                // The device serial comes from the pExt object, not from the key component.
                ClientJS.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}"); //设备序列号
                ClientJS.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}"); //客户端证书prototype

                // Passing -1 makes ReadSealInfo include every loaded signature.
                ClientJS.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // substring(14, 23) takes the same nine characters as the C# Substring(14, 9), and
                // the dashes go in the same places as in GetCertValidDate.
                ClientJS.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


                // LoginPwd runs outside the try block and its result is ignored, so signing is
                // attempted even after a failed or cancelled PIN entry.
                ClientJS.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}"); //数据签名
                // Returns a boolean equality rather than the "1"/"0" strings of the C# DataVerify.
                ClientJS.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}"); //签名验证方法

                //文件签名验签方法
                ClientJS.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {this.LoginPwd(0); try{return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                // The file hash is compared with the decoded payload. This matches SignFile, which
                // signs the output of HashFile.
                ClientJS.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");

                // The browser seals with the encryption certificate on the key; there is no
                // soft-certificate branch as in GetEncryptSK.
                ClientJS.AppendLine(@"EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");  //使用数字信封的数据加密方法
                ClientJS.AppendLine(@"EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");  //使用数字信封的数据解密方法


                // Returns a fixed issuer string without reading the key.
                ClientJS.AppendLine(@"EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");//证书颁发者，用在证书匹配印章

                // Reads signatures only when LoadSignature(true) is falsy. Each included signature
                // adds "index-name@@@data|||", and the final "|||" is trimmed. For two signatures
                // named A and B with data x and y, the result is "1-A@@@x|||2-B@@@y". Output of 10
                // characters or fewer gives ''.
                ClientJS.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                // CheckPin goes to the iWebOA object, which EpClientObj does not emit.
                ClientJS.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(18, pwd, '');}");
            }
            else
            {
                // From here the methods match the branch above, except that results are also
                // written into the "[PID]" fields.
                ClientJS.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {return this.Login(0);}");
                ClientJS.AppendLine(//GDCA_isLogin方法第二参数无效的， 参数指定为 2，只检测设备是否登陆。
                   @"EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");
                ClientJS.AppendLine(@"EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('"+System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/')+@"/pages/pwd.htm?id="+System.DateTime.Now.Millisecond+@"&Title=输入口令&Info=请输入设备的用户口令:', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");

                // The serial number is stored in [PID]SN before it is returned, so a form post can
                // carry it.
                ClientJS.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}"); //JS获取证书序列号
                ClientJS.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}"); //JS获取使用者CN
                ClientJS.AppendLine(@"EpCaObj.prototype.SignCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                ClientJS.AppendLine(@"EpCaObj.prototype.EncCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}"); //读取加密证书

                ClientJS.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}"); //设备序列号
                ClientJS.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}"); //客户端证书prototype

                ClientJS.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                ClientJS.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");


                // The original text is stored in [PID]OrgData before signing, and the signature in
                // [PID]DS afterwards. If signing throws, only OrgData has been filled.
                ClientJS.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ $$('[PID]OrgData').value=OrgData;var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}"); //数据签名
                ClientJS.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}"); //签名验证方法

                //文件签名验签方法
                ClientJS.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {this.LoginPwd(0); try{return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                ClientJS.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");

                ClientJS.AppendLine(@"EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");  //使用数字信封的数据加密方法
                ClientJS.AppendLine(@"EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");  //使用数字信封的数据解密方法


                ClientJS.AppendLine(@"EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");//证书颁发者，用在证书匹配印章

                // Same ReadSealInfo as the other branch. Both branches define it as a global
                // function, not as an EpCaObj method.
                ClientJS.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                ClientJS.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(18, pwd, '');}");
            }
            return ClientJS;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder st = new StringBuilder();

            // The ids GDCACom, pObj and pExt are the names the emitted script looks up through $$.
            // Zero size keeps the objects invisible.
            st.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            st.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            st.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return st;
        }


        public override StringBuilder EpClientJS4JS()
        {
            // No additional script is emitted for this component.
            StringBuilder st = new StringBuilder();
            return st;

        }

        public override string EpClientAxdName()
        {
            // Empty string for every call.
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed value "2" that does not depend on the key.
            return "2";
        }

        public override string GetServerCer()
        {
            // No server certificate; empty string.
            return "";
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
           
            // Arguments are ignored and an empty string is returned.
            return "";
        }

        public override string SignDataOnServer(string strData, short nDigest)
        {
            // Nothing is signed on the server; empty string regardless of input.
            return "";
        }


        public override string GetRandomData(int length)
        {
            // length is ignored; empty string.
            return "";
        }
    }
}
