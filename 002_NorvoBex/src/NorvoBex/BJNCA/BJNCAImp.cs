/*
 * Wraps a late-bound COM signing component for one certificate provider behind the CommonCA base
 * type. CAInit creates the component from a fixed CLSID and stores it in CAx. Certificate
 * selection, field reads, signing, verification, encryption and decryption then call named members
 * on CAx through reflection, so CAInit must run first and CAClose ends that lifetime. EpClientJS
 * and EpClientObj emit page markup and script that drive an object with the same CLSID directly in
 * the browser, matching the server-side calls. Several overrides return fixed empty values or a
 * constant.
 */
namespace NorvoBex.BJNCA
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;

    internal class BJNCAImp : CommonCA
    {
        /// <summary>
        /// Every server-side call targets this instance through InvokeMember. CAInit sets it,
        /// DataVerifyOnServer creates it when null, and CAClose clears it; after that, methods
        /// without a try block throw NullReferenceException.
        /// </summary>
        private object CAx;
        /// <summary>
        /// CertInit issues SelectCert(2) only while this is null; signcer plays the same role for
        /// SelectCert(1).
        /// </summary>
        private object encer;
        /// <summary>
        /// GetProgID returns this array itself, so a caller that writes into it changes what later
        /// calls on this instance see.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1" };
        private object signcer;

        /// <summary>
        /// Only drops the reference; the COM object is released when the runtime collects its
        /// wrapper, not at this call.
        /// </summary>
        public override void CAClose()
        {
            this.CAx = null;
        }

        /// <summary>
        /// Returns 1 once the component exists. On failure it shows the exception text in a modal
        /// message box and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not check registration; an unregistered CLSID fails in
                // CreateInstance, and the catch turns that into 0. EpClientObj's CAx tag uses this
                // same CLSID.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                this.CAx = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return 0;
            }
        }

        /// <summary>
        /// If CAInit has not run, the null CAx throws inside the try and the method returns 0
        /// instead of propagating.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            int num;
            try
            {
                // InvokeMember resolves the member name at run time, so a wrong name or a missing
                // member fails only when called, here landing in the catch.
                if (this.signcer == null)
                    this.CAx.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.CAx, new object[] { 1 });
                if (this.encer == null)
                    this.CAx.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, this.CAx, new object[] { 2 });
                num = 1;
            }
            catch
            {
                num = 0;
            }
            return num;
        }

        /// <summary>
        /// Maps the component's reply onto this method's result: a reply of "0" becomes "1", and
        /// any other reply becomes "0". For example, "-5" gives "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            string str;
            try
            {
                // The component gets an empty certificate string and the fixed values 1, 0, 0, 0,
                // as VerifyData does in the client script.
                str = this.CAx.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, this.CAx, new object[] { strOrgData, "", StrDs, 1, 0, 0, 0 }).ToString();
            }
            catch
            {
                // A null reply makes ToString throw inside the try, so it also ends here as "0",
                // as does any COM error.
                return "0";
            }
            return (((((str != null) && str.ToString() != "") && (Convert.ToString(str) == "0")) ? "1" : "0"));
        }

        /// <summary>
        /// Creates the component from a CLSID different from CAInit's when CAx is null, and leaves
        /// it in CAx for later calls. It has no try block, so creation or call failures propagate.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            if (CAx == null)
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                this.CAx = Activator.CreateInstance(typeFromCLSID);
            }
            // The explicit conversions send Int16 and string values through the late-bound call
            // rather than Int32 values.
            string str = this.CAx.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, this.CAx, new object[] { OrgDate, "", Ds, Convert.ToInt16(1), Convert.ToString(0), Convert.ToInt16(0), Convert.ToInt16(0) }).ToString();
            return (((((str != null) && str.ToString() != "") && (Convert.ToString(str) == "0")) ? "0" : "1"));
        }

        /// <summary>
        /// Like GetCertDN, GetCertEncrypt, GetCertValidDate, GetDecryptSK and SignData, this has no
        /// try block. A null CAx or a failing COM call propagates as an exception, with COM errors
        /// wrapped by reflection, instead of yielding an empty result.
        /// </summary>
        public override string GetCertConext()
        {
            return this.CAx.GetType().InvokeMember("GetSelCertSign", BindingFlags.InvokeMethod, null, this.CAx, null).ToString();
        }

        public override string GetCertDN(string WhichDN)
        {
            return this.CAx.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, this.CAx, null).ToString();
        }

        public override string GetCertEncrypt()
        {
            return this.CAx.GetType().InvokeMember("GetSelCertEncrypt", BindingFlags.InvokeMethod, null, this.CAx, null).ToString();
        }

        /// <summary>
        /// Any failure, including a null CAx, yields an empty string rather than an exception;
        /// GetCertUnitName behaves the same way.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return this.CAx.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, this.CAx, null).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return this.CAx.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, this.CAx, null).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            return this.CAx.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, this.CAx, null).ToString();
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        public override string GetDecryptSK(string strData)
        {
            return this.CAx.GetType().InvokeMember("GetDeCryptSK", BindingFlags.InvokeMethod, null, this.CAx, new object[] { strData }).ToString();
        }

        /// <summary>
        /// The certificate source depends on the path. An existing file has its PEM text reduced to
        /// the Base64 body and passed to GetEnCryptByPfx; otherwise the device's GetEnCryptSK
        /// encrypts. File.Exists is false for a null or empty path, so that case takes the device
        /// branch.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string str = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBJNCA使用软证书加密");
                // Strips the armour lines and CRLF pairs, so "-----BEGIN
                // CERTIFICATE-----\r\nAAAA\r\n-----END CERTIFICATE-----" becomes "AAAA". Line
                // endings made of a lone LF are not removed and stay in the string.
                string str1 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                str = this.CAx.GetType().InvokeMember("GetEnCryptByPfx", BindingFlags.InvokeMethod, null, this.CAx, new object[] { str1, 0, strData, 0 }).ToString();
            }
            else
            {
                ShowLog("\tBJNCA使用CA锁加密");
                str = this.CAx.GetType().InvokeMember("GetEnCryptSK", BindingFlags.InvokeMethod, null, this.CAx, new object[] { strData }).ToString();
            }
            return str;
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Emits script that adds methods to EpCaObj.prototype, each looking up page objects by id
        /// through $$. CAx and JSAx must match EpClientObj's ids, and iWebOA is used for file
        /// hashing. With UseCustomLayOut the methods only return values; otherwise reads also copy
        /// results into fields whose ids start with the literal [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                // As emitted, signcer and encer start empty and this script never assigns them, so
                // InitClientCert selects both certificates, mirroring CertInit.
                builder.AppendLine("var signcer = ''; var encer ='';");
                builder.AppendLine("EpCaObj.prototype.InitClientCert = function () { if(signcer=='') $$('CAx').SelectCert(1); if(encer=='') $$('CAx').SelectCert(2); return true;}");
                builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').GetCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('CAx').GetCertUnitName(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('CAx').GetSelCertSign(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').GetSelCertEncrypt(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum, QianZhangInfo and ReadQianZhangInfo call JSAx, the second object
                // EpClientObj declares, rather than CAx.
                builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('JSAx').ReadSerial(4); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try { return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').GetCertValidDate(); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').SignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData is true only when DataVerify replies 0, the same reply that the
                // server-side DataVerify maps to "1".
                builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0)==0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile signs the hash from iWebOA.HashFile, not the file bytes, so VerifyFile
                // hashes the file the same way before calling DataVerify.
                builder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CAx').SignData(hashValue, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CAx').DataVerify(hashValue, '', SignInfo, 1, 0, 0, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').GetEnCryptSK(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Decrypt appends ex.description to its message, unlike the other wrappers, so the
                // component's own error text reaches ThrowEx.
                builder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').GetDeCryptSK(JiaMiData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                builder.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').GetCertDN(); }");
                builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            else
            {
                builder.AppendLine("var signcer = ''; var encer ='';");
                builder.AppendLine("EpCaObj.prototype.InitClientCert = function () { if(signcer=='') $$('CAx').SelectCert(1); if(encer=='') $$('CAx').SelectCert(2); return true;}");
                builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').GetCertSN(); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').GetCertUnitName(); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').GetSelCertSign();$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn =  $$('CAx').GetSelCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try { var rtn = '';$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').GetCertValidDate(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // In this layout SignData stores the input in [PID]OrgData before signing and the
                // signature in [PID]DS afterwards. The methods after it write no fields.
                builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').SignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0)==0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                builder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CAx').SignData(hashValue, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CAx').DataVerify(hashValue, '', SignInfo, 1, 0, 0, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').GetEnCryptSK(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').GetDeCryptSK(JiaMiData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                builder.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').GetCertDN(); }");
                builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            return builder;
        }

        /// <summary>
        /// Emits zero-size object tags whose ids, CAx and JSAx, are the handles the EpClientJS
        /// script looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' height='0' width='0' id='CAx'  ></object>");
            builder.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return builder;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }

        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// Passes 0 as the second argument, matching the client script's SignData call.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            return this.CAx.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, this.CAx, new object[] { strData, 0 }).ToString();
        }

        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
