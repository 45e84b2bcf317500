/*
 * Adapts the XJCA certificate components to the CommonCA interface in two ways: on the local
 * machine it drives three COM objects through late-bound InvokeMember calls, and for the browser
 * it emits HTML object tags and JavaScript that make the same calls in the page. CAInit creates
 * the three objects and must run before any method that uses them, and CAClose drops them again.
 * Certificate reads follow one pattern: a count call on the certificate object, then a read of
 * index 0. Signing and verifying go through c_clsXJCA and encryption through b_clsXJCA, while
 * DataVerifyOnServer loads a managed Ocx4CQC.dll instead of using COM.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Reflection;


namespace NorvoBex.XJCA
{
    class XJCAImp : CommonCA
    {
        /// <summary>
        /// Certificate-reading COM object, the same class as the page's 'signx' object tag; every
        /// count, serial, name, expiry and certificate-data call goes here. It is null until CAInit
        /// succeeds and again after CAClose, so those calls then throw NullReferenceException.
        /// </summary>
        private object g_clsXJCA;
        /// <summary>
        /// COM object with SignStr and VerifySignedStr, the same class as the page's 'Ocx4CQC'
        /// object tag.
        /// </summary>
        private object c_clsXJCA;
        /// <summary>
        /// COM object with CertEncryptBigStr and CertDecryptBigStr, the same class as the page's
        /// 'Cert' object tag.
        /// </summary>
        private object b_clsXJCA;

        /// <summary>
        /// Returns the ProgIDS array. Field initializers run at construction, so this never returns
        /// null.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the three COM objects from fixed CLSIDs and returns 1 on success or 0 on
        /// failure. CAType is not read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            
            try
            {
                
                // GetTypeFromCLSID does not check registration here. A missing class surfaces as a
                // COMException from CreateInstance below and lands in the catch.
                Type tpg = Type.GetTypeFromCLSID(new Guid("0D4854E9-F3A5-4486-9295-CC2252F6908B"));
                Type tpc = Type.GetTypeFromCLSID(new Guid("5057D4B8-177B-4A56-812A-07995515F873"));
                Type tpb = Type.GetTypeFromCLSID(new Guid("A9F70754-101F-4D3A-ABD8-F2DF3710F68E"));

                // The objects are created in order g, c, b. If the third one fails, the first two
                // stay assigned even though 0 is returned.
                g_clsXJCA = Activator.CreateInstance(tpg);
                c_clsXJCA = Activator.CreateInstance(tpc);
                b_clsXJCA = Activator.CreateInstance(tpb);

                return (1);
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box rather than thrown, so callers must check
                // for the 0 return.
                MessageBox.Show(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Clearing the fields only drops the references. Calling any COM-backed method afterwards
        /// throws until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            g_clsXJCA = null;
            c_clsXJCA = null;
            b_clsXJCA = null;
        }
        /// <summary>
        /// Returns 1 in every case. No COM object is called here, so it does not depend on CAInit
        /// having run.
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
        /// Reads the serial number of the signing certificate at index 0. Exceptions from the COM
        /// call, or a null object before CAInit, propagate to the caller.
        /// </summary>
        public override string GetCertSN()
        {
            // The count call comes before reading index 0, the same pair of calls the generated
            // script makes in ClientSignCertSN.
            object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetSignCertCount",
                               BindingFlags.InvokeMethod,
                               null, g_clsXJCA, new object[] { "" });

            object CertSN = g_clsXJCA.GetType().InvokeMember("GetSignCertSerialNO",
                               BindingFlags.InvokeMethod,
                               null, g_clsXJCA, new object[] { 0 });

            return CertSN.ToString();
        }
        /// <summary>
        /// Same two-step read as GetCertSN, but for the company name. Any failure, including a
        /// missing object, yields an empty string instead of an exception.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetSignCertCount",
                    BindingFlags.InvokeMethod,
                    null, g_clsXJCA, new object[] { "" });

                object UnitName = g_clsXJCA.GetType().InvokeMember("GetSignCertCompanyName",
                                   BindingFlags.InvokeMethod,
                                   null, g_clsXJCA, new object[] { 0 });

                return UnitName.ToString();
            }
            catch (Exception)
            {
                return "";
            }
           
        }
      
        /// <summary>
        /// Reads the expiry of the encryption certificate, not the signing one, as the script's
        /// CertYouXiaoQi does. Unlike the script, it returns the COM text without rewriting its
        /// date characters.
        /// </summary>
        public override string GetCertValidDate()
        {
            object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetCryptCertCount",
                      BindingFlags.InvokeMethod,
                      null, g_clsXJCA, new object[] { "" });

            object CertValidDate = g_clsXJCA.GetType().InvokeMember("GetCryptCertNotAfter",
                               BindingFlags.InvokeMethod,
                               null, g_clsXJCA, new object[] { 0 });

            return CertValidDate.ToString();
        }
        /// <summary>
        /// Returns a fixed distinguished-name string for any argument. It is the same text the
        /// script's Bfjg function returns.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            return "CN = XJCA OU = XJCA O = XJCA L = 新疆 S = 新疆 C = CN";
        }
        /// <summary>
        /// Returns the signing certificate data at index 0, as the COM object renders it to a
        /// string.
        /// </summary>
        public override string GetCertConext()
        {
            object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetSignCertCount",
                      BindingFlags.InvokeMethod,
                      null, g_clsXJCA, new object[] { "" });

            object CertContext = g_clsXJCA.GetType().InvokeMember("GetSignCertData",
                                BindingFlags.InvokeMethod,
                                null, g_clsXJCA, new object[] { 0 });

            return CertContext.ToString();
        }
      
        /// <summary>
        /// Signs on this machine in two steps: it reads the signing certificate data from
        /// g_clsXJCA, then passes it with strData to SignStr on c_clsXJCA. The result is the COM
        /// return value as a string. nDigest is not passed on.
        /// </summary>
        public override string SignData(string strData, Int16 nDigest)
        {
           

            object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetSignCertCount",
                                   BindingFlags.InvokeMethod,
                                   null, g_clsXJCA, new object[] { "" });
            object CertContext = g_clsXJCA.GetType().InvokeMember("GetSignCertData",
                                BindingFlags.InvokeMethod,
                                null, g_clsXJCA, new object[] { 0 });

            string strJSAcert = CertContext.ToString();

            object qmobj = c_clsXJCA.GetType().InvokeMember("SignStr",
                    BindingFlags.InvokeMethod,
                    null, c_clsXJCA, new object[] { strJSAcert, strData });

            return qmobj.ToString();

        }
        /// <summary>
        /// Verifies locally through c_clsXJCA and returns "1" when VerifySignedStr converts to
        /// true. It returns "0" when the result is false or when any exception occurs, including a
        /// null object before CAInit.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Argument order is certificate, original data, signature, the same order the
                // script's VerifyData uses.
                object obj = c_clsXJCA.GetType().InvokeMember("VerifySignedStr",
                     BindingFlags.InvokeMethod,
                     null, c_clsXJCA, new object[] { strCer, strOrgData, StrDs });

                bool bOK = System.Convert.ToBoolean(obj);
                if (bOK)
                {
                    return "1";
                }

                return "0";
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// Verifies with a fresh instance of the managed Ocx4CQC.CertSign type rather than the COM
        /// objects, so CAInit is not needed. A true result maps to "0", and false or null maps to
        /// "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
              
                // Exceptions thrown by GetDynCAType and the missing-method exception below are
                // plain Exception. Neither catch clause matches them, so they propagate unchanged.
                Type t = GetDynCAType();
                MethodInfo mi = t.GetMethod("VerifySignedStr");
                if (mi == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                object obj = Activator.CreateInstance(t);
                object[] args = { Cer, OrgDate, Ds };
                object result = mi.Invoke(obj, args);
                if (result != null && System.Convert.ToBoolean(result))
                    return "0";
                return "1";

            }
            catch (TargetInvocationException ex)
            {
                // Errors thrown inside VerifySignedStr arrive wrapped by MethodInfo.Invoke. They
                // are rethrown with the inner message appended to a fixed prefix.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message);
            }
            catch (System.Runtime.InteropServices.COMException cex)
            {
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (cex.InnerException != null ? cex.InnerException.Message : cex.Message));
            }
        }
      
       
        /// <summary>
        /// Locates Ocx4CQC.dll next to the running code and returns its Ocx4CQC.CertSign type. It
        /// throws if the file cannot be loaded or the type is absent.
        /// </summary>
        private Type GetDynCAType()
        {
            string path = "";
            // During a web request the DLL is looked up in the site's bin folder; otherwise it is
            // looked up in the WinForms startup folder.
            if (System.Web.HttpContext.Current != null)
                path = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
            else
                path = System.Windows.Forms.Application.StartupPath;

            Assembly ass;
            try
            {
                // LoadFile needs an absolute path, which both branches above supply. Any load
                // failure is replaced by a new exception that does not carry the original one.
                ass = Assembly.LoadFile(path + "\\Ocx4CQC.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Ocx4CQC.dll]丢失，请从DllImport获取。");
            }
            Type t = ass.GetType("Ocx4CQC.CertSign");
            if (t == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return t;
        }

        /// <summary>
        /// Returns the encryption certificate data at index 0 through the same count-then-read
        /// sequence.
        /// </summary>
        public override string GetCertEncrypt()
        {
            object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetCryptCertCount",
                     BindingFlags.InvokeMethod,
                     null, g_clsXJCA, new object[] { "" });

            object jmCert = g_clsXJCA.GetType().InvokeMember("GetCryptCertData",
                               BindingFlags.InvokeMethod,
                               null, g_clsXJCA, new object[] { 0 });

            return jmCert.ToString();

        }
        /// <summary>
        /// Encrypts strData with either a certificate file or the device certificate. If
        /// strCertPath names an existing file, that file's certificate is used; otherwise the
        /// encryption certificate from g_clsXJCA is used. Both paths end in CertEncryptBigStr on
        /// b_clsXJCA.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tXJCA使用软证书加密");
                // Only the PEM BEGIN and END marker lines are removed. The base64 body, including
                // any line breaks and surrounding whitespace, is passed on as is.
                string b64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                object enobj = b_clsXJCA.GetType().InvokeMember("CertEncryptBigStr",
                       BindingFlags.InvokeMethod,
                       null, b_clsXJCA, new object[] { b64, strData });

                return enobj.ToString();
            }
            else
            {
                ShowLog("\tXJCA使用CA锁加密");
                object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetCryptCertCount",
                     BindingFlags.InvokeMethod,
                     null, g_clsXJCA, new object[] { "" });

                object jmCert = g_clsXJCA.GetType().InvokeMember("GetCryptCertData",
                                   BindingFlags.InvokeMethod,
                                   null, g_clsXJCA, new object[] { 0 });

                object enobj = b_clsXJCA.GetType().InvokeMember("CertEncryptBigStr",
                        BindingFlags.InvokeMethod,
                        null, b_clsXJCA, new object[] { jmCert.ToString(), strData });

                return enobj.ToString();
            }
             
        }
        /// <summary>
        /// Decrypts with the device's encryption certificate at index 0, so it has no file-based
        /// branch like GetEncryptSK.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            object iTotalcount = g_clsXJCA.GetType().InvokeMember("GetCryptCertCount",
                BindingFlags.InvokeMethod,
                null, g_clsXJCA, new object[] { "" });
            object jmCert = g_clsXJCA.GetType().InvokeMember("GetCryptCertData",
                               BindingFlags.InvokeMethod,
                               null, g_clsXJCA, new object[] { 0 });
            object jmobj = b_clsXJCA.GetType().InvokeMember("CertDecryptBigStr",
                                BindingFlags.InvokeMethod,
                                null, b_clsXJCA, new object[] { jmCert.ToString(), strData });

            return jmobj.ToString();
        }

        /// <summary>
        /// Builds JavaScript that defines the EpCaObj.prototype methods by calling the page objects
        /// emitted by EpClientObj, found by id through $$. Both branches define the same functions.
        /// The custom-layout branch only returns values, and the other branch also copies each
        /// value into a page field.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            if (UseCustomLayOut)
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('signx').GetSignCertCount('');return $$('signx').GetSignCertSerialNO(0); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('signx').GetSignCertCount('');return $$('signx').GetSignCertCompanyName(0);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('signx').GetSignCertCount('');return $$('signx').GetSignCertData(0);}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ $$('signx').GetCryptCertCount('');return $$('signx').GetCryptCertData(0); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('PdfInterface').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('PdfInterface').ExecuteExtent('<ERoot><EFunction><Head><OperName pin=\"1234\">GetKeySealInfo</OperName></Head></EFunction></ERoot>');}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Rewrites the date text character by character, so text shaped like
                // YYYY年MM月DD日hh时mm分ss秒 becomes YYYY-MM-DD hh:mm:ss. Each replace call changes only
                // the first match.
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('signx').GetCryptCertCount('');return $$('signx').GetCryptCertNotAfter(0).replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', ''); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignData = function(OrgData){try{$$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);return $$('Ocx4CQC').SignStr(sCert,OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,OrgData,SinInfo)}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{$$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);var hashValue=$$('iWebOA').HashFile(FilePath);return $$('Ocx4CQC').SignStr(sCert,hashValue)}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,hashvalue,SignInfo) }catch(ex){ThrowEx('文件验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertEncryptBigStr(sCert,OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertDecryptBigStr(sCert,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = XJCA OU = XJCA O = XJCA L = 新疆 S = 新疆 C = CN';}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            else
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                // Field ids are a [PID] token followed by a suffix, such as SN, CN, PublicKey or
                // YXQ. This code does not substitute that token.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('signx').GetSignCertCount('');var rtn= $$('signx').GetSignCertSerialNO(0);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('signx').GetSignCertCount('');var rtn1= $$('signx').GetSignCertCompanyName(0);$$('[PID]CN').value=rtn1; return rtn1}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('signx').GetSignCertCount('');var rtn2 = $$('signx').GetSignCertData(0); $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ $$('signx').GetCryptCertCount('');var rtn3 = $$('signx').GetCryptCertData(0); $$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn4 = $$('PdfInterface').GetKeyID();$$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn6= $$('PdfInterface').ExecuteExtent('<ERoot><EFunction><Head><OperName pin=\"1234\">GetKeySealInfo</OperName></Head></EFunction></ERoot>');$$('[PID]QZ').value=rtn6; return rtn6;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('signx').GetCryptCertCount('');var rtn7 = $$('signx').GetCryptCertNotAfter(0).replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', '');$$('[PID]YXQ').value=rtn7; return rtn7; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The original data is stored in its field before signing, so it is already set
                // even if signing then throws.
                js.AppendLine("EpCaObj.prototype.SignData = function(OrgData){try{ $$('[PID]OrgData').value=OrgData;  $$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);var rtn8 = $$('Ocx4CQC').SignStr(sCert,OrgData);$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,OrgData,SinInfo)}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{$$('signx').GetSignCertCount('');var sCert=$$('signx').GetSignCertData(0);var hashValue=$$('iWebOA').HashFile(FilePath);return $$('Ocx4CQC').SignStr(sCert,hashValue)}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('Ocx4CQC').VerifySignedStr(SingCerInfo,hashvalue,SignInfo) }catch(ex){ThrowEx('文件验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertEncryptBigStr(sCert,OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('signx').GetCryptCertCount('');var sCert=$$('signx').GetCryptCertData(0);return $$('Cert').CertDecryptBigStr(sCert,JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = XJCA OU = XJCA O = XJCA L = 新疆 S = 新疆 C = CN';}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            return js;
        }
        /// <summary>
        /// Emits the four zero-size object tags the script refers to. The classids for signx,
        /// Ocx4CQC and Cert are the same CLSIDs CAInit uses for g_clsXJCA, c_clsXJCA and b_clsXJCA,
        /// and PdfInterface has no server-side counterpart here.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder js = new StringBuilder();
            js.AppendLine("<object classid='clsid:0D4854E9-F3A5-4486-9295-CC2252F6908B' width='0' height='0' id='signx' ></object>");
            js.AppendLine("<object classid='clsid:5057D4B8-177B-4A56-812A-07995515F873' height='0' width='0' id='Ocx4CQC'  ></object>");
            js.AppendLine("<object classid='clsid:1C523F10-45AE-41D5-A700-5D28C17DB775' height='0' width='0' id='PdfInterface'  ></object>");
            js.AppendLine("<object classid='clsid:A9F70754-101F-4D3A-ABD8-F2DF3710F68E' height='0' width='0' id='Cert'  ></object>");
            return js;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns the fixed type code "2" for this certificate provider.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Returns an empty builder, so this provider adds no extra script through this method.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string GetServerCer()
        {
            return "";
        }
        /// <summary>
        /// Returns an empty string for any input.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }
        /// <summary>
        /// Returns an empty string for any input.
        /// </summary>
        public override string SignDataOnServer(string strData, Int16 nDigest)
        {
            return "";
        }
        /// <summary>
        /// Returns an empty string for any length.
        /// </summary>
        public override string GetRandomData(int length)
        {
            return "";
        }

        /// <summary>
        /// Two ProgIDs, handed out by GetProgID.
        /// </summary>
        private string[] ProgIDS = { "PDFINTERFACE.pdfInterfaceCtrl.1", "Ocx4CQC.CertInfo" };
    }
}
