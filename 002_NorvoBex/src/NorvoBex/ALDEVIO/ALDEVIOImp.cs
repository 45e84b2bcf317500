/*
 * Exposes the CommonCA operations on top of four COM components that are created from fixed class
 * IDs and driven only through late-bound reflection calls. The operations cover reading
 * certificate details, signing, verifying, and wrapping or unwrapping a session key. CAInit must
 * run first, because every certificate, signing and key method dereferences the fields it fills;
 * CAClose sets them back to null. The reading methods share one component: they set its CertType
 * and related properties, call gtGetCertInfo with a numeric selector, then read CertInfo, so a
 * result can depend on properties an earlier call left behind. EpClientJS and EpClientObj emit
 * page markup and script that drive components with the same class IDs by element id.
 */
using System;


using System.Text;

using System.Reflection;

using System.Windows.Forms;

using System.IO;



namespace NorvoBex.ALDEVIO

{
    /// <summary>
    /// Each override either forwards to one of the four component instances or returns a fixed
    /// value, and every call goes through Type.InvokeMember because the fields are typed as object.
    /// </summary>
    class ALDEVIOImp : CommonCA

    {

        /// <summary>
        /// Certificate-reading component, set by CAInit and cleared by CAClose; the methods that
        /// call GetType on it throw NullReferenceException outside that window unless they catch
        /// it.
        /// </summary>
        object JSReadInfo;

        /// <summary>
        /// Signing component used only by SignData, which calls its gtPKCS1 and reads B64Signature.
        /// </summary>
        object JSsign;

        /// <summary>
        /// Verification component used only by DataVerify through gtVerifySignatrue.
        /// </summary>
        object JSverify;

        /// <summary>
        /// Session-key component; B64SessionKey is both its input and its output, so each key
        /// method writes the property, runs the operation and reads the same property back.
        /// </summary>
        object JsEnDecrypt;

        /// <summary>
        /// Returned as-is by GetProgID; CAInit creates its instances from class IDs and does not
        /// use these names.
        /// </summary>
        string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "CaLib.CACrypt.1" };

        public override String[] GetProgID()

        {

            return ProgIDS;

        }

        #region 基本使用

        /// <summary>
        /// CAType is not read. The four instances are created in a fixed order, and
        /// Activator.CreateInstance throws when a class ID is not registered. The catch shows the
        /// message and returns 0, and any fields set before the failing step keep their instances.
        /// A return of 1 means all four were created.
        /// </summary>
        public override int CAInit(int CAType)

        {

            try

            {

                Type aType1 = Type.GetTypeFromCLSID(new Guid("5CFC9864-E612-41D0-B564-F7872562F5D7"));

                JSReadInfo = Activator.CreateInstance(aType1);



                Type aType2 = Type.GetTypeFromCLSID(new Guid("13BAEB81-CE23-40EE-911A-04550079D820"));

                JSsign = Activator.CreateInstance(aType2);



                Type aType3 = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));

                JSverify = Activator.CreateInstance(aType3);



                Type aType4 = Type.GetTypeFromCLSID(new Guid("F11BC838-0D56-47F4-8984-99325F03B6BB"));

                JsEnDecrypt = Activator.CreateInstance(aType4);



                return 1;

            }

            catch (Exception ex)

            {

                MessageBox.Show(ex.Message);

                return 0;

            }

        }



        /// <summary>
        /// Only the references are dropped; the COM objects behind them go away when the runtime
        /// wrappers are collected. Any later call that uses the fields throws until CAInit runs
        /// again.
        /// </summary>
        public override void CAClose()

        {

            JSReadInfo = null;

            JSsign = null;

            JSverify = null;

            JsEnDecrypt = null;

        }



        /// <summary>
        /// Both certificate arguments and CertType are ignored; the only effect is setting Debug_
        /// to 0 on the reader. A NullReferenceException from calling this before CAInit is caught
        /// too, so it also gives a message box and 0.
        /// </summary>
        public override Int32 CertInit(Int32 CertType, String szSignCert, String szEncCert)

        {

            try

            {

                Type theType = JSReadInfo.GetType();

                theType.InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 0 });

                return 1;

            }

            catch (Exception ex)

            {

                MessageBox.Show(ex.Message);

                return 0;

            }

        }



        /// <summary>

        /// 读取客户端证书序列号

        /// </summary>

        /// <returns></returns>

        public override String GetCertSN()

        {

            // Sets CertType 1, requests selector 7 and returns CertInfo; the same sequence appears
            // in the page script's ClientSignCertSN. There is no try block, so COM errors and a
            // null CertInfo surface as exceptions to the caller.
            Type theType = JSReadInfo.GetType();

            theType.InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });

            Type theType2 = JSReadInfo.GetType();

            theType2.InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 7 });



            object StrSN = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });

            return StrSN.ToString();

        }

        /// <summary>

        /// 客户端证书使用者信息

        /// </summary>

        /// <returns></returns>

        public override String GetCertUnitName()

        {

            try

            {

                // Reads the subject with selector 1 and picks a parsing rule from marker text in
                // it. For "CN=Li, O=Unit1, OU=Sales, OID.2.5.4.45=entCert2", the text between the
                // last "O=" and the last ", OU=" gives "Unit1". A userCert2 subject takes the text
                // between the last "G=" and the last ", CN=". Any other subject gives its third
                // '@'-separated piece, so "a@b@c@d" yields "c".
                Type theType = JSReadInfo.GetType();

                theType.InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });

                Type theType2 = JSReadInfo.GetType();

                theType2.InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 1 });



                object StrOrgName = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });

                // LastIndexOf must be greater than 0, so a marker that starts the string at index
                // 0 does not select this branch.
                if (StrOrgName.ToString().LastIndexOf("OID.2.5.4.45=entCert2") > 0)

                {

                    return StrOrgName.ToString().Substring(StrOrgName.ToString().LastIndexOf("O=") + 2, StrOrgName.ToString().LastIndexOf(", OU=") - StrOrgName.ToString().LastIndexOf("O=") - 2);

                }

                else if (StrOrgName.ToString().LastIndexOf("OID.2.5.4.45=userCert2") > 0)

                {

                    return StrOrgName.ToString().Substring(StrOrgName.ToString().LastIndexOf("G=") + 2, StrOrgName.ToString().LastIndexOf(", CN=") - StrOrgName.ToString().LastIndexOf("G=") - 2);

                }

                else

                {

                    return StrOrgName.ToString().Split('@')[2].ToString();

                }

            }

            catch (Exception)

            {

                // Every parsing failure, such as a negative Substring length or fewer than three
                // '@' pieces, ends here as an empty string rather than an exception.
                return "";

            }

        }

        /// <summary>

        /// 客户端证书有效期

        /// </summary>

        /// <returns></returns>

        public override String GetCertValidDate()

        {

            // No CertType is set here, so the value the reader was last given applies. After
            // GetCertEncrypt that value is 0, and after the other reading methods it is 1.
            Type theType2 = JSReadInfo.GetType();

            theType2.InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 5 });



            object StrOrgName = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });

            // Keeps the text before the first space, so "A B" gives "A". If there is no space,
            // IndexOf returns -1 and Substring throws, and the exception reaches the caller
            // because there is no try block.
            return StrOrgName.ToString().Substring(0, StrOrgName.ToString().IndexOf(" "));

        }



        /// <summary>
        /// Unlike the other readers, this method checks the return of gtGetCertInfo and treats only
        /// 0 as success; any other code gives "". Like GetCertValidDate, it sets no CertType.
        /// </summary>
        public override String GetCertDN(String WhichDN)

        {

            string rtn = "";

            Type theType2 = JSReadInfo.GetType();

            object cmd = theType2.InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 1 });



            if (Convert.ToInt32(cmd) == 0)

            {

                object StrOrgName = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });

                rtn = StrOrgName.ToString();

                // A null or empty WhichDN returns the whole subject. If WhichDN is not found, the
                // whole subject is returned as well.
                if (!String.IsNullOrEmpty(WhichDN))

                {

                    int nIndex = rtn.IndexOf(WhichDN);

                    if (nIndex >= 0)

                    {

                        // WhichDN should include its "=", because the cut starts right after it.
                        // For "CN=" in "CN=Li, O=Unit1", the rest is "Li, O=Unit1", the comma is
                        // at 2, and the result is "Li".
                        rtn = rtn.Substring(nIndex + WhichDN.Length);

                        nIndex = rtn.IndexOf(",");

                        // The rest is cut only when the comma sits past index 1. For "A, O=Unit1"
                        // the comma is at 1, so the whole rest is returned.
                        if (nIndex > 1)

                        {

                            rtn = rtn.Substring(0, nIndex);

                        }

                    }

                }

                return rtn;

            }

            else

                return "";

        }

        /// <summary>
        /// Runs the same steps as the script's SignCert (CertType 1, selector 8), so it returns the
        /// signing certificate text, while GetCertEncrypt uses CertType 0 for the other one.
        /// </summary>
        public override String GetCertConext()

        {

            Type theType = JSReadInfo.GetType();

            theType.InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });

            Type theType2 = JSReadInfo.GetType();

            theType2.InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 8 });



            object CertContext = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });

            return CertContext.ToString();

        }

        /// <summary>
        /// nDigest is not read, and mode 1 is always passed; in the emitted script, mode 1 is used
        /// for data and mode 2 for a file path. A return code of 0 yields B64Signature and any
        /// other code yields "". An exception shows a message asking the user to check that the key
        /// is inserted and returns "".
        /// </summary>
        public override String SignData(String strData, Int16 nDigest)

        {

            try

            {

                Type theType = JSsign.GetType();

                theType.InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSsign, new object[] { 0 });

                Type theType2 = JSsign.GetType();

                object flag = theType2.InvokeMember("gtPKCS1", System.Reflection.BindingFlags.InvokeMethod, null, JSsign, new object[] { strData, 1 });



                if (Convert.ToInt32(flag) == 0)

                {

                    return JSsign.GetType().InvokeMember("B64Signature", System.Reflection.BindingFlags.GetProperty, null, JSsign, new object[] { }).ToString();

                }

                else

                    return "";

            }

            catch (Exception)

            {

                MessageBox.Show("签名失败，请检查锁是否插好！");

                return "";

            }

        }

        /// <summary>
        /// Only the first three arguments are used; the digest, address, port and server flag are
        /// ignored. A result of "1" means gtVerifySignatrue returned 0. A non-zero code and any
        /// exception both give "0", so callers cannot tell a bad signature from a failed call.
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)

        {

            try

            {

                Type theType2 = JSverify.GetType();

                object cmd = theType2.InvokeMember("gtVerifySignatrue", System.Reflection.BindingFlags.InvokeMethod, null, JSverify, new object[] { strOrgData, strCer, StrDs, 1 });



                if (Convert.ToInt32(cmd) == 0)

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
        /// Returns "0" without any work, which reads like a failed check to a caller using
        /// DataVerify's convention.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)

        {

            return "0";

        }



        #endregion



        #region 电子签章

        /// <summary>

        /// 读取客户端加密证书

        /// </summary>

        /// <returns></returns>

        public override String GetCertEncrypt()

        {

            // SelCertAlways 1 and CertType 0 are left on the shared reader afterwards, and no
            // method here resets SelCertAlways. Later GetCertValidDate or GetCertDN calls
            // therefore run with CertType 0 until GetCertSN, GetCertUnitName or GetCertConext sets
            // it back to 1.
            Type theType = JSReadInfo.GetType();

            theType.InvokeMember("SelCertAlways", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });

            theType = JSReadInfo.GetType();

            theType.InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 0 });



            Type theType2 = JSReadInfo.GetType();

            theType2.InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 8 });



            object CertContext = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });

            return CertContext.ToString();

        }



        /// <summary>
        /// The branch is chosen by whether strCertPath names an existing file. File.Exists returns
        /// false for null or empty paths, so those go to the second branch, which leaves
        /// Base64Certificate unset.
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)

        {

            string base64Certificate;



            object cmd_temp;



            if (File.Exists(strCertPath))

            {

                ShowLog("\tQHCA使用软证书加密");

                Type theType = JsEnDecrypt.GetType();

                theType.InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { 0 });

                // Turns PEM text into bare base64 by removing the two marker lines and all CR and
                // LF characters. "-----BEGIN CERTIFICATE-----\r\nabc\r\n-----END CERTIFICATE-----"
                // becomes "abc". Spaces or tabs inside the file are kept.
                base64Certificate = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                base64Certificate = base64Certificate.Replace("\r", "");

                base64Certificate = base64Certificate.Replace("\n", "");

                theType.InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { base64Certificate });

                // strData must already be base64; the same property carries the wrapped key back
                // after gtEncryptSessionKey.
                theType.InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strData });

                cmd_temp = JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, JsEnDecrypt, new object[] { });

                // Only a return code of 0 counts as success; the output is read before the
                // certificate is cleared.
                if (Convert.ToInt32(cmd_temp) == 0)

                {

                    var tmp = JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { }).ToString();

                    // The file certificate is cleared after the encryption, whether it succeeds
                    // or not. This keeps a later encryption with the USB key from reusing it.
                    theType.InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { "" });

                    return tmp.ToString();

                }

                else

                {

                    theType.InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { "" });

                    return "";

                }

            }

            else

            {

                // Without a file, the component encrypts with whatever certificate it resolves
                // itself, as the log text's mention of the key suggests. That depends on
                // Base64Certificate having been emptied by the file branch.
                ShowLog("\tQHCA使用CA锁加密");

                Type theType = JsEnDecrypt.GetType();

                theType.InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { 0 });

                // Debug_ is set again on every call instead of once at init, so each key operation
                // starts from the same setting.
                theType.InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strData });

                cmd_temp = JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, JsEnDecrypt, new object[] { });

                if (Convert.ToInt64(cmd_temp) == 0)

                {

                    var JiaMi = JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { }).ToString();

                    return JiaMi.ToString();

                }

                else

                {

                    return "";

                }



            }



        }



        /// <summary>
        /// Mirrors the key-based encryption path with gtDecryptSessionKey. There is no try block,
        /// so COM errors propagate, while a non-zero result code gives "".
        /// </summary>
        public override String GetDecryptSK(String strData)

        {

            Type theType = JsEnDecrypt.GetType();

            theType.InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { 0 });

            theType.InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strData });

            object cmd_temp = JsEnDecrypt.GetType().InvokeMember("gtDecryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, JsEnDecrypt, new object[] { });

            if (Convert.ToInt64(cmd_temp) == 0)

            {

                return JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { }).ToString();

            }

            else

            {

                return "";

            }

        }



        /// <summary>
        /// Builds script that adds methods to EpCaObj.prototype, calling components by element id
        /// with the same selectors as the C# readers (7 serial, 1 subject, 8 certificate, 5
        /// validity). UseCustomLayOut picks the variant. When true, each function only returns its
        /// value. When false, each function also writes the value into a page field whose id starts
        /// with the "[PID]" token.
        /// </summary>
        public override StringBuilder EpClientJS()

        {

            StringBuilder sb = new StringBuilder();



            if (UseCustomLayOut)

            {

                //初始化证书库

                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {$$('ReadInfo').Debug_ = 0;return true;}");

                //读取客户端证书

                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                //客户端使用者信息

                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ return fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ return fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { return fname.split('@')[2]; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //签名证书-公钥

                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //加密证书

                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                //获取设备唯一标识码

                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                //使用者密钥标识符

                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                //客户端印章信息读取

                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                //证书有效期

                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; return dt.substring(0,dt.indexOf(' '));}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                //电子签名

                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ var b = $$('JSsign').gtPKCS1(OrgData, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                //验证签名

                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");



                //文件签名

                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{ var b = $$('JSsign').gtPKCS1(FilePath, 2);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                //文件签名验证

                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(FilePath, SingCerInfo, SinInfo, 2) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");

                //加密

                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                //解密

                sb.AppendLine(@"EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");





                //证书颁发机构名称

                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () {return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}");



                //验证公钥与私钥是否匹配

                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(13, pwd, '');}");



                // ReadSealInfo(-1) reads every seal, and any other number reads only that index.
                // Each entry is "n-name@@@data|||", and the final "|||" is removed, so one seal
                // "Seal" with data "XY" gives "1-Seal@@@XY". It returns "" when LoadSignature
                // returns a truthy value or the built text is 10 characters or fewer.
                sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            }

            else

            {

                // Same functions as the custom-layout branch plus field writes. SignData also
                // stores its input in [PID]OrgData and puts "" into [PID]DS when signing fails, so
                // the field is overwritten even on failure.
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {$$('ReadInfo').Debug_ = 0;return true;}");

                //读取客户端证书

                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                //客户端使用者信息

                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo;  if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU=')); $$('[PID]CN').value=rtn;  return rtn;} else if(fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0) {var rtn1=fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); $$('[PID]CN').value=rtn1;  return rtn1; } else {var rtn2=  fname.split('@')[2]; $$('[PID]CN').value=rtn2;  return rtn2; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //签名证书-公钥

                sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //加密证书

                sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                //获取设备唯一标识码

                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                //使用者密钥标识符

                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                //客户端印章信息读取

                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                //证书有效期

                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn=dt.substring(0,dt.indexOf(' ')); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                //电子签名

                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1); var rtn=''; if (b == 0) { rtn=$$('JSsign').B64Signature; $$('[PID]DS').value=rtn; return rtn; }else {$$('[PID]DS').value=rtn; return rtn;}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                //验证签名

                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");



                //文件签名

                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) {try{ var b = $$('JSsign').gtPKCS1(FilePath, 2);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                //文件签名验证

                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(FilePath, SingCerInfo, SinInfo, 2) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");

                //加密

                sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                //解密

                sb.AppendLine(@"EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");





                //证书颁发机构名称

                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () {return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}");



                //验证公钥与私钥是否匹配

                sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(13, pwd, '');}");



                // An identical copy of ReadSealInfo is emitted in each branch; a change to one
                // should be made to the other to keep both layouts alike.
                sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            }

            // The caller receives an open builder and can append more script to it.
            return sb;

        }



        /// <summary>
        /// Emits six zero-size object tags whose ids are the names the script passes to $$. Four
        /// use the same class IDs CAInit creates. pObj and pExt are used only by the script's seal
        /// reading and DeviceNum.
        /// </summary>
        public override StringBuilder EpClientObj()

        {

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(@"<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");

            sb.AppendLine(@"<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");

            sb.AppendLine(@"<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");

            sb.AppendLine(@"<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");

            sb.AppendLine(@"<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");

            sb.AppendLine(@"<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");



            return sb;

        }



        /// <summary>
        /// Returns an empty builder, so nothing extra is added for this case.
        /// </summary>
        public override StringBuilder EpClientJS4JS()

        {

            StringBuilder sb = new StringBuilder();



            return sb;

        }



        /// <summary>
        /// An empty name is returned; the markup from EpClientObj is what places the components on
        /// the page.
        /// </summary>
        public override String EpClientAxdName()

        {

            return "";

        }



        /// <summary>
        /// A fixed type code of "2" is returned for every instance.
        /// </summary>
        public override String ZhengShuType()

        {

            return "2";

        }

        /// <summary>
        /// Returns "" because no server certificate is provided here.
        /// </summary>
        public override String GetServerCer()

        {

            return "";

        }



        /// <summary>
        /// Returns "" unconditionally, unlike DataVerifyOnServer, which returns "0".
        /// </summary>
        public override String DataVerifyOnServer2(String OrgDate, String Cer, String Ds)

        {

            return "";

        }

        /// <summary>
        /// Both arguments are ignored and "" is returned, the same value SignData uses for a failed
        /// signature.
        /// </summary>
        public override String SignDataOnServer(String strData, Int16 nDigest)

        {

            return "";

        }

        /// <summary>
        /// length is ignored; callers get an empty string in every case.
        /// </summary>
        public override String GetRandomData(int length)
        {
            return "";
        }
        #endregion
    }

}
