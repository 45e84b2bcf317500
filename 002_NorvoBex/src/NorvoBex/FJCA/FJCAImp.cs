/*
 * Adapts a certificate-device COM component, created by CLSID, to the CommonCA contract.
 * Server-side methods call it late-bound through Type.InvokeMember to read the signing or
 * encryption certificate and to sign, verify, encrypt and decrypt. Client-side methods emit an
 * object tag and JavaScript that drive the same component in the browser under the element id
 * FJCAToolKits. The FJCAToolKits field is shared state: CAInit fills it and CAClose clears it, and
 * only DataVerifyOnServer creates it on demand. Other toolkit calls made before CAInit either
 * throw or fall back to an empty or "0" result inside their try/catch.
 */
using System.Text;

using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Mail;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace NorvoBex.FJCA
{
    class FJCAImp:CommonCA
    {
        private string[] ProgIDS = new string[] { "KTSEDOCAXEX.KTSEDocAxExCtrl.1", "KTSimCryptor.Certificate.1" };
        //duo ge ocx

        private object FJCAToolKits = null;
        #region 基本信息
        /// <summary>
        /// 获取客户端控件的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller that writes into an element
            // changes what later calls on this instance return.
            return ProgIDS;
        }

       

        #endregion
        
        #region 服务端操作

        /// <summary>
        /// Resolves the COM class from its CLSID and instantiates it into FJCAToolKits; CAType is
        /// not used. Returns 1 on success. If creation fails, for example because the class is not
        /// registered, the message is shown in a MessageBox, 0 is returned and the field keeps its
        /// previous value.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));

                FJCAToolKits = Activator.CreateInstance(type);

                return 1;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Only drops the reference. After this, the toolkit-using methods other than
        /// DataVerifyOnServer throw or return their fallback until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            FJCAToolKits = null;
        }
        /// <summary>
        /// Ignores all three arguments and reports success with 1 without contacting the toolkit.
        /// </summary>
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

            Type t = FJCAToolKits.GetType();
            // Late-bound chain: GetSignatureCertificate(0) on the toolkit returns a certificate
            // object, and its SerialNumber property is read and converted with ToString. There is
            // no try/catch, so a null toolkit, a null certificate result or a failing COM call
            // surfaces as an exception to the caller.
            object res = t.InvokeMember("GetSignatureCertificate", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { 0 });
            Type tres2 = res.GetType();
            object ret = tres2.InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, res, null);
            return ret.ToString();

        }
        public override string GetCertUnitName()
        {
            // Same chain as GetCertSN but reads CommonName. Any failure along it, including a null
            // toolkit or result, yields an empty string instead of an exception.
            try
            {
                Type t = FJCAToolKits.GetType();
                object res = t.InvokeMember("GetSignatureCertificate", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { 0 });
                Type tres2 = res.GetType();
                object ret = tres2.InvokeMember("CommonName", System.Reflection.BindingFlags.GetProperty, null, res, null);
                return ret.ToString();

            }
            catch
            {
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            Type t = FJCAToolKits.GetType();
            // Reads ValidityNotAfter from the encryption certificate, not the signing one, with no
            // try/catch.
            object res = t.InvokeMember("GetEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { 0 });
            Type tres2 = res.GetType();
            object ret = tres2.InvokeMember("ValidityNotAfter", System.Reflection.BindingFlags.GetProperty, null, res, null);
            // Turns the Chinese date units into separators: year and month become '-', day becomes
            // a space, hour and minute become ':', and second becomes a space. For example,
            // Y年M月D日h时m分s秒 becomes "Y-M-D h:m:s " with a trailing space. The browser-side
            // CertYouXiaoQi removes the second marker instead.
            return ret.ToString().Replace('年', '-').Replace('月', '-').Replace('日', ' ').Replace('时', ':').Replace('分', ':').Replace('秒', ' ');
        }

        public override string GetCertDN(string WhichDN)
        {
            // Returns one fixed DN string whatever WhichDN holds; the browser-side Bfjg returns
            // the same text.
            return "C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA";
        }
        public override string GetCertConext()
        {

            Type t = FJCAToolKits.GetType();
            object res = t.InvokeMember("GetSignatureCertificate", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { 0 });
            Type tres2 = res.GetType();

            // Returns the string that GetString(0) gives for the signing certificate, the same
            // call the browser-side SignCert makes; exceptions propagate.
            object ret = tres2.InvokeMember("GetString", System.Reflection.BindingFlags.InvokeMethod, null, res, new object[] { 0 });
            return ret.ToString();
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                Type t = FJCAToolKits.GetType();
                // nDigest is ignored, and the component's SignData always receives the data
                // followed by two zeros, matching the browser-side SignData(OrgData, 0, 0). Any
                // exception, including ToString on a null result, becomes an empty string.
                Object o = t.InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { strData, 0, 0 });
                return o.ToString();
            }
            catch
            {
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Type tFJCAToolKits = FJCAToolKits.GetType();
                // Only the first three parameters reach VerifyData; nDigest, strAddress, intPort
                // and intSerVerify are not used.
                object res = tFJCAToolKits.InvokeMember("VerifyData", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { strOrgData, strCer, StrDs });
                // A non-empty result string gives "1" and an empty string gives "0". A null result
                // throws in ToString and is caught, which also gives "0". The browser-side
                // VerifyData applies the same non-empty test.
                if (res.ToString() != "")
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

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Creates the toolkit lazily when CAInit has not run or CAClose has cleared it. Unlike
            // in CAInit, creation and verification failures here are not caught and propagate to
            // the caller.
            if (FJCAToolKits == null)
            {
                Type type = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));

                FJCAToolKits = Activator.CreateInstance(type);
            }

            Type tFJCAToolKits = FJCAToolKits.GetType();
            object res = tFJCAToolKits.InvokeMember("VerifyData", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { OrgDate, Cer, Ds });
            // The encoding here is "0" for a non-empty VerifyData string and "1" for a null or
            // empty one. These are the opposite digits from DataVerify for the same outcome, so
            // callers must read them accordingly.
            if (res != null && res.ToString() != "")
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            Type t = FJCAToolKits.GetType();
            // Reads GetString(0) on the encryption certificate, the same value the browser-side
            // EncCert returns; there is no try/catch.
            object res = t.InvokeMember("GetEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { 0 });
            Type tres2 = res.GetType();
            object ret = tres2.InvokeMember("GetString", System.Reflection.BindingFlags.InvokeMethod, null, res, new object[] { 0 });
            return ret.ToString();
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // File.Exists is false for a null, empty or missing path, so all of these take the
            // second branch, which passes an empty certificate string to EncryptData. The log line
            // records that branch as encryption through the key device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tFJCA使用软证书加密");

                // Strips the PEM BEGIN and END markers, then CR and LF, so only the base64 body
                // remains. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----\r\n" becomes "MIIB". Spaces and tabs are not removed.
                string strEncryptCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strEncryptCert = strEncryptCert.Replace("\r", "");
                strEncryptCert = strEncryptCert.Replace("\n", "");

                Type tFJCAToolKits = FJCAToolKits.GetType();
                // The stripped certificate is EncryptData's third argument, after the data and a
                // 0. Neither branch has a try/catch, so a null toolkit or result throws.
                object res = tFJCAToolKits.InvokeMember("EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { strData, 0, strEncryptCert });
                return res.ToString();
            }
            else
            {
                ShowLog("\tFJCA使用CA锁加密");
                Type tFJCAToolKits = FJCAToolKits.GetType();
                object res = tFJCAToolKits.InvokeMember("EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { strData, 0, "" });
                return res.ToString();
            }
        }

        public override string GetDecryptSK(string strData)
        {
            // DecryptData(strData, 0) mirrors the browser-side Decrypt; a null toolkit or null
            // result throws to the caller.
            Type tFJCAToolKits = FJCAToolKits.GetType();
            object res = tFJCAToolKits.InvokeMember("DecryptData", System.Reflection.BindingFlags.InvokeMethod, null, FJCAToolKits, new object[] { strData, 0 });
            return res.ToString();
        }

        #endregion

        #region 客户端操作
        /// <summary>
        /// Returns JavaScript that replaces EpCaObj.prototype members so that the certificate,
        /// signing and encryption functions call the element with id FJCAToolKits rendered by
        /// EpClientObj, with errors passed to ThrowEx messages. Both branches call the component
        /// the same way.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // With the custom layout, the functions only return values. The else branch also
            // stores each result in an input whose id is the literal [PID] token followed by a
            // suffix such as SN, CN or DS.
            if (UseCustomLayOut)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('FJCAToolKits').GetSignatureCertificate(0).SerialNumber; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('FJCAToolKits').GetSignatureCertificate(0).CommonName;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('FJCAToolKits').GetSignatureCertificate(0).GetString(0);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('FJCAToolKits').GetEncryptCertificate(0).GetString(0);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('FJCAToolKits').QueryDeviceSN(0);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // The subject key identifier comes from GetString(10) on the encryption
                // certificate, whereas SignCert and EncCert use GetString(0).
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('FJCAToolKits').GetEncryptCertificate(0).GetString(10);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { return '';}");
                // Same unit replacement as GetCertValidDate, except that the second marker is
                // removed rather than replaced by a space. JavaScript replace with a string
                // pattern changes only the first match of each character.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('FJCAToolKits').GetEncryptCertificate(0).ValidityNotAfter.replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', '');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('FJCAToolKits').SignData(OrgData, 0, 0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('FJCAToolKits').VerifyData(OrgData, SingCerInfo, SinInfo) != '');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('FJCAToolKits').SignFile(FilePath, 0, 0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return ($$('FJCAToolKits').VerifyFile(FilePath, SingCerInfo, SinInfo));}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('FJCAToolKits').EncryptData(OrgData, 0, '');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('FJCAToolKits').DecryptData(JiaMiData, 0);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA';}");
                // CheckPin returns 1 for any pwd without calling the component, just as
                // InitClientCert returns true.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");

            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('FJCAToolKits').GetSignatureCertificate(0).SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('FJCAToolKits').GetSignatureCertificate(0).CommonName;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('FJCAToolKits').GetSignatureCertificate(0).GetString(0);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn =  $$('FJCAToolKits').GetEncryptCertificate(0).GetString(0);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('FJCAToolKits').QueryDeviceSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('FJCAToolKits').GetEncryptCertificate(0).GetString(10);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =  $$('FJCAToolKits').GetEncryptCertificate(0).ValidityNotAfter.replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', ''); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Before signing, this branch copies the unsigned input into [PID]OrgData; after
                // signing, it stores the returned signature in [PID]DS.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('FJCAToolKits').SignData(OrgData, 0, 0);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('FJCAToolKits').VerifyData(OrgData, SingCerInfo, SinInfo) != '');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('FJCAToolKits').SignFile(FilePath, 0, 0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return ($$('FJCAToolKits').VerifyFile(FilePath, SingCerInfo, SinInfo));}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('FJCAToolKits').EncryptData(OrgData, 0, '');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('FJCAToolKits').DecryptData(JiaMiData, 0);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");

            }
            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder str = new StringBuilder();
            // Emits a zero-size object with the same CLSID that CAInit instantiates on the server
            // and the id FJCAToolKits that the script functions from EpClientJS look up through
            // $$.
            str.AppendLine("<object classid='clsid:904EB813-4554-4BF9-8440-D4F68FD20ECE' height='0' width='0' id='FJCAToolKits'></object>");
            return str;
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

        #region other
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
        #endregion
    }
}
