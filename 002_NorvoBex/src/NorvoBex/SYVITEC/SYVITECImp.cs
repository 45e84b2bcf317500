/*
 * Wraps a COM certificate device object behind the CommonCA interface for signing, verifying,
 * encrypting and decrypting. The object is created from a fixed CLSID and driven only through
 * late-bound InvokeMember calls. CAInit must run first because most methods call eCert.GetType()
 * without a null check; only DataVerifyOnServer creates the object itself when it is missing. The
 * signing and encryption certificates are read from the device once and cached in fields until
 * CAClose clears them. Long plaintext is encrypted in 117-character pieces whose outputs are
 * concatenated, and ciphertext is decrypted back in 172-character blocks. EpClientJS and
 * EpClientObj emit matching browser script and object tags that repeat the same device calls in
 * the page.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;

namespace NorvoBex.SYVITEC
{
    /// <summary>
    /// Holds one device instance per object in eCert. Call CAInit before any certificate, signing
    /// or encryption method, and call CAClose to drop the instance together with both cached
    /// certificates.
    /// </summary>
    class SYVITECImp : ClientCA.CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance rather than a copy, so a caller that writes
        /// into it changes what later calls see.
        /// </summary>
        string[] ProgIDS = { "", "" };

        /// <summary>
        /// Typed as Object, so every call goes through Type.InvokeMember with the device method
        /// name as a string. A wrong name or argument list therefore fails only at run time, as an
        /// exception from InvokeMember.
        /// </summary>
        private Object eCert;											//设备
        /// <summary>
        /// Cached result of GetPublicKeyFromCert_2 with index 0. SignInit fills it on first use,
        /// CertParse receives it directly, and null means it has not been read yet.
        /// </summary>
        private Object SignCertType = null;                             //签名证书
        /// <summary>
        /// Same caching for index 1. EncryInit fills it, and GetEncryptSK and GetCertEncrypt use
        /// its string form as the certificate text for device encryption.
        /// </summary>
        private Object EncryCertType = null;                            //加密证书

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the device object is created and 0 when creation throws; the exception is
        /// discarded, and eCert keeps its previous value on failure.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // An unregistered class normally surfaces as an exception from
                // Activator.CreateInstance rather than here, and the catch below handles either
                // case.
                Type aax = Type.GetTypeFromCLSID(new Guid("2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2"));
                eCert = Activator.CreateInstance(aax);
                return 1;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Clearing the cached certificates here matters. Without it, a later CAInit would still
        /// make SignInit and EncryInit return certificate text read from the previous device
        /// object.
        /// </summary>
        public override void CAClose()
        {
            SignCertType = null;
            EncryCertType = null;
            eCert = null;
        }

        /// <summary>
        /// Reads the signing certificate once and returns its string form; later calls return the
        /// cached value without touching the device. It throws if eCert is null, because GetType is
        /// called on it unguarded.
        /// </summary>
        public string SignInit()
        {
            if (SignCertType == null)
            {
                Type mc = eCert.GetType();
                // The arguments (0, "NXCA", "") are the same set GetCertSN and SignData pass to
                // the device; EncryInit differs only in the leading index.
                object c = mc.InvokeMember("GetPublicKeyFromCert_2", BindingFlags.InvokeMethod, null, eCert, new object[] { 0, "NXCA", "" });
                SignCertType = c;
                return SignCertType.ToString();

            }
            else
                return SignCertType.ToString();
        }

        /// <summary>
        /// Same lazy read as SignInit but with index 1; the result is reused by GetCertEncrypt and
        /// by GetEncryptSK when no certificate file is given.
        /// </summary>
        public string EncryInit()
        {
            if (EncryCertType == null)
            {
                Type mc = eCert.GetType();
                object c = mc.InvokeMember("GetPublicKeyFromCert_2", BindingFlags.InvokeMethod, null, eCert, new object[] { 1, "NXCA", "" });
                EncryCertType = c;
                return EncryCertType.ToString();
            }
            else
                return EncryCertType.ToString();
        }

        /// <summary>
        /// Splits the subject on commas, then each part on '=', and returns the value of the first
        /// part whose trimmed key equals sbj, untrimmed. If nothing matches, it returns an empty
        /// string. Example: subject "CN=Alpha, O=Beta" with sbj "O" gives the part " O=Beta", whose
        /// key trims to "O", so the result is "Beta".
        /// </summary>
        public string getDN(String subject, string sbj)
        {
            String dn = "";
            String[] sDN = subject.Split(',');
            foreach (String s in sDN)
            {
                String[] sd = s.Split('=');
                if (sd[0].Trim() == sbj)
                {
                    dn = sd[1];
                    return dn;
                }
            }
            return dn;
        }

        /// <summary>
        /// Returns the text between the first &lt;Signature&gt; and the first &lt;/Signature&gt;.
        /// Example: for "&lt;A&gt;&lt;Signature&gt;abc&lt;/Signature&gt;&lt;/A&gt;", aaa is the
        /// index just after the 11-character opening tag and asw is 3, giving "abc". Both tags must
        /// be present with the opening tag first; otherwise Substring receives offsets that do not
        /// fit the text.
        /// </summary>
        public string qmz(string cer)
        {
            int aaa = cer.IndexOf("<Signature>") + "<Signature>".Length;
            int asw = cer.IndexOf("</Signature>") - aaa;
            return cer.Substring(aaa, asw);
        }

        /// <summary>
        /// Removes every carriage return and line feed, because Regex.Replace replaces all matches
        /// and not just the first. Signatures and ciphertext pass through it so callers receive a
        /// single line of text.
        /// </summary>
        public string trimRorN(string str)
        {
            String str1 = str;
            String PatternString="\\r";
            System.Text.RegularExpressions.Regex regExpString = new System.Text.RegularExpressions.Regex(PatternString);
            str1 = regExpString.Replace(str1, "");

            PatternString = "\\n";
            regExpString = new System.Text.RegularExpressions.Regex(PatternString);
            str1 = regExpString.Replace(str1, "");
            return str1;

        }

        /// <summary>
        /// Encrypts str piece by piece with the certificate text in cer and returns the piece
        /// outputs joined in order. Example: 250 characters are encrypted as pieces of 117, 117 and
        /// 16 characters, giving three device calls.
        /// </summary>
        public string fenc(String str, String cer)
        {
            string emptyStr = "";

            String str2 = emptyStr;
            // The chunk size is a double so the loop bound ii keeps its fraction; Convert.ToInt32
            // turns it back into 117 wherever a length is needed.
            double flag = 117;

            double ii = (double)str.Length / (double)flag;

            // Comparing the whole-number counter i with the fractional bound gives the length
            // divided by 117, rounded up, as the number of passes. 250 characters give three
            // passes, exactly 117 give one, and an empty string gives none, so the result is
            // empty.
            for (double i = 0; i < ii; i++)
            {
                string str1 = str;
                if (str.Length > Convert.ToInt32(flag))
                {
                    str1 = str.Substring(0, Convert.ToInt32(flag));
                    // The consumed chunk is cut from the front, and the loop then continues on
                    // what remains. In the last pass str1 is the whole remainder.
                    str = str.Substring(Convert.ToInt32(flag));
                }

                // Piece outputs are appended with no separator; on the other side fdec recovers
                // blocks purely by position, 172 characters at a time.
                string jia = PublicKeyEncrypt(str1, cer);
                str2 = str2 + jia;
            }

            return str2;
        }

        /// <summary>
        /// Passes one plaintext piece and the certificate text to the device's PublicKeyEncrypt and
        /// converts the returned object with ToString.
        /// </summary>
        public string PublicKeyEncrypt(string str1, string cer)
        {
            Type mc = eCert.GetType();
            object c = mc.InvokeMember("PublicKeyEncrypt", BindingFlags.InvokeMethod, null, eCert, new object[] { str1, cer});
            return c.ToString();
        }

        /// <summary>
        /// Removes line breaks first so that blocks start at fixed positions. It then decrypts
        /// Length / 172 blocks, using integer division, and concatenates the plaintexts in order.
        /// Example: 344 characters give two device calls; 400 characters also give two, and the
        /// last 56 characters are not passed to the device.
        /// </summary>
        public string fdec(String str, String issuerCN, String ownerOU)
        {
            string emptyStr = "";
            str=str.Replace("\r","").Replace("\n","");

            String str2 = emptyStr;
            String jie = emptyStr;
            Int32 flag = 172;
            for (Int32 i = 0, len = str.Length / flag; i < len; i++)
            {
                string str1 = str.Substring(0, flag);
                // The consumed block is replaced with an empty string in str so that the next
                // Substring(0, flag) starts at the following block.
                str = str.Replace(str1, emptyStr);
                jie = PrivateKeyDecrypt_2(str1, issuerCN, ownerOU);
                str2 = str2 + jie;
            }
            return str2;
        }

        /// <summary>
        /// issuerCN and ownerOU are forwarded unchanged. GetDecryptSK passes "NXCA" and an empty
        /// string, the same pair used when the certificates are read.
        /// </summary>
        public string PrivateKeyDecrypt_2(string cipMessage, string issuerCN, string ownerOU)
        {
            Type mc = eCert.GetType();
            object c = mc.InvokeMember("PrivateKeyDecrypt_2", BindingFlags.InvokeMethod, null, eCert, new object[] { cipMessage, issuerCN, ownerOU });
            return c.ToString();
        }

        /// <summary>
        /// Returns 1 without any device call; certificates are read lazily by SignInit and
        /// EncryInit instead.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                return 0;
            }
        }


        /// <summary>
        /// SignInit runs first so the signing certificate is cached, and the serial number is then
        /// read with the same (0, "NXCA", "") arguments. Any exception, including one caused by a
        /// missing device object, becomes an empty string instead of propagating.
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                SignInit();
                Type mc = eCert.GetType();
                Object mo = mc.InvokeMember("CertSerialNumber_2", BindingFlags.InvokeMethod, null, eCert, new object[] { 0, "NXCA", "" });
                if (!string.IsNullOrEmpty(mo.ToString()))
                    return mo.ToString();
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Parses the cached signing certificate with selector 4 and narrows the comma-separated
        /// result to its CN value through getDN. Any failure returns an empty string.
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                SignInit();

                Type mvt = eCert.GetType();

                object c = mvt.InvokeMember("CertParse", BindingFlags.InvokeMethod, null, eCert, new object[] { SignCertType, 4 });

                return getDN(c.ToString(), "CN");
            }
            catch (Exception e)
            {
                return "";
            }
        }


        /// <summary>
        /// Uses the same parse with selector 2 but has no try block, so a missing device object or
        /// a failing call throws to the caller instead of returning an empty string.
        /// </summary>
        public override String GetCertValidDate()
        {
            SignInit();
            Type mvt = eCert.GetType();
            object c = mvt.InvokeMember("CertParse", BindingFlags.InvokeMethod, null, eCert, new object[] { SignCertType, 2 });
            return c.ToString();
        }

        /// <summary>
        /// Returns the whole selector-4 parse text, whereas GetCertUnitName reduces that same text
        /// to its CN value.
        /// </summary>
        public override String GetCertDN(String WhichDN)
        {
            SignInit();
            Type mvt = eCert.GetType();
            object c = mvt.InvokeMember("CertParse", BindingFlags.InvokeMethod, null, eCert, new object[] { SignCertType, 4 });
            return c.ToString();
        }

        /// <summary>
        /// Returns the cached signing certificate text, reading it from the device on first use.
        /// </summary>
        public override String GetCertConext()
        {
            return SignInit();
        }

        /// <summary>
        /// The device returns a wrapped signature; qmz cuts out the Signature element body and
        /// trimRorN removes line breaks, so callers get one line. SignInit is not called first, and
        /// any device exception reaches the caller.
        /// </summary>
        public override String SignData(String strData, Int16 nDigest)
        {

            Type mvt = eCert.GetType();
            object mo = mvt.InvokeMember("Signature_2", BindingFlags.InvokeMethod, null, eCert, new object[] { strData, "NXCA", "" });
            return trimRorN(qmz(mo.ToString()).ToString());
        }
        /// <summary>
        /// Rebuilds the signature envelope and asks the device to verify it against strOrgData. A
        /// device result of "0" maps to "1"; any other result or any exception maps to "0".
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // This is the layout that qmz cuts signatures out of: the signature in a Signature
                // element, followed by the certificate in a Certificate element, both inside one
                // outer element. The client-side VerifyData builds the same layout.
                string name = "<AisinoSignature><Signature>" + StrDs + "</Signature><Certificate>" + strCer + "</Certificate></AisinoSignature>";
                Type mvt = eCert.GetType();
                object mo = mvt.InvokeMember("Verify", BindingFlags.InvokeMethod, null, eCert, new object[] { name, strOrgData });
                if (mo.ToString() == "0")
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
        /// Uses the opposite return convention to DataVerify. A device result of "0" returns "0",
        /// any other result returns "1", and an exception also returns "1". It creates the device
        /// object itself when CAInit has not run or CAClose has cleared it.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                if (eCert == null)
                {
                    Type aax2 = Type.GetTypeFromCLSID(new Guid("2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2"));
                    eCert = Activator.CreateInstance(aax2);
                }
                string name = "<AisinoSignature><Signature>" + Ds + "</Signature><Certificate>" + Cer + "</Certificate></AisinoSignature>";
                Type mvt = eCert.GetType();
                object mo = mvt.InvokeMember("Verify", BindingFlags.InvokeMethod, null, eCert, new object[] { name, OrgDate });

                if (mo.ToString() == "0")
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                return "1";
            }
        }

        /// <summary>
        /// Returns the cached encryption certificate text, reading it with index 1 on first use.
        /// </summary>
        public override String GetCertEncrypt()
        {
            return EncryInit();
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">加密内容</param>
        /// <param name="strCertPath">软证书路径</param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            // A certificate file at strCertPath takes priority over the device's own certificate.
            // Only when the path does not exist is the certificate cached by EncryInit used.
            if (File.Exists(strCertPath))
            {
                ShowLog("\t" + CACategory.RALVILIN + "使用软证书加密");

                // Removes the PEM header and footer and then every line break, leaving only the
                // base64 body on one line. That single-line form is what PublicKeyEncrypt receives
                // as cer.
                string data = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                data = data.Replace("\r", "");
                data = data.Replace("\n", "");
                // The joined ciphertext is returned with all line breaks removed, which matches
                // fdec stripping them again before it splits by position.
                return trimRorN(fenc(strData, data));
            }
            else
            {
                ShowLog("\t" + CACategory.RALVILIN + "使用CA锁加密");
                EncryInit();
                return trimRorN(fenc(strData, EncryCertType.ToString()));
            }
        }

        /// <summary>
        /// Decrypts with the device's private key using the issuer value "NXCA" and an empty owner
        /// value. The input may contain line breaks, because fdec removes them first.
        /// </summary>
        public override String GetDecryptSK(String strData)
        {
            return fdec(strData, "NXCA", "");
        }

        /// <summary>
        /// Builds page script that mirrors this class on the client. It repeats the lazy SignInit
        /// and EncryInit caches, qmz, getDN, trimRorN and the 117/172 chunked fenc and fdec, and
        /// adds EpCaObj prototype methods that call the eCert tag from EpClientObj. The script uses
        /// $$, ThrowEx and EpCaObj, so the page must define them before it runs.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            //需要加入html js
            StringBuilder js = new StringBuilder();


            // With UseCustomLayOut set, the prototype methods only return values. Otherwise the
            // same methods also copy each result into an element whose id starts with the literal
            // text [PID], such as [PID]SN or [PID]DS.
            if (UseCustomLayOut)
            {
                js.AppendLine("var SignCertType=''; var EncryCertType='';");
                js.AppendLine("function SignInit(){ if(SignCertType=='') SignCertType = $$('eCert').GetPublicKeyFromCert_2(0, 'NXCA', ''); }");
                js.AppendLine("function EncryInit(){ if(EncryCertType=='') EncryCertType = $$('eCert').GetPublicKeyFromCert_2(1, 'NXCA', ''); }");
                js.AppendLine("function qmz(cer){ var sd  = cer.substring(cer.indexOf(\"<Signature>\") + \"<Signature>\".length, cer.indexOf(\"</Signature>\")); return sd;}");
                js.AppendLine(@"function getDN(subject,sbj){ var str = '';var sdn = subject.split("","");var ii;for (ii = 0; ii < sdn.length; ii++) {var stmp = (sdn[ii]).split(""="");if (trim(stmp[0])==sbj) { str = stmp[1]; return str; }} return str; }");
                js.AppendLine(@"function trim(str){ return str.replace(/(^\s*)|(\s*$)/g, ''); }");
                js.AppendLine(@"function trimRorN(str){ return str.replace('\r', '').replace('\n', ''); }");
                js.AppendLine(@"function fenc(str,cer){ var str2 ='';var jia;var flag = 117;var count =0;for(var i=0,len=str.length/flag;i<len;i++) {str1 = str.substr(0,flag); str = str.replace(str1,'');jia = PublicKeyEncrypt(str1,cer);str2+=jia;} return str2;  }");
                js.AppendLine("function PublicKeyEncrypt(fileAddress, base64Cert) { return $$('eCert').PublicKeyEncrypt(fileAddress, base64Cert); }");
                js.AppendLine(@"function fdec(str,issuerCN,ownerOU){  str = str.replace(/[\r\n]/g,"""");var str2 ='';var jie ='';var flag = 172;for(var i=0,len=str.length/flag;i<len;i++) {str1 = str.substr(0,flag);str = str.replace(str1,'');jie = PrivateKeyDecrypt_2(str1,issuerCN,ownerOU); str2+=jie;}return str2;}");
                js.AppendLine("function PrivateKeyDecrypt_2(cipMessage, issuerCN, ownerOU) { return $$('eCert').PrivateKeyDecrypt_2(cipMessage, issuerCN, ownerOU); }");
                // InitClientCert must run before ClientSignCertCN, SignCert, CertYouXiaoQi and
                // Bfjg, because those read SignCertType without calling SignInit and would
                // otherwise see the empty initial value.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('eCert').CertSerialNumber_2(0, 'NXCA', '');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var dn = $$('eCert').CertParse(SignCertType,4); return getDN(dn,'CN'); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return SignCertType;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit(); return EncryCertType;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('eCert').GetSerialNum();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ EncryInit(); return $$('eCert').CertParse(EncryCertType,16);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('eCert').CertParse(SignCertType,2);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var signdata = $$('eCert').Signature_2(OrgData, 'NXCA', ''); return trimRorN(qmz(signdata)); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // VerifyData and VerifyFile return true only when the device result equals 0,
                // which is the same result DataVerify maps to "1" on the server.
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var signdata = '<AisinoSignature><Signature>'+SinInfo+'</Signature><Certificate>'+SingCerInfo+'</Certificate></AisinoSignature>'; return $$('eCert').Verify(signdata, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile and VerifyFile hash the file through the element with id iWebOA and
                // then sign or verify that hash value instead of the file contents.
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashValue = $$('iWebOA').HashFile(FilePath);  var signdata = $$('eCert').Signature_2(hashValue, 'NXCA', ''); return trimRorN(qmz(signdata));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); var signdata = '<AisinoSignature><Signature>'+SignInfo+'</Signature><Certificate>'+SingCerInfo+'</Certificate></AisinoSignature>'; return $$('eCert').Verify(signdata, hashValue)==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit(); return fenc(OrgData, EncryCertType);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return fdec(JiaMiData,'NXCA', '');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('eCert').CertParse(SignCertType,4);}");
                // Seals are read through the pObj element only when LoadSignature(true) returns a
                // falsy value. Each selected seal is appended as position, '-', name, '@@@', data,
                // '|||'. When the text is longer than 10 characters the trailing '|||' is cut off;
                // otherwise an empty string is returned. Passing -1 selects all seals.
                js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // CheckPin maps an EnterPin result of 0 to 1 and anything else to 0.
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var rtn = $$('eCert').EnterPin(pwd);if(rtn == 0) return 1; else return 0; }");
            }
            else
            {
                // Same helper definitions as the custom-layout branch, so any change to fenc,
                // fdec, qmz or the verify envelope has to be made in both branches to keep them
                // consistent.
                js.AppendLine("var SignCertType=''; var EncryCertType='';");
                js.AppendLine("function SignInit(){ if(SignCertType=='') SignCertType = $$('eCert').GetPublicKeyFromCert_2(0, 'NXCA', ''); }");
                js.AppendLine("function EncryInit(){ if(EncryCertType=='') EncryCertType = $$('eCert').GetPublicKeyFromCert_2(1, 'NXCA', ''); }");
                js.AppendLine("function qmz(cer){ var sd  = cer.substring(cer.indexOf(\"<Signature>\") + \"<Signature>\".length, cer.indexOf(\"</Signature>\")); return sd;}");
                js.AppendLine(@"function getDN(subject,sbj){ var str = '';var sdn = subject.split("","");var ii;for (ii = 0; ii < sdn.length; ii++) {var stmp = (sdn[ii]).split(""="");if (trim(stmp[0])==sbj) { str = stmp[1]; return str; }} return str; }");
                js.AppendLine(@"function trim(str){ return str.replace(/(^\s*)|(\s*$)/g, ''); }");
                js.AppendLine(@"function trimRorN(str){ return str.replace('\r', '').replace('\n', ''); }");
                js.AppendLine(@"function fenc(str,cer){ var str2 ='';var jia;var flag = 117;var count =0;for(var i=0,len=str.length/flag;i<len;i++) {str1 = str.substr(0,flag); str = str.replace(str1,'');jia = PublicKeyEncrypt(str1,cer);str2+=jia;} return str2;  }");
                js.AppendLine("function PublicKeyEncrypt(fileAddress, base64Cert) { return $$('eCert').PublicKeyEncrypt(fileAddress, base64Cert); }");
                js.AppendLine(@"function fdec(str,issuerCN,ownerOU){  str = str = str.replace(/[\r\n]/g,""""); var str2 ='';var jie ='';var flag = 172;for(var i=0,len=str.length/flag;i<len;i++) {str1 = str.substr(0,flag);str = str.replace(str1,'');jie = PrivateKeyDecrypt_2(str1,issuerCN,ownerOU); str2+=jie;}return str2;}");
                js.AppendLine("function PrivateKeyDecrypt_2(cipMessage, issuerCN, ownerOU) { return $$('eCert').PrivateKeyDecrypt_2(cipMessage, issuerCN, ownerOU); }");
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit(); return true;}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('eCert').CertSerialNumber_2(0, 'NXCA', '');$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var dn = $$('eCert').CertParse(SignCertType,4); var rtn = getDN(dn,'CN'); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = SignCertType; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit(); var rtn = EncryCertType; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('eCert').GetSerialNum();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ EncryInit(); var rtn = $$('eCert').CertParse(EncryCertType,16);$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('eCert').CertParse(SignCertType,2);$$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var signdata = $$('eCert').Signature_2(OrgData, 'NXCA', ''); var rtn = trimRorN(qmz(signdata)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var signdata = '<AisinoSignature><Signature>'+SinInfo+'</Signature><Certificate>'+SingCerInfo+'</Certificate></AisinoSignature>'; return $$('eCert').Verify(signdata, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashValue = $$('iWebOA').HashFile(FilePath);  var signdata = $$('eCert').Signature_2(hashValue, 'NXCA', ''); return trimRorN(qmz(signdata));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath); var signdata = '<AisinoSignature><Signature>'+SignInfo+'</Signature><Certificate>'+SingCerInfo+'</Certificate></AisinoSignature>'; return $$('eCert').Verify(signdata, hashValue)==0;}catch(ex){ThrowEx('文件验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit(); return fenc(OrgData, EncryCertType);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return fdec(JiaMiData,'NXCA', '');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('eCert').CertParse(SignCertType,4);}");
                js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var rtn = $$('eCert').EnterPin(pwd);if(rtn == 0) return 1; else return 0; }");
            }

            return js;
        }


        /// <summary>
        /// Emits zero-size object tags with ids eCert, pObj and pExt. The eCert tag uses the same
        /// CLSID that CAInit instantiates on the server, and the ids must match the names the
        /// EpClientJS script looks up with $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            //需要的html obj;
            StringBuilder obj = new StringBuilder();
            obj.AppendLine("<object classid='clsid:2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2' width='0' height='0' id='eCert' ></object>");
            obj.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            obj.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");            
            return obj;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed code "2", independent of any device state.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty builder, so nothing is added to the page on this path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// Returns an empty string without contacting the device.
        /// </summary>
        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string without calling the device, unlike DataVerifyOnServer, which
        /// does call Verify.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string for any input; server-side signatures are not produced by this
        /// class.
        /// </summary>
        public override String SignDataOnServer(String strData, Int16 nDigest)
        {
            return "";
        }

        /// <summary>
        /// Returns an empty string whatever length is requested.
        /// </summary>
        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
