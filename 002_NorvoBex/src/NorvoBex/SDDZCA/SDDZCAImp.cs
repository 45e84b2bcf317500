/*
 * Adds one certificate-authority variant on top of SDRCCAImp. It envelopes and opens session data
 * on the server by calling methods by name, through reflection, on the inherited g_clsSDRCCA
 * object. It also writes the HTML object tags and JavaScript that drive the same client component
 * in the browser. GetEncryptSK takes a certificate from a file when one exists at the given path,
 * otherwise from the token named by ClientID, and reads info type 3 of that certificate to pick an
 * encrypt method before building the envelope. The emitted script uses the element ids that
 * EpClientObj writes, and expects InitClientCert to run first so clientID is filled.
 */
using System.Text;
using System;

namespace NorvoBex.SDDZCA
{
    class SDDZCAImp : NorvoBex.SDRCCA.SDRCCAImp
    {
        /// <summary>
        /// Two ProgIDs that this variant reports through GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "PDFREADER_OCX.PDFReader_OCXCtrl.1", "SDCASecurityClient.CASecurityClient.1" };

        /// <summary>
        /// Returns the field's own array, not a copy, so a caller that writes into it changes what
        /// later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Both branches do the same four steps: get a certificate, read its info type 3, call
        /// SOF_SetEncryptMethod with 0x101 when that value equals "1.2.156.10197.1.501" and with
        /// 0x311 otherwise, then call SOF_EncodeP7EnvelopedData with the certificate and strData.
        /// Only the source of the certificate differs. If any call returns null, the following
        /// ToString throws a NullReferenceException, and the exception leaves this method.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string sRet;
            string strAlg;
            string strCert;
            System.Object objSToken;
            // File.Exists returns false for a null, empty or missing path, so any of these falls
            // through to the token branch below.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSDRCCA使用软证书加密");
                // Only the PEM marker lines are removed and line breaks stay. For example,
                // "-----BEGIN CERTIFICATE-----\nMIIB...\n-----END CERTIFICATE-----" becomes
                // "\nMIIB...\n", and that string goes to both later calls.
                strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // The result is compared as a string, so a different spelling or extra whitespace
                // in the returned value takes the else branch.
                strAlg = g_clsSDRCCA.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCert.ToString(), 3 }).ToString();
                if (strAlg == "1.2.156.10197.1.501")
                {
                    // SOF_SetEncryptMethod returns nothing that is used here. Its setting stays on
                    // the shared object, so it must run before the encode call, or the envelope is
                    // built with whatever method was set last.
                    g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x101 });
                    objSToken = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCert.ToString(), strData });
                    sRet = objSToken.ToString();
                }
                else
                {
                    g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x311 });
                    objSToken = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCert.ToString(), strData });
                    sRet = objSToken.ToString();
                }
                return sRet;
            }
            else
            {
                ShowLog("\tSDRCCA使用CA锁加密");
                // Exports the certificate from the token identified by the inherited ClientID. If
                // ClientID does not name a token the component can reach, the outcome depends on
                // the component, and a null result makes the ToString below throw.
                System.Object strCert1 = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
                strAlg = g_clsSDRCCA.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCert1.ToString(), 3 }).ToString();
                if (strAlg == "1.2.156.10197.1.501")
                {
                    g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x101 });
                    objSToken = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCert1.ToString(), strData });
                    sRet = objSToken.ToString();
                }
                else
                {
                    g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x311 });
                    objSToken = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCert1.ToString(), strData });
                    sRet = objSToken.ToString();
                }
                return sRet;
            }
        }

        /// <summary>
        /// Opens the envelope with the token key named by ClientID. Unlike GetEncryptSK, it has no
        /// file-based path.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            System.Object sRet = g_clsSDRCCA.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID, strData });
            return sRet.ToString();
        }

        /// <summary>
        /// Builds one script that defines GetCertID and the EpCaObj prototype methods. Every method
        /// calls the page object with id 'CASecurityClient', some also use 'Ax' or 'iWebOA', and
        /// each wraps its calls in try/catch that reports through ThrowEx. UseCustomLayOut picks
        /// between two sets. The custom set only returns values, while the default set also copies
        /// most results into form fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                sb.AppendLine("var clientID='';");
                // Sets two policies on the component with SOF_InitialVar and then stores the whole
                // SOF_GetUserList result in clientID, which every later prototype method passes
                // on.
                sb.AppendLine("function GetCertID() {try{$$('CASecurityClient').SOF_InitialVar('CERTID', 'KeyLoginPolicy', '0');$$('CASecurityClient').SOF_InitialVar('CERTID', 'CertSelectPolicy', '1'); clientID=$$('CASecurityClient').SOF_GetUserList();}catch(ex){ThrowEx('读取锁信息出错！');}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {  GetCertID();return true;}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));return keyCertSerial;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('Ax').GetKeyID();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').GetSignImage(3);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData); return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Applies in the browser the same choice that GetEncryptSK makes on the server:
                // info type 3 of the exchange certificate selects method 0x101 or 0x311 before the
                // envelope is built.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var Signalg=$$('CASecurityClient').SOF_GetCertInfo(encert,parseInt('0x00000003'));if(Signalg == '1.2.156.10197.1.501'){$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000101'));}else{$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000311'));}var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);if(res==''){alert('解密失败！');} return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}");

                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}");
            }
            else
            {
                // When the list contains '&&&' after position 0, it is split and clientID takes
                // the first entry equal to the next one. For example, "A&&&A&&&B" gives
                // ["A","A","B"], and x=0 matches, so clientID='A'. If no neighbours match,
                // clientID keeps its earlier value. Without '&&&', or with it at index 0, the
                // whole list is used.
                sb.AppendLine("function GetCertID() {try{var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}}catch(ex){ThrowEx('读取锁信息出错！');}}");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { GetCertID();return true;}");

                // In the default layout the getters also store their result in the value of an
                // element whose id starts with the literal text '[PID]', here '[PID]SN'.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));$$('[PID]CN').value=userid; return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);$$('[PID]PublicKey').value=signcertview; return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);$$('[PID]EPublicKey').value=encertview;return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('Ax').GetKeyID();$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').GetSignImage(3);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                // Before signing, it stores the input in '[PID]OrgData', and after signing it
                // stores the result in '[PID]DS', so both values stay in the form.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue;return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var Signalg=$$('CASecurityClient').SOF_GetCertInfo(encert,parseInt('0x00000003'));if(Signalg == '1.2.156.10197.1.501'){$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000101'));}else{$$('CASecurityClient').SOF_SetEncryptMethod(parseInt('0x00000311'));}var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                // Unlike the custom-layout version, it calls GetCertID when clientID is empty, so
                // decryption works even if InitClientCert has not run. An empty result is shown
                // with an alert and still returned.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ if(clientID==''){GetCertID();};var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);if(res==''){alert('解密失败！');}return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}");

                // Passes the password to CheckUserPin on the 'iWebOA' object, together with the
                // fixed number 16 and a fixed provider string.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}");
            }
            return sb;
        }

        /// <summary>
        /// Emits the two hidden object elements whose ids 'CASecurityClient' and 'Ax' are the names
        /// that the script from EpClientJS looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            sb.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder, so this variant adds no script on this path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        /// <summary>
        /// An empty string is returned for this variant.
        /// </summary>
        public override string EpClientAxdName()
        {

            return "";
        }

        /// <summary>
        /// Returns the fixed value "2" for this variant.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// The server-side operations below are not carried out in this variant. Each one returns
        /// an empty string and ignores its arguments.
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
