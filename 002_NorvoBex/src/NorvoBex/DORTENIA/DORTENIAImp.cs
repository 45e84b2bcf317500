/*
 * Adapts a client-side certificate component, created through COM from a fixed class id, to the
 * CommonCA contract. CAInit stores the component in CryptoAgent, and most other methods forward to
 * it by name through InvokeMethod, so CAInit must run first; CAClose ends that use, and
 * DataVerifyOnServer creates the component itself when it is missing. Istrue and Istrue1 record
 * whether the signing and encryption certificates are selected, so each selection happens once per
 * instance unless it failed. EpClientObj and EpClientJS emit the browser-side version: object tags
 * hosting the same component, and script making the same calls with the same arguments.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using Microsoft.Win32;




namespace NorvoBex.DORTENIA
{
    /// <summary>
    /// CAInit, CertInit, GetCertUnitName and the two verify methods turn failures into status
    /// values, while the other forwarding methods let exceptions reach the caller.
    /// </summary>
    class DORTENIAImp : CommonCA
    {
        #region 产品强制要求有的四个方法
        /// <summary>
        /// Returns the same ProgIDS array instance on every call, so a caller that writes into it
        /// changes later results.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// CA对象初始化,默认使用的证书指向是USBKEY
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {

            // CAType is ignored. The COM type for the fixed class id is resolved and instantiated;
            // any failure, such as an unregistered class, returns 0 and leaves CryptoAgent
            // unchanged. A result of 1 means only that the component exists, not that a
            // certificate is present.
            try
            {
                //1. 获取CSP对象实例              
                Guid cls_id = new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9");
                System.Type type = System.Type.GetTypeFromCLSID(cls_id);
                this.CryptoAgent = Activator.CreateInstance(type);
                return 1;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// CA对象关闭
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped: InvokeMethod then throws until CAInit runs again, and
            // Istrue and Istrue1 keep their values, so a new component is not asked to select
            // certificates again.
            CryptoAgent = null;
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
            // All three parameters are ignored. Any exception from the calls below ends the method
            // with 0, and the fields keep whatever was already stored.
            try
            {
                // The return value is discarded. This call runs before the selection calls, in the
                // same order the generated InitClientCert script uses.
                this.InvokeMethod("SetSM2CSPName", "USBKey SKF CSP For XS Provider").ToString();

                if (!Istrue)
                {
                    // Convert.ToBoolean turns the component's reply into the flag; a false reply
                    // leaves Istrue false, so the next CertInit or SignData asks again.
                    this.Istrue = Convert.ToBoolean(this.InvokeMethod("SelectCertificate", "", "", ""));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    // Istrue1 stores the returned text itself; an empty string counts as not
                    // selected and causes another attempt next time.
                    this.Istrue1 = this.InvokeMethod("SelectEncryptCertificate", "", "", "").ToString();
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// 得到证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // There is no try block, so a missing component or a failed call reaches the caller; a
            // failure raised by the component arrives wrapped by InvokeMember.
            object item = this.InvokeMethod("GetSignCertInfo", "SerialNumber");
            return item.ToString();
        }
        /// <summary>
        /// 得到使用者信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                object item = this.InvokeMethod("GetSignCertInfo", "SubjectCN");
                // Keeps the segment after the first '@': "x@Unit" gives "Unit" and "a@b@c" gives
                // "b". A name without '@' makes index 1 out of range, and the catch turns that
                // into an empty string.
                return item.ToString().Split('@')[1];
            }
            catch (Exception)
            {
                return "";
            }

        }
        /// <summary>
        /// 得到证书有效期截至时间
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Returns the component's CertTimeTo value as text, without parsing or reformatting
            // it.
            object item = this.InvokeMethod("GetSignCertInfo", "CertTimeTo");
            return item.ToString();
        }
        /// <summary>
        /// 得到颁发机构
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is not used: the signing certificate's issuer DN is returned whatever is
            // passed.
            return this.InvokeMethod("GetSignCertInfo", "IssuerDN").ToString();
        }
        /// <summary>
        /// 得到证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // This is the same value the generated SignCert script reads, so server code and page
            // script see the same text.
            return this.InvokeMethod("GetSignCertInfo", "CertContent").ToString();
        }
        #endregion


        /// <summary>
        /// 签名方法，客户端CA签名方法
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Uses the same once-only selection as CertInit, so SignData works without CertInit as
            // long as CAInit has run.
            if (!Istrue)
            {
                this.Istrue = Convert.ToBoolean(this.InvokeMethod("SelectCertificate", "", "", ""));
            }
            // nDigest is ignored. The digest name is fixed to SHA-1 with the same arguments as the
            // generated SignData script, and there is no try block.
            return this.InvokeMethod("SignMsgPKCS7", strData, "SHA-1", false).ToString();
        }

        /// <summary>
        /// 验签方法，客户端实现验签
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
                // Only StrDs and strOrgData are used; the certificate, digest, address, port and
                // server-verify arguments are ignored. The signature is checked as detached
                // against the original text.
                object item = this.InvokeMethod("VerifyMsgSignaturePKCS7Detached", StrDs, "SM2", strOrgData);
                // Returns "1" for a valid signature and "0" otherwise, the reverse of
                // DataVerifyOnServer's codes.
                if (Convert.ToBoolean(item)) return "1";
                return "0";
            }
            catch
            {
                // Any failure, including a component that was never created, counts as not
                // verified.
                return "0";
            }

        }
        /// <summary>
        /// 在网上办事大厅验签时，需要使用该方法，以保证无论后台使用什么验签程序都可以验签成功。
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0 正确 1 错误</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //1. 获取CSP对象实例               
                if (this.CryptoAgent == null)
                {
                    // Creates the component with the same class id when CAInit has not run, so
                    // server-side verification needs no prior initialization.
                    Guid cls_id = new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9");
                    System.Type type1 = System.Type.GetTypeFromCLSID(cls_id);
                    this.CryptoAgent = Activator.CreateInstance(type1);
                }
                object Guoji = this.InvokeMethod("VerifyMsgSignaturePKCS7Detached", Ds, "SM2", OrgDate);
                if (Convert.ToBoolean(Guoji)) return "0";
                return "1"; ;
            }
            catch (Exception)
            {
                // Any exception, including a failure to create the component, is reported as
                // invalid.
                return "1";
            }

        }
        /// <summary>
        /// 得到加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Reads the encryption certificate content; exceptions propagate to the caller.
            return this.InvokeMethod("GetEncryptCertInfo", "CertContent").ToString();
        }



        /// <summary>
        /// Picks one of two encryption paths by whether strCertPath names an existing file. With a
        /// file, the data is enveloped to that file's certificate; otherwise no certificate is
        /// passed. Either way the component's result is returned as text.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                this.ShowLog("\tZHYCA使用软证书加密");
                // Strips the PEM armor lines and then every CR and LF, leaving the base64 body:
                // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nQQ==\r\n-----END CERTIFICATE-----"
                // becomes "MIIBQQ==". Spaces and other whitespace are kept.
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                // Ensures the encryption certificate has been selected once, as CertInit does,
                // before the encryption call.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    this.Istrue1 = this.InvokeMethod("SelectEncryptCertificate", "", "", "").ToString();
                }
                // Passes the bare base64 certificate, the name SM2, the data and the symmetric
                // cipher name RC4.
                object item = this.InvokeMethod("EncryptMsgCMSEnvelopeEx_ByCert", strCert, "SM2", strData, "RC4");
                return item.ToString();
            }
            else
            {
                this.ShowLog("\tZHYCA使用CA锁加密");
                // Same once-only selection as in the file branch.
                if (string.IsNullOrEmpty(Istrue1))
                {
                    this.Istrue1 = this.InvokeMethod("SelectEncryptCertificate", "", "", "").ToString();
                }
                // No certificate argument is passed, which matches the generated Encrypt script.
                object item = this.InvokeMethod("EncryptMsgCMSEnvelopeEx", strData, "RC4");
                return item.ToString();
            }

        }
        /// <summary>
        /// Decrypts through the component with the name SM2; exceptions propagate to the caller.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            object item = this.InvokeMethod("DecryptMsgCMSEnvelopeEx", strData, "SM2");
            return item.ToString();
        }

        /// <summary>
        /// 客户端控件辅助函数
        /// 根据实际情况生成需要的JS辅助函数
        /// </summary>
        /// <returns>辅助用的JS代码块</returns>
        public override StringBuilder EpClientJS()
        {
            // Both branches build the script from literal lines and share the state variables and
            // init helpers. They differ in that the non-custom layout also copies values into page
            // elements, and in how Decrypt is written.
            StringBuilder sb = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                // istrue and istrue1 are the page's copies of Istrue and Istrue1. SignInit and
                // EncryInit select a certificate only while these show no selection, and call
                // ThrowEx when selection still fails.
                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                // Follows CertInit's order but selects only the signing certificate; the
                // encryption certificate is selected later by EncCert and Encrypt through
                // EncryInit.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CryptoAgent').SetSM2CSPName('USBKey SKF CSP For XS Provider'); SignInit();return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same '@' split as GetCertUnitName: "x@Unit" yields "Unit".
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum, QianZhangInfo and GetLocalSignature use the JSAx object emitted by
                // EpClientObj instead of CryptoAgent.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Uses the same arguments as the server's SignData.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData and VerifyFile ignore the certificate argument and check a detached
                // signature, as DataVerify does. They return the component's result directly
                // instead of a "1"/"0" string.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'SM2', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Sets the provider name first and treats a false result from that call, or an
                // empty decryption, as failure: it alerts and returns an empty string. After an
                // exception it asks the component for its last error text.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var decryptmessage = '';var selectcertrest = false ;selectcertrest = $$('CryptoAgent').SetSM2CSPName('USBKey SKF CSP For XS Provider') ;if (!selectcertrest) {alert('解密失败！！'); return '';} decryptmessage =  $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');if (!decryptmessage) {alert('解密失败！！'); return '';} return decryptmessage; }catch(ex){ var errorDesc = $$('CryptoAgent').GetLastErrorDesc();ThrowEx('解密过程出现异常，可能的原因：'+errorDesc);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}");
                sb.AppendLine("EpCaObj.prototype.GetLocalSignature = function(rtn){ return $$('JSAx').XSReadLineTime(rtn); };");
            }
            else
            {
                sb.AppendLine("var istrue =false;var istrue1='';");
                sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { $$('CryptoAgent').SetSM2CSPName('USBKey SKF CSP For XS Provider'); SignInit();return true;}");
                // In this layout each reader also writes its value into a page element whose id
                // contains the [PID] token, so the value reaches the page as well as the caller.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]DS').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the original text in the [PID]OrgData element before signing, and the
                // signature in [PID]DS afterwards.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, 'SM2', FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Calls the component directly and reports ex.description on failure, without the
                // provider-name step of the custom layout.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}");
                sb.AppendLine("EpCaObj.prototype.GetLocalSignature = function(rtn){ return $$('JSAx').XSReadLineTime(rtn); };");
            }

            return sb;
        }//EpClientObj 必须与代码相匹配
        /// <summary>
        /// 客户端实现对象标签生成
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The classid is the GUID CAInit uses, and the ids CryptoAgent and JSAx are the names
            // the script looks up with $$, so both sides must change together. Zero width and
            // height keep the objects invisible.
            sb.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;

        }//必须与JS代码匹配

        /// <summary>
        /// 通过后期绑定调用CA控件对象的方法
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private object InvokeMethod(string methodName, params object[] args)
        {
            // Late-binds by name on the COM object's runtime type and passes args by position, so
            // nothing is checked before the call. A null CryptoAgent throws
            // NullReferenceException, and errors from the component come back wrapped in
            // TargetInvocationException.
            return this.CryptoAgent.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null, this.CryptoAgent, args);
        }

        /// <summary>
        /// Both entries are empty strings; GetProgID hands out this array.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// CA客户端控件签名对象
        /// </summary>
        private object CryptoAgent = null;
        /// <summary>
        /// 签名证书是否已选择
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the text returned by SelectEncryptCertificate. While it is empty, CertInit and
        /// GetEncryptSK try the selection again.
        /// </summary>
        private string Istrue1 = "";
        /// <summary>
        /// Returns an empty name for this provider.
        /// </summary>
        public override string EpClientAxdName()
        {
            return ""; ;
        }
        /// <summary>
        /// Returns an empty builder, so this provider adds no script for this hook.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        /// <summary>
        /// Returns the fixed code "2" reported as this provider's certificate type.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// This method, DataVerifyOnServer2, SignDataOnServer and GetRandomData all return empty
        /// strings without calling the component.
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


        /// <summary>
        /// length is ignored, and the result is empty whatever is requested.
        /// </summary>
        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
