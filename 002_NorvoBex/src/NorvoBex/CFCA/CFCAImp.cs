/*
 * Adapts a set of COM components to the CommonCA contract by calling them late-bound. CAInit
 * creates signing, verifying and encrypting objects from fixed CLSIDs and takes a decrypting
 * ActiveX control from a new Form1; later methods reach these objects through InvokeMember. Most
 * members read the shared fields without creating them, so CAInit must run before them, and
 * CAClose drops the references. Besides these in-process calls, the class emits HTML object tags
 * and JavaScript prototype methods that drive the same components from a browser page.
 * GetEncryptSK chooses between a certificate file and the device, and in the device case writes a
 * certificate taken from the result to a text file.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.IO;
using System.Reflection;
using AxDECRYPTAXLib;

namespace NorvoBex.CFCA
{
    /// <summary>
    /// Holds the COM objects as plain object references, so every call is a reflection call by
    /// member name and a wrong name or argument list only fails at run time.
    /// </summary>
    class CFCAImp : CommonCA
    {

        /// <summary>
        /// Signing object, used for certificate selection (SelectCert), certificate queries and
        /// SignData; set in CAInit, cleared in CAClose.
        /// </summary>
        public object g_clsCFSign = null;
        /// <summary>
        /// Verifying object used by DataVerify; DataVerifyOnServer creates it again from the same
        /// CLSID when it is null.
        /// </summary>
        public object g_clsCFVerify = null;
        /// <summary>
        /// Encrypting object used only by GetEncryptSK.
        /// </summary>
        public object g_clsCFEncryptData = null;
        /// <summary>
        /// Decrypting control taken from the form built in CAInit; GetEncryptSK uses it to extract
        /// a certificate, and GetDecryptSK uses it to decrypt.
        /// </summary>
        public AxDeCryptAx axDeCryptAx1 = null;
        /// <summary>
        /// Keeps the hosting form referenced after CAInit; CAClose does not clear it.
        /// </summary>
        private Form1 frm = null;

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that changes an element changes
        /// it for every later call.
        /// </summary>
        private string[] ProgIDS = { "XSPDFCOMSDKEP.ActiveXCtrl.1","DECRYPTAX.DeCryptAxCtrl.1" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the three COM objects in order, then the form, and returns 1. Any exception is
        /// logged with its stack trace and yields 0, but objects created before the failure stay
        /// assigned. CAType is not read. Type.GetTypeFromCLSID does not throw for an unregistered
        /// CLSID by default, so that case surfaces at Activator.CreateInstance.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type typeCFSign = Type.GetTypeFromCLSID(new Guid("5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA"));
                g_clsCFSign = Activator.CreateInstance(typeCFSign);


                Type typeCFVerify = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(typeCFVerify);

                Type typeCFEncryptData = Type.GetTypeFromCLSID(new Guid("0316BA2A-ED6C-45A3-996C-407E44976EAE"));
                g_clsCFEncryptData = Activator.CreateInstance(typeCFEncryptData);

                // The decrypting control lives on a Windows Forms form, so a Form1 is built only
                // to reach its axDeCryptAx1 field.
                frm = new Form1();

                axDeCryptAx1 = frm.axDeCryptAx1;

                
                return 1;
            }
            catch (Exception exp)
            {
                ShowLog("CFCA初始化异常：" + exp.Message + Environment.NewLine + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only nulls the references. It does not release the COM objects explicitly, and later
        /// calls on the signing, encrypting or decrypting members then throw
        /// NullReferenceException.
        /// </summary>
        public override void CAClose()
        {

            g_clsCFSign = null;
            g_clsCFVerify = null;
            g_clsCFEncryptData = null;
            axDeCryptAx1 = null;
        }

        /// <summary>
        /// Probes the device by asking the signing object for its selected certificate. A non-empty
        /// string gives 1. An empty string gives 0, and so does any exception, including a null
        /// result whose ToString throws. CertType, szSignCert and szEncCert are not used.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                //测试锁是否插好 获取使用者枚举值 验证
                object certvalue = g_clsCFSign.GetType().InvokeMember("GetSelCertSign", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { });
                if (certvalue.ToString() != "")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception)
            {              
                return 0;
            }
        }

        /// <summary>
        /// Selects entry 1 on the signing object before reading the serial number. Unlike CertInit,
        /// it has no try block, so COM errors reach the caller.
        /// </summary>
        public override string GetCertSN()
        {
            g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
            object certsn = g_clsCFSign.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { });
            return certsn.ToString();
        }


        /// <summary>
        /// 获取证书使用者单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            // Reads from g_clsCFSign without calling SelectCert first, and turns any failure,
            // including a null result, into an empty string.
            try
            {
                object value = g_clsCFSign.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] {  });
                return value.ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
          
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Has no SelectCert call and no try block, so exceptions propagate, and a null result
            // throws at ToString.
            object certDN = g_clsCFSign.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { });
            return certDN.ToString();
        }

        /// <summary>
        /// WhichDN is ignored; every call makes the same parameterless GetCertDN request.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            object certDN = g_clsCFSign.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { });
            return certDN.ToString();
        }

        /// <summary>
        /// 证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // Selects entry 1 and returns GetCertConext as text. GetCertEncrypt calls the same
            // member after selecting entry 2.
            g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 1 });
            object certConext = g_clsCFSign.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { });
            return certConext.ToString();

        }

        /// <summary>
        /// Passes strData and nDigest through unchanged. On failure it logs the message, the stack
        /// trace and the original text, then returns an empty string instead of throwing.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                object returnValue = g_clsCFSign.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { strData, nDigest });
                return returnValue.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("CFCA签名异常：" + exp.Message + Environment.NewLine + exp.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Forwards all seven arguments in their declared order and returns the component's answer
        /// as text. On failure it logs the inputs and returns "0", so callers cannot tell a thrown
        /// error from a "0" result.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object returnValue = g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] { strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify });
                return returnValue.ToString();
            }
            catch(Exception exp)
            {
                ShowLog("CFCA验签异常：" + exp.Message + Environment.NewLine + exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
            
        }

        /// <summary>
        /// Runs the local verifying object with fixed trailing arguments (0, "", 0, 1), the same
        /// values the emitted VerifyData script uses. It then inverts the result: a component
        /// result of "1" returns "0", and any other value, including null, returns "1". There is no
        /// try block, so COM errors propagate.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {            
            //CFCA会不定期更新验签算法，在服务端验签会产生不兼容问题，所以改回客户端验签
            if (g_clsCFVerify == null)
            {
                Type typeCFVerify = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
                g_clsCFVerify = Activator.CreateInstance(typeCFVerify);
            }

            object returnValue = g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[] {OrgDate, Cer, Ds,(short)0, "",(short)0,(short)1 });
            if (returnValue != null && Convert.ToString(returnValue) == "1")
                return "0";
            else
                return "1";
        }

        /// <summary>
        /// Selects entry 2 and reads GetCertConext, which gives this method a different result from
        /// GetCertConext on the same object. The selection stays at 2 afterwards.
        /// </summary>
        public override string GetCertEncrypt()
        {
            //获取加解密证书公钥
            g_clsCFSign.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { 2 });
            object certConext = g_clsCFSign.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, g_clsCFSign, new object[] { });
            return certConext.ToString();

        }


        /// <summary>
        /// File.Exists returns false for a null, empty or missing path, so all of those take the
        /// device branch. An existing file is passed with the data to GetEnCryptSKEx. Errors from
        /// either encryption call propagate.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            //数字信封加密
            string sk = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tCFCA使用软证书加密");
                object returnValue2 = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSKEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData, strCertPath  });
                sk = returnValue2.ToString();
            }
            else
            {
                //加密使用CA锁
                ShowLog("\tCFCA使用CA锁加密");
                // After encrypting with the device, the result is handed to the decrypting control
                // to extract a certificate, which WriteCert stores as CertContent.txt.
                object returnValue2 = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSK", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new object[] { strData });
                sk = returnValue2.ToString();

                // Failures in the extraction or the file write are swallowed, so sk is still
                // returned when no certificate file was written.
                try
                {
                    String content = axDeCryptAx1.GetCertFromTwiceEncryptedSK(sk);
                    WriteCert(content);
                    


                }
                catch (Exception)
                {
                }
                
               
            }

            return sk;
        }


        /// <summary>
        /// Delegates directly to the decrypting control. With no CAInit, or after CAClose, the
        /// field is null and this throws.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {            
            return axDeCryptAx1.GetDeCryptSK(strData);
        }
     

        /// <summary>
        /// Builds JavaScript that assigns methods on EpCaObj.prototype. These methods call page
        /// elements by the ids emitted in EpClientObj (DigitalSignOCX, DSVerifyOCX, EncryptOCX,
        /// DeCryptOCX and CFAx) and report failures through ThrowEx. VerifyData and VerifyFile turn
        /// the component's '1' into true. When UseCustomLayOut is true, the methods only return
        /// their values.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder returnvalue = new StringBuilder();
            if (UseCustomLayOut)
            {
                returnvalue.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                returnvalue.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('DeCryptOCX').GetDeCryptSK(JiaMiData);if(rtn==''){alert ('解密失败！！！');}else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                returnvalue.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
                returnvalue.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
            }
            else
            {
                // In this branch, several getters and SignData also copy their results into page
                // fields whose ids carry the literal [PID] prefix. SignData stores both the
                // original data and the signature. The remaining methods match the other branch.
                returnvalue.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                returnvalue.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                returnvalue.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('DeCryptOCX').GetDeCryptSK(JiaMiData);if(rtn==''){alert ('解密失败！！！');}else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                returnvalue.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
                returnvalue.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
            }

            
            return returnvalue;
        }

        /// <summary>
        /// Emits zero-size object tags for five COM classes. The first three use the same CLSIDs
        /// that CAInit instantiates, and the ids must match the names used in the script from
        /// EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder returnvalue = new StringBuilder();            
            returnvalue.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            returnvalue.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            returnvalue.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            returnvalue.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            returnvalue.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");

            return returnvalue;
        }

        /// <summary>
        /// Returns an empty name; EpClientJS4JS below likewise returns an empty builder.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder returnvalue = new StringBuilder();
            return returnvalue;
        }


        public override string ZhengShuType()
        {
            return "2";
        }

        //<summary>
        //写证书临时文件
        //</summary>
        public void WriteCert(string CertContent)
        {
            // Uses a NorvoBex folder under Application.StartupPath, creating it if needed. If that
            // step throws, it uses the root of the current web request's application instead.
            string FilePath = "";
            try
            {
                FilePath = Application.StartupPath + "\\NorvoBex";
                if (!Directory.Exists(FilePath))
                    Directory.CreateDirectory(FilePath);
            }
            catch (Exception exp)
            {
                FilePath = HttpContext.Current.Server.MapPath("~");
                if (!Directory.Exists(FilePath))
                    Directory.CreateDirectory(FilePath);
            }


            // The old file is deleted first so the new content replaces it. If the delete fails,
            // the failure is only logged, and because the file is then opened for Append, the new
            // bytes follow the old content.
            string strfile = FilePath + "\\CertContent.txt";
            try
            {
                if (File.Exists(strfile))
                    File.Delete(strfile);
            }
            catch (Exception exp)
            {
                ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }

            FileStream fs = File.Open(strfile, FileMode.Append, FileAccess.Write);
            // Encoding.GetBytes writes no UTF-8 byte order mark, so the file holds only the
            // certificate text.
            Byte[] SigBuffer = System.Text.Encoding.UTF8.GetBytes(CertContent);
            fs.Write(SigBuffer, 0, SigBuffer.Length);
            fs.Close();
        }

        /// <summary>
        /// This class implements the server-side members below (GetServerCer, DataVerifyOnServer2,
        /// SignDataOnServer, GetRandomData) as empty strings, with no COM call.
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
