/*
 * Adapts a COM signing component, created by class ID through late binding, to the CommonCA
 * contract, and also emits the HTML and JavaScript that drive the same component in the browser.
 * On the server, CAInit creates the component held in inte_obj, and CertInit initializes it and
 * caches its certificate context in cert_obj. The certificate readers, encryption and DataVerify
 * then call through those two objects. Every component call goes through reflection InvokeMember,
 * and its result is turned into text; this code treats "0" as success. CAClose drops both
 * references, while DataVerifyOnServer creates the component itself when none exists.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace NorvoBex.SELDAVIO
{
    class SELDAVIOImp :CommonCA
    {
        private string[] ProgIDS = { "PDFREADER_OCX.PDFReader_OCXCtrl.1", "SECOM.Intelligent.1" };
        /// <summary>
        /// Component instance; null until CAInit or DataVerifyOnServer creates it. CertInit,
        /// SignData, DataVerify and GetDecryptSK call through it with no null check, so one of
        /// those creators must run first.
        /// </summary>
        object inte_obj;
        /// <summary>
        /// Certificate context returned by the component's GetCertContext. CertInit, DataVerify and
        /// DataVerifyOnServer each overwrite it, so readers see whichever of those ran last.
        /// </summary>
        object cert_obj;
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// CAType is not used. Returns 1 when the object is created and 0 on any exception, such as
        /// an unregistered class ID.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("F04027B6-E08E-49C5-AC85-767F7CAA3229"));
                inte_obj = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex) { return 0; }
        }
        public override void CAClose()
        {
            inte_obj = null;
            cert_obj = null;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Initialize is called with -1. Only a result whose text is "0" goes on to fetch the
            // context; any other code makes the method return 0.
            string rtn = inte_obj.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, inte_obj, new Object[] { -1 }).ToString();
            if (rtn == "0")
            {
                cert_obj = inte_obj.GetType().InvokeMember("GetCertContext", BindingFlags.InvokeMethod, null, inte_obj, null);
                // A null context gives 0 even though Initialize succeeded, which leaves cert_obj
                // null for later callers.
                if (cert_obj != null) return 1;
                else
                    return 0;
            }
            else
                return 0;
        }
        public override string GetCertSN()
        {
            try
            {
                // Any exception, including a NullReferenceException when CertInit has not set
                // cert_obj, is turned into an empty string.
                return cert_obj.GetType().InvokeMember("GetSN", BindingFlags.InvokeMethod, null, cert_obj, null).ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                return cert_obj.GetType().InvokeMember("GetCN", BindingFlags.InvokeMethod, null, cert_obj, null).ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            // Unlike the serial-number and name readers, this has no try/catch, so component
            // errors and a null cert_obj reach the caller.
            return cert_obj.GetType().InvokeMember("NotAfter", BindingFlags.InvokeMethod, null, cert_obj, null).ToString();

        }
        public override string GetCertDN(string WhichDN)
        {
            return cert_obj.GetType().InvokeMember("GetIssuer", BindingFlags.InvokeMethod, null, cert_obj, null).ToString();
        }
        public override string GetCertConext()
        {
            // Returns the component's signing certificate text from the cached context;
            // GetCertEncrypt reads its encoding counterpart.
            return cert_obj.GetType().InvokeMember("GetSignPEM", BindingFlags.InvokeMethod, null, cert_obj, null).ToString();
        }
        public override string SignData(string strData, short nDigest)
        {
            // Signs through inte_obj rather than the certificate context, so it needs only the
            // component, not cert_obj.
            return inte_obj.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, inte_obj, new Object[] { strData }).ToString();
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Fetches a fresh context before verifying and stores it in cert_obj. Verify returning
            // "0" maps to "1", so this method reports a valid signature as "1", the opposite code
            // to DataVerifyOnServer.
            cert_obj = inte_obj.GetType().InvokeMember("GetCertContext", BindingFlags.InvokeMethod, null, inte_obj, null);
            string rtn = cert_obj.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, cert_obj, new Object[] { strOrgData, StrDs }).ToString();
            if (rtn == "0") return "1";
            else return "0";
        }
        /// <summary>
        /// 在服务器上验证
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // The component is created here when missing so that server verification works without
            // CAInit. Unlike CAInit, creation failures are not caught and propagate.
            if (inte_obj == null)
            {
                Type type = Type.GetTypeFromCLSID(new Guid("F04027B6-E08E-49C5-AC85-767F7CAA3229"));
                inte_obj = Activator.CreateInstance(type);
            }
            string strCertPath = "";
            // Inside an ASP.NET request the p12 file is looked up in the site's bin folder;
            // otherwise, as in a WinForms host, it is looked up in the executable's startup
            // folder. In both cases "\server.p12" is appended.
            if (System.Web.HttpContext.Current != null)
                strCertPath = System.Web.HttpContext.Current.Server.MapPath(@"~\bin");
            else
                strCertPath = Application.StartupPath;
            //加载服务器证书
            string rtn = inte_obj.GetType().InvokeMember("Replica", BindingFlags.InvokeMethod, null, inte_obj, new Object[] { strCertPath + @"\server.p12", "P12_PASSWORD_PLACEHOLDER" }).ToString();
            // Any failure, whether loading the server p12, creating the certificate from Cer or
            // verifying, returns "1"; only a Verify result of "0" returns "0".
            if (rtn == "0")
            {
                cert_obj = inte_obj.GetType().InvokeMember("GetCertContext", BindingFlags.InvokeMethod, null, inte_obj, null);
                // The caller's certificate text Cer is handed to Create on the same context that
                // Verify runs on next.
                rtn = cert_obj.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, cert_obj, new Object[] { Cer }).ToString();
                if (rtn == "0")
                {
                    rtn = cert_obj.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, cert_obj, new Object[] { OrgDate, Ds }).ToString();
                    if (rtn == "0") return "0";
                    else return "1";
                }
                else
                    return "1";
            }
            else
                return "1";
        }

        public override string GetCertEncrypt()
        {
            return cert_obj.GetType().InvokeMember("GetEncodePEM", BindingFlags.InvokeMethod, null, cert_obj, null).ToString();
        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EncryptData = "";
            // File.Exists is false for a missing file and for a null or empty path, so those cases
            // use the encrypt call on the current context directly.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHBXGCA使用软证书加密");
                // Strips the PEM armor lines and all CR and LF so that Create receives one base64
                // line. For example, a file holding BEGIN line, "MIIB...", END line becomes
                // "MIIB...".
                string strContextTemp = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strContextTemp = strContextTemp.Replace("\r", "");
                strContextTemp = strContextTemp.Replace("\n", "");
                // Create runs on the shared cert_obj, so this path needs CertInit, DataVerify or
                // DataVerifyOnServer to have set it first.
                string rtn = cert_obj.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, cert_obj, new Object[] { strContextTemp }).ToString();
                // A Create result other than "0" skips encryption and the method returns an empty
                // string.
                if (rtn == "0")
                {
                    EncryptData = cert_obj.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, cert_obj, new Object[] { strData }).ToString();
                }
            }
            else
            {
                EncryptData = cert_obj.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, cert_obj, new Object[] { strData }).ToString();
            }
            return EncryptData;
        }
       
        public override string GetDecryptSK(string strData)
        {
            // Decryption goes through inte_obj, not the certificate context.
            return inte_obj.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, inte_obj, new Object[] { strData }).ToString();
        }
        /// <summary>
        /// Builds script that adds methods to the EpCaObj prototype; those methods reach the page
        /// objects 'inte_obj' and 'Ax' emitted by EpClientObj through $$. A page-level cert_obj
        /// mirrors the server flow: InitClientCert must succeed before the certificate readers,
        /// VerifyData, VerifyFile, Encrypt or Bfjg can use it. With UseCustomLayOut set, the
        /// readers only return their values. Otherwise they also write each value into page fields
        /// whose ids begin with the literal [PID] text. The two branches emit the same code for the
        /// other functions.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
             StringBuilder strbr = new StringBuilder();
             if (UseCustomLayOut)
             {
                 strbr.AppendLine("var cert_obj; var strPin='';");
                 // Same Initialize(-1) then GetCertContext sequence as CertInit, returning true
                 // only when the result is 0 and a context is obtained.
                 strbr.AppendLine("EpCaObj.prototype.InitClientCert = function () { var rtn = $$('inte_obj').Initialize(-1); if(rtn == 0){ cert_obj = $$('inte_obj').GetCertContext(); if(!cert_obj) return false; else return true; }else return false;}");
                 strbr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return cert_obj.GetSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return cert_obj.GetCN(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.SignCert = function () { try{ return cert_obj.GetSignPEM(); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.EncCert = function () { try{ return cert_obj.GetEncodePEM();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return cert_obj.NotAfter(); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').GetSignImage(3);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return $$('inte_obj').Sign(OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                 // Returns true when Verify yields 0, the same success code the server side checks
                 // for.
                 strbr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return cert_obj.Verify(OrgData, SinInfo) == 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                 // File signing hashes the file with the page's 'iWebOA' object and signs the
                 // hash, so VerifyFile must hash the same way before verifying.
                 strbr.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);return $$('inte_obj').Sign(hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return cert_obj.Verify(hashValue, SinInfo) == 0;;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                 strbr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return cert_obj.Encrypt(OrgData);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                 strbr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var rtn = $$('inte_obj').Decrypt(JiaMiData); if(rtn=='') { alert('解密失败！！');return ''; } else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                 // Runs InitClientCert without checking its result, then maps a VerifyPin result
                 // of 0 to 1 and anything else to 0.
                 strbr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { this.InitClientCert(); var rtn = $$('inte_obj').VerifyPin(pwd); if(rtn == 0) return 1; else return 0; }");
                 strbr.AppendLine("EpCaObj.prototype.Bfjg = function () { return cert_obj.GetIssuer();}");
             }
             else
             {
                 strbr.AppendLine("var cert_obj; var strPin='';");
                 strbr.AppendLine("EpCaObj.prototype.InitClientCert = function () { var rtn = $$('inte_obj').Initialize(-1); if(rtn == 0){ cert_obj = $$('inte_obj').GetCertContext(); if(!cert_obj) return false; else return true; }else return false;}");
                 strbr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = cert_obj.GetSN();$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = cert_obj.GetCN();$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = cert_obj.GetSignPEM(); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = cert_obj.GetEncodePEM(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').GetKeyID(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = cert_obj.NotAfter(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').GetSignImage(3); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                 // Besides signing, records both the original data and the signature in the
                 // [PID]OrgData and [PID]DS fields.
                 strbr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('inte_obj').Sign(OrgData);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return cert_obj.Verify(OrgData, SinInfo) == 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                 strbr.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashValue = $$('iWebOA').HashFile(FilePath);return $$('inte_obj').Sign(hashValue);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                 strbr.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return cert_obj.Verify(hashValue, SinInfo) == 0;;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                 strbr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return cert_obj.Encrypt(OrgData);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                 strbr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var rtn = $$('inte_obj').Decrypt(JiaMiData); if(rtn=='') { alert('解密失败！！');return ''; } else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                 strbr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { this.InitClientCert(); var rtn = $$('inte_obj').VerifyPin(pwd); if(rtn == 0) return 1; else return 0; }");
                 strbr.AppendLine("EpCaObj.prototype.Bfjg = function () { return cert_obj.GetIssuer();}");
             }
            return strbr;
        }

        /// <summary>
        /// Emits two zero-sized object tags whose ids match the names the generated script looks
        /// up. The second uses the same class ID that CAInit and DataVerifyOnServer create on the
        /// server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strbr = new StringBuilder(); 
            strbr.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            strbr.AppendLine("<object classid='clsid:F04027B6-E08E-49C5-AC85-767F7CAA3229' width='0' height='0' id='inte_obj' ></object>");
            return strbr;
        }

        /// <summary>
        /// No extra script is needed for this component, so an empty builder is returned.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strbr = new StringBuilder(); 
            return strbr;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// These server-side operations are not provided here and return empty strings, so callers
        /// get no certificate, result, signature or random data back.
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
