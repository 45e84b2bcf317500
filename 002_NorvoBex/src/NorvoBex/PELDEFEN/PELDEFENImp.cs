/*
 * Wraps a COM certificate control for signing, verification, envelope encryption and certificate
 * reads, and writes the matching browser script and object tags. CAInit creates the control from
 * its CLSID and keeps it in signx, which every control call here reads, so CAInit must run before
 * them and CAClose drops the instance. Most certificate reads follow one sequence: InitDialogMode
 * sets the issuer filter and dialog mode, SetSelectCertMode picks mode 0 or 1, selectcert runs the
 * selection, and GetCurrentUsedCertInfo returns a field chosen by an index. EpClientJS and
 * EpClientObj emit script and object tags that drive the same control in the browser, while the
 * server-side verification and signing members return fixed strings.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace NorvoBex.PELDEFEN
{
    /// <summary>
    /// Calls the control only by late binding through Type.InvokeMember, so member names are
    /// resolved at runtime and a wrong name or argument count surfaces as an exception from the
    /// call, not at compile time.
    /// </summary>
    class PELDEFENImp : CommonCA
    {

        /// <summary>
        /// Null until CAInit succeeds and again after CAClose; while null, every method that
        /// dereferences it throws NullReferenceException, and only GetCertUnitName and DataVerify
        /// catch that, returning "" and "0".
        /// </summary>
        private object signx = null;
        #region 公共区
        //本OCX支持的ProgID列表
        string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3",
                              "SIGNX.SignXCtrl.1"
                            };

        /// <summary>
        /// CAType is ignored. If the CLSID is not registered or the instance cannot be created, the
        /// exception is caught and 0 is returned; 1 means signx now holds a live instance.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type DynOAType;
                // Same CLSID as the object tag with id 'signx' written by EpClientObj, so server
                // and browser code talk to the same kind of control.
                Guid ProgID = new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1");
                DynOAType = Type.GetTypeFromCLSID(ProgID);
                signx = Activator.CreateInstance(DynOAType);
                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the field's own array, not a copy, so a caller that writes into it changes the
        /// list this instance reports afterwards.
        /// </summary>
        public override String[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// Only clears the reference; later calls that need signx throw until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            this.signx = null;
        }

        /// <summary>
        /// Ignores all three arguments and returns 1 without touching the control.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Sets the issuer CN filter to AHCARSA, asks startEnumCert to enumerate the "MY" store
        /// under that filter, and switches the filter to PELDEFEN when the result is anything but
        /// "0". Each certificate read calls this first, so the filter is reset before every
        /// selection.
        /// </summary>
        public void InitDialogMode()
        {
            String CertIssuer1 = "AHCARSA";
            String CertIssuer2 = "PELDEFEN";
            object Result;
            signx.GetType().InvokeMember("SetSelectCertIssuerCN", BindingFlags.SetProperty, null, signx, new object[] { CertIssuer1 });
            Result = signx.GetType().InvokeMember("startEnumCert", BindingFlags.SetProperty, null, signx, new object[] { "MY" });
            // Compares the string form, so a 0 of any numeric type keeps AHCARSA; a result of 1 or
            // -1 switches to PELDEFEN. A null result would throw here.
            if (!Result.ToString().Equals("0"))
            {
                signx.GetType().InvokeMember("SetSelectCertIssuerCN", BindingFlags.SetProperty, null, signx, new object[] { CertIssuer2 });
            }
            signx.GetType().InvokeMember("SetSelectCertDialogMode", BindingFlags.SetProperty, null, signx, new object[] { 1 });
        }

        /// <summary>
        /// Mode 0 is the mode SignData selects under, and index 4 is read from whatever certificate
        /// that selection leaves current. The selectcert result is not tested before reading, and
        /// nothing here is caught.
        /// </summary>
        public override String GetCertSN()
        {
            object t;
            String S = "";
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 0 });
            signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
            t = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.SetProperty, null, signx, new object[] { 4 });
            S = t.ToString();
            return S;
        }

        /// <summary>
        /// Same mode 0 selection as GetCertSN but reads index 8 and strips a trailing number; any
        /// exception, including a null signx, yields "".
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                object t;
                String S = "";
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                t = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.SetProperty, null, signx, new object[] { 8 });
                S = t.ToString();
                //去除使用者名称后六位的编号
                if (S.Length > 6)
                {
                    // Example: "Unit123456" has last six "123456", which parses, so "Unit" is
                    // returned; "UnitAB1234" fails to parse and is kept whole. A value of exactly
                    // six digits is kept because the length must exceed 6. int.TryParse also
                    // accepts a leading sign or whitespace, so "Name-12345" becomes "Name".
                    String temp = S.Substring(S.Length - 6, 6);
                    int p = 0;
                    if (int.TryParse(temp, out p))
                    {
                        S = S.Substring(0, S.Length - 6);
                    }
                }
                return S;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads index 6 under mode 1, the mode GetEncryptSK and GetCertEncrypt use, so the date
        /// belongs to the certificate chosen in that mode, not the one SignData uses.
        /// </summary>
        public override String GetCertValidDate()
        {
            object t;
            String S = "";
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 1 });
            signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, null);
            t = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.SetProperty, null, signx, new object[] { 6 });
            S = t.ToString();
            return S;
        }

        /// <summary>
        /// WhichDN is ignored and the control is not called; the constant lacks the L component
        /// that the script's Bfjg returns.
        /// </summary>
        public override String GetCertDN(string WhichDN)
        {
            return "CN = PELDEFEN OU = PELDEFEN O = PELDEFEN S = 安徽 C = CN";
        }

        /// <summary>
        /// Index 9 under mode 0. GetEncryptSK passes index 9 under mode 1 straight to SealEnvelope
        /// as the recipient certificate, so this is the mode 0 counterpart of that value.
        /// </summary>
        public override String GetCertConext()
        {
            object t;
            String S = "";
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 0 });
            signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, null);
            t = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.SetProperty, null, signx, new object[] { 9 });
            S = t.ToString();
            return S;
        }

        /// <summary>
        /// nDigest is ignored and sign always receives 1. Output stays "" unless selectcert and
        /// sign both return 0. Convert.ToInt32 maps a null object to 0, so a null result from
        /// either call is treated as success.
        /// </summary>
        public override String SignData(String strData, short nDigest)
        {
            object result;
            String OutData = "";
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 0 });
            result = signx.GetType().InvokeMember("selectcert", BindingFlags.InvokeMethod, null, signx, null);
            OutData = "";
            if (Convert.ToInt32(result) == 0)
            {
                object ds;
                ds = signx.GetType().InvokeMember("sign", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 1 });
                if (Convert.ToInt32(ds) == 0)
                {
                    OutData = signx.GetType().InvokeMember("GetSignResult", BindingFlags.InvokeMethod, null, signx, null).ToString();
                };
            }

            return OutData;
        }

        /// <summary>
        /// Only strOrgData, strCer and StrDs are used; note the control takes them as data,
        /// signature, certificate, not in this method's order. A control result of 0 becomes "1",
        /// anything else or any exception becomes "0".
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object ret;
                ret = signx.GetType().InvokeMember("VerifySign", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, strCer, 1, 0 });
                if (Convert.ToInt32(ret) == 0) { return "1"; }
                else { return "0"; }
            }
            catch (System.Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Finds the interop assembly next to the host: the web application's bin folder during an
        /// ASP.NET request, otherwise the Windows Forms startup folder, then looks up the verifier
        /// type by its full name.
        /// </summary>
        private System.Type GetDynCAType()
        {
            string binPath = "";
            // HttpContext.Current is null outside a request, such as in a desktop host or a
            // background thread, which selects the StartupPath branch.
            if (HttpContext.Current != null)
                binPath = HttpContext.Current.Server.MapPath("~\\bin");
            else
                binPath = Application.StartupPath;
            Assembly oAssembly;
            try
            {
                // Assembly.LoadFile needs an absolute path, which both branches above produce.
                oAssembly = Assembly.LoadFile(binPath + "\\Interop.SVS_SOFT_COMLib.dll");
            }
            catch
            {
                // The original load exception is discarded; only this message naming the DLL
                // reaches the caller.
                throw new Exception("CA模块文件[Interop.SVS_SOFT_COMLib.dll]丢失，请从DllImport获取。");
            }
            Type oType = oAssembly.GetType("SVS_SOFT_COMLib.SvsVerifyClass");
            if (oType == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return oType;
        }

        /// <summary>
        /// Returns "0" for every input without calling the control.
        /// </summary>
        public override String DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Same selection as GetCertConext but in mode 1, matching the certificate GetEncryptSK
        /// uses when no file path is given.
        /// </summary>
        public override String GetCertEncrypt()
        {
            object t;
            String S = "";
            InitDialogMode();
            signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 1 });
            signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
            t = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.SetProperty, null, signx, new object[] { 9 });
            S = t.ToString();
            return S;
        }

        /// <summary>
        /// Two sources for the recipient certificate: a PEM file at strCertPath, or, when no such
        /// file exists, the mode 1 certificate picked through the dialog. Both paths seal with '1',
        /// which in C# is a char argument, read the sealed data only on a 0 result, and finally
        /// drop the last character of any non-empty output.
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            object ret, certinfo;
            string result = "";
            // File.Exists returns false for a null, empty or missing path, so each of those takes
            // the device branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tAHCA使用软证书加密");
                // Only the two marker lines are removed; line breaks inside the base64 body stay
                // in certdata.
                string certdata = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                ret = signx.GetType().InvokeMember("SealEnvelope", BindingFlags.InvokeMethod, null, signx, new object[] { strData, certdata, '1' });
                if (Convert.ToInt32(ret) == 0)
                {
                    result = signx.GetType().InvokeMember("GetSealEnvelopeData", BindingFlags.InvokeMethod, null, signx, null).ToString();
                };
            }
            else
            {
                ShowLog("\tAHCA使用CA锁加密");
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", BindingFlags.SetProperty, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                certinfo = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", BindingFlags.SetProperty, null, signx, new object[] { 9 });
                // An empty index 9 value means no certificate was obtained, so sealing is skipped
                // and the result stays "".
                if (certinfo.ToString() != "")
                {
                    ret = signx.GetType().InvokeMember("SealEnvelope", BindingFlags.InvokeMethod, null, signx, new object[] { strData, certinfo, '1' });
                    if (Convert.ToInt32(ret) == 0)
                    {
                        result = signx.GetType().InvokeMember("GetSealEnvelopeData", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    };
                }
            }
            
            String ret1 = result.ToString();
            if (ret1.Length > 0)
            {
                // Example: "ABCDE" becomes "ABCD". The length guard keeps an empty result from
                // calling Substring with -1.
                ret1 = ret1.Substring(0, (ret1.Length - 1));
            }
            ShowLog(ret1);
            return ret1;
        }

        /// <summary>
        /// No certificate selection is made here; OpenEnvelope works on strData as given, and a
        /// nonzero result or a failed open yields "". Exceptions are not caught.
        /// </summary>
        public override String GetDecryptSK(String strData)
        {
            object ret;
            string result = "";
            ret = signx.GetType().InvokeMember("OpenEnvelope", BindingFlags.InvokeMethod, null, signx, new object[] { strData });
            if (Convert.ToInt32(ret) == 0)
            {
                result = signx.GetType().InvokeMember("GetEnvelopeData", BindingFlags.InvokeMethod, null, signx, new object[]{0}).ToString();
            }
            return result.ToString();
        }

        #endregion 公共区

        #region Http双证书客户端

        //客户端部分

        public override StringBuilder EpClientJS()
        {
            // Builds browser script that adds methods to EpCaObj.prototype and defines a global
            // InitDialogMode. UseCustomLayOut picks between two variants that call the control
            // identically; the second also writes each result into a page field whose id starts
            // with "[PID]".
            StringBuilder strBuilder = new StringBuilder();
            if (UseCustomLayOut)//控件执行布局
            {
                strBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                // The client script tries PELDEFEN first and AHCARSA second, the reverse of the
                // server-side InitDialogMode, so the two sides can pick different issuers when
                // both are present.
                strBuilder.AppendLine("function InitDialogMode(){try{var certIssuer='PELDEFEN';var certIssuer2='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);var re=$$('signx').startEnumCert('MY');if(re!=0){$$('signx').SetSelectCertIssuerCN(certIssuer2)}$$('signx').SetSelectCertDialogMode(1);}catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                // Browser form of GetCertSN: same mode 0 and index 4.
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Uses isNaN instead of int.TryParse, so results can differ: a name ending in
                // "1.2345" is stripped here but kept by GetCertUnitName.
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // Reads from the second object, id 'Ax', not from signx.
                strBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");
                strBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Unlike the other readers this does not call InitDialogMode, so the issuer filter
                // is whatever an earlier call left. On failure it alerts and returns undefined.
                strBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns a boolean, whereas the server DataVerify returns the strings "1" and
                // "0".
                strBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Hashes the file through an element with id 'iWebOA', which must exist on the
                // page; EpClientObj writes only 'signx' and 'Ax'. No SetSelectCertMode call
                // precedes selectcert.
                strBuilder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';$$('signx').SetSelectCertDialogMode(1);if(0==$$('signx').selectcert()){hashvalue=$$('iWebOA').HashFile(FilePath);if(0==$$('signx').sign(hashvalue,1)){return $$('signx').GetSignResult()}else{alert('签名失败!')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                strBuilder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('signx').VerifySign(hashvalue,SignInfo,SingCerInfo,'1','0')==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                // Browser counterpart of the device branch of GetEncryptSK, but it returns the
                // sealed data without dropping its last character.
                strBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A nonzero OpenEnvelope code is passed as the Error's second argument and read
                // back as ex.description in the message.
                strBuilder.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                // Accepts any PIN, returning 1 without calling the control.
                strBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
                strBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = PELDEFEN OU = PELDEFEN O = PELDEFEN L = 合肥市 S = 安徽 C = CN';}");
            }
            else//客户端执行布局
            {
                // Same functions as the custom-layout branch, plus writes of each result into its
                // [PID] field.
                strBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                strBuilder.AppendLine("function InitDialogMode(){try{var certIssuer='PELDEFEN';var certIssuer2='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);var re=$$('signx').startEnumCert('MY');if(re!=0){$$('signx').SetSelectCertIssuerCN(certIssuer2)}$$('signx').SetSelectCertDialogMode(1);}catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn =$$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value = rtn ;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}};var rtn= name; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                strBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {var rtn= ''; $$('[PID]CK').value=rtn; return rtn;}");
                strBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to its field before signing, so that field holds the input
                // even when signing fails and DS stays unset.
                strBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;$$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){var rtn = document.getElementById('signx').GetSignResult();$$('[PID]DS').value=rtn; return rtn;}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                strBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile, VerifyFile, Encrypt and Decrypt below match the custom branch exactly
                // and write no fields.
                strBuilder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';$$('signx').SetSelectCertDialogMode(1);if(0==$$('signx').selectcert()){hashvalue=$$('iWebOA').HashFile(FilePath);if(0==$$('signx').sign(hashvalue,1)){return $$('signx').GetSignResult()}else{alert('签名失败!')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                strBuilder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('signx').VerifySign(hashvalue,SignInfo,SingCerInfo,'1','0')==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strBuilder.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                strBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
                strBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = PELDEFEN OU = PELDEFEN O = PELDEFEN L = 合肥市 S = 安徽 C = CN';}");
            }
            return strBuilder;
        }

        /// <summary>
        /// Both tags are zero-sized; their ids, signx and Ax, are the ones the generated script
        /// looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("<object classid='clsid:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' width='0' height='0' id='signx' ></object>");
            strBuilder.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            return strBuilder;
        }

        /// <summary>
        /// Returns an empty builder, so no extra script is emitted for this control.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBuilder = new StringBuilder();
            return strBuilder;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        #endregion Http双证书客户端

        #region Http双证书服务器
        //服务器部分
        public override String GetServerCer() { return ""; }
        /// <summary>
        /// These server-side members return "" without any work, unlike DataVerifyOnServer, which
        /// returns "0".
        /// </summary>
        public override String DataVerifyOnServer2(string OrgDate, string Cer, string Ds) { return ""; }
        public override String SignDataOnServer(String strData, short nDigest) { return ""; }
        public override String GetRandomData(int length) { return ""; }
        #endregion Http双证书服务器
    }
}
