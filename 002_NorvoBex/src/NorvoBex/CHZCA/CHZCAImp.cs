/*
 * Wraps a COM certificate component, created from a CLSID, behind the CommonCA overrides. It reads
 * certificate details, signs and verifies data, and encrypts and decrypts envelopes by invoking
 * the component's methods by name through reflection. It also emits browser script and object tags
 * that make the same calls on a page element with id 'ezca'. CAInit must succeed before any other
 * component call, because every call dereferences dfzxca. The calls also rely on certid, which
 * InitCertID sets and which CertInit, SignData and the key branch of GetEncryptSK refresh. Several
 * server-side overrides only return fixed strings.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace NorvoBex.CHZCA
{
    class CHZCAImp : CommonCA
    {
        /// <summary>
        /// Holds the string that SOF_GetUserList2 returns, and passes it as the first argument to
        /// most component calls. The getters use whatever it held at its last refresh, so they can
        /// act on a stale value.
        /// </summary>
        public String certid;

        /// <summary>
        /// Late-bound component instance. It is null until CAInit succeeds and again after CAClose,
        /// and every method that uses it throws a NullReferenceException while it is null.
        /// </summary>
        public System.Object dfzxca = null;

        public override int CAInit(int CAType)
        {
            try
            {
                Type Obj_Type;
                Guid myNewGuid;
                // This is the same CLSID that EpClientObj writes into the page's 'ezca' object
                // tag, so the server and the browser call the same component.
                myNewGuid = new Guid("C538AA4C-73A8-4069-B466-DF2D71FDCDAF");   //CHZCA证书服务组件GUID
                Obj_Type = System.Type.GetTypeFromCLSID(myNewGuid);
                // If the class cannot be created, the exception is caught below and the method
                // returns 0.
                dfzxca = System.Activator.CreateInstance(Obj_Type);

                return 1;
            }
            catch
            {
                // Any failure returns 0 and skips the assignment, so dfzxca keeps its prior value.
                return 0;
            }
        }
        public override void CAClose()
        {
            // Only drops the reference and makes no call on the component. Any later call that
            // uses dfzxca throws until CAInit runs again.
            dfzxca = null;
        }
        public string InitCertID()
        {
            // Calls SOF_GetUserList2 with no arguments and stores the result's text in certid. A
            // null result would throw at ToString.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_GetUserList2", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { }));
            certid = ao2.ToString();
            return certid;
        }

        /// <summary>
        /// 使证书对象有效
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            // The CertType and certificate arguments are ignored. Validity depends only on the
            // user list that the component returns.
            certid = InitCertID();
            // Returns 0 only when the list equals the empty string. Any other value returns 1.
            if (certid != "" || certid == null)
                return 1;
            else
                return 0;
        }
        public override String GetCertSN()
        {
            // Two steps: export the user certificate as text, then ask SOF_GetCertInfo for field 2
            // of that text. GetCertValidDate uses the same pattern with field 18.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid }));
            String temp = ao2.ToString();
            Object a = (Object)(dfzxca.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { temp, 2 }));
            String ret = a.ToString();
            return ret;
        }
        /// <summary>
        /// Unlike the other getters, this one catches every exception from SOF_GetUserInfo and
        /// returns "" instead of propagating it.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_GetUserInfo", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid, 1 }));
                string ret = ao2.ToString();
                return ret;
            }
            catch (Exception ex)
            {
                return "";
            }

        }
        public override String GetCertValidDate()
        {
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid }));
            String temp = ao2.ToString();
            Object a = (Object)(dfzxca.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { temp, 18 }));
            String ret = a.ToString();
            return ret;
        }
        public override String GetCertDN(string WhichDN)
        {
            // WhichDN is not passed on, so the method always queries SOF_GetUserInfo with index 4,
            // whatever the caller asks for.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_GetUserInfo", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid, 4 }));
            string ret = ao2.ToString();
            return ret;

        }
        public override String GetCertConext()
        {
            // Returns the exported signing certificate text unchanged. GetCertSN and
            // GetCertValidDate parse this same text.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid }));
            String temp = ao2.ToString();
            return temp;
        }
        public override String SignData(String strData, short nDigest)
        {
            // Re-reads certid before signing, so the signature uses the current user list rather
            // than the value CertInit stored. nDigest is not used.
            certid = InitCertID();
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid, strData }));
            String temp = ao2.ToString();
            return temp;

        }
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            // The component's argument order is certificate, original data, signature, which
            // differs from this method's parameter order. The address, port, digest and
            // server-verify parameters are ignored.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { strCer, strOrgData, StrDs }));
            String temp = ao2.ToString();
            // Only the text "TRUE", compared case-insensitively, gives "1". Any other reply,
            // including "false" or an error string, gives "0".
            if (temp.ToUpper() == "TRUE")
                return "1";
            else
                return "0";
        }
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // Always returns "0", the same value DataVerify uses for a failed check.
            return "0";
        }

        public override String GetCertEncrypt()
        {
            // Exports the exchange certificate. The key branch of GetEncryptSK uses this
            // certificate as the envelope recipient.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid }));
            String temp = ao2.ToString();
            return temp;
        }
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            String ret = "";
            //如果文件存在，则使用文件加密，否则，调用ca锁

            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tCHZCA使用软证书加密");
                // Strips only the PEM BEGIN and END marker lines and keeps the line breaks. For
                // example, "-----BEGIN CERTIFICATE-----\nMIIB...\n-----END CERTIFICATE-----"
                // becomes "\nMIIB...\n", which is passed as the recipient certificate.
                String cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                String ms = cert;
                Object ao2 = (Object)(dfzxca.GetType().InvokeMember("EncryptEnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { strData, ms }));
                ret = ao2.ToString();
            }
            else
            {
                ShowLog("\tCHZCA使用CA锁加密");
                // Refreshes certid first, so the exchange certificate comes from the list as it
                // stands now.
                certid = InitCertID();
                Object ao = (Object)(dfzxca.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { certid }));
                String ms = ao.ToString();
                Object ao2 = (Object)(dfzxca.GetType().InvokeMember("EncryptEnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { strData, ms }));
                ret = ao2.ToString();
            }
            return ret;
        }
        public override String GetDecryptSK(String strData)
        {
            // No certid is passed, so the component chooses the decryption key itself. Whatever
            // text it returns, including empty text, goes back to the caller.
            Object ao2 = (Object)(dfzxca.GetType().InvokeMember("DecryptEnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, dfzxca, new object[] { strData }));
            String temp = ao2.ToString();
            return temp;
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder buffer = new StringBuilder();
            // UseCustomLayOut comes from CommonCA. In the custom branch the script only returns
            // values. In the other branch each function also writes its result into a page input
            // whose id is built from the literal token [PID].
            if (UseCustomLayOut)
            {
                // The emitted script keeps certid in a global that its functions share. The
                // getters that read it assume InitClientCert ran first; otherwise they pass
                // undefined to the component.
                buffer.AppendLine("var certid; function InitCertID(){ certid = $$('ezca').SOF_GetUserList2(); return certid;}");
                buffer.AppendLine("EpCaObj.prototype.InitClientCert = function () { certid=InitCertID(); if(certid==''||certid==null){ return false;}return true;}");
                // The browser getters use the same numeric fields as the server methods: 2 for the
                // serial number getter, 18 for the validity getter, and 37 for the key identifier,
                // which is read from the exchange certificate.
                buffer.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); return $$('ezca').SOF_GetCertInfo(temp,2); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('ezca').SOF_GetUserInfo(certid,1)}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); return temp;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return temp;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); return $$('ezca').SOF_GetCertInfo(temp,18);  }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return $$('ezca').SOF_GetCertInfo(temp,37); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  return $$('ezca').GetKeySn(certid);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Reads the seal image from a separate ActiveX object created by ProgID, not from
                // the 'ezca' element.
                buffer.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var seal= new ActiveXObject(\"BCPdfSealLib.PdfDocument\"); return seal.GetDeviceSealImg();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Returns '' for every index, so its catch branch never runs.
                buffer.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ certid=InitCertID(); return $$('ezca').SOF_SignData(certid,OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('ezca').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // The file is hashed by another page element, and only the hash string is signed.
                // VerifyFile must hash the same way for the check to match.
                buffer.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ certid=InitCertID(); var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('ezca').SOF_SignData(certid,hashvalue); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('ezca').SOF_VerifySignedData(SingCerInfo,hashvalue,SignInfo);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                buffer.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ certid=InitCertID();var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return $$('ezca').EncryptEnvelopedData(OrgData,temp); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty result shows an alert but is still returned, so callers must check for
                // '' themselves.
                buffer.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var temp=$$('ezca').DecryptEnvelopedData(JiaMiData);if(temp=='') alert('解密失败！'); return temp; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                buffer.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ return $$('ezca').SOF_GetUserInfo(certid,4);}catch(ex){ThrowEx('读取颁发者出现异常！');} }");
                // The local certid shadows the global one, so a PIN check does not update the
                // shared value. The login reply '0' maps to 1; anything else shows the code and
                // returns 0.
                buffer.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var certid=InitCertID(); var pin=$$('ezca').SOF_Login(certid,pwd); if(pin=='0'){ return 1;} else { alert('验证失败，错误码：'+pin); return 0;}}");
            }
            else
            {
                // Same functions as the custom branch. The getters and SignData also copy their
                // results into page inputs.
                buffer.AppendLine("var certid; function InitCertID(){ certid = $$('ezca').SOF_GetUserList2(); return certid;}");
                buffer.AppendLine("EpCaObj.prototype.InitClientCert = function () { certid=InitCertID(); if(certid==''||certid==null){ return false;}return true;}");
                buffer.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); var rtn = $$('ezca').SOF_GetCertInfo(temp,2); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('ezca').SOF_GetUserInfo(certid,1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn =$$('ezca').SOF_ExportUserCert(certid); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn=$$('ezca').SOF_ExportExChangeUserCert(certid); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); var rtn = $$('ezca').SOF_GetCertInfo(temp,18); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); var rtn = $$('ezca').SOF_GetCertInfo(temp,37);$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn = $$('ezca').GetKeySn(certid);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var seal= new ActiveXObject(\"BCPdfSealLib.PdfDocument\"); var rtn = seal.GetDeviceSealImg();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in one input and the signature in another, so a form
                // post carries both.
                buffer.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; certid=InitCertID(); var rtn = $$('ezca').SOF_SignData(certid,OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('ezca').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                buffer.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ certid=InitCertID(); var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('ezca').SOF_SignData(certid,hashvalue); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('ezca').SOF_VerifySignedData(SingCerInfo,hashvalue,SignInfo);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                buffer.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ certid=InitCertID();var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return $$('ezca').EncryptEnvelopedData(OrgData,temp); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                buffer.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{  var temp=$$('ezca').DecryptEnvelopedData(JiaMiData);if(temp=='') alert('解密失败！'); return temp; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                buffer.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ return $$('ezca').SOF_GetUserInfo(certid,4);}catch(ex){ThrowEx('读取颁发者出现异常！');} }");
                buffer.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var certid=InitCertID(); var pin=$$('ezca').SOF_Login(certid,pwd); if(pin=='0'){ return 1;} else { alert('验证失败，错误码：'+pin); return 0;}}");
            }
            return buffer;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder buffer = new StringBuilder();
            // Both tags are zero-sized. The first has the id 'ezca' that every generated function
            // calls, and the second, 'bcpdf', is also hidden with display:none.
            buffer.AppendLine("<object classid='clsid:C538AA4C-73A8-4069-B466-DF2D71FDCDAF' height='0' width='0' id='ezca' ></object>");
            buffer.AppendLine("<object classid='clsid:A7018BBC-35EA-49DE-9E97-988099D4E80C' height='0' width='0' id='bcpdf' style='display:none'></object>");
            
            return buffer;
        }
        public override String EpClientAxdName()
        {
            // Returns an empty name, as EpClientJS4JS returns an empty builder.
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder buffer = new StringBuilder();
            return buffer;
        }
        public override String ZhengShuType()
        {
            // Returns the fixed type code "2" for this implementation.
            return "2";
        }

        public override String SignDataOnServer(String strData, short nDigest)
        {
            // The server-side signing, verification, certificate and random-data overrides return
            // "" without using their arguments.
            return "";
        }

        public override String DataVerifyOnServer2(String OrgDate, String Cer, String Ds)
        {
            return "";
        }
        public override String GetServerCer()
        {
            return "";
        }


        public override String GetRandomData(int length)
        {
            return "";
        }
    }
}
