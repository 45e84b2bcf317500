/*
 * Implements the CommonCA contract for a hardware-key certificate provider by combining a
 * late-bound COM signing object (signx) with an ActiveX control (Axbase64ocx1) that a hidden Form1
 * hosts. CAInit must run first, because nearly every member dereferences these fields without
 * checking them; DataVerifyOnServer alone creates signx on demand. The certificate-reading and
 * signing members first call XJCA_KeyInsert with the provider name through reflection, then read
 * from the COM object or from the control once its cspName is set. EpClientObj and EpClientJS
 * produce the matching browser objects and script that repeat these call sequences in the page.
 * Several server-side overrides return fixed values.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Axbase64ocxLib;
using System.Text;


namespace NorvoBex.BTCA
{
    internal class BTCAImp : CommonCA
    {
        /// <summary>
        /// COM object created from a CLSID; its methods are reached only through Type.InvokeMember
        /// with IgnoreCase, so a wrong member name fails only at run time.
        /// </summary>
        private object signx = null;
        /// <summary>
        /// Control taken from Form1; it reads the serial number, certificates and validity time and
        /// does envelope encryption and decryption after cspName is set.
        /// </summary>
        public Axbase64ocx Axbase64ocx1 =null;
        /// <summary>
        /// Holds the form that owns Axbase64ocx1.
        /// </summary>
        private Form1 frm = null;

        /// <summary>
        /// GetProgID reports these two empty entries.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Provider name passed as the first argument to the COM object's key calls. Separate
        /// literals with the same text are assigned to cspName and written into the browser script,
        /// so all of them must change together.
        /// </summary>
        private string csp = "CIDC Cryptographic Service Provider v1.0.0";

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CAType is not read. Returns 1 once both the COM object and the form exist, or 0 after
        /// showing the exception message in a message box.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID does not check registration; an unregistered class makes
                // CreateInstance throw, which the catch below turns into a return of 0.
                Type objType = Type.GetTypeFromCLSID(new Guid("1A90914C-7DA9-4638-B9CF-838F9DDF2AD1"));

                signx = Activator.CreateInstance(objType);
                frm = new Form1();
                // The control can only be reached through the form, so the form is created here
                // although CAInit never shows it.
                Axbase64ocx1 = frm.axbase64ocx1;
                return 1;
            }
            catch (Exception ex)
            {
               
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the references, without releasing the COM object or disposing the form.
        /// Afterwards the members that use signx or Axbase64ocx1 without a check throw
        /// NullReferenceException until CAInit runs again, while DataVerifyOnServer recreates signx
        /// itself.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
            Axbase64ocx1 = null;
        }

       

        /// <summary>
        /// Accepts any arguments and returns 1; the try block holds nothing that can throw, so the
        /// catch is never reached.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0; 
            }
        }

        #region 证书信息相关

        //获取证书序列号
        public override string GetCertSN()
        {
            // No catch here: a failing key insert or control call propagates to the caller instead
            // of producing a default value.
            Type objType = signx.GetType();
            objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });
            // cspName must be set before GetSn, so the control reads from the same provider that
            // the key insert used.
            Axbase64ocx1.cspName = "CIDC Cryptographic Service Provider v1.0.0";
            object retVal = Axbase64ocx1.GetSn();
            return retVal.ToString();
        }

        //获取证书单位名称
        public override string GetCertUnitName()
        {
            try
            {
                Type objType = signx.GetType();
                objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });
                Type objType2 = signx.GetType();
                // Gets the subject DN as one comma-separated string, which is cut apart by
                // position below.
                object v1 = objType2.InvokeMember("XJCA_GetCertDN", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });

                String s1 = v1.ToString();
                // Takes the seventh comma-separated field and the text after its first '='.
                // Example: for "CN=a,OU=b,O=c,L=d,S=e,C=f,E=Unit" the field is "E=Unit" and the
                // result is "Unit". A DN with fewer than seven fields, or a field without '=',
                // throws IndexOutOfRangeException, which the catch turns into "".
                String s2 = s1.Split(',')[6];
                String s3 = s2.Split('=')[1];
                return s3;
            }
            catch (Exception)
            {
                return "";
            }

        }
        public override string GetCertValidDate()
        {
            Type objType = signx.GetType();
            objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });

            Type objType2 = signx.GetType();
            // The certificate comes from the COM object in Base64 and goes to the control's
            // GetTime, whose result is returned as the validity text; exceptions propagate.
            object v1 = objType2.InvokeMember("XJCA_GetCertBase64", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });
            object v2 = Axbase64ocx1.GetTime(v1.ToString());
            return v2.ToString();
        }

        

        /// <summary>
        /// 证书持有人的主题专有名称
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(String WhichDN)
        {
            // Ignores WhichDN and returns a fixed DN; the script's Bfjg function returns the same
            // text.
            return "CN = XJCA OU = XJCA O = XJCA L = 新疆 S = 新疆 C = CN";
        }

        #endregion

        #region 证书与加签解密相关

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            Type objType = signx.GetType();
            objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });
            Axbase64ocx1.cspName = "CIDC Cryptographic Service Provider v1.0.0";
            // Returns the control's signing-certificate string unchanged.
            return Axbase64ocx1.SignCert();
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(String strData, short nDigest)
        {
            //通过调试取签名数据的时候，确认下面这3行代码是必须的。
            Type objType = signx.GetType();
            objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });

            // Second identical key insert; the generated SignData script also calls XJCA_KeyInsert
            // twice, so both sides follow the same sequence.
            objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });
            Type objType2 = signx.GetType();



            // nDigest is not used. The COM object signs strData under the provider name, and the
            // result is returned as text.
            object retVal = objType2.InvokeMember("XJCA_SignStr", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp, strData });


            return retVal.ToString();
        }
        #endregion

        #region 验签，加密，解密，获取加密证书 相关

        /// <summary>
        /// 验证签名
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
                Type objType2 = signx.GetType();
                // Only the original data and the signature reach the COM object; strCer, nDigest,
                // strAddress, intPort and intSerVerify are ignored, and no key insert happens
                // before verifying.
                object v1 = objType2.InvokeMember("XJCA_VerifySignStr", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { strOrgData, StrDs });
                // Result code 10000 maps to "1" (verified); any other code, or any exception, maps
                // to "0".
                if (v1.ToString() == "10000")
                    return "1";
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                // Creates the COM object here when CAInit never ran or CAClose cleared it, so
                // server-side verification also works without CAInit.
                if (signx == null)
                {
                    Type objType = Type.GetTypeFromCLSID(new Guid("1A90914C-7DA9-4638-B9CF-838F9DDF2AD1"));
                    signx = Activator.CreateInstance(objType);
                }
                Type objType2 = signx.GetType();
                object retVal = objType2.InvokeMember("XJCA_VerifySignStr", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { OrgDate, Ds });
                // The mapping is reversed from DataVerify: code 10000 returns "0", and any other
                // code or an exception returns "1". Here "0" marks a verified signature.
                if (retVal.ToString() == "10000")
                    return "0";
                else
                    return "1";
            }
            catch (Exception)
            {
                return "1";
            }
        }


        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            Type objType = signx.GetType();

            objType.InvokeMember("XJCA_KeyInsert", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { csp });
            Axbase64ocx1.cspName = "CIDC Cryptographic Service Provider v1.0.0";
            return Axbase64ocx1.EncCert();
        }

        /// <summary>
        /// 获取密钥 （旧版点击支持国密加密旧SK时使用）
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(String strData, string strCertPath)
        {
            // An existing file at strCertPath selects soft-certificate encryption through the COM
            // object, and anything else selects the key device through the control. File.Exists
            // returns false for a null or empty path, so those take the device branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tBTCA使用软证书加密");
                string PublicBase64CertString = File.ReadAllText(strCertPath);
                // Strips the PEM header and footer and every CR and LF, so the Base64 body is
                // passed as one line. Example: a header line, two Base64 lines and a footer line
                // become the two Base64 lines joined together.
                PublicBase64CertString = PublicBase64CertString.Replace("-----BEGIN CERTIFICATE-----", "");
                PublicBase64CertString = PublicBase64CertString.Replace("-----END CERTIFICATE-----", "");
                PublicBase64CertString = PublicBase64CertString.Replace("\r", "");
                PublicBase64CertString = PublicBase64CertString.Replace("\n", "");
                Type objType = signx.GetType();
                // Encrypts strData for the public key in the file through XJCA_EnByRSAandAES; this
                // branch makes no key-insert call.
                object retVal = objType.InvokeMember("XJCA_EnByRSAandAES", BindingFlags.InvokeMethod | BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Default, null, signx, new Object[] { strData, PublicBase64CertString });
                return retVal.ToString();
            }
            else
            {
                ShowLog("\tBTCA使用CA锁加密");
                // cspName is set right before the control call, so the control uses the provider
                // even when no other member set it first.
                Axbase64ocx1.cspName = "CIDC Cryptographic Service Provider v1.0.0";
                return Axbase64ocx1.XJCA_EnStr(strData);
            }
        }

        /// <summary>
        /// 解密信封 （旧版点击支持国密加密旧SK时使用）
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(String strData)
        {
            // Decryption always uses the key device through the control; unlike GetEncryptSK,
            // there is no soft-certificate branch.
            Axbase64ocx1.cspName = "CIDC Cryptographic Service Provider v1.0.0";
            return Axbase64ocx1.XJCA_DeStr(strData);
        }



        #endregion

        #region 5.0插件注入代码

        /// <summary>
        /// Builds script that redefines EpCaObj.prototype methods to reach the page objects from
        /// EpClientObj by id: signx for the COM signer, gettime for the base64 control, pExt for
        /// the device number and pObj for seals. With UseCustomLayOut the methods only return
        /// values. The other branch also writes each result into page fields whose ids start with
        /// the [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                sb.AppendLine("var SignSn = ''; var EncSn = '';var _Break = true; ");
                sb.AppendLine("var csp='CIDC Cryptographic Service Provider v1.0.0';");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                // Each script method repeats the steps of the matching C# member (key insert, set
                // cspName, call the control) and calls ThrowEx with a message if anything throws.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('signx').XJCA_KeyInsert(csp);$$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0';return $$('gettime').GetSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses the same seventh-field split as GetCertUnitName, but a malformed DN ends in
                // ThrowEx instead of an empty string.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('signx').XJCA_KeyInsert(csp);return $$('signx').XJCA_GetCertDN(csp).split(',')[6].split('=')[1]; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('signx').XJCA_KeyInsert(csp); $$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; return $$('gettime').SignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ $$('signx').XJCA_KeyInsert(csp); $$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; return $$('gettime').EncCert();  }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('signx').XJCA_KeyInsert(csp); var base64cert=$$('signx').XJCA_GetCertBase64(csp); return $$('gettime').GetTime(base64cert); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The double key insert matches SignData in C#; the sCert value is never used.
                sb.AppendLine("EpCaObj.prototype.SignData = function(OrgData){try{$$('signx').XJCA_KeyInsert(csp);var sCert=$$('signx').XJCA_KeyInsert(csp);return $$('signx').XJCA_SignStr(csp,OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns a boolean, true for code 10000, rather than the "1"/"0" strings of the
                // C# verify members.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var data = $$('signx').XJCA_VerifySignStr(OrgData,SinInfo);return  data.toString()=='10000';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ $$('signx').XJCA_KeyInsert(csp);return $$('signx').XJCA_SignFile(csp,FilePath);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var data = $$('signx').XJCA_VerifySignFile(FilePath,SignInfo); return  data.toString()=='10000'; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; return $$('gettime').XJCA_EnStr(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ $$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; return $$('gettime').XJCA_DeStr(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                // ReadSealInfo(-1) collects every seal, and any other index collects only that
                // seal. Each entry is "n-name@@@image", with n counted from 1 and a "|||" after
                // every entry. The image skips its first 65 characters, is decoded with the seal
                // serial number and is re-encoded with the given alphabet. The result drops the
                // last "|||" only when longer than 10 characters: one seal "A" with image "X"
                // gives "1-A@@@X|||", exactly 10, so "" is returned. A true result from
                // LoadSignature also yields "".
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // Calls ReadSealInfo on the pObj control rather than on the script function
                // defined above.
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = XJCA OU = XJCA O = XJCA L = 新疆 S = 新疆 C = CN';}");
                // Returns 1 only when XJCA_VerifyPin reports 10000; otherwise the function returns
                // undefined, and it has no catch.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {$$('signx').XJCA_KeyInsert(csp);var a = $$('signx').XJCA_VerifyPin(csp,pwd); if(a.toString()=='10000'){return 1;}}");
            }
            else
            {
                sb.AppendLine("var SignSn = ''; var EncSn = '';var _Break = true; ");
                sb.AppendLine("var csp='CIDC Cryptographic Service Provider v1.0.0';");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                // Same steps as the custom-layout version, but the result is also stored in the
                // [PID]SN field before it is returned.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('signx').XJCA_KeyInsert(csp);$$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0';var rtn = $$('gettime').GetSn(); $$('[PID]SN').value = rtn ;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('signx').XJCA_KeyInsert(csp);var rtn = $$('signx').XJCA_GetCertDN(csp).split(',')[6].split('=')[1]; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('signx').XJCA_KeyInsert(csp); $$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; var rtn = $$('gettime').SignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ $$('signx').XJCA_KeyInsert(csp); $$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; var rtn = $$('gettime').EncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always stores and returns an empty key identifier.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { var rtn= ''; $$('[PID]CK').value=rtn; return rtn;}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('signx').XJCA_KeyInsert(csp); var base64cert=$$('signx').XJCA_GetCertBase64(csp); var rtn = $$('gettime').GetTime(base64cert); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Also records the original data in [PID]OrgData before signing and the signature
                // in [PID]DS afterwards.
                sb.AppendLine("EpCaObj.prototype.SignData = function(OrgData){try{ $$('[PID]OrgData').value=OrgData; $$('signx').XJCA_KeyInsert(csp);var sCert=$$('signx').XJCA_KeyInsert(csp);var rtn = $$('signx').XJCA_SignStr(csp,OrgData); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var data = $$('signx').XJCA_VerifySignStr(OrgData,SinInfo);return  data.toString()=='10000';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ $$('signx').XJCA_KeyInsert(csp);return $$('signx').XJCA_SignFile(csp,FilePath);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var data = $$('signx').XJCA_VerifySignFile(FilePath,SignInfo); return  data.toString()=='10000'; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; return $$('gettime').XJCA_EnStr(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ $$('gettime').cspName='CIDC Cryptographic Service Provider v1.0.0'; return $$('gettime').XJCA_DeStr(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = XJCA OU = XJCA O = XJCA L = 新疆 S = 新疆 C = CN';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {$$('signx').XJCA_KeyInsert(csp);var a = $$('signx').XJCA_VerifyPin(csp,pwd); if(a.toString()=='10000'){return 1;}}");
            }
            return sb;
        }

        /// <summary>
        /// Emits four zero-size object tags. Their ids are the names the EpClientJS script looks up
        /// with $$, so ids and script must change together. The signx class ID is the CLSID that
        /// CAInit creates, and the pObj class ID is the Guid on DDeCryptAx.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='CLSID:1A90914C-7DA9-4638-B9CF-838F9DDF2AD1' width='0' height='0' id='signx' ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:634ADAEE-BEDE-4F10-BB9E-A919CACBD465' width='0' height='0' id='gettime'></object>");
            return sb;
        }

        /// <summary>
        /// No ActiveX package name and an empty JS-for-JS script are supplied for this provider.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        #endregion

        /// <summary>
        /// The remaining overrides return fixed values: certificate type "2", and empty strings for
        /// the server certificate, the second server verification, server signing and random data
        /// whatever the arguments.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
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
