/*
 * Connects a certificate device to the CommonCA contract so callers can read certificate details,
 * sign, verify, encrypt and decrypt. The device is a late-bound COM object held in XTXAPP, and
 * CAInit must run first to create it. Each device method gets the first certificate ID through
 * GetXACertID and exports a certificate with SOF_ExportUserCert, trying the exchange export first
 * and the signing export as a fallback. It then hands that certificate to XTXAPP_GetCertDetail or
 * to a SOF_ call made by name with InvokeMember. CAClose clears XTXAPP, EpClientObj and EpClientJS
 * emit HTML and JavaScript that repeat the same steps in a browser page, and the server-side
 * members return empty values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.FENVEMEX
{
    /// <summary>
    /// Derives from CommonCA and overrides its members; UseCustomLayOut and ShowLog are not
    /// declared in this class, so they come from the base class.
    /// </summary>
    class FENVEMEXImp:CommonCA
    {
 
        /// <summary>
        /// Returns the ProgIDS array itself, so every call hands out the same array instance rather
        /// than a copy.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the COM object by CLSID and stores it in XTXAPP, which every device method below
        /// dereferences; until this succeeds, those methods fail with a NullReferenceException.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                 Type tp = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                // XTXAPP is typed as plain object, so each later call names its method as a string
                // through InvokeMember, and a misspelled name fails only at run time.
                XTXAPP = Activator.CreateInstance(tp);
                return 1;
            }
            catch (Exception exception)
            {
                // Any failure in the type lookup or in instance creation is shown in a message box
                // and reported as 0 instead of being thrown to the caller.
                MessageBox.Show(exception.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, any method that touches XTXAPP throws NullReferenceException until
            // CAInit runs again.
            XTXAPP = null;
        }

        /// <summary>
        /// Reports success (1) for any arguments and stores no certificate state; each method below
        /// reads the certificate from the device again through GetXACertID.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {

                return 1;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return 0;
            }
        }
      
        public string GetXACertID()//初始化 
        {
        
            // The list text is cut at the first '&&&', and the part after the first '||' in that
            // piece is taken as the ID, so only the first listed certificate is ever used.
            var Certno = XTXAPP.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] {});//读取用户列表
            // If the list holds no '&&&', IndexOf gives -1 and Substring(0, -1) throws
            // ArgumentOutOfRangeException, so an empty or unparsable list reaches the caller as an
            // exception.
            var i = Certno.ToString().IndexOf("&&&");
            var One = Certno.ToString().Substring(0, i);
            // Example: 'name||ID1&&&name2||ID2&&&' gives One = 'name||ID1', '||' at index 4, start
            // 6 and length 9 - 4 - 2 = 3, so CertID = 'ID1'. With no '||', IndexOf is -1, so the
            // start is 1 and the result is One without its first character.
            var CertID = One.Substring(One.IndexOf("||") + 2, One.Length - One.IndexOf("||") - 2);
            return CertID; 
        }
        //导出证书
        public string SOF_ExportUserCert(string CertID, string certType)
        {
            // Maps certType to an export call: '0' uses SOF_ExportUserCert, '2' uses
            // SOF_ExportExChangeUserCert, and '1' calls both. Any other value, null included,
            // returns an empty string without calling the device.
            object variable,varbiable1, varable2;
          
            if (certType == "0") //导出签名证书
            {
                variable = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID});
                return variable.ToString();
            }

            if (certType == "1") //导出加密证书
            {
                variable = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID });//签名证书 导出base64
                varbiable1 = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID });//加密证书 导出base64 
                if (variable != varbiable1)
                {
                    return variable.ToString();
                }
                else
                {
                    return variable.ToString();
                }
            }
            if (certType == "2")//加密证书         
            {
                // The certificate readers below try this code first and switch to '0' when it
                // yields an empty string.
                varable2 = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CertID });//加密证书 导出base64 
                return varable2.ToString();            
            }
            // Reached for every certType other than '0', '1' and '2'; the string comparisons above
            // are false for null, so null also ends here.
            return "";
        }

        /// <summary>
        /// Returns one certificate detail as text. Type '35' goes through a chain of OID lookups,
        /// and every other type goes straight to SOF_GetCertInfo. The codes are strings, so callers
        /// pass '2', '3', '12', '17' or '33' as text.
        /// </summary>
        public string XTXAPP_GetCertDetail(string sCert, string type)
        {
            object retObj;
           
     
            if (type == "35")//底层类型有问题 单独处理对应OID
            {
               
                // The three OIDs are tried in a fixed order and the first non-empty answer wins.
                retObj = XTXAPP.GetType().InvokeMember("SOF_GetCertInfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] {sCert,"1.2.86.11.7.1.8"});
                if (retObj.ToString() != "")
                {
                    return retObj.ToString();
                }
                else
                {
                    retObj = XTXAPP.GetType().InvokeMember("SOF_GetCertInfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, "2.16.840.1.113732.2" });
                    if (retObj.ToString() != "")
                    {
                        return retObj.ToString();
                    }
                    else
                    {
                        // The last lookup is returned even when empty, so type '35' yields '' only
                        // when all three lookups come back empty.
                        retObj = XTXAPP.GetType().InvokeMember("SOF_GetCertInfoByOid", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, "1.2.156.112562.2.1.1.1" });
                        return retObj.ToString();
                    }
                }
                
            }
            else
            {
                // ToString is called directly on the COM result, so a null return would throw
                // NullReferenceException here instead of yielding an empty string.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[] { sCert, type }).ToString();
            }
        }

        /// <summary>
        /// Exports the device certificate with the exchange-then-signing fallback and asks for
        /// detail '2'. Concatenating with '' turns a null into an empty string. Device exceptions
        /// are not caught here, unlike in GetCertUnitName.
        /// </summary>
        public override string GetCertSN()///获取数字证书序列号
        {
            //初始化签名和解密和加密得数字证书
            var CertID = GetXACertID();
            var SignCert = SOF_ExportUserCert(CertID, "2");
            // When the exchange export comes back empty, the signing export is used instead; this
            // same two-step export repeats in most methods below.
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            return "" + XTXAPP_GetCertDetail(SignCert, "2");
        }

        /// <summary>
        /// Uses the same lookup with detail '17', but any exception is swallowed and returned as an
        /// empty string, including the ArgumentOutOfRangeException from GetXACertID on a list
        /// without '&amp;&amp;&amp;'.
        /// </summary>
        public override string GetCertUnitName()//获取证书使用者信息
        {
            try
            {

                var CertID = GetXACertID();
                var SignCert = SOF_ExportUserCert(CertID, "2");
                if (SignCert == "")
                {
                    SignCert = SOF_ExportUserCert(CertID, "0");
                }
                return "" + XTXAPP_GetCertDetail(SignCert, "17");
            }
            catch (Exception)
            {
                return "";
            }
        }
        //读取证书期限
        public override string GetCertValidDate()
        {            
            //初始化签名和解密和加密得数字证书
            var CertID = GetXACertID();
            // Uses the same two-step export with detail '12'; exceptions from the device or from
            // GetXACertID reach the caller.
            var SignCert = SOF_ExportUserCert(CertID, "2");
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            return XTXAPP_GetCertDetail(SignCert, "12");
        }

        /// <summary>
        /// Returns detail '33' of the certificate chosen by the same exchange-then-signing
        /// fallback.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            var CertID = GetXACertID();

            var SignCert = SOF_ExportUserCert(CertID, "2");
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            return XTXAPP_GetCertDetail(SignCert, "33");
         }

        /// <summary>
        /// Returns the exported certificate text itself rather than one of its details.
        /// </summary>
        public override string GetCertConext()
        {
            var CertID = GetXACertID();

            var SignCert = SOF_ExportUserCert(CertID, "2");
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            return "" + SignCert;
        }

        /// <summary>
        /// Signs strData with the first certificate ID through SOF_SignData; the device chooses the
        /// certificate from that ID.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            var CertID = GetXACertID();
            var retObj =XTXAPP.GetType().InvokeMember("SOF_SignData",System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP, new object[]{ CertID, strData });
            // An empty signature is reported as the string '0' rather than as an empty string.
            if (retObj.ToString() =="")
            {
                return "0";
            }
            else
                return retObj.ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort,
                                          short intSerVerify)
        {
                       // Verifies StrDs over strOrgData against the certificate exported with '0'
                       // only; unlike the readers above, no exchange export is tried first.
                       var CertID = GetXACertID();
          
            var cert= SOF_ExportUserCert(CertID, "0");
            var retObj = XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP,new object[]{ cert, strOrgData, StrDs });
            // ToString of a boolean true gives 'True', so only that exact text counts as valid;
            // any other answer, such as 'False' or '', yields '0'.
            if (retObj.ToString() == "True")
            {
                return "1";
            }
            else
            {
                return "0";
            }
        } 

        /// <summary>
        /// Tries the exchange export first, so the returned text is the exchange certificate when
        /// one is exported and the signing certificate otherwise.
        /// </summary>
        public override string GetCertEncrypt()
        {    
           //初始化签名和解密和加密得数字证书
            var CertID = GetXACertID();
            var SignCert = SOF_ExportUserCert(CertID, "2");
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            return "" + SignCert;//数字证书
        }

        //使用用户证书加密
        //strData-需要加密的序列号
        //strCertPath-证书路径
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Encrypts strData for a certificate read from a file when strCertPath names an
            // existing file, and for the device certificate otherwise. Both paths choose the
            // algorithm from detail '3' of that certificate, set it on XTXAPP, encrypt, then read
            // the method back and show it.
            string type;
            object retObj;
            object retObj1;
            // File.Exists returns false for a null or empty path, so such input takes the device
            // branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGXNCA使用软证书加密");
                // Only the PEM header and footer text is removed; line breaks around the base64
                // body stay in certdata and are passed on as they are.
                var certdata = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace(
                    "-----END CERTIFICATE-----", "");
                // In this branch the file's certificate, not the device's, decides the algorithm.
                type = XTXAPP_GetCertDetail(certdata, "3");
                // Detail '3' equal to 'SM2' selects 0x00000402; any other answer, including '',
                // selects 0x00002002.
                if (type == "SM2")
                {
                    XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod,
                                                  null, XTXAPP, new object[] {0x00000402});
                    //SM2
                }
                else
                {
                    XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod,
                                                  null, XTXAPP, new object[] {0x00002002});
                }
                // SOF_EncryptData takes no algorithm argument, so the SOF_SetEncryptMethod call
                // above must come first on the same XTXAPP object.
                retObj =
                    XTXAPP.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null,
                                                  XTXAPP, new object[] {certdata, strData});
                // Reads back the method set above only to display it; the returned ciphertext
                // comes from retObj alone.
                retObj1 = XTXAPP.GetType().InvokeMember("SOF_GetEncryptMethod",
                                                        System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP,
                                                        new object[] {});
                // This modal message box blocks the call until the user dismisses it, and it
                // appears on every encryption.
                MessageBox.Show("加密算法：" + retObj1);
                return retObj.ToString();
            }
            // Device branch: the same steps as above, with the certificate exported from the
            // device instead of read from the file.
            ShowLog("\tGXNCA使用CA锁加密");
            var CertID = GetXACertID();
            var SignCert = SOF_ExportUserCert(CertID, "2");
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            // The certificate whose type is checked is the same one passed to SOF_EncryptData
            // below, so the algorithm and the key come from one certificate.
            type = XTXAPP_GetCertDetail(SignCert, "3");
            if (type == "SM2")
            {
                XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod,
                                              null, XTXAPP, new object[] {0x00000402});
                //SM2
            }
            else
            {
                XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod,
                                              null, XTXAPP, new object[] {0x00002002});
            }
            retObj =
                XTXAPP.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null,
                                              XTXAPP, new object[] {SignCert, strData});
            retObj1 = XTXAPP.GetType().InvokeMember("SOF_GetEncryptMethod",
                                                    System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP,
                                                    new object[] {});
            MessageBox.Show("加密算法：" + retObj1);
            return retObj.ToString();
        }
    
        /// <summary>
        /// Chooses the algorithm from the exported certificate the same way GetEncryptSK does, but
        /// SOF_DecryptData receives the certificate ID rather than the certificate text.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            var CertID = GetXACertID();
            var SignCert = SOF_ExportUserCert(CertID, "2");
            if (SignCert == "")
            {
                SignCert = SOF_ExportUserCert(CertID, "0");
            }
            // Detail '3' equal to 'SM2' selects 0x00000402; anything else selects 0x00002002.
            var type = XTXAPP_GetCertDetail(SignCert, "3");
            if (type == "SM2")
            {
                XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null,
                                              XTXAPP, new object[] { 0x00000402 });//SM2
            }
            else
            {
                XTXAPP.GetType().InvokeMember("SOF_SetEncryptMethod", System.Reflection.BindingFlags.InvokeMethod, null,
                                              XTXAPP, new object[] { 0x00002002 });
            }

            // A null result from SOF_DecryptData would throw NullReferenceException on the first
            // ToString.
            object retObj =
                XTXAPP.GetType().InvokeMember("SOF_DecryptData", System.Reflection.BindingFlags.InvokeMethod, null,
                                              XTXAPP, new object[] { CertID, strData }).ToString();
            var retObj1 = XTXAPP.GetType().InvokeMember("SOF_GetEncryptMethod",
                                                        System.Reflection.BindingFlags.InvokeMethod, null, XTXAPP,
                                                        new object[] {});
            // Shows the algorithm read back from XTXAPP and blocks until the message box is
            // dismissed, then returns the plaintext.
            MessageBox.Show("加密算法：" + retObj1); 
            return retObj.ToString();
        }
        //基础JS
        public override StringBuilder EpClientJS()
        {
            // Builds browser script that defines two helper functions and the EpCaObj.prototype
            // methods. Each method repeats the C# steps: parse the first ID from SOF_GetUserList,
            // export with 2 then 0, then query, sign, verify, encrypt or decrypt. The calls reach
            // the controls from EpClientObj by id, as $$('XTXAPP') and similar.
            var sb = new StringBuilder();
            // When UseCustomLayOut is true, the script only returns values, DeviceNum uses a
            // different embedded object, and Decrypt falls back to a second object on an empty
            // result. The else branch differs on each of these points.
            if (UseCustomLayOut)
            {
                // JavaScript copy of XTXAPP_GetCertDetail with the same OID order for type 35; the
                // prototype methods pass numeric codes, which == compares loosely.
                sb.AppendLine(
                    "function XTXAPP_GetCertDetail(sCert, type){ if (type == 35) {var ret = $$('XTXAPP').SOF_GetCertInfoByOid(sCert,'1.2.86.11.7.1.8');if (ret != '') {return ret;} else {ret = $$('XTXAPP').SOF_GetCertInfoByOid(sCert, '2.16.840.1.113732.2');if (ret != '') {return ret;} else {return $$('XTXAPP').SOF_GetCertInfoByOid(sCert, '1.2.156.112562.2.1.1.1');}}} else { return $$('XTXAPP').SOF_GetCertInfo(sCert, type);}} ");
                // JavaScript copy of the C# SOF_ExportUserCert that takes a numeric certType; the
                // prototype methods reuse it for the 2-then-0 fallback.
                sb.AppendLine(
                    "function SOF_ExportUserCert(CertID, certType){if (certType == 0) {return $$('XTXAPP').SOF_ExportUserCert(CertID);} else if (certType == 1) {var signCert = $$('XTXAPP').SOF_ExportUserCert(CertID);var encCert = $$('XTXAPP').SOF_ExportExChangeUserCert(CertID);if (signCert != encCert) {return signCert;} else{return signCert;}} else if (certType == 2) {return $$('XTXAPP').SOF_ExportExChangeUserCert(CertID);} else {return '';}}");
                // The methods below parse the ID like GetXACertID. In JavaScript, though, a
                // missing '&&&' gives substring(0, -1), which treats -1 as 0 and returns '', so
                // the browser gets an empty ID where the C# code throws.
                sb.AppendLine(
                    "EpCaObj.prototype.InitClientCert=function(){ return $$('XTXAPP').SOF_GetUserList();}");
 
             
                //客户端获取签名证书特征值
                sb.AppendLine(
                    "EpCaObj.prototype.ClientSignCertSN =function () {var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); try{ var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return XTXAPP_GetCertDetail(StrUserCert,2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //客户端读取使用者信息
                sb.AppendLine(
                    "EpCaObj.prototype.ClientSignCertCN = function () {var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length);try{ var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return XTXAPP_GetCertDetail(StrUserCert,17);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //客户端获取签名数字证书
                sb.AppendLine(
                    "EpCaObj.prototype.SignCert = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return StrUserCert;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //客户端获取加密数字证书
                sb.AppendLine(
                    "EpCaObj.prototype.EncCert = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return StrUserCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //获取Key标签
                sb.AppendLine(
                    "EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //获取使用者密钥标识符
                sb.AppendLine(
                    "EpCaObj.prototype.CertSubjectKeyID = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return StrUserCert;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //CA锁签章信息
                sb.AppendLine(
                    "EpCaObj.prototype.QianZhangInfo = function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //客户端读取证书有效期
                sb.AppendLine(
                    "EpCaObj.prototype.CertYouXiaoQi = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return XTXAPP_GetCertDetail(StrUserCert,12);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //读取证书颁发机构
                sb.AppendLine(
                    "EpCaObj.prototype.Bfjg = function () {var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} return XTXAPP_GetCertDetail(StrUserCert,33);}");

                //客户端签名数据
                sb.AppendLine(
                    "EpCaObj.prototype.SignData = function (OrgData) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var get_sign_data = $$('XTXAPP').SOF_SignData(CertID,OrgData);if(get_sign_data==''){ alert('签名失败');} return get_sign_data;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //客户端验证签名数据
                sb.AppendLine(
                    "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 0); var ret= $$('XTXAPP').SOF_VerifySignedData(StrUserCert,OrgData,SinInfo ); if(ret == '') { return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined);} return ret;} catch(ex){ThrowEx('数据验签出现异常!');}}");
                //客户端签名文件
                sb.AppendLine(
                    "EpCaObj.prototype.SignFile = function (FilePath) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);var get_sign_data = $$('XTXAPP').SOF_SignData(CertID,hashvalue);if(get_sign_data==''){ alert('签名失败');} return get_sign_data; }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //客户端验证文件
                sb.AppendLine(
                    "EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 0); var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);var ret= $$('XTXAPP').SOF_VerifySignedData(StrUserCert,hashvalue,SinInfo ); if(ret == '') { return ($$('iTrusPTA').VerifySignature(hashvalue, SinInfo, 0x01) != undefined);}return ret;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密数据
                sb.AppendLine(
                    "EpCaObj.prototype.Encrypt = function (OrgData) {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){StrUserCert = SOF_ExportUserCert(CertID, 0);} var strtype=XTXAPP_GetCertDetail(StrUserCert,3); if(strtype=='SM2'){ $$('XTXAPP').SOF_SetEncryptMethod(0x00000402);}else { $$('XTXAPP').SOF_SetEncryptMethod(0x00002002);} return $$('XTXAPP').SOF_EncryptData(StrUserCert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //解密数据
                sb.AppendLine(
                    "EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){StrUserCert = SOF_ExportUserCert(CertID, 0);}var strtype=XTXAPP_GetCertDetail(StrUserCert,3); if(strtype=='SM2'){ $$('XTXAPP').SOF_SetEncryptMethod(0x00000402);}else { $$('XTXAPP').SOF_SetEncryptMethod(0x00002002);} var ret= $$('XTXAPP').SOF_DecryptData(CertID,JiaMiData);if(ret==''){ return $$('iTrusPTA').DecryptMessage(JiaMiData,0x01);}return ret;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //校验USBKEY口令
                sb.AppendLine(
                    "EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(5, pwd, '');}");
            }
            else
            {
                // Same helpers as the other branch. After them, most methods also store their
                // result in a page field whose id starts with the literal text [PID], for example
                // ClientSignCertSN into [PID]SN.
                sb.AppendLine(
                    "function XTXAPP_GetCertDetail(sCert, type){ if (type == 35) {var ret = $$('XTXAPP').SOF_GetCertInfoByOid(sCert,'1.2.86.11.7.1.8');if (ret != '') {return ret;} else {ret = $$('XTXAPP').SOF_GetCertInfoByOid(sCert, '2.16.840.1.113732.2');if (ret != '') {return ret;} else {return $$('XTXAPP').SOF_GetCertInfoByOid(sCert, '1.2.156.112562.2.1.1.1');}}} else { return $$('XTXAPP').SOF_GetCertInfo(sCert, type);}} ");
                sb.AppendLine(
                    "function SOF_ExportUserCert(CertID, certType){if (certType == 0) {return $$('XTXAPP').SOF_ExportUserCert(CertID);} else if (certType == 1) {var signCert = $$('XTXAPP').SOF_ExportUserCert(CertID);var encCert = $$('XTXAPP').SOF_ExportExChangeUserCert(CertID);if (signCert != encCert) {return signCert;} else{return signCert;}} else if (certType == 2) {return $$('XTXAPP').SOF_ExportExChangeUserCert(CertID);} else {return '';}}");
               
                // InitClientCert returns the raw user list and, like Bfjg, has no try block, so
                // device errors reach the page without the ThrowEx message.
                sb.AppendLine(
                    "EpCaObj.prototype.InitClientCert=function(){ var rtn=$$('XTXAPP').SOF_GetUserList(); return rtn;}");

                //客户端获取签名证书特征值
                sb.AppendLine(
                    "EpCaObj.prototype.ClientSignCertSN =function () { try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn=XTXAPP_GetCertDetail(StrUserCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //客户端读取使用者信息
                sb.AppendLine(
                    "EpCaObj.prototype.ClientSignCertCN = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn=XTXAPP_GetCertDetail(StrUserCert,17);$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //客户端获取签名数字证书
                sb.AppendLine(
                    "EpCaObj.prototype.SignCert = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn=StrUserCert;$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //客户端获取加密数字证书
                sb.AppendLine(
                    "EpCaObj.prototype.EncCert = function () {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn=StrUserCert;$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //获取Key标签
                sb.AppendLine(
                    "EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('XTXAPP').GetAllDeviceSN(); var rtn1 = rtn.split(';')[0]; $$('[PID]DeviceNum').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //获取使用者密钥标识符
                sb.AppendLine(
                    "EpCaObj.prototype.CertSubjectKeyID = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn = StrUserCert; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //CA锁签章信息
                sb.AppendLine(
                    "EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //客户端读取证书有效期
                sb.AppendLine(
                    "EpCaObj.prototype.CertYouXiaoQi = function () {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn=XTXAPP_GetCertDetail(StrUserCert,12);$$('[PID]YXQ').value=rtn;return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //读取证书颁发机构
                sb.AppendLine(
                    "EpCaObj.prototype.Bfjg = function () { var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){ var StrUserCert = SOF_ExportUserCert(CertID, 0);} var rtn=XTXAPP_GetCertDetail(StrUserCert,33);return rtn;}");

                //客户端签名数据
                sb.AppendLine(
                    "EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var get_sign_data = $$('XTXAPP').SOF_SignData(CertID,OrgData);if(get_sign_data==''){ alert('签名失败');} var rtn=get_sign_data; $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //客户端验证签名数据
                sb.AppendLine(
                    "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 0); var rtn= $$('XTXAPP').SOF_VerifySignedData(StrUserCert,OrgData,SinInfo );if(rtn == '') { return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined);} return rtn;} catch(ex){ThrowEx('数据验签出现异常!');}}");
                //客户端签名文件
                sb.AppendLine(
                    "EpCaObj.prototype.SignFile = function (FilePath) {try{ var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);var get_sign_data = $$('XTXAPP').SOF_SignData(CertID,hashvalue);if(get_sign_data==''){ alert('签名失败');} var rtn=get_sign_data; return rtn; }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //客户端验证文件  
                sb.AppendLine(
                    "EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 0); var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);var ret= $$('XTXAPP').SOF_VerifySignedData(StrUserCert,hashvalue,SinInfo ); if(ret == '') { return ($$('iTrusPTA').VerifySignature(hashvalue, SinInfo, 0x01) != undefined);}return ret;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密数据
                sb.AppendLine(
                    "EpCaObj.prototype.Encrypt = function (OrgData) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert =SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){StrUserCert = SOF_ExportUserCert(CertID, 0);} var strtype=XTXAPP_GetCertDetail(StrUserCert,3); if(strtype=='SM2'){ $$('XTXAPP').SOF_SetEncryptMethod(0x00000402);}else { $$('XTXAPP').SOF_SetEncryptMethod(0x00002002);} return $$('XTXAPP').SOF_EncryptData(StrUserCert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //解密数据
                sb.AppendLine(
                    "EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var strUserList = $$('XTXAPP').SOF_GetUserList(); var i = strUserList.indexOf('&&&');var strOneUser = strUserList.substring(0,i);var CertID = strOneUser.substring(strOneUser.indexOf('||') + 2, strOneUser.length); var StrUserCert=SOF_ExportUserCert(CertID, 2);if (StrUserCert==''){StrUserCert = SOF_ExportUserCert(CertID, 0);}var strtype=XTXAPP_GetCertDetail(StrUserCert,3); if(strtype=='SM2'){ $$('XTXAPP').SOF_SetEncryptMethod(0x00000402);}else { $$('XTXAPP').SOF_SetEncryptMethod(0x00002002);} var ret= $$('XTXAPP').SOF_DecryptData(CertID,JiaMiData);if(ret==''){ alert('证书解密失败');}return ret;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //校验USBKEY口令
                sb.AppendLine(
                    "EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(5, pwd, '');}");
            }

            // The literal [PID] text is left in the returned builder exactly as written.
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Reports the fixed type code '1' for this adapter, whatever the device holds.
        /// </summary>
        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// Emits three zero-size object tags whose ids are the names the EpClientJS script uses.
        /// The first classid is the same CLSID that CAInit instantiates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            var sb = new StringBuilder();
            sb.AppendLine(
                "<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' width='0' height='0' id='XTXAPP'></object>");
            // The second and third controls are used only by the browser script: the second for
            // the verify and custom-decrypt fallbacks, the third for the custom DeviceNum.
            sb.AppendLine(
               "<object classid='clsid:1E0DFFCF-27FF-4574-849B-55007349FEDA' width='0' height='0' id='iTrusPTA'></object>");
            sb.AppendLine(
               "<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder, so this member adds no script.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            var sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// No server certificate is provided; like the members below, this returns an empty string
        /// for any input.
        /// </summary>
        public override string GetServerCer()
        {
        
            return "";
        }

        /// <summary>
        /// Server-side verification returns an empty string for any input.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        /// <summary>
        /// Server-side signing returns an empty string for any input.
        /// </summary>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string for any length, including zero or a negative value.
        /// </summary>
        public override string GetRandomData(int length)
        {
           return "";
        }
        /// <summary>
        /// Initialised once per instance and handed out unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new[] { "PDFINTERFACE.pdfInterfaceCtrl.1", "Ocx4CQC.CertInfo" };
        /// <summary>
        /// Late-bound COM instance shared by every device method; it is null until CAInit succeeds
        /// and again after CAClose.
        /// </summary>
        private object XTXAPP;
    }
}
