/*
 * Adapts a COM-based certificate component to the CommonCA contract. CAInit creates the component
 * from a fixed CLSID and keeps it in TCSafeTool, and the certificate, signing, verifying and
 * envelope methods then call its KS_ methods through late-bound reflection. Most device operations
 * first call init to store provider settings in the ks_ fields. A helper then calls KS_SetProv
 * with those fields before the real call, so the settings must be in place before each helper
 * runs. The helpers show component errors in a message box and return whatever the component gave,
 * or an empty string when KS_SetProv fails. EpClientJS and EpClientObj emit browser-side
 * JavaScript and object tags that repeat the same call sequence against an element with id
 * TCSafeTool.
 */
using System;
using System.Text;
using System.IO;


using System.Windows.Forms;

namespace NorvoBex.EVROBEX
{
    /// <summary>
    /// Every public operation except CAInit and DataVerifyOnServer dereferences TCSafeTool, so
    /// CAInit must have returned 1 first. Otherwise the GetType call throws NullReferenceException,
    /// which some overrides catch and others pass on to the caller.
    /// </summary>
    class EVROBEXImp : CommonCA
    {

        /// <summary>
        /// Holds the component created by CAInit as a plain object. With no compiled interface,
        /// each call goes through Type.InvokeMember by method name, so a misspelt name or a wrong
        /// argument count fails only at run time. It is null before CAInit and after CAClose.
        /// </summary>
        private object TCSafeTool;

        /// <summary>
        /// Returned as-is by GetProgID; the two entries are not read anywhere else in this class.
        /// </summary>
        private string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };

        /// <summary>
        /// Provider settings that init fills. GetCert, GetCertInfo, XASignData and XAVerifySignData
        /// pass them to KS_SetProv as (provider, alg, path) before each component call.
        /// </summary>
        private string ks_provider = "";
        /// <summary>
        /// Default path, kept when init receives null or an empty path, as every init call in this
        /// class does by passing "".
        /// </summary>
        private string ks_path = "C:\\CONT\\?";
        private int ks_hash_alg = 0;
        /// <summary>
        /// Overwritten on every init call; every caller here passes 0.
        /// </summary>
        private int ks_alg = 0;

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the component from its CLSID and returns 1, or 0 if lookup or creation throws;
        /// CAType is not read. The same CLSID appears in the object tag EpClientObj emits and in
        /// the fallback inside DataVerifyOnServer.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // 1. 加载TCSafeTool
                Type typeofClass = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));

                // Activator.CreateInstance throws when the COM class cannot be created, and the
                // catch below turns that into 0.
                TCSafeTool = Activator.CreateInstance(typeofClass);

                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 销毁对象
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference. Later calls that use TCSafeTool need CAInit again, except
            // DataVerifyOnServer, which recreates the component when it is null.
            TCSafeTool = null;
        }

        /// <summary>
        /// Does no work: the arguments are not read and it returns 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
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

        /// <summary>
        /// Copies each non-empty argument into the matching ks_ field and leaves the rest
        /// unchanged. For example, init("XACA", 0, "") sets ks_provider to XACA and ks_alg to 0,
        /// while ks_path keeps its earlier value.
        /// </summary>
        public void init(string p_provider, int p_alg, string p_path)
        {
            if (p_provider != null && p_provider != "")
            {
                ks_provider = p_provider;
            }
            // An int's ToString is never empty, so this test passes every time and ks_alg takes
            // p_alg even when it is 0.
            if (p_alg.ToString() != "")
            {
                ks_alg = p_alg;
            }
            if (p_path != null && p_path != "")
            {
                ks_path = p_path;
            }
        }

        /// <summary>
        /// Selects the provider, then asks the component for a certificate of the given type.
        /// Callers in this class pass 2 (the SN, unit name, valid date, DN and content paths) or 1
        /// (GetCertEncrypt and GetEncryptSK).
        /// </summary>
        public string GetCert(int type)
        {

            // Starts as an empty string, so the early return after a failed KS_SetProv yields "".
            Object result = "";
            Object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv",
            System.Reflection.BindingFlags.InvokeMethod,
            null,
            TCSafeTool,
            new object[] { ks_provider, ks_alg, ks_path });
            // KS_SetProv signals success with 0. Any other value shows the component's last error
            // text and abandons the request before KS_GetCert runs.
            if (Convert.ToInt32(lRet) != 0)
            {
                Object lastErrMsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                                                            System.Reflection.BindingFlags.InvokeMethod,
                                                            null,
                                                            TCSafeTool, null);

                MessageBox.Show(lastErrMsg.ToString());
                return result.ToString();
            }
            //获取证书
            result = TCSafeTool.GetType().InvokeMember("KS_GetCert",
                                                        System.Reflection.BindingFlags.InvokeMethod,
                                                        null,
                                                        TCSafeTool, new object[] { type });


            // Errors from KS_GetCert are read afterwards through KS_GetLastErrorCode. A nonzero
            // code only shows the message; the component's result is still returned to the caller.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode",
                                System.Reflection.BindingFlags.InvokeMethod,
                                null,
                                TCSafeTool, null)) != 0)
            {
                Object lastErrMsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                                                            System.Reflection.BindingFlags.InvokeMethod,
                                                            null,
                                                            TCSafeTool, null);

                MessageBox.Show(lastErrMsg.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Follows the same provider-then-call pattern as GetCert, but extracts one field, chosen
        /// by item, from a certificate string the caller got from GetCert. The overrides below pass
        /// item 2, 15, 12 or 20.
        /// </summary>
        public string GetCertInfo(string cert, int item)
        {

            Object result = "";
            Object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv",
            System.Reflection.BindingFlags.InvokeMethod,
            null,
            TCSafeTool,
            new object[] { ks_provider, ks_alg, ks_path });
            if (Convert.ToInt32(lRet) != 0)
            {
                Object lastErrMsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                                                            System.Reflection.BindingFlags.InvokeMethod,
                                                            null,
                                                            TCSafeTool, null);

                MessageBox.Show(lastErrMsg.ToString());
                return result.ToString();
            }

            result = TCSafeTool.GetType().InvokeMember("KS_GetCertInfo",
                                                        System.Reflection.BindingFlags.InvokeMethod,
                                                        null,
                                                        TCSafeTool, new object[] { cert, item });

            // As in GetCert, a nonzero error code after the call is shown but does not replace the
            // returned value.
            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode",
                                                                   System.Reflection.BindingFlags.InvokeMethod,
                                                                   null,
                                                                   TCSafeTool, null)) != 0)
            {
                Object lastErrMsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                                                                   System.Reflection.BindingFlags.InvokeMethod,
                                                                   null,
                                                                   TCSafeTool, null);

                MessageBox.Show(lastErrMsg.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Signs indata through KS_SignData after selecting the provider; hashAlg goes straight to
        /// the component, and SignData passes 0. Failure handling matches GetCert: "" if KS_SetProv
        /// fails, otherwise the component's output even when an error message was shown.
        /// </summary>
        public string XASignData(string indata, int hashAlg)
        {

            Object result = "";
            Object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv",
            System.Reflection.BindingFlags.InvokeMethod,
            null,
            TCSafeTool,
            new object[] { ks_provider, ks_alg, ks_path });
            if (Convert.ToInt32(lRet) != 0)
            {
                Object lastErrMsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                                                            System.Reflection.BindingFlags.InvokeMethod,
                                                            null,
                                                            TCSafeTool, null);

                MessageBox.Show(lastErrMsg.ToString());
                return result.ToString();
            }

            //数据签名
            result = TCSafeTool.GetType().InvokeMember("KS_SignData",
                                                        System.Reflection.BindingFlags.InvokeMethod,
                                                        null,
                                                        TCSafeTool, new object[] { indata, hashAlg });


            if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("KS_GetLastErrorCode",
                                System.Reflection.BindingFlags.InvokeMethod,
                                null,
                                TCSafeTool, null)) != 0)
            {
                Object lastErrMsg = TCSafeTool.GetType().InvokeMember("KS_GetLastErrorMsg",
                                                            System.Reflection.BindingFlags.InvokeMethod,
                                                            null,
                                                            TCSafeTool, null);

                MessageBox.Show(lastErrMsg.ToString());
            }
            return result.ToString();
        }

        /// <summary>
        /// Selects the provider and passes data, signature, certificate and hash algorithm to
        /// KS_VerifySignData, returning the component's result as text. Unlike the other helpers it
        /// shows no message box and goes on to the verify call whatever KS_SetProv returned.
        /// </summary>
        public string XAVerifySignData(string indata, string signdata, string cert, int hashAlg)
        {
            Object result = "";
            Object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv",
            System.Reflection.BindingFlags.InvokeMethod,
            null,
            TCSafeTool,
            new object[] { ks_provider, ks_alg, ks_path });

            //验证签名
            result = TCSafeTool.GetType().InvokeMember("KS_VerifySignData",
                                                        System.Reflection.BindingFlags.InvokeMethod,
                                                        null,
                                                        TCSafeTool, new object[] { indata, signdata, cert, hashAlg });

            return result.ToString();
        }

        /// <summary>
        /// Resets the provider settings, reads certificate type 2 and returns item 2 from it. Any
        /// exception, including one from a null TCSafeTool, becomes ""; errors the component
        /// reports still show a message box inside the helpers.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                init("XACA", 0, "");
                Object cert = GetCert(2);
                return GetCertInfo(cert.ToString(), 2);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Same sequence as GetCertSN, with item 15.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                init("XACA", 0, "");
                Object cert = GetCert(2);
                return GetCertInfo(cert.ToString(), 15);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads item 12 and reformats its first six characters as a date with a four-digit year.
        /// For a value beginning YYMMDD, dd is YYMMDD, ss becomes 20YYMMDD and retVal is
        /// 20YY-MM-DD.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                init("XACA", 0, "");
                Object cert = GetCert(2);
                // Substring(0, 6) throws on a value shorter than six characters, such as the ""
                // returned after a failed KS_SetProv; the catch then returns "".
                string dd = GetCertInfo(cert.ToString(), 12).Substring(0, 6);
                // The century is fixed: the two-digit year always gets the prefix 20.
                string ss = "20" + dd;
                string retVal;
                retVal = ss.Substring(0, 4) + '-' + ss.Substring(4, 2) + '-' + ss.Substring(6, 2);

                return retVal;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns item 20 of certificate type 2; WhichDN is not read. With no try block here,
        /// exceptions such as one from a null TCSafeTool reach the caller.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            init("XACA", 0, "");
            Object cert = GetCert(2);
            return GetCertInfo(cert.ToString(), 20);
        }

        /// <summary>
        /// Returns the type 2 certificate string itself, with the same uncaught exception behavior
        /// as GetCertDN.
        /// </summary>
        public override string GetCertConext()
        {
            init("XACA", 0, "");
            return GetCert(2);
        }

        /// <summary>
        /// Signs strData with hash algorithm 0 whatever nDigest is. With no try block, exceptions
        /// pass to the caller.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            init("XACA", 0, "");
            return XASignData(strData, 0);
        }

        /// <summary>
        /// Only strOrgData, StrDs and strCer reach the component; the digest, address, port and
        /// server flag are not read. Note the argument order: XAVerifySignData takes the signature
        /// before the certificate.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                init("XACA", 0, "");
                string result = XAVerifySignData(strOrgData, StrDs, strCer, 0);
                // A component result of "0" maps to "1"; any other text, or any exception, maps to
                // "0".
                if (result == "0")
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
        /// Verifies without going through XAVerifySignData. It recreates the component from the
        /// same CLSID as CAInit when TCSafeTool is null, so it works before CAInit or after
        /// CAClose.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (TCSafeTool == null)
                {
                    Type typeofClass = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));

                    TCSafeTool = Activator.CreateInstance(typeofClass);

                }
                // init updates the ks_ fields, but the KS_SetProv call below passes its own
                // literal arguments rather than those fields.
                init("XACA", 0, "");
                Object lRet = TCSafeTool.GetType().InvokeMember("KS_SetProv",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                TCSafeTool,
                new object[] { "soft_ie", 0, "C:CONT?" });

                //验证签名
                Object result = TCSafeTool.GetType().InvokeMember("KS_VerifySignData",
                                                            System.Reflection.BindingFlags.InvokeMethod,
                                                            null,
                                                            TCSafeTool, new object[] { OrgDate, Ds, Cer, 0 });
                // A component result of "0" gives "0"; any other result gives "1", and an
                // exception also gives "1".
                if (result.ToString() == "0")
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
        /// Returns the type 1 certificate string; exceptions reach the caller.
        /// </summary>
        public override string GetCertEncrypt()
        {
            init("XACA", 0, "");
            return GetCert(1);
        }

        /// <summary>
        /// Builds an envelope for strData with KS_MakeEnvelope. It uses a certificate from
        /// strCertPath when that file exists, and the device's type 1 certificate otherwise.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                // Removes the PEM BEGIN and END marker lines and, in the next steps, all CR and LF
                // characters, leaving the Base64 body as one unbroken string.
                string cert =File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                // The file branch calls KS_MakeEnvelope without calling init or KS_SetProv first.
                return TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope",
                                                                    System.Reflection.BindingFlags.InvokeMethod,
                                                                    null,
                                                                    TCSafeTool, new object[] { strData, cert }).ToString();

             
            }
            else
            {
                // The fallback goes through GetCert, so a failed KS_SetProv there hands an empty
                // certificate string to KS_MakeEnvelope.
                init("XACA", 0, "");
                string bstrBase64Cert = GetCert(1).ToString();

                return TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope",
                                                                    System.Reflection.BindingFlags.InvokeMethod,
                                                                    null,
                                                                    TCSafeTool, new object[] { strData, bstrBase64Cert }).ToString();
            }
        }

        /// <summary>
        /// Opens an envelope with KS_OpenEnvelope directly, with no KS_SetProv call and no error
        /// check; exceptions reach the caller.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {

            return TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope",
                                                                System.Reflection.BindingFlags.InvokeMethod,
                                                                null,
                                                                TCSafeTool, new object[] { strData }).ToString();


        }

        /// <summary>
        /// Returns JavaScript text for the browser page that mirrors the helpers above in script
        /// and adds EpCaObj.prototype methods that call them. Both branches define the same helper
        /// functions. The non-custom branch also writes several results into page elements whose
        /// ids contain the literal [PID] token, while the custom branch only returns them.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsString = new StringBuilder();
            if (UseCustomLayOut)
            {
                // Script versions of the ks_ fields and init. The script GetCert, GetCertInfo,
                // XASignData and XAVerifySignData below pass the literals 'XACA', 0 and '' to
                // KS_SetProv rather than reading these variables.
                jsString.AppendLine("var ks_provider = ''; var ks_path = 'C:\\CONT\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
                jsString.AppendLine("function init(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                jsString.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
                jsString.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
                jsString.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
                jsString.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");

                // InitClientCert returns true without touching the device.
                jsString.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                jsString.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ init('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");


                jsString.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ init('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 15);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.SignCert = function () {try{ init('XACA','','');return GetCert(2); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.EncCert = function () {try{ init('XACA','','');return GetCert(1); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); return $$('TCSafeTool').KS_GetDeviceSerialNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{init('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 24);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                // QianZhangInfo calls ReadSealInfo with -1. ReadQianZhangInfo passes the given
                // index to ReadSealInfo on the element with id pObj, which matches the second
                // object tag in EpClientObj.
                jsString.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                // Uses the same date rewrite as GetCertValidDate: the first six characters of item
                // 12 get the prefix 20 and are split 4-2-2 with hyphens.
                jsString.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ init('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); return ret2; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ init('XACA','',''); return XASignData(OrgData, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // VerifyData returns a boolean: true when the script XAVerifySignData result
                // compares equal to 0 under JavaScript's loose equality.
                jsString.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ init('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // SignFile and VerifyFile sign or verify the hash that HashFile on the iWebOA
                // element returns, not the file contents.
                jsString.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);init('XACA','',''); return XASignData(hashvalue, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);init('XACA','',''); return XAVerifySignData(hashvalue, SignInfo, SingCerInfo, 0)== 0; }catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Encrypt uses the type 1 certificate from GetCert, the script counterpart of
                // GetEncryptSK's fallback branch.
                jsString.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ init('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                // Decrypt treats an empty KS_OpenEnvelope result as failure, alerting and
                // returning ''. Exceptions are passed to ThrowEx with ex.description appended.
                jsString.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                jsString.AppendLine(@"EpCaObj.prototype.Bfjg = function () { init('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20); }");
                // CheckPin returns CheckUserPin's result. In both branches it also selects the
                // provider and stores pwd as the defaultpin parameter.
                jsString.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return ret; }}");



            }
            else
            {
                // The non-custom branch repeats the helper definitions of the custom branch
                // unchanged.
                jsString.AppendLine("var ks_provider = ''; var ks_path = 'C:\\CONT\\?'; var ks_hash_alg = 0;var ks_alg = 0;  ");
                jsString.AppendLine("function init(p_provider, p_alg, p_path){if(p_provider != null && p_provider != ''){ ks_provider = p_provider;} if(p_alg != null && p_alg != ''){ks_alg = p_alg;}  if(p_path != null && p_path != ''){ks_path = p_path;}}");
                jsString.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
                jsString.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
                jsString.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,''); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
                jsString.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv('XACA', 0,'');var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");
                jsString.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");

                // From here, several methods also assign their result to the value of an element
                // whose id contains [PID] before returning it: SN, CN, PublicKey, EPublicKey,
                // DeviceNum, CK, QZ and YXQ.
                jsString.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ init('XACA','',''); var signCert = GetCert(2); var rtn= GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");


                jsString.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ init('XACA','',''); var signCert = GetCert(2); var rtn= GetCertInfo(signCert, 15);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.SignCert = function () {try{ init('XACA','','');var rtn= GetCert(2);$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.EncCert = function () {try{ init('XACA','','');var rtn= GetCert(1);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  $$('TCSafeTool').KS_SetProv('XACA', 0,''); var rtn = $$('TCSafeTool').KS_GetDeviceSerialNumber();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{init('XACA','',''); var signCert = GetCert(2);var rtn= GetCertInfo(signCert, 24);$$('[PID]CK').value=rtn; return rtn;  }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ init('XACA','',''); var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); var rtn1= ret2; $$('[PID]YXQ').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // SignData writes the input into [PID]OrgData before signing and the signature
                // into [PID]DS afterwards. VerifyData and the file, envelope and PIN methods below
                // match the custom branch.
                jsString.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; init('XACA','',''); var rtn= XASignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ init('XACA','',''); return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                jsString.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);init('XACA','',''); return XASignData(hashvalue, 0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);init('XACA','',''); return XAVerifySignData(hashvalue, SignInfo, SingCerInfo, 0)== 0; }catch(ex){ThrowEx('文件验签出现异常!');}}");

                jsString.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ init('XACA','','');var bstrBase64Cert = GetCert(1); return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                jsString.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                jsString.AppendLine(@"EpCaObj.prototype.Bfjg = function () { init('XACA','',''); var signCert = GetCert(2); return GetCertInfo(signCert, 20); }");
                jsString.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { var ret=$$('iWebOA').CheckUserPin(21, pwd, '');if(ret==1){ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return ret; }else{ $$('TCSafeTool').KS_SetProv('XACA', 0,''); $$('TCSafeTool').KS_SetParam('defaultpin', pwd);return ret; }}");
            }
            return jsString;
        }
        /// <summary>
        /// Emits two hidden zero-sized object tags. Their ids, TCSafeTool and pObj, are the names
        /// the script from EpClientJS looks up, and the first CLSID is the one CAInit creates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objTag = new StringBuilder();

             objTag.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
            objTag.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            return objTag;
        }
        /// <summary>
        /// Returns an empty builder, so no extra script is added for this component.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder objTagJs = new StringBuilder();
            return objTagJs;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns the fixed type code "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// This and the server-side operations below return empty strings without contacting the
        /// component.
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
