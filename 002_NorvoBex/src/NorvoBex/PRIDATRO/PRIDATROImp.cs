/*
 * Adapts a certificate component to the CommonCA contract by late-binding two COM objects through
 * reflection. The first is created in CAInit and handles the user's certificates, signing,
 * verification, encryption and decryption. The second is created on first use and handles the
 * server-side verification, random data, signing and server-certificate calls. Most certificate
 * methods first resolve a container ID with GetCertID, which parses SOF_GetUserList once and
 * caches the result in CertID; they then export the signing certificate and query one field of it
 * by a numeric code. CAInit must run before any method that uses oSeccom. EpClientJS and
 * EpClientObj emit matching browser script and object tags that repeat the same device calls
 * against an element with id 'oSeccom'.
 */
using System;
using System.Text;
using AlvorioCA.CaInterface;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;

namespace NorvoBex.PRIDATRO
{
    /// <summary>
    /// 北京数字认证公司产品
    /// </summary>
    class PRIDATROImp : CommonCA
    {

        /// <summary>
        /// Container ID cached by the first successful GetCertID; an empty value means it has not
        /// been read yet. CAClose does not reset it, so a later session reuses the old value.
        /// </summary>
        string CertID = "";
        /// <summary>
        /// COM object created by CAInit and set to null by CAClose. Every device call goes through
        /// it by member name with InvokeMember.
        /// </summary>
        object oSeccom;
        /// <summary>
        /// Second COM object, used by the OnServer methods, GetRandomData and GetServerCer. Each of
        /// these creates it when it is null, so it stays cached until CAClose.
        /// </summary>
        object oSeccom4Net = null;

        /// <summary>
        /// ProgIDs reported to callers through GetProgID.
        /// </summary>
        string[] ProgIDS = {
                                   "Foxit.FoxitReaderSDKCtrl.3",
                                   "BJCASecCOM.BJCASecCOMV2.1",
            "OCXTOCHEN.OcxToChenCtrl.1"
                               };

        public override string[] GetProgID()
        {

            // Returns the field's own array, so a caller that writes into it changes what later
            // calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        /// <returns>1成功,0失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID returns a COM type even for an unregistered CLSID. A missing
                // registration surfaces as an exception from CreateInstance on the next line, and
                // the catch turns it into 0.
                Type tSeccom2 = Type.GetTypeFromCLSID(new Guid("C37CDE1D-22AB-4bad-A4F5-D3C6ED2AA0F1"));
                oSeccom = Activator.CreateInstance(tSeccom2);

                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// 用户主动关闭。
        /// </summary>
        public override void CAClose()
        {

            // With both references dropped, the next server-side call rebuilds oSeccom4Net. CAInit
            // must run again before any device call.
            oSeccom = null;
            oSeccom4Net = null;
        }

        /// <summary>
        /// 证书初始化。
        /// </summary>
        /// <returns>1成功,0失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Reports success without storing either certificate argument; certificates are
                // read from the device on demand through GetCertID.
                return 1;
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// 证书ID。
        /// </summary>
        /// <returns>需HSBB的证书GUID</returns>
        public string GetCertID()
        {
            ShowLog("准备获取：GetCertID");
            try
            {
                // The device is queried only while the cache is empty. A failed parse leaves
                // CertID empty, so the next call tries again.
                if (string.IsNullOrEmpty(CertID))
                {
                    // The parse below expects the first entry of the returned list to end at "&&&"
                    // and to hold two parts split by "||".
                    string strContainerName1 = oSeccom.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { }).ToString();
                    ShowLog("strContainerName1：" + strContainerName1);
                    // Example: for "user||abc&&&x||y", i is 9 and strOption is "user||abc". "||"
                    // is found at 4, which gives a start of 6 and a length of 9-4-2=3, so CertID
                    // becomes "abc".
                    int i = strContainerName1.IndexOf("&&&");
                    // If "&&&" is absent, i is -1 and Substring throws, so the method logs the
                    // error and returns "".
                    string strOption = strContainerName1.Substring(0, i);

                    // Only the text after the first "||" of the first entry is kept. With no "||"
                    // at all, IndexOf gives -1, the start becomes 1, and only the first character
                    // is dropped.
                    CertID = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);
                }
                return CertID;
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. Callers receive "" and pass it on to the
                // device as the container ID.
                ShowLog("出错了：" + ex.Message);
                return "";
            }
        }
        #region 得到证书信息相关的方法
        /// <summary>
        /// 证书序列号。
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Exports the signing certificate for the cached container. An empty export ends
                // the lookup with "" before any field is queried.
                object oRtn = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                if (oRtn.ToString() == "")
                {
                    return "";
                }
                // Code 2 selects the returned field; ClientSignCertSN in the generated script uses
                // the same code.
                object oSN = oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { oRtn, 2 });
                return oSN.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, including a null oSeccom before CAInit, becomes "".
                return "";
            }
        }



        /// <summary>
        /// 组织机构代码。
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                object oRtn = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                if (oRtn.ToString() == "")
                {
                    return "";
                }
                // Code 17 selects the returned field; ClientSignCertCN in the generated script
                // uses the same code.
                object oOid = oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { oRtn, 17 });
                return oOid.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }



        /// <summary>
        /// 证书有效截止日期。
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // There is no try block here, so a missing device object or a failed call throws to
            // the caller instead of returning "".
            object oRtn = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
            if (oRtn.ToString() == "")
            {
                return "";
            }
            object oDate = oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { oRtn, 12 });
            // The field is read as eight leading digits in year, month, day order; for example
            // "12345678" becomes "1234-56-78". A value shorter than eight characters makes
            // Substring throw.
            string strYear = oDate.ToString().Substring(0, 4);
            string strMonth = oDate.ToString().Substring(4, 2);
            string strDay = oDate.ToString().Substring(6, 2);
            return strYear + "-" + strMonth + "-" + strDay;
        }



        /// <summary>
        /// 使用者唯一标识符。
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // The export result is passed on without the empty check that GetCertSN makes. WhichDN
            // does not change the query.
            object oRtn = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });

            // Code 34 is the same code that the script's Bfjg function sends.
            object oOID = oSeccom.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { oRtn, 34 });
            return oOID.ToString();
        }

        /// <summary>
        /// 获得证书所有者名。
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            object oRtn = oSeccom.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });


            // Returns the exported signing certificate text unchanged; a null result from the
            // device would throw here.
            return oRtn.ToString();
        }
        #endregion

        #region 签名、验证签名。
        /// <summary>
        /// 用签名证书里的私钥对文本做数字签名。
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            string strRtn = "";
            try
            {
                // The local oSeccom hides the field. The call itself uses this.oSeccom and signs
                // strData with the cached container ID; nDigest is not sent to the device.
                object oSeccom = this.oSeccom.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, this.oSeccom, new object[] { GetCertID(), strData });
                strRtn = oSeccom.ToString();

                return strRtn;
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and "" is returned. A null device result also
                // lands here, because ToString throws.
                MessageBox.Show(ex.Message);
            }

            return strRtn;
        }

        /// <summary>
        /// 数字签名验证。
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">公钥</param>
        /// <param name="StrDs">签名结果</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer,
                                   string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            //这边的控件驱动使用是最新的，所以要调用SOF_VerifySignedData。
            //脚本接口调用ActiveX控件传参时需要将二进制格式的P7和二进制格式的证书转换成Hex编码格式，否则会报参数错误
            try
            {
                // Arguments go in the order certificate, original data, signature, which matches
                // the script's VerifyData.
                object oSeccom4 = this.oSeccom.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null,
                                                                       this.oSeccom, new object[] { strCer, strOrgData, StrDs });
                // Convert.ToBoolean accepts a bool, a number (nonzero means true) or the text
                // "True"/"False". Any other text throws, and the catch answers "0".
                if (Convert.ToBoolean(oSeccom4))
                    return "1";
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }
        #endregion

        #region 远程数字证书验证
        /// <summary>
        ///数字签名验证
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">BASE64编码签章证书</param>
        /// <param name="Ds">数据签名结果</param>
        /// <returns>1：验证成功 0：验证失败</returns>
        public override string DataVerifyOnServer(string OrgDate,
            string Cer, string Ds)
        {
            // The server object is created here only if it is null, and then stays in oSeccom4Net
            // for the other server-side methods.
            if (oSeccom4Net == null)
            {
                Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                oSeccom4Net = Activator.CreateInstance(t);
            }
            // Takes the same argument order as DataVerify: certificate, original data, signature.
            object oRtn = oSeccom4Net.GetType().InvokeMember("VerifySignedDataAndCert", System.Reflection.BindingFlags.InvokeMethod,
                                                                        null, oSeccom4Net, new object[] { Cer, OrgDate, Ds });
            // IsVerifyOk reduces whatever the COM call returns to "1" or "0".
            return IsVerifyOk(oRtn) ? "1" : "0";
        }

        /// <summary>
        /// Normalizes a COM verification result. Null is false and a bool is used as it is;
        /// otherwise the trimmed text must be "1" or "true" in any letter case. For example, " TRUE
        /// " gives true, while "0" or "yes" gives false.
        /// </summary>
        private static bool IsVerifyOk(object oRtn)
        {
            if (oRtn == null) return false;
            if (oRtn is bool) return (bool)oRtn;
            string strRtn = oRtn.ToString().Trim();
            return strRtn == "1" || string.Equals(strRtn, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///获得随机数
        /// </summary>
        /// <param name="i">随机数长度</param>
        /// <returns>Base64编码随机数</returns>
        public override string GetRandomData(int i)
        {
            if (oSeccom4Net == null)
            {
                Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                oSeccom4Net = Activator.CreateInstance(t);
            }
            // i is passed through as the requested length and the result is returned as text; a
            // null result throws, since nothing here catches it.
            return oSeccom4Net.GetType().InvokeMember("GenRandom", System.Reflection.BindingFlags.InvokeMethod,
                                                                                    null, oSeccom4Net, new object[] { i }).ToString();
        }

        /// <summary>
        ///原文数据签名
        /// </summary>
        /// <param name="strData"> 以BASE64格式编码的未签名数据</param>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            if (oSeccom4Net == null)
            {
                Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                oSeccom4Net = Activator.CreateInstance(t);
            }
            // The server certificate is requested before signing. The signature itself comes from
            // SignData with strData as its only argument; nDigest is not sent.
            object serverCert = oSeccom4Net.GetType().InvokeMember("GetServerCertificate", System.Reflection.BindingFlags.InvokeMethod,
                                            null, oSeccom4Net, null);
            return oSeccom4Net.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod,
                                                    null, oSeccom4Net, new object[] { strData }).ToString();
        }

        /// <summary>
        /// 获得服务器证书
        /// </summary>
        /// <returns>证书内容</returns>
        public override string GetServerCer()
        {
            if (oSeccom4Net == null)
            {
                Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                oSeccom4Net = Activator.CreateInstance(t);
            }
            // Returns the server certificate as text; a null result throws.
            return oSeccom4Net.GetType().InvokeMember("GetServerCertificate", System.Reflection.BindingFlags.InvokeMethod,
                                                                null, oSeccom4Net, null).ToString();
        }

        /// <summary>
        /// 数字签名验证
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">BASE64编码签章证书</param>
        /// <param name="Ds">数据签名结果</param>
        /// <returns>1：验证成功 0：验证失败</returns>
        public override string DataVerifyOnServer2(string OrgDate,
            string Cer, string Ds)
        {
            if (oSeccom4Net == null)
            {
                Type t = Type.GetTypeFromCLSID(new Guid("DA4B155C-F991-46C8-896D-2305B364CAA7"));
                oSeccom4Net = Activator.CreateInstance(t);
            }
            // Differs from DataVerifyOnServer only in calling VerifySignedData instead of
            // VerifySignedDataAndCert.
            object oRtn = oSeccom4Net.GetType().InvokeMember("VerifySignedData", System.Reflection.BindingFlags.InvokeMethod,
                                                                        null, oSeccom4Net, new object[] { Cer, OrgDate, Ds });
            return IsVerifyOk(oRtn) ? "1" : "0";
        }
        #endregion


        #region 加密解密和数字信封相关
        /// <summary>
        /// 得到加密用的证书。
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Exports the exchange certificate for the cached container, not the signing
            // certificate. With no try block, failures reach the caller.
            object oCert = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
            return oCert.ToString();
        }


        /// <summary>
        /// 用证书里的公钥对原文加密,得到秘钥。
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // An existing file at strCertPath selects a certificate file; otherwise the device's
            // exchange certificate is used.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBJRJSCA使用软证书加密");
                // Removes the PEM armor lines and then every CR and LF, which leaves the Base64
                // body on one line for SOF_EncryptData.
                string strCer = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCer = strCer.Replace("\r", "");
                strCer = strCer.Replace("\n", "");
                Object oEncryptSk = oSeccom.GetType().InvokeMember("SOF_EncryptData",
                                                          System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] {
                                                                              strCer, strData });
                return oEncryptSk.ToString();
            }
            else
            {

                ShowLog("\tBJRJSCA使用CA锁加密");
                // The exported exchange certificate goes straight into SOF_EncryptData with the
                // data.
                Object oCertEncrypt = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                           System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID() });
                Object oEncryptSk = oSeccom.GetType().InvokeMember("SOF_EncryptData",
                                                            System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { oCertEncrypt, strData });
                return oEncryptSk.ToString();
            }
        }



        /// <summary>
        /// 用加密证书的私钥对秘钥解密。
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string strRtn = "";
            try
            {

                // Decrypts with the cached container ID. Failures, including a null result, show a
                // message box and return "".
                object oDecrypt = oSeccom.GetType().InvokeMember("SOF_DecryptData",
                                                                 System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID(), strData });
                return oDecrypt.ToString();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return strRtn;
        }
        #endregion


        /// <summary>
        /// Builds browser script that defines GetCertID and the EpCaObj prototype methods. These
        /// call the 'oSeccom' and 'JSAx' objects from EpClientObj and an 'iWebOA' element. The
        /// script relies on $$, ThrowEx and EpCaObj being defined by the page. UseCustomLayOut
        /// picks one of two versions.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            // The custom-layout version only returns values. The other version also writes each
            // result into a page input whose id starts with the literal text '[PID]'.
            if (UseCustomLayOut)
            {

                //JS函数，整理格式
                sbJS.AppendLine("var CertID = '';var EnCertID = '';");

                // Same parse as the C# GetCertID. JavaScript substring takes an end index, so
                // strOption.length yields the same tail. The result is also assigned to
                // strContainerName, which is never declared and so becomes a page global.
                sbJS.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();" +
                                "var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);" +
                              "return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}" +
                              "catch(ex){ThrowEx('读取锁信息出错！');}}");
                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                // An empty exported certificate only raises an alert; the field query still runs.
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                                "try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}" +
                                "return $$('oSeccom').SOF_GetCertInfo(strCert,2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                                "try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());" +
                                " return $$('oSeccom').SOF_GetCertInfo(strCert, 17)}" +
                                "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                                "try{" +
                                "return $$('oSeccom').SOF_ExportUserCert(GetCertID());}" +
                                "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                // Organization exists only in this branch, and it calls SOF_GetCertInfoByOidEx
                // instead of using a numeric code.
                sbJS.AppendLine("EpCaObj.prototype.Organization = function () {" +
                                "try{" +
                                "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}" +
                                "return $$('oSeccom').SOF_GetCertInfoByOidEx(strCert);}" +
                                "catch(ex){ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.EncCert = function(){try{return $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());}" +
                              "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                                "try{ " +
                                "return $$('JSAx').ReadSerial(4);" +
                                "}" +
                                "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                                "try{ " +
                                "return $$('oSeccom').SOF_GetCertInfoByOid(GetCertID(), '2.5.29.14');}" +
                                "catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo =function (xh) {" +
                                "try{ " +
                                "return $$('JSAx').ReadSealInfo();" +
                                "}" +
                                "catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // Formats the eight leading digits the same way as GetCertValidDate; the other
                // branch returns and stores the raw value.
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                                "try{" +
                                "var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); var vardate =$$('oSeccom').SOF_GetCertInfo(strCert, 12);" +
                                "var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8);return year+'-'+month+'-'+date;" +
                                "}" +
                                "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                                "try{ return $$('oSeccom').SOF_SignData(GetCertID(),OrgData);}" +
                                "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                // Comparing with '1' turns the device's result into a boolean.
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                               "try{return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}" +
                               "catch(ex){ThrowEx('数据验签出现异常!');}}");

                // The file is hashed by the 'iWebOA' element and the hash is signed, not the file
                // content. The signature is returned.
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {" +
                               "try{ var hashValue = $$('iWebOA').HashFile(FilePath);return $$('oSeccom').SOF_SignData(GetCertID(),hashValue);}" +
                               "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                // Verifies against the hash from HashFile, so it matches only signatures made by
                // SignFile.
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {" +
                               "try{var hashValue = $$('iWebOA').HashFile(FilePath);" +
                               "return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, hashValue, SignInfo) == '1';}" +
                               "catch(ex){ThrowEx('文件验签出现异常!');}}");

                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                               "try{var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());" +
                               "return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}" +
                               "catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                // An empty result shows an alert and returns undefined; exceptions report
                // ex.description.
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {" +
                               "try{ var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); if(rtn=='') {alert('解密失败！！！');} else return rtn;}" +
                               "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () {var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); return $$('oSeccom').SOF_GetCertInfo(strCert, 34);}");

                // Passes the PIN to CheckUserPin on 'iWebOA' with the fixed first argument 11.
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(11, pwd, '');}");
            }
            else
            {
                //JS函数，整理格式
                sbJS.AppendLine("var CertID = '';var EnCertID = '';");

                sbJS.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').SOF_GetUserList();" +
                                            "var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);" +
                                          "return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}" +
                                          "catch(ex){ThrowEx('读取锁信息出错！');}}");
                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                // Stores the serial in '[PID]SN' before returning it.
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                                "try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}" +
                                "var rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                                "try{ var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID());" +
                                "var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;}" +
                                "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                // The signing certificate is stored in '[PID]PublicKey'; EncCert below stores the
                // exchange certificate in '[PID]EPublicKey'.
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                                "try{var rtn= $$('oSeccom').SOF_ExportUserCert(GetCertID());" +
                                "$$('[PID]PublicKey').value=rtn; return rtn;}" +
                                "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());" +
                              "$$('[PID]EPublicKey').value=rtn; return rtn;}" +
                              "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                // ReadSerial(4) on 'JSAx' gives the value stored in '[PID]DeviceNum'.
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                                "try{ var rtn= $$('JSAx').ReadSerial(4);" +
                                "$$('[PID]DeviceNum').value=rtn; return rtn;" +
                                "}" +
                                "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                                "try{var rtn=$$('oSeccom').SOF_GetCertInfoByOid(GetCertID(), '2.5.29.14');$$('[PID]CK').value=rtn;return rtn;}" +
                                "catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {" +
                                "try{ var rtn=  $$('JSAx').ReadSealInfo();" +
                                "$$('[PID]QZ').value=rtn; return rtn;" +
                                "}" +
                                "catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // Unlike the custom branch, the raw field is stored in '[PID]YXQ' and returned
                // without formatting.
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                                "try{var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); var rtn= $$('oSeccom').SOF_GetCertInfo(strCert, 12);" +
                                "$$('[PID]YXQ').value=rtn; return rtn;}" +
                                "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                // Stores the original data in '[PID]OrgData' before signing, and the signature in
                // '[PID]DS' after.
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                                "try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('oSeccom').SOF_SignData(GetCertID(),OrgData);" +
                                "$$('[PID]DS').value=rtn; return rtn;}" +
                                "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                // From here to the end, the functions match the custom branch and write into no
                // page fields.
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                               "try{return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}" +
                               "catch(ex){ThrowEx('数据验签出现异常!');}}");

                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {" +
                               "try{ var hashValue = $$('iWebOA').HashFile(FilePath);return $$('oSeccom').SOF_SignData(GetCertID(),hashValue);}" +
                               "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {" +
                               "try{var hashValue = $$('iWebOA').HashFile(FilePath);" +
                               "return $$('oSeccom').SOF_VerifySignedData(SingCerInfo, hashValue, SignInfo) == '1';}" +
                               "catch(ex){ThrowEx('文件验签出现异常!');}}");

                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                               "try{var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());" +
                               "return $$('oSeccom').SOF_EncryptData(certContent,OrgData);}" +
                               "catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {" +
                               "try{ var rtn = $$('oSeccom').SOF_DecryptData(GetCertID(),JiaMiData); if(rtn=='') {alert('解密失败！！！');} else return rtn;}" +
                               "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () {var strCert=$$('oSeccom').SOF_ExportUserCert(GetCertID()); return $$('oSeccom').SOF_GetCertInfo(strCert, 34);}");

                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(11, pwd, '');}");
            }

            // The caller receives the builder itself and can append to it.
            return sbJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            // Zero-size object tags. Their ids 'JSAx' and 'oSeccom' are the names the script from
            // EpClientJS looks up with $$, and the second CLSID is the one CAInit creates.
            sbObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx'></object>");
            sbObj.AppendLine("<object classid='clsid:C37CDE1D-22AB-4bad-A4F5-D3C6ED2AA0F1' height='0' width='0' id='oSeccom'></object>");
            return sbObj;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is emitted.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string ZhengShuType()
        {
            // Returns the fixed type code "2".
            return "2";
        }
    }
}
