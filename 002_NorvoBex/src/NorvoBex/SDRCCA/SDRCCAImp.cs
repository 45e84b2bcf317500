/*
 * Adapts one COM security client, addressed by class id, to the CommonCA interface. CAInit creates
 * the instance into g_clsSDRCCA, and CertInit picks ClientID from the device's user list. The
 * certificate, signing, verification and envelope methods then pass ClientID to late-bound SOF_
 * calls on that instance through reflection. Calls must follow that order: before CAInit or after
 * CAClose the field is null, and most methods throw NullReferenceException. EpClientObj and
 * EpClientJS emit the matching page object tags and script, which repeat the same sequence in
 * JavaScript. DataVerifyOnServer alone builds its own private instance.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.IO;
using System.Text.RegularExpressions;

namespace NorvoBex.SDRCCA
{
    /// <summary>
    /// 山东省电子政务协会
    /// </summary>
    internal class SDRCCAImp : CommonCA
    {
        //驱动初始化
        public object g_clsSDRCCA; //COM组件对象
        /// <summary>
        /// This array is private to this class, so a subclass that needs the list declares its own.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "SDCASecurityClient.CASecurityClient.1" };

        /// <summary>
        /// ClientID
        /// </summary>
        public string ClientID;

        #region  公共接口
        /// <summary>
        /// 返回驱动程序ProgId
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the array itself, not a copy.
            return ProgIDS;
        }

        /// <summary>
        /// 安全组件初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Type.GetTypeFromCLSID returns a type even when the class is not registered.
                // CreateInstance is where a missing registration shows up as an exception, caught
                // below. The same class id is written into the first object tag by EpClientObj.
                Type tp = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                g_clsSDRCCA = Activator.CreateInstance(tp);
                return 1;
            }
            catch (Exception e)
            {
                // A failure is shown in a message box and reported as 0, and g_clsSDRCCA keeps
                // whatever it held before.
                MessageBox.Show(e.Message);
                return 0;
            }
        }

        /// <summary>
        /// 安全组件关闭
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference. Every method that uses g_clsSDRCCA throws until CAInit
            // runs again.
            g_clsSDRCCA = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                //获取用户名
                object objUserID = g_clsSDRCCA.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { });

                // If the list starts with the separator, IndexOf returns 0, which takes the
                // single-certificate branch: the whole string, separators included, becomes
                // ClientID.
                int i = objUserID.ToString().IndexOf("&&&");

                if (i > 0)
                {
                    //双证书模式
                    string[] user = Regex.Split(objUserID.ToString(), "&&&", RegexOptions.IgnoreCase);

                    // Takes the first entry equal to the one after it. Example: "u1&&&u1&&&u2"
                    // splits into u1, u1, u2; at j = 0, user[0] equals user[1], so ClientID
                    // becomes u1.
                    for (int j = 0; j < user.Length; j++)
                    {
                        if (user[j] == user[j + 1])
                        {
                            ClientID = user[j];
                            break;
                        }
                    }
                }
                else
                {
                    //单证书模式
                    ClientID = objUserID.ToString();
                }
                return 1;
            }
            catch (Exception)
            {
                // Any exception during the lookup returns 0 and leaves ClientID as it was.
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // Exports ClientID's signature certificate and asks SOF_GetCertInfo for item 2 of it.
            // GetCertValidDate and GetCertDN take the same two steps with items 18 and 32.
            object objCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
            object objCertSN = g_clsSDRCCA.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objCert.ToString(), 2 });
            return objCertSN.ToString();
        }

        /// <summary>
        /// 获取证书签发部门
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Reads user info item 1 for ClientID. This is the only certificate getter in the
                // class that catches errors and returns an empty string.
                object objUnit = g_clsSDRCCA.GetType().InvokeMember("SOF_GetUserInfo", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID, 1 });
                return objUnit.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            object objCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
            object objCertYXQ = g_clsSDRCCA.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objCert.ToString(), 18 });
            return objCertYXQ.ToString();
        }

        /// <summary>
        /// 获取证书DN值
        /// </summary>
        /// <param name="WhichDN">1使用者，2签发者</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            object objCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
            object objCertYXQ = g_clsSDRCCA.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objCert.ToString(), 32 });
            return objCertYXQ.ToString();
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // Returns the exported signature certificate string unchanged.
            object objCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
            return objCert.ToString();
        }

        /// <summary>
        /// 用户证书签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">1为SHA1,0为MD5</param>
        /// <returns>Base64编码签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Calls plain SOF_SignData with no mode set first. Any failure, including a null
                // result whose ToString throws, returns an empty string.
                object objRet = g_clsSDRCCA.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID, strData });
                return objRet.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="strCer">公钥证书</param>
        /// <param name="nDigest">哈希算法</param>
        /// <returns>长</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            object objRet = g_clsSDRCCA.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { strCer, strOrgData, StrDs });
            // The result must be a boxed boolean; otherwise the cast throws, and with no catch the
            // exception reaches the caller. True maps to "1" and false to "0".
            if ((bool)objRet == true)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// 服务端验证
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The local variable hides the field, so this method works without CAInit and
                // leaves the shared instance and its mode settings untouched.
                Type tp = Type.GetTypeFromCLSID(new Guid("F8119DB1-73CB-49F7-8559-2B5EDD869D2A"));
                object g_clsSDRCCA = Activator.CreateInstance(tp);

                object objRet2 = g_clsSDRCCA.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { Cer, OrgDate, Ds });
                // Success maps to "0" and failure to "1", the reverse of DataVerify, so callers
                // must read the result accordingly.
                if ((bool)objRet2 == true)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Both handlers rethrow as a plain Exception: a message about the missing driver
                // plus the underlying detail. Callers therefore see neither the original exception
                // type nor its stack.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + e.InnerException.Message);
            }
            catch (COMException e)
            {
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (e.InnerException != null ? e.InnerException.Message : e.Message));
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Returns ClientID's exchange certificate, the same one GetEncryptSK uses on the
            // device path.
            object objCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
            return objCert.ToString();
        }

        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns>密文</returns>
        /// 2019-01-18    加入支持软证书
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            /*    2019-01-18    2019-01-18    2019-01-18    加入支持软证书    */
            string strDataEn;
            // An existing file selects the software-certificate path. A null or empty path makes
            // File.Exists return false and uses the device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSDRCCA使用软证书加密");
                // ReadAllText keeps the line breaks, but both PEM marker lines are removed,
                // leaving the Base64 body with its line breaks for the COM call.
                String enccert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Sign method 0x1002 is set before enveloping only on this path; the device path
                // sets an encrypt method instead. Either setting stays on the shared object.
                g_clsSDRCCA.GetType().InvokeMember("SOF_SetSignMethod", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x1002 });
                strDataEn = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { enccert, strData }).ToString();
            }
            else
            {
                ShowLog("\tSDRCCA使用CA锁加密");
                object objEnCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
                // Item 3 of the exchange certificate is read, and the comparison below uses it to
                // choose the encrypt method.
                string strSignCertType = g_clsSDRCCA.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objEnCert.ToString(), 3 }).ToString();

                // The match is an exact string comparison; any other value, including an empty
                // one, takes the branch that sets 0x0311.
                if (strSignCertType == "1.2.156.10197.1.501")
                {
                    //国密SM2证书
                    g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x0101 });
                    object objEncData = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objEnCert.ToString(), strData });
                    strDataEn = objEncData.ToString();
                }
                else
                {
                    //非对称加密算法RSA证书
                    g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncryptMethod", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 0x0311 });
                    object objEncData = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objEnCert.ToString(), strData });
                    strDataEn = objEncData.ToString();
                }
            }
            return strDataEn;
        }

        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns>明文</returns>
        public override string GetDecryptSK(string strData)
        {
            // Decrypts with ClientID's key and sets no encoding mode; the SDJSGCCAImp subclass
            // sets mode 2 first.
            object objRet = g_clsSDRCCA.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID, strData });
            return objRet.ToString();
        }

        /// <summary>
        /// 提供给js调用的js代码生成
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script text only. The script relies on a page helper $$ to look up elements,
            // on ThrowEx to report errors, and on the object ids CASecurityClient and Ax that
            // EpClientObj emits.
            StringBuilder strJs = new StringBuilder();

            //如果自定义Layout
            if (UseCustomLayOut)
            {
                // clientID is a page-level variable. InitClientCert fills it and the later
                // functions read it, so InitClientCert must run first.
                strJs.AppendLine("var clientID='';");

                // Uses the same rule as CertInit: split on &&& and take the first entry equal to
                // its successor, otherwise use the whole list.
                strJs.AppendLine("EpCaObj.prototype.InitClientCert = function () { var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}return true;} ");

                // The hex item codes passed to SOF_GetCertInfo in this script line up with the C#
                // getters where they overlap: 0x00000002 is 2, 0x00000012 is 18, 0x00000020 is 32.
                strJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));return keyCertSerial;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // In this layout SignData writes the signature into the [PID]DS element. The
                // default layout instead writes the original data into [PID]OrgData and writes no
                // signature to the page.
                strJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue; return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // SignFile signs a hash that HashFile on another page object computes from the
                // file, and VerifyFile recomputes that hash, so both sides must reach the same
                // file content.
                strJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                strJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                // Decrypt passes an empty string instead of clientID as the first argument, unlike
                // Encrypt, which uses clientID.
                strJs.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData('',JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // Bfjg and CheckPin have no try block, so their errors reach the caller as script
                // errors instead of going through ThrowEx.
                strJs.AppendLine("EpCaObj.prototype.Bfjg = function () { var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}");

                strJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider v1.0.0');}");

            }
            else
            {
                // The default layout defines the same functions, but most of them also copy their
                // result into page fields whose ids start with [PID].
                strJs.AppendLine("var clientID='';");

                strJs.AppendLine("EpCaObj.prototype.InitClientCert = function () { var userlist=$$('CASecurityClient').SOF_GetUserList();var temp=userlist.indexOf('&&&');if(temp>0){var list=userlist.split('&&&');for(var x=0;x<list.length;x++){if(list[x]==list[x+1]){clientID=list[x];break}}}else{clientID=$$('CASecurityClient').SOF_GetUserList()}return true;} ");

                strJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));$$('[PID]CN').value=userid; return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);$$('[PID]PublicKey').value=signcertview; return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);$$('[PID]EPublicKey').value=encertview;return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                // In both layouts ReadQianZhangInfo triggers the read but returns nothing.
                strJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                strJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

                strJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                strJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                strJs.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){try{ var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData('',JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                strJs.AppendLine("EpCaObj.prototype.Bfjg = function () { var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));return issuerDN;}");

                strJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider v1.0.0');}");
            }

            return strJs;
        }

        /// <summary>
        /// 获取用户端驱动对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strObj = new StringBuilder();
            // The first tag's class id is the one CAInit and DataVerifyOnServer create, under the
            // id CASecurityClient that the script addresses. The second object is addressed as Ax.
            strObj.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            strObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            return strObj;
        }

        /// <summary>
        /// 获取用户端驱动ID
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // This provider reports no client driver id.
            return "";
        }

        /// <summary>
        /// 页面js调用获取到的驱动名
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is emitted.
            StringBuilder strJs = new StringBuilder();
            return strJs;
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns the fixed certificate type code "2".
            return "2";
        }
        #endregion

        #region 己方平台远程调用
        /// <summary>
        /// 获取服务器端证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // The members in this region return empty strings and never use the COM object.
            return "";
        }

        /// <summary>
        /// 服务端验证
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        /// <summary>
        /// 用户证书签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">1为SHA1,0为MD5</param>
        /// <returns>Base64编码签名值</returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// 获取随机值 
        /// </summary>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            return "";
        }
        #endregion
    }
}
