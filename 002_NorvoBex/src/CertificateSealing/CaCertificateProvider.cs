/*
 * Wraps a COM certificate-device library, created in CAInit and held in caObject, behind the
 * HardwareFingerprintProvider interface, and calls each of its members by name through reflection.
 * Each device call goes through caObject, so CAInit must succeed before any other device method,
 * and CAClose drops the object together with the shared login flag. CertInit and
 * PromptAndVerifyPassword open the device and check the PIN, and the certificate getters, signing
 * and key-wrapping methods then read from it. CreateLastTBFile and WriteSignedCertificate combine
 * those results into one output file: header fields, a Base64 body of the data file (encrypted
 * with a derived session key on the envelope path), then signature, certificate and hash fields.
 * Both return table entry 4098 on success and entry 968 on failure.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using MachineIdentity;
using StringTable = ResourceStrings.StringTable;

namespace CertificateSealing
{
    /// <summary>
    /// Provider for one kind of certificate device; apart from the CryptoAPI imports used in
    /// CreateLastTBFile, the device work is done by late-bound calls on a COM object, so member
    /// names, argument order and counts must match that library exactly or the call throws at run
    /// time.
    /// </summary>
    internal class CaCertificateProvider : HardwareFingerprintProvider
    {
        /// <summary>
        /// COM instance from CAInit; null until then and after CAClose, and any device method
        /// called in that state throws a NullReferenceException.
        /// </summary>
        private object caObject;
        /// <summary>
        /// Static, so one value is shared by every instance; PromptAndVerifyPassword uses a value
        /// of 1 to try a cheap status check before reopening the device, and CAClose resets it to 0
        /// for all instances.
        /// </summary>
        private static int loginState;
        /// <summary>
        /// Filled once by the constructor and handed out by GetProgID as the same array instance,
        /// so a caller that changes an element changes what later callers see.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Only fills progIds with two table strings; no device or COM work happens here, so
        /// construction cannot fail on a missing library.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateProvider()
        {
            progIds = new string[] { StringTable.GetString(171870), StringTable.GetString(127362) };
        }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the array built in the constructor without copying it.
            return progIds;
        }
        /// <summary>
        /// CA Lib Initialize
        /// </summary>
        /// <returns>0-失败,1-成功可下一步操作</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int deviceType)
        {
            // deviceType is not used; the COM class is resolved from a CLSID held in the string
            // table and instantiated, so a library that is not registered fails here rather than
            // later.
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(383740)));
                // Every later device method depends on this assignment; if it throws, caObject
                // keeps its previous value.
                this.caObject = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception exception)
            {
                // The error is shown to the user and reported only as 0; callers must check the
                // result before calling anything that touches caObject.
                MessageBox.Show(exception.Message);
                return 0;
            }
        }
        /// <summary>
        /// CA Lib Close,RELEASE DLL RESOURCE
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Releasing the reference lets the COM object be collected, and clearing the static
            // flag forces the next PromptAndVerifyPassword to take the full open-and-PIN path.
            this.caObject = null;
            CaCertificateProvider.loginState = 0;
        }
        /// <summary>
        /// 身份登录接口
        /// </summary>
        /// <param name="deviceType">设备类型</param>
        /// <param name="publicCert">公钥证书base64串</param>
        /// <param name="privateCert">私钥证书base64串</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int deviceType, string publicCert, string privateCert)
        {
            // Codes: 1 means failure or unrecognised certificate, 2, 3 and 4 are the outcomes
            // chosen below from extension and info checks; deviceType, publicCert and privateCert
            // are not read.
            int firstError;
            int secondError;
            try
            {
                // The PIN check must pass first; a cancelled dialog or wrong PIN ends in return 1
                // at the bottom.
                if (this.PromptAndVerifyPassword(0))
                {
                    // Reads the signing certificate from the container named by table entry 384112
                    // with type 7, the same call GetCertConext, GetCertSN and SignData use.
                    object signCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 7 });
                    // The library reports errors through a separate last-error member (384008)
                    // rather than by throwing, so it is queried after each call and any nonzero
                    // value means failure.
                    object errorCode = this.caObject.GetType().InvokeMember(StringTable.GetString(384008), BindingFlags.InvokeMethod, null, this.caObject, null);
                    if (Convert.ToInt32(errorCode) != 0)
                    {
                        return 1;
                    }
                    // Reads extension 453398 from the signing certificate, with 2 as the lookup
                    // mode; ReadHardwareKey reads the same extension to choose its format.
                    object extensionValue = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(453398), 0 });
                    errorCode = this.caObject.GetType().InvokeMember(StringTable.GetString(384008), BindingFlags.InvokeMethod, null, this.caObject, null);
                    if (Convert.ToInt32(errorCode) != 0)
                    {
                        return 1;
                    }
                    // The extension is passed through member 384560, the same member SignData and
                    // GetEncryptSK apply to their inputs; its text picks one of two certificate
                    // kinds below.
                    object issuerKind = this.caObject.GetType().InvokeMember(StringTable.GetString(384560), BindingFlags.InvokeMethod, null, this.caObject, new object[] { extensionValue });
                    errorCode = this.caObject.GetType().InvokeMember(StringTable.GetString(384008), BindingFlags.InvokeMethod, null, this.caObject, null);
                    if (Convert.ToInt32(errorCode) != 0)
                    {
                        return 1;
                    }
                    // First kind: the result depends only on whether two further extensions can be
                    // read.
                    if (issuerKind.ToString().Equals(StringTable.GetString(453420)))
                    {
                        object firstExtension = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(453480), 0 });
                        firstError = Convert.ToInt32(this.caObject.GetType().InvokeMember(StringTable.GetString(384008), BindingFlags.InvokeMethod, null, this.caObject, null));
                        object secondExtension = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(453510), 0 });
                        secondError = Convert.ToInt32(this.caObject.GetType().InvokeMember(StringTable.GetString(384008), BindingFlags.InvokeMethod, null, this.caObject, null));
                        // The three checks cover every combination, so this branch always returns:
                        // first missing gives 4, first present and second missing gives 2, both
                        // present gives 3.
                        if (firstError != 0)
                        {
                            return 4;
                        }
                        if ((firstError == 0) && (secondError != 0))
                        {
                            return 2;
                        }
                        if ((firstError == 0) && (secondError == 0))
                        {
                            return 3;
                        }
                    }
                    // Any kind other than the two recognised values returns 1 here.
                    if (!issuerKind.ToString().Equals(StringTable.GetString(453540)))
                    {
                        return 1;
                    }
                    // For the second kind, certificate info type 7 is split on newline characters;
                    // index 5 and index 3 are read below, so the text needs at least six lines or
                    // the IndexOutOfRangeException is caught and 1 is returned.
                    string certInfo = this.caObject.GetType().InvokeMember(StringTable.GetString(384148), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 7 }).ToString();
                    char[] separator = new char[] { '\n' };
                    string[] infoLines = certInfo.Split(separator);
                    // An empty sixth line gives 2, the same code the first kind uses for a missing
                    // second extension.
                    if (infoLines[5].ToString() == "")
                    {
                        return 2;
                    }
                    // A fourth line equal to table entry 453608 gives 4, anything else gives 3.
                    if (infoLines[3].ToString() == StringTable.GetString(453608))
                    {
                        return 4;
                    }
                    return 3;
                }
                return 1;
            }
            catch (Exception exception)
            {
                // Any failure, including a null caObject or a null result from a call, is shown to
                // the user and mapped to 1, the same code as a failed PIN check.
                MessageBox.Show(exception.Message);
                return 1;
            }
        }

        /// <summary>
        /// 检查UK状态，并判断PIN是否输入正确
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool PromptAndVerifyPassword(int deviceType)
        {
            // Returns true once the device is open and the PIN has been accepted; each false path
            // either shows a message or leaves the reason to the dialog the user cancelled.
            object loginResult;
            // Fast path: when the shared flag is 1, a status query with argument 2 that returns 0
            // skips enumeration and the PIN prompt.
            if (CaCertificateProvider.loginState == 1)
            {
                loginResult = this.caObject.GetType().InvokeMember(StringTable.GetString(383816), BindingFlags.InvokeMethod, null, this.caObject, new object[] { 2 });
                if (Convert.ToInt32(loginResult) == 0)
                {
                    return true;
                }
            }
            // Member 383844 is called before enumeration and again after each failure below, so
            // the device is brought to the same state before opening and after a failed attempt.
            this.caObject.GetType().InvokeMember(StringTable.GetString(383844), BindingFlags.InvokeMethod, null, this.caObject, new object[0]);
            object deviceCount = this.caObject.GetType().InvokeMember(StringTable.GetString(383874), BindingFlags.InvokeMethod, null, this.caObject, new object[0]);
            // Member 383874 must return a nonnegative value; a negative one means no usable device
            // and shows message 383912.
            if (Convert.ToInt32(deviceCount) < 0)
            {
                MessageBox.Show(StringTable.GetString(383912));
                return false;
            }
            // The enumeration result is passed straight to the open call, and its return value is
            // replaced by the next call, so only the last-error query decides success.
            object openResult = this.caObject.GetType().InvokeMember(StringTable.GetString(383934), BindingFlags.InvokeMethod, null, this.caObject, new object[] { deviceCount });
            openResult = this.caObject.GetType().InvokeMember(StringTable.GetString(383974), BindingFlags.InvokeMethod, null, this.caObject, new object[0]);
            object errorCode = this.caObject.GetType().InvokeMember(StringTable.GetString(384008), BindingFlags.InvokeMethod, null, this.caObject, new object[0]);
            // A nonzero last error after opening repeats the initial call and returns false
            // without showing the PIN dialog.
            if (Convert.ToInt32(errorCode) != 0)
            {
                this.caObject.GetType().InvokeMember(StringTable.GetString(383844), BindingFlags.InvokeMethod, null, this.caObject, new object[0]);
                return false;
            }
            NorvoBex.frmPassWord word = new NorvoBex.frmPassWord();
            // Cancelling or closing the dialog returns false without the cleanup call used on
            // other failures.
            if (word.ShowDialog() != DialogResult.OK) return false;
            string passText = word.passText;
            // The typed PIN is checked with mode 2, the same mode the fast-path status query uses.
            object verifyResult = this.caObject.GetType().InvokeMember(StringTable.GetString(384028), BindingFlags.InvokeMethod, null, this.caObject, new object[] { 2, passText });
            // Success is recognised only when the result's text equals table entry 968; any other
            // result repeats the initial call and shows message 311092.
            if (verifyResult.ToString() == StringTable.GetString(968))
            {
                return true;
            }
            this.caObject.GetType().InvokeMember(StringTable.GetString(383844), BindingFlags.InvokeMethod, null, this.caObject, new object[0]);
            MessageBox.Show(StringTable.GetString(311092));
            return false;
        }
        /// <summary>
        /// 获取证书SN
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // Re-reads the signing certificate on each call rather than caching it, then asks for
            // info type 3 from it.
            object signCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 7 });
            object serialNumber = this.caObject.GetType().InvokeMember(StringTable.GetString(384148), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 3 });
            // No try/catch here, so a missing device or a null result throws to the caller;
            // WriteSignedCertificate and CreateLastTBFile rely on their own outer handlers for
            // that.
            return serialNumber.ToString();
        }
        /// <summary>
        /// 获取证书持有者所属单位
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same signing certificate as the other getters; the unit name is extension 384236
                // read with lookup mode 1.
                object signCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 7 });
                object unitName = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 1, StringTable.GetString(384236), 0 });
                return unitName.ToString();
            }
            catch (Exception)
            {
                // Unlike the other getters, any failure becomes an empty string, so the output
                // files carry an empty unit-name field instead of aborting.
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // Validity comes from the certificate in container 384256 with type 8, the same
            // certificate GetCertEncrypt returns, not from the signing certificate.
            object encryptCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384256), 8 });
            object validity = this.caObject.GetType().InvokeMember(StringTable.GetString(384148), BindingFlags.InvokeMethod, null, this.caObject, new object[] { encryptCert, 6 });
            // Takes nine characters from offset 14 of info type 6, so the text must be at least 23
            // characters long or Substring throws; no catch is present.
            string datePart = validity.ToString().Substring(14, 9);
            // Splits the nine characters as 5-2-2 with dashes: a slice "abcdefghi" becomes
            // "abcde-fg-hi".
            return (datePart.Substring(0, 5) + "-" + datePart.Substring(5, 2) + "-" + datePart.Substring(7, 2));
        }

        /// <summary>
        /// 获得用户证书DN
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string cert)
        {
            // The cert argument is ignored; every call returns the same table string.
            return StringTable.GetString(384292);
        }
        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Returns the text form of the signing certificate; CreateLastTBFile parses it with
            // X509Certificate2, so its format decides whether that step succeeds.
            object signCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 7 });
            return signCert.ToString();
        }
        /// <summary>
        /// 签名(原文)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short signType)
        {
            // signType is not used; each call re-reads the signing certificate before signing.
            object signCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 7 });
            // The data goes through member 384560 before signing, so the signature covers its
            // output rather than the raw string.
            object encodedData = this.caObject.GetType().InvokeMember(StringTable.GetString(384560), BindingFlags.InvokeMethod, null, this.caObject, new object[] { data });
            // Signs with the container from table entry 384112, mode 4, the certificate and the
            // converted data, and returns the library's result as text.
            object signature = this.caObject.GetType().InvokeMember(StringTable.GetString(384598), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 4, signCert, encodedData });
            return signature.ToString();
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="originalData"></param>
        /// <param name="signedData"></param>
        /// <param name="certContent"></param>
        /// <param name="signType"></param>
        /// <param name="reserved"></param>
        /// <param name="certType"></param>
        /// <param name="containerType"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string originalData, string signedData, string certContent, short signType, string reserved, short certType, short containerType)
        {
            try
            {
                // Member 384630 checks signedData against certContent, and member 384666 turns its
                // result back into text; only signedData and certContent reach the library, the
                // other parameters are unused.
                object verified = this.caObject.GetType().InvokeMember(StringTable.GetString(384630), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signedData, certContent });
                string decoded = this.caObject.GetType().InvokeMember(StringTable.GetString(384666), BindingFlags.InvokeMethod, null, this.caObject, new object[] { verified }).ToString();
                // Success requires the recovered text to equal originalData exactly (ordinal,
                // case-sensitive); a mismatch and any exception both give table entry 968.
                if (decoded.Equals(originalData))
                {
                    return StringTable.GetString(4098);
                }
                return StringTable.GetString(968);
            }
            catch
            {
                return StringTable.GetString(968);
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            // Reads the certificate in container 384256 with type 8; GetEncryptSK falls back to
            // this same certificate when no certificate file is found.
            object encryptCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384256), 8 });
            return encryptCert.ToString();
        }

        /// <summary>
        /// 加密对称密钥
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="certPath">加密证书的路径</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certPath)
        {
            // Wraps sessionKey for a certificate: the file at certPath when it exists, otherwise
            // the device's encryption certificate.
            string result;
            // File.Exists returns false for null, empty or missing paths, so CreateLastTBFile's
            // calls with "" and null both take the device-certificate branch.
            if (File.Exists(certPath))
            {
                WriteLogFile(StringTable.GetString(453632));
                // Four table strings are removed from the file text before it is passed on, so the
                // library receives the certificate body without them.
                string certText = File.ReadAllText(certPath).Replace(StringTable.GetString(7414), "").Replace(StringTable.GetString(7472), "");
                certText = certText.Replace(StringTable.GetString(10504), "");
                certText = certText.Replace(StringTable.GetString(10510), "");
                // The session key goes through member 384560 before member 384794 encrypts it with
                // mode 101; both branches use the same order and mode.
                object encodedKey = this.caObject.GetType().InvokeMember(StringTable.GetString(384560), BindingFlags.InvokeMethod, null, this.caObject, new object[] { sessionKey });
                result = this.caObject.GetType().InvokeMember(StringTable.GetString(384794), BindingFlags.InvokeMethod, null, this.caObject, new object[] { certText, 101, encodedKey }).ToString();
            }
            else
            {
                // The log entry records which branch ran, which is the only trace of whether the
                // file or the device certificate was used.
                WriteLogFile(StringTable.GetString(453660));
                object encryptCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384256), 8 });
                object encodedKey = this.caObject.GetType().InvokeMember(StringTable.GetString(384560), BindingFlags.InvokeMethod, null, this.caObject, new object[] { sessionKey });
                result = this.caObject.GetType().InvokeMember(StringTable.GetString(384794), BindingFlags.InvokeMethod, null, this.caObject, new object[] { encryptCert, 101, encodedKey }).ToString();
            }
            return result;
        }
        /// <summary>
        /// 解密对称密钥
        /// </summary>
        /// <param name="encryptedKey"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            // Unwraps with the private key in container 384256 using mode 5; CreateLastTBFile
            // compares this output with the original session key to check the round trip.
            object decryptedKey = this.caObject.GetType().InvokeMember(StringTable.GetString(384870), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384256), 5, encryptedKey });
            return decryptedKey.ToString();
        }
        /// <summary>
        /// 生成签名文件(原文不加密)
        /// </summary>
        /// <param name="dataFile"></param>
        /// <param name="targetFile"></param>
        /// <param name="certFile"></param>
        /// <param name="signType"></param>
        /// <param name="headerField1"></param>
        /// <param name="headerField2"></param>
        /// <param name="ownerField1"></param>
        /// <param name="ownerField2"></param>
        /// <param name="verifyField"></param>
        /// <param name="extraField1"></param>
        /// <param name="extraField2"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string WriteSignedCertificate(string dataFile, string targetFile, string certFile, short signType, string headerField1, string headerField2, string ownerField1, string ownerField2, string verifyField, string extraField1, string extraField2)
        {
            // Builds the file without encrypting the body: same header, fields and trailer as
            // CreateLastTBFile, minus the session-key value, the signature hash and key hash
            // fields, and the post-write checks.
            try
            {
                string value = string.Format(StringTable.GetString(1592), new object[0]);
                WriteLogFile(value);
                // The body is written twice, to the target and to this side file, so HashFile can
                // hash exactly the Base64 body; the side file is deleted after hashing.
                string tempFile = targetFile + StringTable.GetString(1700);
                // FileMode.Create truncates an existing target, so this path needs no separate
                // delete step.
                FileStream output = System.IO.File.Open(targetFile, FileMode.Create, FileAccess.Write);
                FileStream tempStream = System.IO.File.Open(tempFile, FileMode.Create, FileAccess.Write);
                WriteLogFile(StringTable.GetString(1712));
                AddEncLine(output, StringTable.GetString(1728));
                AddEncLine(output, StringTable.GetString(1812));
                AddEncField(output, StringTable.GetString(1944), headerField1);
                AddEncField(output, StringTable.GetString(1974), headerField2);
                WriteLogFile(StringTable.GetString(453688));
                // An empty hardware key (an unrecognised certificate kind in ReadHardwareKey)
                // closes both streams and fails before any body is written.
                value = this.ReadHardwareKey();
                if (value == "")
                {
                    WriteLogFile(StringTable.GetString(5716));
                    output.Close();
                    tempStream.Close();
                    return StringTable.GetString(968);
                }
                AddEncField(output, StringTable.GetString(453710), value);
                // GetCertSN can throw here; the outer catch logs it and the method falls through
                // to return entry 968.
                AddEncField(output, StringTable.GetString(2034), this.GetCertSN());
                value = string.Format(StringTable.GetString(2066), new object[0]);
                WriteLogFile(value);
                AddEncLine(output, StringTable.GetString(2120));
                // The 777-byte buffer is filled at most 768 bytes per read; 768 is a multiple of
                // 3, so each chunk encodes to whole four-character groups and the chunks join into
                // one Base64 text, at most 1024 characters, within the 1200-byte output buffer.
                int bufferSize = 0x309;
                byte[] buffer = new byte[bufferSize];
                byte[] encoded = new byte[0x4b0];
                int count = 0;
                int total = 0;
                long fileLength = new FileInfo(dataFile).Length;
                FileStream input = System.IO.File.Open(dataFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    // The loop ends on a zero-byte read or once the running total reaches the
                    // length measured before opening; an empty data file writes no body.
                    count = input.Read(buffer, 0, 0x300);
                    if (count == 0)
                    {
                        break;
                    }
                    total += count;
                    count = ComFunction.Base64Enc(buffer, encoded, count);
                    output.Write(encoded, 0, count);
                    tempStream.Write(encoded, 0, count);
                }
                while (total < fileLength);
                input.Close();
                tempStream.Close();
                AddEncLine(output, StringTable.GetString(2278));
                value = string.Format(StringTable.GetString(2358), new object[0]);
                WriteLogFile(value);
                // SignFile signs the original data file, not the Base64 body written above.
                string signature = SignFile(dataFile, signType);
                AddEncField(output, StringTable.GetString(2496), signature);
                string certContent = ComFunction.GetCertContent(certFile);
                AddEncField(output, StringTable.GetString(2590), certContent);
                string encryptCert = this.GetCertEncrypt();
                AddEncField(output, StringTable.GetString(2632), encryptCert);
                string signCert = this.GetCertConext();
                AddEncField(output, StringTable.GetString(2674), signCert);
                // The encrypted-key field is written empty because this path wraps no session key.
                AddEncField(output, StringTable.GetString(2702), "");
                AddEncField(output, StringTable.GetString(2780), ownerField1);
                AddEncField(output, StringTable.GetString(2804), ownerField2);
                string unitName = this.GetCertUnitName();
                AddEncField(output, StringTable.GetString(2832), unitName);
                string timestamp = DateTime.Now.ToString(StringTable.GetString(2852));
                AddEncField(output, StringTable.GetString(2894), timestamp);
                // The machine-key field and its hash use the same key: the hash is HashString of
                // the timestamp followed by the key.
                value = this.GetCurrentMachineKey();
                AddEncField(output, StringTable.GetString(2918), this.GetCurrentMachineKey());
                value = timestamp + value;
                value = ComFunction.HashString(value);
                AddEncField(output, StringTable.GetString(2942), value);
                AddEncField(output, StringTable.GetString(2974), verifyField);
                // Each check field is the hash of the same timestamp joined to the value it
                // protects, so a reader needs the timestamp field to recompute them.
                value = timestamp + verifyField;
                value = ComFunction.HashString(value);
                AddEncField(output, StringTable.GetString(2992), value);
                // Hashing must happen after tempStream is closed, or the last chunk may not be on
                // disk.
                string fileHash = this.HashFile(tempFile);
                System.IO.File.Delete(tempFile);
                AddEncField(output, StringTable.GetString(3096), fileHash);
                AddEncField(output, StringTable.GetString(3110), StringTable.GetString(3130));
                // Joins file hash, signature, both owner fields and unit name with separator 3138
                // and terminator 3144, then encrypts the result under table key 3178 into one
                // field.
                string[] parts = new string[] { fileHash, StringTable.GetString(3138), signature, StringTable.GetString(3138), ownerField1, StringTable.GetString(3138), ownerField2, StringTable.GetString(3138), unitName, StringTable.GetString(3144) };
                string text = string.Concat(parts);
                string encrypted = this.EncryptStr(StringTable.GetString(3178), text);
                AddEncField(output, StringTable.GetString(3210), encrypted);
                AddEncField(output, StringTable.GetString(3228), extraField1);
                AddEncField(output, StringTable.GetString(3248), extraField2);
                // The last check hash covers the timestamp followed by both extra fields, in that
                // order.
                value = timestamp + extraField1 + extraField2;
                value = ComFunction.HashString(value);
                AddEncField(output, StringTable.GetString(3274), value);
                AddEncLine(output, StringTable.GetString(3308));
                // Flushing and closing commit the file before the success log; exceptions before
                // this point skip the close and end at the catch below.
                output.Flush();
                output.Close();
                WriteLogFile(StringTable.GetString(4862));
                return StringTable.GetString(4098);
            }
            catch (Exception exception)
            {
                WriteLogFile(StringTable.GetString(4146) + exception.StackTrace + exception.ToString());
            }
            return StringTable.GetString(968);
        }
        /// <summary>
        /// 数字信封生成
        /// </summary>
        /// <param name="dataFile"></param>
        /// <param name="targetFile"></param>
        /// <param name="certFile"></param>
        /// <param name="envelopeMode"></param>
        /// <param name="signType"></param>
        /// <param name="headerField1"></param>
        /// <param name="headerField2"></param>
        /// <param name="ownerField1"></param>
        /// <param name="ownerField2"></param>
        /// <param name="verifyField"></param>
        /// <param name="extraField2"></param>
        /// <param name="extraField1"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile(string dataFile, string targetFile, string certFile, int envelopeMode, short signType, string headerField1, string headerField2, string ownerField1, string ownerField2, string verifyField, string extraField2, string extraField1)
        {
            try
            {
                // Builds the file and then proves it: it wraps a new session key, writes the
                // encrypted body and fields, checks the stored and parsed certificates, decrypts
                // its own output and verifies the signature before returning 4098.
                WriteLogFile(StringTable.GetString(512));
                WriteLogFile(StringTable.GetString(592));
                // Both paths are required; null or empty fails before any device call.
                if (string.IsNullOrEmpty(dataFile) || string.IsNullOrEmpty(targetFile))
                {
                    return StringTable.GetString(968);
                }
                WriteLogFile(StringTable.GetString(648));
                // Only signType 0 or 1 is accepted.
                if ((signType < 0) || (signType > 1))
                {
                    return StringTable.GetString(968);
                }
                WriteLogFile(StringTable.GetString(696));
                // The session key is four new GUID strings, each with table string 122 removed,
                // joined in order; it must stay within 128 characters to fit keyBytes below.
                string sessionKey = Guid.NewGuid().ToString().Replace(StringTable.GetString(122), "") + Guid.NewGuid().ToString().Replace(StringTable.GetString(122), "") + Guid.NewGuid().ToString().Replace(StringTable.GetString(122), "") + Guid.NewGuid().ToString().Replace(StringTable.GetString(122), "");
                WriteLogFile(StringTable.GetString(794));
                string encryptedKey = "";
                // Narrows envelopeMode to 16 bits and widens it back, so for example 65535 is
                // treated as -1; values outside -1 to 2 leave encryptedKey empty and fail at the
                // empty-key check.
                envelopeMode = (short)envelopeMode;
                if (envelopeMode == -1)
                {
                    WriteLogFile(StringTable.GetString(974));
                    // Mode -1 wraps the key for certFile, or for the device certificate when that
                    // file does not exist, with no round-trip check.
                    encryptedKey = this.GetEncryptSK(sessionKey, certFile);
                }
                else if (envelopeMode == 0)
                {
                    // Mode 0 skips the session key entirely and writes an unencrypted body through
                    // WriteSignedCertificate.
                    return this.WriteSignedCertificate(dataFile, targetFile, certFile, signType, headerField1, headerField2, ownerField1, ownerField2, verifyField, extraField1, extraField2);
                }
                else if (envelopeMode == 1)
                {
                    WriteLogFile(StringTable.GetString(1000));
                    // Mode 1 wraps for the device certificate and requires its own private key to
                    // unwrap it back to the same key.
                    encryptedKey = this.GetEncryptSK(sessionKey, "");
                    WriteLogFile(StringTable.GetString(1024));
                    string decryptedKey = this.GetDecryptSK(encryptedKey);
                    if (decryptedKey != sessionKey)
                    {
                        WriteLogFile(StringTable.GetString(1066));
                        return StringTable.GetString(968);
                    }
                }
                else if (envelopeMode == 2)
                {
                    WriteLogFile(StringTable.GetString(1126));
                    // Mode 2 wraps twice: first for certFile, then wraps that result for the
                    // device; only the outer layer is checked, and the double-wrapped value is
                    // stored.
                    string firstKey = encryptedKey = this.GetEncryptSK(sessionKey, certFile);
                    encryptedKey = this.GetEncryptSK(encryptedKey, null);
                    string decryptedFirstKey = this.GetDecryptSK(encryptedKey);
                    if (decryptedFirstKey != firstKey)
                    {
                        WriteLogFile(StringTable.GetString(1066));
                        return StringTable.GetString(968);
                    }
                }
                if (string.IsNullOrEmpty(encryptedKey))
                {
                    WriteLogFile(StringTable.GetString(1424));
                    return StringTable.GetString(968);
                }
                string value = string.Format(StringTable.GetString(1592), new object[0]);
                WriteLogFile(value);
                value = string.Format(StringTable.GetString(1592), new object[0]);
                WriteLogFile(value);
                // An existing target is deleted first; if that fails (for example, the file is
                // locked) the method stops before opening any stream.
                if (System.IO.File.Exists(targetFile))
                {
                    WriteLogFile(StringTable.GetString(1620));
                    try
                    {
                        System.IO.File.Delete(targetFile);
                    }
                    catch (Exception exception)
                    {
                        WriteLogFile(StringTable.GetString(1646));
                        WriteLogFile(StringTable.GetString(1658) + exception.Message);
                        return StringTable.GetString(968);
                    }
                }
                string tempFile = targetFile + StringTable.GetString(1700);
                FileStream output = System.IO.File.Open(targetFile, FileMode.Create, FileAccess.Write);
                FileStream tempStream = System.IO.File.Open(tempFile, FileMode.Create, FileAccess.Write);
                WriteLogFile(StringTable.GetString(1712));
                AddEncLine(output, StringTable.GetString(1728));
                AddEncLine(output, StringTable.GetString(1812));
                AddEncField(output, StringTable.GetString(1944), headerField1);
                AddEncField(output, StringTable.GetString(1974), headerField2);
                WriteLogFile(StringTable.GetString(453688));
                value = this.ReadHardwareKey();
                if (value == "")
                {
                    WriteLogFile(StringTable.GetString(5716));
                    output.Close();
                    tempStream.Close();
                    return StringTable.GetString(968);
                }
                AddEncField(output, StringTable.GetString(453710), value);
                AddEncField(output, StringTable.GetString(2034), this.GetCertSN());
                value = string.Format(StringTable.GetString(2066), new object[0]);
                WriteLogFile(value);
                AddEncLine(output, StringTable.GetString(2120));
                IntPtr provider = IntPtr.Zero;
                WriteLogFile(StringTable.GetString(2150));
                // Tries up to five acquire calls, each only if the previous one failed, with the
                // flag sets and provider type from the base class; the first success leaves its
                // handle in provider.
                if (!HardwareFingerprintProvider.CryptAcquireContextW(ref provider, null, null, HardwareFingerprintProvider.PrimaryProviderType, 0))
                {
                    if (!HardwareFingerprintProvider.CryptAcquireContextW(ref provider, null, null, HardwareFingerprintProvider.PrimaryProviderType, HardwareFingerprintProvider.CryptFlags))
                    {
                        if (!HardwareFingerprintProvider.CryptAcquireContextW(ref provider, null, null, HardwareFingerprintProvider.PrimaryProviderType, HardwareFingerprintProvider.KeyLengthFlags))
                        {
                            if (!HardwareFingerprintProvider.CryptAcquireContextW(ref provider, null, null, HardwareFingerprintProvider.PrimaryProviderType, HardwareFingerprintProvider.wP8xIdaad))
                            {
                                HardwareFingerprintProvider.CryptAcquireContextW(ref provider, null, null, HardwareFingerprintProvider.EncryptionFlags, HardwareFingerprintProvider.wP8xIdaad);
                            }
                        }
                    }
                }
                // A zero handle after the chain means every attempt failed; both streams are
                // closed before returning 968.
                if (provider == IntPtr.Zero)
                {
                    output.Close();
                    tempStream.Close();
                    return StringTable.GetString(968);
                }
                WriteLogFile(StringTable.GetString(2174));
                IntPtr hash = IntPtr.Zero;
                IntPtr key = IntPtr.Zero;
                // The key is derived from a hash of the session key; the hash object is destroyed
                // right after derivation, since the derived key does not need it.
                HardwareFingerprintProvider.CryptCreateHash(provider, HardwareFingerprintProvider.HashAlgorithmId, 0, 0, ref hash);
                byte[] keyBytes = new byte[0x80];
                // Each character is cast to its low byte; a 40-character key fills bytes 0 to 39
                // and leaves 88 zero bytes that are still hashed, since the full 128-byte array is
                // passed.
                for (int j = 0; j < sessionKey.Length; j++)
                {
                    keyBytes[j] = (byte)sessionKey[j];
                }
                HardwareFingerprintProvider.CryptHashData(hash, keyBytes, (uint)keyBytes.Length, 0);
                HardwareFingerprintProvider.CryptDeriveKey(provider, HardwareFingerprintProvider.KeyAlgorithmId, hash, 0, ref key);
                HardwareFingerprintProvider.CryptDestroyHash(hash);
                // A failed derivation leaves key zero; the provider is released and streams
                // closed, but the target file already created stays on disk.
                if (key == IntPtr.Zero)
                {
                    HardwareFingerprintProvider.CryptReleaseContext(provider, 0);
                    output.Close();
                    tempStream.Close();
                    return StringTable.GetString(968);
                }
                // 777 bytes leaves nine bytes beyond the 768-byte read, room for CryptEncrypt to
                // add padding when it processes the final block in place.
                int bufferSize = 777;
                byte[] buffer = new byte[bufferSize];
                byte[] encoded = new byte[0x4b0];
                int count = 0;
                int total = 0;
                long fileLength = new FileInfo(dataFile).Length;
                FileStream input = System.IO.File.Open(dataFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    count = input.Read(buffer, 0, 0x300);
                    if (count == 0)
                    {
                        break;
                    }
                    total += count;
                    // Only the chunk that brings the total to the measured length is encrypted
                    // with final set to true, so padding is added exactly once, at the end.
                    if (total < fileLength) HardwareFingerprintProvider.CryptEncrypt(key, IntPtr.Zero, false, 0, buffer, ref count, bufferSize); else HardwareFingerprintProvider.CryptEncrypt(key, IntPtr.Zero, true, 0, buffer, ref count, bufferSize);
                    // The encrypted bytes, possibly longer than count before encryption, are
                    // Base64-encoded; 777 bytes encode to 1036 characters, within the 1200-byte
                    // buffer.
                    count = ComFunction.Base64Enc(buffer, encoded, count);
                    output.Write(encoded, 0, count);
                    tempStream.Write(encoded, 0, count);
                }
                while (total < fileLength);
                input.Close();
                tempStream.Close();
                // Key and provider are released once the body is written; later steps use only
                // library calls and managed code.
                if (key != IntPtr.Zero) HardwareFingerprintProvider.CryptDestroyKey(key);
                if (provider != IntPtr.Zero) HardwareFingerprintProvider.CryptReleaseContext(provider, 0);
                AddEncLine(output, StringTable.GetString(2278));
                value = string.Format(StringTable.GetString(2358), new object[0]);
                WriteLogFile(value);
                string signature = SignFile(dataFile, signType);
                AddEncField(output, StringTable.GetString(2496), signature);
                // Adds a signature hash field that the unencrypted path does not write.
                AddEncField(output, StringTable.GetString(2538), ComFunction.HashString(signature));
                string certContent = ComFunction.GetCertContent(certFile);
                AddEncField(output, StringTable.GetString(2590), certContent);
                string encryptCert = this.GetCertEncrypt();
                AddEncField(output, StringTable.GetString(2632), encryptCert);
                string signCert = this.GetCertConext();
                AddEncField(output, StringTable.GetString(2674), signCert);
                AddEncField(output, StringTable.GetString(2702), encryptedKey);
                // The wrapped key and its hash are stored so DecryptFile and any reader can
                // recover the session key.
                AddEncField(output, StringTable.GetString(2736), ComFunction.HashString(encryptedKey));
                AddEncField(output, StringTable.GetString(2780), ownerField1);
                AddEncField(output, StringTable.GetString(2804), ownerField2);
                string unitName = this.GetCertUnitName();
                AddEncField(output, StringTable.GetString(2832), unitName);
                string timestamp = DateTime.Now.ToString(StringTable.GetString(2852));
                AddEncField(output, StringTable.GetString(2894), timestamp);
                // As in WriteSignedCertificate, the machine-key hash covers the timestamp followed
                // by the key.
                value = this.GetCurrentMachineKey();
                AddEncField(output, StringTable.GetString(2918), this.GetCurrentMachineKey());
                value = timestamp + value;
                value = ComFunction.HashString(value);
                AddEncField(output, StringTable.GetString(2942), value);
                AddEncField(output, StringTable.GetString(2974), verifyField);
                value = timestamp + verifyField;
                value = ComFunction.HashString(value);
                AddEncField(output, StringTable.GetString(2992), value);
                // The body hash is taken from the side file, which holds the encrypted Base64
                // text, not the plain data.
                string fileHash = this.HashFile(tempFile);
                System.IO.File.Delete(tempFile);
                AddEncField(output, StringTable.GetString(3096), fileHash);
                AddEncField(output, StringTable.GetString(3110), StringTable.GetString(3130));
                string[] parts = new string[] { fileHash, StringTable.GetString(3138), signature, StringTable.GetString(3138), ownerField1, StringTable.GetString(3138), ownerField2, StringTable.GetString(3138), unitName, StringTable.GetString(3144) };
                string text = string.Concat(parts);
                string encrypted = this.EncryptStr(StringTable.GetString(3178), text);
                AddEncField(output, StringTable.GetString(3210), encrypted);
                AddEncField(output, StringTable.GetString(3228), extraField1);
                AddEncField(output, StringTable.GetString(3248), extraField2);
                value = timestamp + extraField1 + extraField2;
                value = ComFunction.HashString(value);
                AddEncField(output, StringTable.GetString(3274), value);
                AddEncLine(output, StringTable.GetString(3308));
                output.Flush();
                output.Close();
                WriteLogFile(StringTable.GetString(3330));
                value = string.Format(StringTable.GetString(3410), new object[0]);
                WriteLogFile(value);
                try
                {
                    // These checks run after the output file is written and closed, so a failure
                    // here returns 968 and leaves the file in place.
                    string savedCertFile = Application.StartupPath + StringTable.GetString(842);
                    WriteLogFile(StringTable.GetString(3440) + savedCertFile);
                    if (System.IO.File.Exists(savedCertFile))
                    {
                        WriteLogFile(StringTable.GetString(3454));
                        string savedCert = System.IO.File.ReadAllText(savedCertFile);
                        // When the saved certificate file exists, its whole text must equal the
                        // encryption certificate read from the device; a missing file is only
                        // logged.
                        if (encryptCert != savedCert)
                        {
                            WriteLogFile(StringTable.GetString(3480));
                            return StringTable.GetString(968);
                        }
                    }
                    else
                    {
                        WriteLogFile(StringTable.GetString(3592));
                    }
                }
                catch (Exception exception)
                {
                    WriteLogFile(StringTable.GetString(3620));
                    WriteLogFile(StringTable.GetString(3630) + exception.Message);
                    return StringTable.GetString(968);
                }
                WriteLogFile(StringTable.GetString(3704));
                string signCertText = signCert;
                string encryptCertText = encryptCert;
                string signSubject = "";
                string encryptSubject = "";
                try
                {
                    WriteLogFile(StringTable.GetString(3760) + signCertText);
                    // Both certificate texts are turned into bytes with the system default code
                    // page and parsed by X509Certificate2; a parse failure and a subject mismatch
                    // both return 968.
                    byte[] signCertBytes = Encoding.Default.GetBytes(signCertText);
                    X509Certificate2 signCertificate = new X509Certificate2(signCertBytes);
                    signSubject = signCertificate.Subject;
                    byte[] encryptCertBytes = Encoding.Default.GetBytes(encryptCertText);
                    X509Certificate2 encryptCertificate = new X509Certificate2(encryptCertBytes);
                    encryptSubject = encryptCertificate.Subject;
                    // Requires the signing and encryption certificates to name the same subject,
                    // compared as exact strings.
                    if (signSubject != encryptSubject)
                    {
                        WriteLogFile(StringTable.GetString(3800));
                        return StringTable.GetString(968);
                    }
                }
                catch (Exception)
                {
                    WriteLogFile(StringTable.GetString(3878));
                    return StringTable.GetString(968);
                }
                WriteLogFile(StringTable.GetString(4036));
                // The new file is decrypted with the same session key into a side file, and the
                // signature is checked against the decrypted data with the signing certificate.
                string decryptedFile = targetFile + StringTable.GetString(4056);
                if (this.DecryptFile(targetFile, decryptedFile, sessionKey, null))
                {
                    WriteLogFile(StringTable.GetString(4068));
                    string verifyResult = FileVerify(decryptedFile, signCert, signature, signType, null, 0, 1);
                    // Only table entry 4098 from FileVerify counts as success; the side file is
                    // deleted on every path that reaches it.
                    if (verifyResult == StringTable.GetString(4098))
                    {
                        System.IO.File.Delete(decryptedFile);
                        value = string.Format(StringTable.GetString(4116), new object[0]);
                        WriteLogFile(value);
                        return StringTable.GetString(4098);
                    }
                }
                // Reached when decryption fails or verification does not return 4098; the side
                // file is removed and the method falls through to return 968.
                System.IO.File.Delete(decryptedFile);
                WriteLogFile(StringTable.GetString(1658));
            }
            catch (Exception exception)
            {
                // Any unexpected exception is logged with its stack trace and mapped to table
                // entry 968; open streams are not closed on this path.
                WriteLogFile(StringTable.GetString(4146) + exception.StackTrace + exception.ToString());
            }
            return StringTable.GetString(968);
        }
        /// <summary>
        /// 获取登录设备容器SN+sUKMacId
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadHardwareKey()
        {
            // Builds the device identity written into both output files; an empty result makes
            // those writers fail before writing the body.
            WriteLogFile(StringTable.GetString(453738));
            string result = "";
            object signCert = this.caObject.GetType().InvokeMember(StringTable.GetString(384080), BindingFlags.InvokeMethod, null, this.caObject, new object[] { StringTable.GetString(384112), 7 });
            object extensionValue = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(453398), 0 });
            // Classifies the signing certificate the same way CertInit does, but without checking
            // the library's last error between calls.
            object issuerKind = this.caObject.GetType().InvokeMember(StringTable.GetString(384560), BindingFlags.InvokeMethod, null, this.caObject, new object[] { extensionValue });
            if (issuerKind.ToString().Equals(StringTable.GetString(453420)))
            {
                // First kind: two extensions are concatenated in a fixed order; a null result from
                // either throws on ToString.
                object firstPart = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(398308), 0 });
                object secondPart = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(398338), 0 });
                result = firstPart.ToString() + secondPart.ToString();
            }
            if (issuerKind.ToString().Equals(StringTable.GetString(453540)))
            {
                // Second kind: the serial number is read first so it can serve as the fallback.
                object serialNumber = this.caObject.GetType().InvokeMember(StringTable.GetString(384148), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 3 });
                object deviceId = this.caObject.GetType().InvokeMember(StringTable.GetString(384198), BindingFlags.InvokeMethod, null, this.caObject, new object[] { signCert, 2, StringTable.GetString(453782), 0 });
                if ((deviceId != null) && (deviceId.ToString() != ""))
                {
                    string deviceText = deviceId.ToString();
                    // Drops the first two characters, so "ABCDEF" becomes "CDEF" and a
                    // two-character value becomes empty; a one-character value throws
                    // ArgumentOutOfRangeException.
                    result = deviceText.Substring(2, deviceText.Length - 2);
                }
                else
                {
                    result = serialNumber.ToString();
                }
            }
            // Certificates of any other kind return "", which both file writers treat as failure.
            return result;
        }
        /// <summary>
        /// Returns a new empty builder on every call; nothing is appended.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            return builder;
        }
        /// <summary>
        /// 获取服务器端的证书
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetServerCer()
        {
            // No server certificate is provided here; callers always get an empty string.
            return "";
        }
        /// <summary>
        /// 在服务器端验签(原文)
        /// </summary>
        /// <param name="originalData"></param>
        /// <param name="signedData"></param>
        /// <param name="certContent"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer2(string originalData, string signedData, string certContent)
        {
            // Does no verification; every call returns an empty string whatever the inputs.
            return "";
        }
        /// <summary>
        /// 在服务器端进行签名(原文)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignDataOnServer(string data, short signType)
        {
            // No server-side signing is done here; the data and signType are ignored and "" is
            // returned.
            return "";
        }
        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetRandomData(int length)
        {
            // Ignores length and always returns an empty string, so callers needing random data
            // must not rely on this provider.
            return "";
        }
    }
}
