/*
 * Wraps a COM certificate component, created from a fixed CLSID and driven only through reflection
 * InvokeMember calls, behind the CommonCA operations for reading certificates, signing, verifying,
 * encrypting and decrypting. CAInit creates the instance and stores it in g_clsLNCA. Every other
 * method that calls the component reads that field, so CAInit must run first. CAClose drops the
 * reference, and only DataVerifyOnServer recreates it by itself. A second group of methods emits
 * page script and object tags that expose the same component calls to a browser through EpCaObj
 * prototype methods. Several overrides return fixed or empty values without touching the
 * component.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace NorvoBex.LNCA
{
    internal class LNCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so every caller shares this one array instance; changing an
        /// element changes what later calls see.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "LNCATOOLKITS.LNCAToolkitsCtrl.2" };

        /// <summary>
        /// Typed as object, so each member is reached by its string name through InvokeMember and
        /// checked only at run time. It is null before CAInit and after CAClose. Methods without a
        /// try block then throw NullReferenceException, while CertInit, GetCertUnitName and
        /// DataVerify turn it into their failure value.
        /// </summary>
        private object g_clsLNCA;

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CAType plays no part; the same CLSID is activated every time. Returns 1 once the
        /// instance is stored, or 0 if resolving or creating the COM type throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                #region 后期绑定
                Type typcls;
                typcls = Type.GetTypeFromCLSID(new Guid("6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9"));
                g_clsLNCA = Activator.CreateInstance(typcls);
                #endregion
                return 1;
            }
            catch (System.Exception e)
            {
                // The exception text goes to the user in a blocking message box, and the caller
                // sees only the 0.
                MessageBox.Show(e.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            g_clsLNCA = null;
        }

        /// <summary>
        /// CertType, szSignCert and szEncCert are not passed on; the component is always
        /// initialised with InitClientCertEx(0). The component reports success as 0, which is
        /// mapped to this class's success value 1. Any other result, or an exception, gives 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            #region 后期绑定
            try
            {
                int ret1 = Convert.ToInt32(g_clsLNCA.GetType().InvokeMember("InitClientCertEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { 0 }));
                if (ret1 != 0)
                {
                    return 0;
                }
                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
            #endregion
        }

        /// <summary>
        /// 获取证书证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // No try block here, so a COM failure propagates to the caller; only a null result is
            // turned into an empty string.
            object objExecRtn = g_clsLNCA.GetType().InvokeMember("ClientSignCertSN", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { });
            if (objExecRtn != null)
                return objExecRtn.ToString();
            return "";
        }

        /// <summary>
        /// 获取证书使用者名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                #region 后期绑定
                // Unlike GetCertSN, every exception is swallowed here, so an empty string means
                // either an empty name or a failed call.
                object objExecRtn = g_clsLNCA.GetType().InvokeMember("ClientSignCertCN", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { });
                if (objExecRtn != null)
                    return objExecRtn.ToString();
                return "";
                #endregion
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            #region 后期绑定
            // Argument 1 is the same value the page-side CertYouXiaoQi passes. The result is
            // converted without a null check.
            object ValidDate = g_clsLNCA.GetType().InvokeMember("ReadCertEndValidityTime", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { 1 });
            return ValidDate.ToString();
            #endregion
        }

        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is ignored and the same fixed DN text is always returned. The client
            // script's Bfjg returns the identical string, so a change here should be made there as
            // well.
            return "CN = LNCA OU = lnca O = Liaoning Digital Certificate Authority Management Co.Ltd L = Shenyang S = Liaoning C = CN";
        }

        public override string GetCertConext()
        {
            #region 后期绑定
            // Same component call as the page-side SignCert. A null result throws on ToString.
            object objExecRtn = g_clsLNCA.GetType().InvokeMember("ClientSignCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { });
            return objExecRtn.ToString();
            #endregion
        }

        public override string SignData(string strData, short nDigest)
        {
            #region 后期绑定
            // nDigest is not used; the algorithm identifiers and flags are fixed. The argument
            // list is identical to the page-side SignData, so server-side and browser-side signing
            // call the component the same way.
            object OrgRtnStr = g_clsLNCA.GetType().InvokeMember("SignDataEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { strData, "1.3.14.3.2.26", 0, 0, "1.2.840.113549.1.9.16.1.4", 0, "" });
            return OrgRtnStr.ToString();
            #endregion
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                #region 后期绑定
                // Loads the signer's certificate into the component (first argument, second
                // empty), and only a return of exactly 1 allows verification to go ahead. nDigest,
                // strAddress, intPort and intSerVerify play no part. Result convention: "1" means
                // verified, "0" means any failure.
                object retLNCA = g_clsLNCA.GetType().InvokeMember("InitThirdCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { strCer, "" });
                if (Convert.ToInt32(retLNCA) != 1)
                {
                    return "0";
                }

                // This must follow InitThirdCert because no certificate is passed here; the
                // component checks against the one loaded by the previous call.
                object OrgRtnStrLNCA = g_clsLNCA.GetType().InvokeMember("VerifySignEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { strOrgData, StrDs, 4 });

                // Convert.ToString turns a null result into an empty string, so null and empty
                // both count as a failed verification.
                if (string.IsNullOrEmpty(Convert.ToString(OrgRtnStrLNCA)))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
                #endregion
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Same two-step check as DataVerify but with the codes reversed: "0" means verified and
        /// "1" means failure, including exceptions. It also creates and stores the component itself
        /// if the field is null.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Creation sits outside the try block, so an activation failure propagates to the
            // caller instead of becoming "1". The new instance stays in the field for later calls.
            if (g_clsLNCA == null)
            {
                #region 后期绑定
                Type typcls;
                typcls = Type.GetTypeFromCLSID(new Guid("6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9"));
                g_clsLNCA = Activator.CreateInstance(typcls);
                #endregion
            }

            try
            {
                #region 后期绑定
                object retLNCA = g_clsLNCA.GetType().InvokeMember("InitThirdCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { Cer, "" });
                if (Convert.ToInt32(retLNCA) != 1)
                {
                    return "1";
                }

                object OrgRtnStrLNCA = g_clsLNCA.GetType().InvokeMember("VerifySignEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { OrgDate, Ds, 4 });

                if (string.IsNullOrEmpty(Convert.ToString(OrgRtnStrLNCA)))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
                #endregion
            }
            catch (System.Exception)
            {
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            #region 后期绑定
            // Returns the encryption certificate, as the page-side EncCert does; no null check
            // before ToString.
            object objExecRtn = g_clsLNCA.GetType().InvokeMember("ClientEncCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { });
            return objExecRtn.ToString();
            #endregion
        }

        /// <summary>
        /// Chooses between two paths. If strCertPath names an existing file, encrypts for that
        /// file's certificate; otherwise uses the token's own certificate. A null or empty path
        /// makes File.Exists false, so it takes the token path. Returns an empty string when the
        /// file's certificate is not accepted.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string retVal = "";

            if (File.Exists(strCertPath))
            {
                ShowLog("\tLNCA使用软证书加密");
                // Removing only the PEM marker lines leaves the base64 body, including its line
                // breaks, which the component receives as the certificate text.
                string ss = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                // Here the certificate goes in the second argument slot, unlike DataVerify, which
                // passes it first.
                object ec = g_clsLNCA.GetType().InvokeMember("InitThirdCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { "", ss });


                // Success for this form of InitThirdCert is 2, not the 1 that DataVerify expects;
                // any other value skips encryption and leaves retVal empty.
                if (Convert.ToInt32(ec) == 2)
                {
                    // Set to 1 before encrypting on both paths. The component property is invoked
                    // as a method.
                    g_clsLNCA.GetType().InvokeMember("SubjectIdentifierType", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { 1 });


                    // Mode 3 is used for the loaded file certificate, against mode 1 on the token
                    // path; the algorithm identifier is the same in both.
                    object returnValue = g_clsLNCA.GetType().InvokeMember("EncryptDataEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { strData, 3, "1.2.840.113549.3.7" });

                    retVal = returnValue.ToString();
                }
            }
            else
            {
                // Token path: mode 1 with the same arguments as the page-side Encrypt.
                ShowLog("\tLNCA使用CA锁加密");
                g_clsLNCA.GetType().InvokeMember("SubjectIdentifierType", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { 1 });

                object returnValue = g_clsLNCA.GetType().InvokeMember("EncryptDataEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { strData, 1, "1.2.840.113549.3.7" });

                retVal = returnValue.ToString();
            }

            return retVal;
        }

        public override string GetDecryptSK(string strData)
        {
            #region 后期绑定
            // The page-side Decrypt calls InitClientCertEx(0) before DecryptDataEx; this method
            // does not, so it relies on whatever state the component already holds. An empty
            // result is returned as-is, not raised as an error.
            object returnValue = g_clsLNCA.GetType().InvokeMember("DecryptDataEx", System.Reflection.BindingFlags.InvokeMethod, null, g_clsLNCA, new Object[] { strData, 0 });
            return returnValue.ToString();
            #endregion
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Always returns an empty builder.
            StringBuilder retClientJs = new StringBuilder();
            return retClientJs;
        }

        /// <summary>
        /// Emits one script line for each EpCaObj prototype method. Each calls the page object
        /// looked up by $$ with id LNCAToolkits1 or Ax, which EpClientObj declares, and reports
        /// failures through ThrowEx. The custom-layout branch only returns values. The other branch
        /// also writes the reader results into page fields whose ids begin with the literal [PID]
        /// text.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder retClientJs = new StringBuilder();
            if (UseCustomLayOut)//使用自定义格式
            {
                // True when InitClientCertEx(0) returns 0, the same success rule CertInit applies.
                retClientJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {return ($$('LNCAToolkits1').InitClientCertEx(0) == 0);}");
                retClientJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('LNCAToolkits1').ClientSignCertSN();}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('LNCAToolkits1').ClientSignCertCN();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('LNCAToolkits1').ClientSignCert();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('LNCAToolkits1').ClientEncCert();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('LNCAToolkits1').ReadCertSubjectKeyID(1);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('LNCAToolkits1').ReadCertEndValidityTime(1);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('LNCAToolkits1').SignDataEx(OrgData, '1.3.14.3.2.26', 0, 0, '1.2.840.113549.1.9.16.1.4', 0, '');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Same rule as DataVerify: the certificate must load with result 1, then a
                // non-empty VerifySignEx result means verified.
                retClientJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if ($$('LNCAToolkits1').InitThirdCert(SingCerInfo, '') != 1) {ThrowEx('初始化第三方签名证书失败！');return false;} return ($$('LNCAToolkits1').VerifySignEx(OrgData, SinInfo, 4) != '');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Hashes the file with HashFile and signs that hash with the same arguments
                // SignData uses; VerifyFile below verifies against the same hash.
                retClientJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('LNCAToolkits1').SignDataEx($$('LNCAToolkits1').HashFile(FilePath, '1.3.14.3.2.26'), '1.3.14.3.2.26', 0, 0, '1.2.840.113549.1.9.16.1.4', 0, '');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ if ($$('LNCAToolkits1').InitThirdCert(SingCerInfo, '') != 1) {ThrowEx('初始化第三方签名证书失败！');return false;} return ($$('LNCAToolkits1').VerifySignEx($$('LNCAToolkits1').HashFile(FilePath, '1.3.14.3.2.26'), SinInfo, 4) != '');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('LNCAToolkits1').EncryptDataEx(OrgData, 1, '1.2.840.113549.3.7');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty decrypt result becomes an Error that carries the component's
                // ErrorMessage, so the ThrowEx text includes it through ex.description.
                retClientJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('LNCAToolkits1').InitClientCertEx(0); var rtn=$$('LNCAToolkits1').DecryptDataEx(JiaMiData,0);if(rtn==''){throw(new Error(-1,$$('LNCAToolkits1').ErrorMessage))}return rtn}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                retClientJs.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = LNCA OU = lnca O = Liaoning Digital Certificate Authority Management Co.Ltd L = Shenyang S = Liaoning C = CN';}");
                // Returns 1 whatever password is passed.
                retClientJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");

                return retClientJs;
            }
            else
            {
                retClientJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {return ($$('LNCAToolkits1').InitClientCertEx(0) == 0);}");
                // From here on, each reader stores its result in a [PID]-prefixed field before
                // returning it. SignData also stores the input as OrgData and the signature as DS.
                retClientJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('LNCAToolkits1').ClientSignCertSN(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('LNCAToolkits1').ClientSignCertCN(); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('LNCAToolkits1').ClientSignCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('LNCAToolkits1').ClientEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('LNCAToolkits1').ReadCertSubjectKeyID(1); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('LNCAToolkits1').ReadCertEndValidityTime(1); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // From ReadQianZhangInfo down to CheckPin the lines match the custom-layout branch
                // word for word, so an edit to one branch must be repeated in the other.
                retClientJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('LNCAToolkits1').SignDataEx(OrgData, '1.3.14.3.2.26', 0, 0, '1.2.840.113549.1.9.16.1.4', 0, ''); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if ($$('LNCAToolkits1').InitThirdCert(SingCerInfo, '') != 1) {ThrowEx('初始化第三方签名证书失败！');return false;} return ($$('LNCAToolkits1').VerifySignEx(OrgData, SinInfo, 4) != '');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('LNCAToolkits1').SignDataEx($$('LNCAToolkits1').HashFile(FilePath, '1.3.14.3.2.26'), '1.3.14.3.2.26', 0, 0, '1.2.840.113549.1.9.16.1.4', 0, '');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ if ($$('LNCAToolkits1').InitThirdCert(SingCerInfo, '') != 1) {ThrowEx('初始化第三方签名证书失败！');return false;} return ($$('LNCAToolkits1').VerifySignEx($$('LNCAToolkits1').HashFile(FilePath, '1.3.14.3.2.26'), SinInfo, 4) != '');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('LNCAToolkits1').EncryptDataEx(OrgData, 1, '1.2.840.113549.3.7');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                retClientJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('LNCAToolkits1').InitClientCertEx(0); var rtn=$$('LNCAToolkits1').DecryptDataEx(JiaMiData,0);if(rtn==''){throw(new Error(-1,$$('LNCAToolkits1').ErrorMessage))}return rtn}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                retClientJs.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = LNCA OU = lnca O = Liaoning Digital Certificate Authority Management Co.Ltd L = Shenyang S = Liaoning C = CN';}");
                retClientJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
                return retClientJs;
            }

        }

        /// <summary>
        /// Declares both components as hidden zero-size objects. Their ids must match the names the
        /// script from EpClientJS looks up with $$, and the first uses the same CLSID that CAInit
        /// activates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objJs = new StringBuilder();
            objJs.AppendLine("<object classid='clsid:6FBE853D-0DB0-4C62-B7DC-B49E9D447AF9' height='0' width='0' id='LNCAToolkits1' ></object>");
            objJs.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax' ></object>");

            return objJs;
        }

        public override string EpClientAxdName()
        {
            // Always an empty name.
            return "";
        }

        /// <summary>
        /// 获取服务端的证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // Returns an empty string; no server certificate is read.
            return "";
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Returns an empty string for any input, which is neither the "0" nor the "1" code
            // DataVerifyOnServer uses.
            return "";
        }

        /// <summary>
        /// 服务端数据的签名
        /// </summary>
        /// <param name="strData">要签名的数据，base64串</param>
        /// <param name="nDigest">摘要算法的类型</param>
        /// <returns>签名出来的数据，base64串</returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            // Returns an empty string without signing.
            return "";
        }

        public override string GetRandomData(int length)
        {
            // Returns an empty string whatever length is asked for.
            return "";
        }
    }
}
