/*
 * Implements the CommonCA contract on top of an ActiveX PKI control. CAInit builds a Form1 and
 * keeps its hosted control in axSZCAPKIA2, and every later certificate, signing, verifying and
 * envelope method drives that one shared instance. Most reads follow one sequence: apply a filter
 * string (Sign for the signing certificate, En for the encryption one), select the key store, and
 * query the control only when that selection converts to true; otherwise the empty-string default
 * comes back. DataVerifyOnServer instead creates a COM object from a CLSID once and calls it
 * late-bound. The remaining methods emit client-side JavaScript and object tags so a browser page
 * can run the same operations against its own control instances.
 */
using System;
using System.Text;
using AxSZCAPKIALib2;
using System.IO;
using System.Windows.Forms;
using System.Web;

using System.Reflection;
using System.Web.UI;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Management;

namespace NorvoBex.SZCA
{
    /// <summary>
    /// CAInit must run before any method that touches axSZCAPKIA2, and CAClose puts it back to
    /// null. While the field is null, those calls throw. Of them, only CertInit, GetCertUnitName
    /// and DataVerify catch the exception and turn it into a return value.
    /// </summary>
    class SZCAImp : CommonCA
    {
        #region   方法
        /// <summary>
        /// Created on the first DataVerifyOnServer call and reused by later calls; no other method
        /// reads it.
        /// </summary>
        object SZCAOcx = null;
        /// <summary>
        /// Passed to AxSetCertFilterStr before every signing-certificate read. The generated
        /// JavaScript repeats the same literal inline.
        /// </summary>
        string Sign = "sc;szca;#;#;#;";
        /// <summary>
        /// Used by GetCertEncrypt, by the key-store branch of GetEncryptSK and by GetDecryptSK.
        /// </summary>
        string En = "ec;szca;#;#;#";
        /// <summary>
        /// Public, so code outside this class can reach the same control instance that these
        /// methods reconfigure on each call.
        /// </summary>
        public AxSZCAPKIA axSZCAPKIA2 = null;
        /// <summary>
        /// Replaced by a new form on every CAInit call.
        /// </summary>
        Form1 frm = null;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later callers see.
        /// </summary>
        private string[] ProgIDS = new string[2] { "","" };



        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 once the form is built and its control captured. Any exception is shown in a
        /// message box and reported as 0, and axSZCAPKIA2 then keeps its previous value.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                frm = new Form1();
                // Later methods reach the control only through axSZCAPKIA2, never through frm.
                axSZCAPKIA2 = frm.axSZCAPKIA1;

                return 1;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the control reference. frm and SZCAOcx stay in place, so a later CAInit
        /// builds a fresh form while DataVerifyOnServer keeps its COM object.
        /// </summary>
        public override void CAClose()
        {
            axSZCAPKIA2 = null;
        }

        /// <summary>
        /// Maps AxInit's result through Convert.ToBoolean to 1 or 0. A result that
        /// Convert.ToBoolean cannot parse, or a null control before CAInit, ends in the catch,
        /// which shows a message box and gives 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                object ret = axSZCAPKIA2.AxInit();
                if (Convert.ToBoolean(ret))
                    return 1;
               return 0;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// If the key store cannot be selected, the initial empty string is returned, so a caller
        /// cannot tell a missing certificate from an empty serial number.
        /// </summary>
        public override string GetCertSN()
        {
            // Each read re-applies its filter and reselects the store. This keeps the method
            // correct whatever filter an earlier call left on the shared control, for example En
            // after GetCertEncrypt.
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object ret = axSZCAPKIA2.AxSetKeyStore();
            object SN = "";
            if (Convert.ToBoolean(ret))
                SN = axSZCAPKIA2.AxGetCertInfo("SN");
            return SN.ToString();
        }

        /// <summary>
        /// Splits the signing certificate's DN on commas and keeps the text after the first '=' of
        /// an item containing "CN=". Worked example: "C=CN, O=Org, CN=Unit A" gives items "C=CN", "
        /// O=Org" and " CN=Unit A"; only the third matches, and Split('=')[1] yields "Unit A". Any
        /// exception yields "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                axSZCAPKIA2.AxSetCertFilterStr(Sign);
                object ret = axSZCAPKIA2.AxSetKeyStore();
                object UnitName = "";
                if (Convert.ToBoolean(ret))
                {
                    object subject = axSZCAPKIA2.AxGetCertInfo("DN");
                    string strsubject = subject.ToString();
                    string[] items = strsubject.Split(',');
                    for (int i = 0; i < items.Length; i++)
                    {
                        // The loop does not stop at a match, so when several items contain "CN="
                        // the last one wins. Split('=')[1] keeps only the text between the first
                        // and second '='.
                        if (items[i].IndexOf("CN=") > -1)
                            UnitName = items[i].Split('=')[1];
                    }
                }
                return UnitName.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the "TIMEE" item exactly as the control formats it, or "" when store selection
        /// fails.
        /// </summary>
        public override string GetCertValidDate()
        {
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object ret = axSZCAPKIA2.AxSetKeyStore();
            object strNotValidAfter = "";
            if (Convert.ToBoolean(ret))
                strNotValidAfter = axSZCAPKIA2.AxGetCertInfo("TIMEE");
            return strNotValidAfter.ToString();
        }

        /// <summary>
        /// Returns the whole DN as one string without splitting it into components, or "" when
        /// store selection fails.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            object DN = "";
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object set = axSZCAPKIA2.AxSetKeyStore();
            if (Convert.ToBoolean(set))
                DN = axSZCAPKIA2.AxGetCertInfo("DN");
            return DN.ToString();
        }

        /// <summary>
        /// Returns the signing certificate data from AxGetCertData. GetCertEncrypt does the same
        /// with the En filter.
        /// </summary>
        public override string GetCertConext()
        {
            object CetData = "";
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object set = axSZCAPKIA2.AxSetKeyStore();
            if (Convert.ToBoolean(set))
                CetData = axSZCAPKIA2.AxGetCertData();
            return CetData.ToString();
        }

        /// <summary>
        /// Detached mode is switched on before each AxSign, so the result holds the signature
        /// without the data. DataVerify and the client VerifyData therefore pass the original data
        /// back in separately.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            object DS = "";
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object set = axSZCAPKIA2.AxSetKeyStore();
            if (Convert.ToBoolean(set))
            {
                axSZCAPKIA2.AxSetDetach(true);
                DS = axSZCAPKIA2.AxSign(strData);
            }
            return DS.ToString();
        }

        /// <summary>
        /// Any non-empty result from AxVerifyDetach counts as "1". An empty result gives "0". A
        /// null result makes ToString throw, and that, like any other exception including a null
        /// control, is caught as "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object ret = axSZCAPKIA2.AxVerifyDetach(StrDs, strOrgData);
                if (ret.ToString() != "")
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
        /// Returns "0" when the late-bound call returns 1, and "1" for any other value, a null
        /// result or any exception. If the CLSID is not registered, CreateInstance throws and the
        /// method returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (SZCAOcx == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("CFD8258D-24C3-418A-9279-6D1268FB7F2C"));
                    SZCAOcx = Activator.CreateInstance(t);
                }
                string result = "";
                Type objType = SZCAOcx.GetType();
                // The argument array is built inline and nothing reads its third element
                // afterwards, so the outcome rests only on the return value r.
                object r = objType.InvokeMember("Adv_VerifyDetachB64", BindingFlags.InvokeMethod, null, SZCAOcx, new Object[] { Ds, OrgDate, result });
                // A non-numeric return value makes Convert.ToInt32 throw, which the catch reports
                // as "1".
                if (r != null && (Convert.ToInt32(r) == 1))
                    return "0";
                else
                    return "1";

            }
            catch(Exception) 
            {
                return "1";
            }
        }

        /// <summary>
        /// Same sequence as GetCertConext but with the En filter, so it returns the encryption
        /// certificate rather than the signing one.
        /// </summary>
        public override string GetCertEncrypt()
        {
            object CetData = "";
            axSZCAPKIA2.AxSetCertFilterStr(En);
            object set = axSZCAPKIA2.AxSetKeyStore();
            if (Convert.ToBoolean(set))
                CetData = axSZCAPKIA2.AxGetCertData();
            return CetData.ToString();
        }

        /// <summary>
        /// A readable certificate file at strCertPath selects the software-certificate branch. A
        /// null, empty or missing path falls through to the key-store branch, because File.Exists
        /// returns false for all three.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSZCA使用软证书加密");
                // Strips the PEM header and footer and then CR and LF, leaving only the base64
                // body for AxSetCert. Example: "-----BEGIN
                // CERTIFICATE-----\r\nABCD\r\nEFGH\r\n-----END CERTIFICATE-----" becomes
                // "ABCDEFGH". Spaces and tabs are not removed.
                string DocE = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                DocE = DocE.Replace("\r", "");
                DocE = DocE.Replace("\n", "");
                object isect = axSZCAPKIA2.AxSetCert(DocE);
                object jm = "";
                // If AxSetCert does not accept the certificate, the envelope is skipped and "" is
                // returned.
                if (Convert.ToBoolean(isect))
                    jm = axSZCAPKIA2.AxEnvelopP1(strData);
                return jm.ToString();
            }
            else
            {
                ShowLog("\tSZCA使用CA锁加密");
                object jm = "";
                // Envelope and decode paths use the P1 filter and key-store calls, while the
                // certificate reads use the plain ones. GetDecryptSK and the client Encrypt and
                // Decrypt follow the same pairing.
                axSZCAPKIA2.AxSetCertFilterStrP1(En);
                object set1 = axSZCAPKIA2.AxSetKeyStoreP1();
                if (Convert.ToBoolean(set1))
                    jm = axSZCAPKIA2.AxEnvelopP1(strData);
                return jm.ToString();
            }
        }

        /// <summary>
        /// Opens an envelope with the encryption key selected through the P1 calls. The result is
        /// "" when selection fails.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            object sk = "";
            axSZCAPKIA2.AxSetCertFilterStrP1(En);
            object set = axSZCAPKIA2.AxSetKeyStoreP1();
            if (Convert.ToBoolean(set))
                sk = axSZCAPKIA2.AxDecodeP1(strData);
            return sk.ToString();
        }

        #endregion

        #region--------客户端函数------------
        /// <summary>
        /// Both branches define the same EpCaObj.prototype methods, which call the SZCAOcx and
        /// SZCASealOcx page objects from EpClientObj through $$. With UseCustomLayOut the functions
        /// only return values. Otherwise most readers, and SignData, also write into page elements
        /// whose ids are the literal text "[PID]" followed by SN, CN, PublicKey, EPublicKey,
        /// DeviceNum, CK, QZ, YXQ, OrgData or DS.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            if (UseCustomLayOut)
            {
                StringBuilder _strJScript = new StringBuilder(); 
                _strJScript.AppendLine("var Use = 0;");
                // The page-level Use flag makes IsUse set the CSP once per page load, and
                // InitClientCert calls IsUse before AxInit. DeviceNum sets the CSP itself on every
                // call.
                _strJScript.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");
                
                _strJScript.AppendLine("EpCaObj.prototype.InitClientCert = function(){ IsUse();return  $$('SZCAOcx').AxInit();}");
                // A read failure inside any wrapped function goes to ThrowEx, which receives a
                // fixed message; the original exception is not passed along.
                _strJScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if(flag) return $$('SZCAOcx').AxGetCertInfo('SN'); else return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // The loop returns the first item that holds a CN, or an empty string when no
                // component of the DN does.
                _strJScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; return CN;}} return '';}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag) return $$('SZCAOcx').AxGetCertData();else return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertData(); else return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');return  $$('SZCAOcx').AxGetKeySeriesNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('SZCASealOcx').SZCA_GetSealDataFromKey();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertInfo('TIMEE'); else return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData); } return signedData; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // Returns true for any non-empty AxVerifyDetach result and false otherwise,
                // matching the server-side DataVerify.
                _strJScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile signs the hash from AxGetHashEx rather than the file itself. VerifyFile
                // recomputes that hash from its own path, so it succeeds only if the file at that
                // path hashes the same as the one that was signed.
                _strJScript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var result = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);$$('SZCAOcx').AxSetDetach(true); result = $$('SZCAOcx').AxSign(hashed);} return result;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var result = false; var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);var data = $$('SZCAOcx').AxVerifyDetach(SignInfo, hashed);if (data != '') result = true; return result;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                _strJScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Unlike the other wrappers, Decrypt appends the exception's description to its
                // message.
                _strJScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Bfjg has no try/catch, so a control error propagates straight to its caller
                // instead of going through ThrowEx.
                _strJScript.AppendLine("EpCaObj.prototype.Bfjg = function () { var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}");

                _strJScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                return _strJScript;
            }
            else
            {
                StringBuilder _strJScript = new StringBuilder();
                _strJScript.AppendLine("var Use = 0;");
                // Same IsUse and CSP setup as the custom-layout branch; only the element writes
                // below differ.
                _strJScript.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");

                _strJScript.AppendLine("EpCaObj.prototype.InitClientCert = function(){ IsUse();return  $$('SZCAOcx').AxInit();}");
                _strJScript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn ='';if(flag) rtn= $$('SZCAOcx').AxGetCertInfo('SN'); else rtn= ''; $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // The CN is written to the CN element both on the first match and, as "", when no
                // DN item contains "CN=".
                _strJScript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); var rtn1=''; for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; rtn1 = CN; $$('[PID]CN').value=rtn1; return rtn1; }} $$('[PID]CN').value=rtn1; return rtn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn2 =''; if (flag) rtn2= $$('SZCAOcx').AxGetCertData();else rtn2= ''; $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn3 ='';if (flag) rtn3= $$('SZCAOcx').AxGetCertData(); else rtn3= '';$$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn4 ='';$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');rtn4=  $$('SZCAOcx').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn6 = $$('SZCASealOcx').SZCA_GetSealDataFromKey();$$('[PID]QZ').value=rtn6; return rtn6;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn7='';if (flag) rtn7= $$('SZCAOcx').AxGetCertInfo('TIMEE'); else rtn7= '';$$('[PID]YXQ').value=rtn7; return rtn7;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The input is stored in the OrgData element before signing and the signature in
                // the DS element afterwards. When store selection fails, DS receives "".
                _strJScript.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); var rtn8='';if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData);} rtn8 =  signedData;$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // The verification and encryption functions below match the custom-layout branch
                // and write nothing to the page.
                _strJScript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var result = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);$$('SZCAOcx').AxSetDetach(true); result = $$('SZCAOcx').AxSign(hashed);} return result;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var result = false; var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);var data = $$('SZCAOcx').AxVerifyDetach(SignInfo, hashed);if (data != '') result = true; return result;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                _strJScript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                _strJScript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                _strJScript.AppendLine("EpCaObj.prototype.Bfjg = function () { var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}");

                _strJScript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1;}");
                return _strJScript;
            }
 
        }

        /// <summary>
        /// Both objects are zero-sized. The generated script finds them by the ids SZCAOcx and
        /// SZCASealOcx, so those ids must stay in step with the strings in EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCAOcx' ></object>");
            sb.AppendLine("<object classid='CLSID:27DD22AC-F026-49FB-8733-AABB4DA82B8C' height='0' width='0' id='SZCASealOcx' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {

            return "";
        }

        //-----------纯jscript---------
        /// <summary>
        /// 取得初始化的数据
        /// </summary>
        /// <returns></returns>
        public override  StringBuilder EpClientJS4JS()
        {
            // Always returns a new, empty builder.
            StringBuilder _strJScript = new StringBuilder();
            return _strJScript;
        }

        #endregion
        /// <summary>
        /// 获取证书类型。1，表示UKEY证书介质；2，数字证书介质。
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns this constant whichever branch GetEncryptSK later takes.
            return "2";
        }
        /// <summary>
        /// Returns "" for every call.
        /// </summary>
        public override string GetServerCer()
        {
            return "";

        }
        /// <summary>
        /// Returns "" for every input.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }
        /// <summary>
        /// Returns "" for every input.
        /// </summary>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }
        /// <summary>
        /// Returns "" for every length.
        /// </summary>
        public override string GetRandomData(int length)
        {

            return "";
        }
    }
}
