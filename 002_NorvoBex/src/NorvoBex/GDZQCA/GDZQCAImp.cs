/*
 * Wraps a smart-card PKI ActiveX control and a second COM object behind the CommonCA contract.
 * These cover reading certificate fields, signing, verifying, enveloping and decoding, and
 * emitting matching browser-side script. CAInit must run first: it builds Form1 and keeps that
 * form's axSZCAPKIA2 control, which every certificate, sign and envelope method uses. Each call
 * re-selects a certificate by setting a filter string and then a key store, and reads only when
 * that selection converts to true. Otherwise it returns an empty string. Server-side verification
 * uses a separate late-bound COM instance created on first use and cached in SZCAOcx.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Forms;
using AxSZCAPKIALib2;

namespace NorvoBex.GDZQCA
{
    internal class GDZQCAImp : CommonCA
    {
        /// <summary>
        /// Late-bound COM instance created lazily by DataVerifyOnServer and reused on later calls;
        /// no other method touches it.
        /// </summary>
        object SZCAOcx = null;
        /// <summary>
        /// Filter passed to AxSetCertFilterStr by the certificate-info methods and SignData; the
        /// emitted script hard-codes the same text for those calls.
        /// </summary>
        private string Sign = "sc;szca;#;#;#;";
        /// <summary>
        /// Filter used by GetCertEncrypt, GetEncryptSK and GetDecryptSK, the last two through the
        /// P1 variants of the filter and key-store calls.
        /// </summary>
        private string En = "ec;szca;#;#;#";
        /// <summary>
        /// Set only by CAInit and cleared by CAClose; while it is null, every method that calls it
        /// throws a NullReferenceException, which only the try-wrapped methods turn into a failure
        /// value.
        /// </summary>
        public AxSZCAPKIA axSZCAPKIA2 = null;
        private Form1 frm = null;
        //安装位数 x64 x32 
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Returns the shared array itself, so a caller that writes into it changes what later
        /// calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CAType is not read. The control is taken from a newly built Form1, so a second call
        /// replaces both the form and the control reference. Any exception shows its message in a
        /// message box and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                frm = new Form1();
                axSZCAPKIA2 = frm.axSZCAPKIA2;
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only the control reference is dropped; frm still holds the form, and certificate
            // methods fail until CAInit runs again.
            axSZCAPKIA2 = null;
        }

        /// <summary>
        /// The parameters are not read; the result is AxInit's return value run through
        /// Convert.ToBoolean and mapped to 1 or 0, with any exception also giving 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                object flag = axSZCAPKIA2.AxInit();
                if (Convert.ToBoolean(flag))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public override string GetCertSN()
        {
            // Each method sets the filter immediately before AxSetKeyStore, so no method depends
            // on a filter left behind by an earlier call. This method has no try, so control
            // exceptions reach the caller.
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object flag = axSZCAPKIA2.AxSetKeyStore();

            object sn = "";
            if (Convert.ToBoolean(flag))
                sn = axSZCAPKIA2.AxGetCertInfo("SN");

            return sn.ToString();
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Unlike the sibling readers, this one catches every exception and returns an
                // empty string.
                axSZCAPKIA2.AxSetCertFilterStr(Sign);
                object flag = axSZCAPKIA2.AxSetKeyStore();

                object CN = "";

                if (Convert.ToBoolean(flag))
                {
                    object subject = axSZCAPKIA2.AxGetCertInfo("DN");
                    // The DN is split on commas, and the text after the first '=' of each part
                    // containing "CN=" is taken. Because the loop does not break, the last
                    // matching part wins. For example, "C=CN, O=Example Co, CN=Example" yields
                    // "Example". The emitted script version returns the first match instead.
                    string[] items = subject.ToString().Split(',');
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].IndexOf("CN=") > -1)
                        {
                            CN = items[i].Split('=')[1];
                        }
                    }
                }

                return CN.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object flag = axSZCAPKIA2.AxSetKeyStore();

            object date = "";

            if (Convert.ToBoolean(flag))
                date = axSZCAPKIA2.AxGetCertInfo("TIMEE");

            return date.ToString();
        }

        /// <summary>
        /// WhichDN is not read; the whole DN string is returned, or an empty string when key-store
        /// selection does not convert to true.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            object DN = "";
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object flag = axSZCAPKIA2.AxSetKeyStore();

            if (Convert.ToBoolean(flag))
                DN = axSZCAPKIA2.AxGetCertInfo("DN");

            return DN.ToString();
        }

        public override string GetCertConext()
        {
            object cert = "";
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object flag = axSZCAPKIA2.AxSetKeyStore();
            if (Convert.ToBoolean(flag))
                cert = axSZCAPKIA2.AxGetCertData();

            return cert.ToString();
        }

        /// <summary>
        /// nDigest is not read. Detached mode is switched on before signing, so the result carries
        /// no original data; DataVerify therefore needs both the signature and the original text.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            axSZCAPKIA2.AxSetCertFilterStr(Sign);
            object flag = axSZCAPKIA2.AxSetKeyStore();
            object ds = "";
            if (Convert.ToBoolean(flag))
            {
                axSZCAPKIA2.AxSetDetach(true);
                ds = axSZCAPKIA2.AxSign(strData);
            }

            return ds.ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Argument order is signature first, then original data. A non-empty result counts
                // as verified. A null result makes ToString throw, and the catch maps that to "0".
                object ret = axSZCAPKIA2.AxVerifyDetach(StrDs, strOrgData);

                if (ret.ToString() != "")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The instance is created once by CLSID and cached in the field, so later calls
                // reuse it. An exception from creating it also lands in the catch below.
                if (SZCAOcx == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("CFD8258D-24C3-418A-9279-6D1268FB7F2C"));
                    SZCAOcx = Activator.CreateInstance(type);
                }
                string rs = "";
                // The method is invoked by name through reflection with signature, original data
                // and an empty string as its third argument. The value of rs is not read
                // afterwards.
                object ret = SZCAOcx.GetType().InvokeMember("Adv_VerifyDetachB64",
                System.Reflection.BindingFlags.InvokeMethod, null, SZCAOcx, new object[] { Ds, OrgDate, rs });

                // A null result gives "0", a result equal to 1 also gives "0", and any other
                // integer gives "1". A result that cannot be converted to Int32 throws and is
                // caught, which gives "1".
                if (ret == null)
                {
                    return "0";
                }
                if (Convert.ToInt32(ret) == 1)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception)
            {
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            // Same selection pattern as GetCertConext, but with the En filter, so it returns the
            // data of whichever certificate that filter selects.
            object cert = "";
            axSZCAPKIA2.AxSetCertFilterStr(En);
            object flag = axSZCAPKIA2.AxSetKeyStore();
            if (Convert.ToBoolean(flag))
                cert = axSZCAPKIA2.AxGetCertData();

            return cert.ToString();
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // The certificate comes from a file when the path exists. Otherwise the P1 filter and
            // key-store calls select it from the device. Each branch logs which one it took.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tGDZQCA使用软证书加密");
                // PEM armour lines and all CR and LF characters are removed, leaving one unbroken
                // base64 body for AxSetCert. A file in another format is passed through with only
                // line breaks stripped.
                string szcert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                szcert = szcert.Replace("\r", "");
                szcert = szcert.Replace("\n", "");

                bool zflag = axSZCAPKIA2.AxSetCert(szcert);
                object szenvelop = "";
                // AxSetCert returns a bool here, so Convert.ToBoolean only passes it through; a
                // false result leaves the empty default.
                if (Convert.ToBoolean(zflag))
                    szenvelop = axSZCAPKIA2.AxEnvelopP1(strData);

                return szenvelop.ToString();
            }
            else
            {
                ShowLog("\tGDZQCA使用CA锁加密");
                object envelop = "";
                axSZCAPKIA2.AxSetCertFilterStrP1(En);
                object flag = axSZCAPKIA2.AxSetKeyStoreP1();

                if (Convert.ToBoolean(flag))
                    envelop = axSZCAPKIA2.AxEnvelopP1(strData);

                return envelop.ToString();
            }
        }

        /// <summary>
        /// Uses the same P1 selection as the device branch of GetEncryptSK, so data enveloped there
        /// can be opened here on the key chosen by En.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            object obj = "";
            axSZCAPKIA2.AxSetCertFilterStrP1(En);
            object flag = axSZCAPKIA2.AxSetKeyStoreP1();

            if (Convert.ToBoolean(flag))
                obj = axSZCAPKIA2.AxDecodeP1(strData);

            return obj.ToString();
        }

        /// <summary>
        /// Builds browser script that adds methods to EpCaObj.prototype, calling the element with
        /// id SZCAOcx that EpClientObj emits. Both branches define the same method names and mirror
        /// the C# methods with the same filter strings.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();


            if (UseCustomLayOut)
            {
                // IsUse sets the CSP name on the control only on its first call, using the Use
                // flag. InitClientCert calls it before AxInit.
                sb.AppendLine("var Use = 0;");
                sb.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function(){ IsUse();return  $$('SZCAOcx').AxInit();}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if(flag) return $$('SZCAOcx').AxGetCertInfo('SN'); else return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; return CN;}} return '';}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag) return $$('SZCAOcx').AxGetCertData();else return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertData(); else return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');return  $$('SZCAOcx').AxGetKeySeriesNumber();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) return $$('SZCAOcx').AxGetCertInfo('TIMEE'); else return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData); } return signedData; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns true when AxVerifyDetach yields anything other than an empty string. The
                // signer-certificate argument is not used.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Files are signed by hashing them with AxGetHashEx and signing the hash in
                // detached mode. VerifyFile hashes the same way before verifying, so both must use
                // that call.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var result = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);$$('SZCAOcx').AxSetDetach(true); result = $$('SZCAOcx').AxSign(hashed);} return result;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var result = false; var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);var data = $$('SZCAOcx').AxVerifyDetach(SignInfo, hashed);if (data != '') result = true; return result;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}");
                // CheckPin re-runs AxInit and sets the CSP directly rather than through IsUse. It
                // maps an AxLoginKey result of 0 to 1 and anything else to 0.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0){return 1;}else return 0;}");
            }
            else
            {
                
                // This branch emits the same methods as the custom-layout one, but most of them
                // also write their result into a page element. The element id is the literal
                // "[PID]" token followed by a suffix such as SN, CN, PublicKey, EPublicKey,
                // DeviceNum, CK, QZ, YXQ, OrgData or DS.
                sb.AppendLine("var Use = 0;");
                sb.AppendLine("function IsUse(){if(Use==0){$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');Use =1;} };");

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function(){ IsUse();return  $$('SZCAOcx').AxInit();}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn ='';if(flag) rtn= $$('SZCAOcx').AxGetCertInfo('SN'); else rtn= ''; $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // When no part matches, CN is set to an empty string before returning. If
                // key-store selection fails, the function returns nothing and writes no field.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag){var subject = $$('SZCAOcx').AxGetCertInfo('DN');var items = subject.split(','); var rtn1=''; for (var i = 0; i < items.length ; i++) {if (items[i].indexOf('CN=') > -1) { CN = items[i].split('=')[1]; rtn1 = CN; $$('[PID]CN').value=rtn1; return rtn1; }} rtn1= '';$$('[PID]CN').value=rtn1; return rtn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn2 =''; if (flag) rtn2= $$('SZCAOcx').AxGetCertData();else rtn2= ''; $$('[PID]PublicKey').value=rtn2; return rtn2;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('SZCAOcx').AxSetCertFilterStr('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn3 ='';if (flag) rtn3= $$('SZCAOcx').AxGetCertData(); else rtn3= '';$$('[PID]EPublicKey').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn4 ='';$$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0');rtn4=  $$('SZCAOcx').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn5 = '';$$('[PID]CK').value=rtn5; return rtn5;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ $$('[PID]QZ').value=''; return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();var rtn7='';if (flag) rtn7= $$('SZCAOcx').AxGetCertInfo('TIMEE'); else rtn7= '';$$('[PID]YXQ').value=rtn7; return rtn7;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to its field before signing is attempted, so it is
                // filled in even when selection fails and DS receives an empty string.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var signedData = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore(); var rtn8='';if (flag){$$('SZCAOcx').AxSetDetach(true); signedData = $$('SZCAOcx').AxSign(OrgData);} rtn8 =  signedData;$$('[PID]DS').value=rtn8; return rtn8; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var result = false; var data = $$('SZCAOcx').AxVerifyDetach(SinInfo,OrgData);if (data != '') return true; else return result;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var result = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);$$('SZCAOcx').AxSetDetach(true); result = $$('SZCAOcx').AxSign(hashed);} return result;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var result = false; var hashed = $$('SZCAOcx').AxGetHashEx(FilePath);var data = $$('SZCAOcx').AxVerifyDetach(SignInfo, hashed);if (data != '') result = true; return result;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1(); if (flag) result = $$('SZCAOcx').AxEnvelopP1(OrgData);return result;} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ var result = '';$$('SZCAOcx').AxSetCertFilterStrP1('ec;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStoreP1();if (flag) result =  $$('SZCAOcx').AxDecodeP1(JiaMiData);return result;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { var DN = '';$$('SZCAOcx').AxSetCertFilterStr('sc;szca;#;#;#;');var flag = $$('SZCAOcx').AxSetKeyStore();if (flag) { DN = $$('SZCAOcx').AxGetCertInfo('DN'); } return DN;}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { $$('SZCAOcx').AxInit(); $$('SZCAOcx').AxSetCSP('EnterSafe ePass3003 CSP For SZCA v1.0'); var rtn=$$('SZCAOcx').AxLoginKey(pwd);if(rtn==0){return 1;}else return 0;}");
            }

            return sb;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The id given here must stay 'SZCAOcx', since every function emitted by EpClientJS
            // looks the control up by that id.
            sb.AppendLine("<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCAOcx' ></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// No script is produced for this hook; callers get an empty builder.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// Reports the fixed type code "2" for this implementation.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// The server certificate, second server verify, server signing and random data hooks below
        /// all return empty strings without calling either control.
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
