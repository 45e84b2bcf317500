/*
 * Adapts a COM signing control, driven only through late-bound reflection, to the CommonCA
 * contract. CAInit creates the control from its CLSID and stores it in tgsign, and the
 * certificate, signing, verifying, encrypting and decrypting members then call it by name with
 * InvokeMember. CAInit must therefore run before those members, and CertInit and GetCertEncrypt
 * reconnect to the device through Init. EpClientJS emits the same control calls as browser script,
 * and EpClientObj emits the object tags that script expects. Server-side verification instead
 * loads an interop assembly and creates a fresh control per call.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Configuration;
using System.Web;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using HebcaSvsClient;
using NorvoBex;

namespace NorvoBex.ELRELIA
{
    /// <summary>
    /// Keeps one control instance per object in tgsign, shared by every member that reads
    /// certificates, signs, verifies, encrypts or decrypts.
    /// </summary>
    class ELRELIAImp : CommonCA
    {
        /// <summary>
        /// Set by CAInit and cleared by CAClose; while it is null, any member that calls
        /// tgsign.GetType() throws NullReferenceException.
        /// </summary>
        object tgsign = null;

        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so a caller that writes into it
        /// changes what later calls see.
        /// </summary>
        string[] ProgIDS = new string[] {
            "PlugIn.PDF",//ca主文件
            "TgSign.TgSignControl"//公文签章
        };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the class by CLSID; the browser object tag with id tgsign in
                // EpClientObj uses the same CLSID, so server code and page script drive the same
                // control.
                Type RTgSign = Type.GetTypeFromCLSID(new Guid("20F0BFAA-97F3-4795-A493-6F2588D92B21"));
                tgsign = Activator.CreateInstance(RTgSign);
                return 1;
            }
            catch
            {
                // Any failure, such as an unregistered class, is reported as 0 and leaves tgsign
                // unassigned, still null on a first call.
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only the managed reference is dropped; nothing is called on the control, and later
            // members that use tgsign will throw until CAInit runs again.
            tgsign = null;
        }

        /// <summary>
        /// The three arguments are not used; the result is 0 only when Init returns 0, and any
        /// other connection result, including values above 1, becomes 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            if (Init() == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Connects the control to the device through the given module string and returns the
        /// control's integer result; a null result converts to 0, and the generated script's Init
        /// treats 0 as failure and values above 1 as several keys inserted.
        /// </summary>
        public int Init()
        {
            Type RTgSign = tgsign.GetType();
            Object RValue = RTgSign.InvokeMember("ConnectDevice", BindingFlags.InvokeMethod, null, tgsign,
                                           new Object[] { "ZJCAePassP11v211.dll" });
            return Convert.ToInt32(RValue);
        }

        public override string GetCertSN()
        {
            Type RTgSign = tgsign.GetType();
            Object RValue = RTgSign.InvokeMember("GetCertSerialNumber", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] {});
            // ToString on the control's result throws NullReferenceException if the control
            // returns null; the other getters below share this behaviour.
            return RValue.ToString();
        }

        public override string GetCertUnitName()
        {
            Type RTgSign = tgsign.GetType();
            Object RValue = RTgSign.InvokeMember("GetCommonName", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] {});
            return RValue.ToString();
        }

        public override string GetCertValidDate()
        {
            Type RTgSign = tgsign.GetType();
            Object RValue = RTgSign.InvokeMember("GetCertEndDate", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] {});
            return RValue.ToString();
        }

        public override string GetCertDN(string WhichDN)
        {
            Type RTgSign = tgsign.GetType();
            Object RValue = RTgSign.InvokeMember("GetIssuerName", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] {});
            return RValue.ToString();
        }

        public override string GetCertConext()
        {
            Type RTgSign = tgsign.GetType();
            // Argument 2 is the value the generated script's SignCert passes, while GetCertEncrypt
            // and EncCert pass 1.
            Object RValue = RTgSign.InvokeMember("GetBase64Cert", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] { 2 });
            return RValue.ToString();
        }

        public override string SignData(string strData, short nDigest)
        {
            
            Type RTgSign = tgsign.GetType();
            // strData reaches the control unchanged, and the signature is the control's result as
            // a string.
            Object RValue = RTgSign.InvokeMember("BareSignData", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] { strData });
            return RValue.ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            Type RTgSign = tgsign.GetType();
            // The control receives data, signature, certificate in that order, which differs from
            // this method's own parameter order.
            Object RValue = RTgSign.InvokeMember("VerifyBareSignData", BindingFlags.InvokeMethod, null, tgsign,
                                            new Object[] { strOrgData, StrDs, strCer});
            // The control's 0 is mapped to "1" here, while DataVerifyOnServer maps the same 0 to
            // "0", so callers must know which method produced the string.
            if (Convert.ToInt32(RValue) == 0)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            // Unlike GetCertConext, this reconnects first and returns an empty string when the
            // connection result is 0.
            if (Init() == 0)
                return "";
            Type RTgSign = tgsign.GetType();
            Object RValue = RTgSign.InvokeMember("GetBase64Cert", BindingFlags.InvokeMethod, null, tgsign,
                                           new Object[] { 1 });
            return RValue.ToString();
        }

        /// <summary>
        /// Encrypts strData to the certificate in the file at strCertPath when that file exists,
        /// otherwise to the device's own certificate. Only the device path catches exceptions and
        /// returns an empty string; on the file path, read or control failures propagate.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtnstr = "";
            string cert;
            Object enc;
            Object[] args;
            if (File.Exists(strCertPath))
            {
                ShowLog("\tZJYWCA使用软证书加密");
                // Strips the PEM header, footer and line breaks so the control gets bare Base64; a
                // file holding BEGIN, one Base64 line and END becomes that Base64 line alone.
                cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                Type RTgSign = tgsign.GetType();
                enc = RTgSign.InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, tgsign, args = new Object[] { strData, cert });
                // A null result leaves rtnstr as the empty string.
                if (enc != null) rtnstr = enc.ToString();
            }
            else
            {
                ShowLog("\tZJYWCA使用CA锁加密");
                try
                {
                    Type RTgSign = tgsign.GetType();
                    // Argument 1 selects the same certificate that GetCertEncrypt returns; the
                    // returned object is passed on as is, without ToString.
                    Object RValue = RTgSign.InvokeMember("GetBase64Cert", BindingFlags.InvokeMethod, null, tgsign,
                                                   new Object[] { 1 });
                    RTgSign = tgsign.GetType();
                    enc = RTgSign.InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, tgsign,
                                           args = new Object[] { strData, RValue });
                    if (enc != null) rtnstr = enc.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("从加密数据中获取证书获取证书失败:" + ex.Message);
                }
            }
            return rtnstr;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // A null result makes ToString throw, which the catch turns into an empty string,
                // so callers cannot tell a failure from empty plaintext.
                Type RTgSign = tgsign.GetType();
                Object RValue = RTgSign.InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, tgsign,
                                               new Object[] { strData });
                return RValue.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Builds script that adds functions to EpCaObj.prototype, each calling the page objects
        /// tgsign, ocxTGSeal or iWebOA looked up by id through $$. CAVerifyURL must hold host:port,
        /// since it is split on ':' and the parts are written into QianZhangInfo; a setting
        /// "host:9000" gives ip 'host' and port '9000'.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            
            StringBuilder sb = new StringBuilder();
            string ip = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            string ipport = ip;
            string[] strs = ipport.Split(':');
            // With the custom layout the functions only return values; otherwise most getters also
            // write their result into a page field whose id contains the literal [PID] token, and
            // SignData also stores its input.
            if (UseCustomLayOut)
            {
                
                // Init in the script calls ConnectDevice for each check, throwing when the result
                // is 0 and when it is above 1.
                sb.AppendLine("function Init(){if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') == 0)ThrowEx('证书初始化失败！');if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') > 1)ThrowEx('您插入了多把锁！');}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {Init();return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{return $$('tgsign').GetCertSerialNumber();}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");
                // The '（副）' marker is removed only when indexOf finds it after the first
                // character; a name that starts with it is returned unchanged.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('tgsign').GetCommonName(); if(rtn.indexOf('（副）')>0) return rtn.replace('（副）',''); else return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('tgsign').GetBase64Cert(2);}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{return $$('tgsign').GetBase64Cert(1);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('tgsign').GetKeySerialNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{return $$('tgsign').GetSubjectKeyId();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // A seal result shorter than 20 characters is treated as no seal and replaced by
                // an empty string.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ Init();var certSN= $$('tgsign').GetCertSerialNumber();var ip='" + strs[0] + "';var port='" + strs[1] + "';var result=$$('ocxTGSeal').GetPic('gtinterface','ffdlqwps158',ip,port,certSN);if(result.length<20){result= '';}return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{return $$('tgsign').GetCertEndDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{return $$('tgsign').BareSignData(OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns true only when the control returns 0, the same success code that
                // DataVerify checks.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var re =$$('tgsign').VerifyBareSignData(OrgData, SinInfo, SingCerInfo);return re==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // The iWebOA object hashes the file first, and only that hash is signed or
                // verified.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('tgsign').BareSignData(hashvalue);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);var re =$$('tgsign').VerifyBareSignData(hashvalue, SignInfo, SingCerInfo);return re==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var cert= $$('tgsign').GetBase64Cert(1);return $$('tgsign').Encrypt(OrgData,cert);}catch(ex){ThrowEx('加密失败，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('tgsign').Decrypt(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {try{return $$('tgsign').GetIssuerName();}catch(ex){ThrowEx('读取信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(12, pwd, 'EnterSafe ePass3003 CSP For ZJCA v1.0');}");
                // Posts the common name, not the serial number, as 'sn' to Validate under the
                // page's last path segment; a pathname '/app/Page.aspx' gives the URL
                // 'Page.aspx/Validate'. The response is seen only inside the ajax callbacks, and
                // the function itself returns nothing.
                sb.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ var str = location.pathname; var idname = str.substr(str.lastIndexOf(\"/\") + 1); var sn = this.ClientSignCertCN(); $.ajax({ type: \"Post\", url: idname+\"/Validate\", data: \"{'sn':'\" + sn + \"' }\",contentType: \"application/json; charset=utf-8\",dataType: \"json\", success: function (data) { return data; },error: function (err) { return err; }})};");
            }
            else
            {
                sb.AppendLine("function Init(){if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') == 0)ThrowEx('证书初始化失败！');if ($$('tgsign').ConnectDevice('ZJCAePassP11v211.dll') > 1)ThrowEx('您插入了多把锁！');}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {Init();return true;}");
                // Same as the custom-layout version, but the serial number is also written to the
                // [PID]SN field.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn= $$('tgsign').GetCertSerialNumber();$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn= $$('tgsign').GetCommonName(); var rtn1= ''; if(rtn.indexOf('（副）')>0) rtn1 = rtn.replace('（副）',''); else rtn1 = rtn;$$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('tgsign').GetBase64Cert(2);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('tgsign').GetBase64Cert(1);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('tgsign').GetKeySerialNumber();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn= $$('tgsign').GetSubjectKeyId();$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // As in the custom layout, but the seal result, empty or not, is also written to
                // [PID]QZ.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ Init();var certSN= $$('tgsign').GetCertSerialNumber();var ip='" + strs[0] + "';var port='" + strs[1] + "';var result=$$('ocxTGSeal').GetPic('gtinterface','ffdlqwps158',ip,port,certSN);if(result.length<20){result= '';}$$('[PID]QZ').value=result; return result;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn=  $$('tgsign').GetCertEndDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores both the original data and the signature on the page, in [PID]OrgData and
                // [PID]DS.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn= $$('tgsign').BareSignData(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var re =$$('tgsign').VerifyBareSignData(OrgData, SinInfo, SingCerInfo);return re==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('tgsign').BareSignData(hashvalue);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashvalue=$$('iWebOA').HashFile(FilePath);var re =$$('tgsign').VerifyBareSignData(hashvalue, SignInfo, SingCerInfo);return re==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var cert= $$('tgsign').GetBase64Cert(1);return $$('tgsign').Encrypt(OrgData,cert);}catch(ex){ThrowEx('加密失败，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{return $$('tgsign').Decrypt(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {try{return $$('tgsign').GetIssuerName();}catch(ex){ThrowEx('读取信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(12, pwd, 'EnterSafe ePass3003 CSP For ZJCA v1.0');}");
                sb.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ var str = location.pathname; var idname = str.substr(str.lastIndexOf(\"/\") + 1); var sn = this.ClientSignCertCN(); $.ajax({ type: \"Post\", url: idname+\"/Validate\", data: \"{'sn':'\" + sn + \"' }\",contentType: \"application/json; charset=utf-8\",dataType: \"json\", success: function (data) { return data; },error: function (err) { return err; }})};");
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Hidden zero-size tags; the ids tgsign and ocxTGSeal are the names the generated
            // script looks up with $$.
            sb.AppendLine("<object classid='clsid:20F0BFAA-97F3-4795-A493-6F2588D92B21' height='0' width='0' id='tgsign'  ></object>");
            // Needs a current HTTP context; the trailing '/' is trimmed from the application path,
            // so a root application '/' gives the codebase '/ActiveX/ocxTGSeal.cab'.
            sb.AppendLine("<object classid='clsid:773426DD-10F4-4404-A9BF-454AE383A85C' height='0' width='0' id='ocxTGSeal' codebase='" + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/ActiveX/ocxTGSeal.cab#version=1,0,0,5' ></object>");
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

        /// <summary>
        /// Locates the interop class in Interop.TgSignLib.dll, looking in the web application's bin
        /// folder or in the startup folder when there is no HTTP context. A load failure is
        /// rethrown as an error naming the file, and a missing class as a separate error.
        /// </summary>
        private Type GetDynCAType()
        {
            string caLibPath = "";
            if (HttpContext.Current != null)
            {
                caLibPath = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                caLibPath = System.Windows.Forms.Application.StartupPath;
            }

            Assembly assembly;
            try
            {
                // Assembly.LoadFile needs an absolute path, which MapPath and StartupPath both
                // supply.
                assembly = Assembly.LoadFile(caLibPath + "\\Interop.TgSignLib.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.TgSignLib.dll]丢失，请从DllImport获取。");
            }

            Type ca = assembly.GetType("TgSignLib.TgSignControlClass");
            if (ca == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }

            return ca;
        }

        // 服务器验证签名
        public override  string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates a new control for every call instead of using tgsign, so this works
                // without CAInit.
                Type ca = GetDynCAType();
                MethodInfo mi = ca.GetMethod("VerifyBareSignData");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }

                // 反射调用函数
                Object ob = Activator.CreateInstance(ca);
                object[] param;
                // Arguments follow the same order as DataVerify: data, signature, certificate.
                object backResult = mi.Invoke(ob, param = new object[] { OrgDate, Ds, Cer });

                // Only a non-null result whose string form is "0" counts as success and is
                // returned as "0"; every other result gives "1".
                if (backResult != null && backResult.ToString() == "0")
                {
                    return "0";// 成功
                }

                return "1";
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Failures raised inside the invoked method arrive wrapped in
                // TargetInvocationException, and the inner exception's message is appended.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + e.InnerException.Message);
            }
            catch (COMException e)
            {
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (e.InnerException != null ? e.InnerException.Message : e.Message));
            }
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// These server-side members return empty strings here; DataVerifyOnServer is the only
        /// member in this class with server-side behaviour.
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
