/*
 * Signs, verifies, seals and opens data through NetONEX certificate objects, and builds
 * client-side markup text for a page. Two certificates are kept: m_Cert, loaded with key-usage
 * filter 32 for signing, and m_CertSM4, loaded with filter 16 for sealing and opening envelopes.
 * CertInit loads whichever is still null, but SignData, GetDecryptSK and the local branch of
 * GetEncryptSK reload their certificate on every call. CAInit must run before any PIN request,
 * because RequestUserPin calls methods by reflection on the COM object that CAInit creates. The
 * accessors read m_Cert directly, so they need CertInit or SignData to have run first.
 */
using System;
using System.Text;
using NetONEX;
using System.Windows.Forms;
using System.Diagnostics;

using System.Web;
using System.IO;

namespace SignatureService
{
    partial class CertificateSigner : CertificateSigning.CertificateProvider
    {
        /// <summary>
        /// Set once in the constructor to two resource strings. GetProgID hands out this same
        /// array, so a caller that changes it changes what later callers see.
        /// </summary>
        private string[] ProgID;
        //ONEX COM接口,签名验证+加密，解密使用
        private CertificateX m_Cert; //用于签名验证
        /// <summary>
        /// Besides the loaders, GetEncryptSK's certificate-matching branch and every GetDecryptSK
        /// call replace this field.
        /// </summary>
        private CertificateX m_CertSM4; //用于加密解密
        //c# COM 转换实例,用于数据编码转换
        private Base64XClass base64x; //COM对象
        //COM对象的转换对象(Activator.CreateInstance 创建的对象)
        private object WebClientNET;

        /// <summary>
        /// Holds the most recent PIN from RequestUserPin. SignData and GetDecryptSK copy it into
        /// the certificate's UserPIN before the private-key operation.
        /// </summary>
        private string ssUserPassword;
        public delegate void LogHandler(LogLevel loglevel, string info);
        /// <summary>
        /// Raised only through OnLog, which in this class is called only from DataVerifyOnServer's
        /// catch block.
        /// </summary>
        public event LogHandler Log;

        #region 密码输入
        /// <summary>
        /// Calls two parameterless methods on WebClientNET by late binding, with their names taken
        /// from resources. The first result is a candidate PIN and the second is a mode flag. A
        /// null result from either call makes ToString throw, and the exception reaches the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string RequestUserPin()
        {
            //控件密码输入设计需要调用DLL提供的接口
            ssUserPassword = this.WebClientNET.GetType().InvokeMember(ResourceStrings.StringTable.GetString(65234), System.Reflection.BindingFlags.InvokeMethod, null, this.WebClientNET, new object[0]).ToString();
            //是否需要输入
            string isnueedpwd = this.WebClientNET.GetType().InvokeMember(ResourceStrings.StringTable.GetString(65262), System.Reflection.BindingFlags.InvokeMethod, null, this.WebClientNET, new object[0]).ToString();
            // Both tests must hold. If the flag matches but the returned PIN differs from the
            // second value, control falls to the final else and the COM-supplied PIN is used.
            if (isnueedpwd == ResourceStrings.StringTable.GetString(65294) && ssUserPassword == ResourceStrings.StringTable.GetString(0xff6a))
            {
                NorvoBex.frmPassWord fm = new NorvoBex.frmPassWord();
                // ShowDialog blocks until the form closes. passText is then read whichever way the
                // form was closed.
                fm.ShowDialog();
                ssUserPassword = fm.passText;
                return ssUserPassword;
            }
            else if (isnueedpwd == ResourceStrings.StringTable.GetString(65302)) //禁止输入
            {
                // After the message the caller gets an empty PIN, and SignData and GetDecryptSK
                // still pass it to the certificate.
                MessageBox.Show(ResourceStrings.StringTable.GetString(65310));
                return "";
            }
            else //无需输入
            {
                // The COM value was already stored in ssUserPassword at the first call, so the
                // field and the return value agree.
                return ssUserPassword;
            }
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return ProgID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnLog(LogLevel d, string e)
        {
            // With no subscribers the message is dropped and nothing is thrown.
            if (this.Log != null) this.Log(d, e);
        }

        #region 获取证书
        /// <summary>
        /// 获取签名证书
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadSignCertificate2()
        {
            //获取用于签名验证的证书,签名，关键用途扩展项：数字签名,过滤条件
            CertificateCollectionXClass certc = new CertificateCollectionXClass();
            // Filter value 32 picks the signing certificate. The encryption loaders use 16 with
            // the same interface and issuer settings.
            certc.CF_KeyUsage = 32;
            certc.CryptoInterface = 3;
            // The same issuer filter is used by every certificate lookup in this class.
            certc.CF_Issuer_Contains = ResourceStrings.StringTable.GetString(65354);
            int result = certc.Load();
            // Only a Load result of exactly 1 takes GetAt(0) without prompting. Any other value,
            // including 0, opens the selection dialog.
            if (result == 1)
            {
                m_Cert = certc.GetAt(0);
            }
            else
            {
                // If the dialog yields null, setting Quiet throws a NullReferenceException.
                // CertInit turns that into 0 and SignData turns it into an empty string. Quiet is
                // set only on a certificate picked in the dialog.
                m_Cert = certc.SelectCertificateDialog();
                ((NetONEX.ICertificateX)m_Cert).Quiet = 1;
            }
        }
        /// <summary>
        /// 获取加密证书
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadEncryptCertificate2()
        {
            //过滤条件,密钥加密，关键用途扩展项：密钥加密
            CertificateCollectionXClass certc = new CertificateCollectionXClass();
            // Same procedure as LoadSignCertificate2, with filter 16, and the result is stored in
            // m_CertSM4.
            certc.CF_KeyUsage = 16;
            certc.CryptoInterface = 3;
            certc.CF_Issuer_Contains = ResourceStrings.StringTable.GetString(65354);
            int result = certc.Load();
            if (result == 1)
            {
                m_CertSM4 = certc.GetAt(0);
            }
            else
            {
                // A null result here throws on the Quiet assignment, as in the signing loader.
                // GetEncryptSK and GetDecryptSK repeat this lookup inline and check for null
                // first.
                m_CertSM4 = certc.SelectCertificateDialog();
                ((NetONEX.ICertificateX)m_CertSM4).Quiet = 1;
            }
        }
        #endregion
        /// <summary>
        /// iCAType is ignored. Returns 1 once the COM object exists, and 0 if the resource GUID is
        /// malformed or the class cannot be instantiated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int iCAType)
        {
            try
            {
                Type s_type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(65362)));
                this.WebClientNET = Activator.CreateInstance(s_type);
                return 1;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// WebClientNET and ssUserPassword survive a close. A later CertInit sees the null
        /// certificates and loads them again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            //ONEX COM接口,签名验证+加密，解密使用
            this.m_Cert = null;
            this.m_CertSM4 = null;
            this.base64x = null;
        }

        /// <summary>
        /// All three parameters are ignored. The loaders run in order, so if the signing load
        /// throws, the encryption certificate is not attempted and the result is 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int iCAType, string sCertSN, string sCertDN)
        {
            try
            {
                if (this.m_Cert == null)
                {
                    LoadSignCertificate2();
                }
                if (this.m_CertSM4 == null)
                {
                    LoadEncryptCertificate2();
                }

                return 1; //true
            }
            catch (Exception e)
            {
                return 0; //false
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // No null check here. Calling this before any certificate load throws a
            // NullReferenceException, and the same holds for the other plain accessors.
            return ((NetONEX.ICertificateX)m_Cert).SerialNumber;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Finds the first occurrence of one resource marker in the subject and cuts from
                // there. Example: a marker at index 10 and an end marker at offset 15 of that
                // slice give the 13 characters at subject indexes 12 to 24.
                Int32 dexh = ((NetONEX.ICertificateX)m_Cert).Subject.IndexOf(ResourceStrings.StringTable.GetString(110002));
                string dntwo = ((NetONEX.ICertificateX)m_Cert).Subject.Substring(dexh);
                Int32 dexhe = dntwo.IndexOf(ResourceStrings.StringTable.GetString(48272));
                // The first two characters of the slice are skipped. A missing start marker (-1),
                // a missing end marker, or an end marker at offset 0 or 1 all make Substring
                // throw, which returns an empty string.
                string endstr = dntwo.Substring(2, dexhe - 2);
                return endstr;
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // Returns the expiry string exactly as the COM object formats it.
            return ((NetONEX.ICertificateX)m_Cert).NotAfterSystemTime;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string sAppendFormat)
        {
            // sAppendFormat is unused, and the value returned is the signing certificate's Issuer
            // field.
            return ((NetONEX.ICertificateX)m_Cert).Issuer;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Returns the Content property of the signing certificate only. The encryption
            // certificate's content comes from GetCertEncrypt.
            return ((NetONEX.ICertificateX)m_Cert).Content;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string sData, short sa)
        {
            try
            {
                // Reloading on every call may show the selection dialog each time. It also
                // replaces m_Cert, so the later accessors describe the certificate that made this
                // signature.
                LoadSignCertificate2(); //初始化加载证书
                this.ssUserPassword = RequestUserPin();
                ((NetONEX.ICertificateX)m_Cert).UserPIN = this.ssUserPassword;

                // sa is not used. Any failure in loading, the PIN prompt or signing becomes an
                // empty string.
                return ((NetONEX.ICertificateX)m_Cert).PKCS1String(sData).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Only Cit, Cert and SignData take part. iLen, sInData, SignAlg and CertType do not affect
        /// the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string Cit, string Cert, string SignData, short iLen, string sInData, short SignAlg, short CertType)
        {
            try
            {
                //传入证书是编码后的
                CertificateCollectionXClass cert = new CertificateCollectionXClass();
                // Cert must be a Base64 certificate. The verifying certificate is built from it
                // and not from m_Cert, so verification does not need CertInit.
                CertificateX verifyCert = cert.CreateCertificateBase64(Cert);
                this.base64x = new Base64XClass();
                // The plain text is Base64-encoded before PKCS1Verify, so the signer must have
                // signed the same text as SignData does.
                int ret = ((NetONEX.ICertificateX)verifyCert).PKCS1Verify(SignData, this.base64x.EncodeString(Cit));
                //验证失败
                if (ret == 0)
                {
                    // A zero result and any exception both return the same resource string at
                    // 4098. Any nonzero result returns 968.
                    return ResourceStrings.StringTable.GetString(4098);
                }
                else
                {
                    return ResourceStrings.StringTable.GetString(968);
                }
            }
            catch
            {
                return ResourceStrings.StringTable.GetString(4098);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sInData, string Cert, string SignData)
        {
            try
            {
                // sInData is passed as the signed content as well as the unused input argument,
                // and the numeric arguments are zero.
                return DataVerify(sInData, Cert, SignData, 0, sInData, 0, 0);
            }
            catch (Exception ex)
            {
                OnLog(LogLevel.Error, ResourceStrings.StringTable.GetString(65438) + ex.ToString() + ResourceStrings.StringTable.GetString(65480) + ex.StackTrace);
                return ResourceStrings.StringTable.GetString(4098);
            }

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            // Needs m_CertSM4, which is filled by CertInit, LoadEncryptCertificate2, GetDecryptSK
            // or the matching branch of GetEncryptSK.
            return ((NetONEX.ICertificateX)m_CertSM4).Content;
        }
        /// <summary>
        /// No exception handling here, so failures in reading the file, parsing the certificate or
        /// sealing reach the caller. No PIN is requested, because sealing is done to a recipient
        /// certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sData, string sPublicKey)
        {
            string keyConsSeal = "";//端数字信封保护后的数据
            //该文件存在,则不用弹出匹配框
            if (File.Exists(sPublicKey))
            {
                WriteLogFile(ResourceStrings.StringTable.GetString(65502));
                // Four resource fragments are removed from the file text. Whatever remains must be
                // a Base64 certificate body that CreateCertificateBase64 can accept.
                string CertData = System.IO.File.ReadAllText(sPublicKey).Replace(ResourceStrings.StringTable.GetString(7414), "").Replace(ResourceStrings.StringTable.GetString(7472), "");
                CertData = CertData.Replace(ResourceStrings.StringTable.GetString(10504), "");
                CertData = CertData.Replace(ResourceStrings.StringTable.GetString(10510), "");
                this.base64x = new Base64XClass();
                CertificateCollectionXClass C_Enc = new CertificateCollectionXClass();
                CertificateX recipientCert = C_Enc.CreateCertificateBase64(CertData);
                // sData is Base64-encoded before sealing. GetDecryptSK reverses this with
                // DecodeString after EnvOpen.
                keyConsSeal = ((NetONEX.ICertificateX)recipientCert).EnvSeal(this.base64x.EncodeString(sData));
            }
            else
            { //匹配证书
                WriteLogFile(ResourceStrings.StringTable.GetString(65534));
                CertificateCollectionXClass certc = new CertificateCollectionXClass();
                this.base64x = new Base64XClass();
                certc.CF_KeyUsage = 16;
                certc.CryptoInterface = 3;
                certc.CF_Issuer_Contains = ResourceStrings.StringTable.GetString(65354);
                int result = certc.Load();
                if (result == 1)
                {
                    m_CertSM4 = certc.GetAt(0);
                }
                else
                {
                    m_CertSM4 = certc.SelectCertificateDialog();
                    // Unlike the loader methods, a null choice returns an empty string before
                    // Quiet is touched.
                    if (m_CertSM4 == null) return "";
                    ((NetONEX.ICertificateX)m_CertSM4).Quiet = 1;
                }
                keyConsSeal = ((NetONEX.ICertificateX)m_CertSM4).EnvSeal(this.base64x.EncodeString(sData));
            }
            // Returns an empty string only when the dialog yields null. Otherwise it returns the
            // EnvSeal result from either branch.
            return keyConsSeal;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sKey)
        {
            // Repeats the encryption lookup on every call, replacing m_CertSM4, so a selection
            // dialog may appear on each call.
            CertificateCollectionXClass certc = new CertificateCollectionXClass();
            this.base64x = new Base64XClass();
            certc.CF_KeyUsage = 16;
            certc.CryptoInterface = 3;
            certc.CF_Issuer_Contains = ResourceStrings.StringTable.GetString(65354);
            int result = certc.Load();
            if (result == 1)
            {
                m_CertSM4 = certc.GetAt(0);
            }
            else
            {
                m_CertSM4 = certc.SelectCertificateDialog();
                if (m_CertSM4 == null) return "";
                ((NetONEX.ICertificateX)m_CertSM4).Quiet = 1;
            }

            // The PIN must be set before EnvOpen, because opening uses the private key. An empty
            // PIN from the disabled-input branch is still passed on.
            this.ssUserPassword = RequestUserPin();
            ((NetONEX.ICertificateX)m_CertSM4).UserPIN = this.ssUserPassword;
            string strO = ((NetONEX.ICertificateX)m_CertSM4).EnvOpen(sKey);
            // Undoes the EncodeString applied in GetEncryptSK, so the caller gets back the
            // original sData text. Exceptions from EnvOpen or decoding are not caught here.
            return this.base64x.DecodeString(strO);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // ptah joins the application path, a resource fragment, the current millisecond (0 to
            // 999) and another fragment, so its value changes between calls.
            StringBuilder sb = new StringBuilder();

            //ApplicationPath
            string ptah = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.GetString(65566) + DateTime.Now.Millisecond + ResourceStrings.StringTable.GetString(65606);
            // Both branches share several resource lines. The custom layout inserts ptah once, in
            // its last line, while the other branch inserts it in four separate lines.
            if (UseCustomLayOut)
            {
                sb.AppendLine(ResourceStrings.StringTable.GetString(86256));
                sb.AppendLine(ResourceStrings.StringTable.GetString(50006));
                sb.AppendLine(ResourceStrings.StringTable.GetString(86486));
                sb.AppendLine(ResourceStrings.StringTable.GetString(87228));
                sb.AppendLine(ResourceStrings.StringTable.GetString(51286));
                sb.AppendLine(ResourceStrings.StringTable.GetString(51706));
                sb.AppendLine(ResourceStrings.StringTable.GetString(51922));
                sb.AppendLine(ResourceStrings.StringTable.GetString(110010));
                sb.AppendLine(ResourceStrings.StringTable.GetString(53064));
                sb.AppendLine(ResourceStrings.StringTable.GetString(53306));
                sb.AppendLine(ResourceStrings.StringTable.GetString(67926));
                sb.AppendLine(ResourceStrings.StringTable.GetString(68232));
                sb.AppendLine(ResourceStrings.StringTable.GetString(68556));
                sb.AppendLine(ResourceStrings.StringTable.GetString(54978));
                sb.AppendLine(ResourceStrings.StringTable.GetString(68888));
                sb.AppendLine(ResourceStrings.StringTable.GetString(55532));
                sb.AppendLine(ResourceStrings.StringTable.GetString(70626));
                sb.AppendLine(ResourceStrings.StringTable.GetString(56424));
                sb.AppendLine(ResourceStrings.StringTable.GetString(57040));
                sb.AppendLine(ResourceStrings.StringTable.GetString(110640));
                sb.AppendLine(ResourceStrings.StringTable.GetString(74482));
                sb.AppendLine(ResourceStrings.StringTable.GetString(74612));
                sb.AppendLine(ResourceStrings.StringTable.GetString(75298) + ptah + ResourceStrings.StringTable.GetString(75728));
            }
            else
            {
                sb.AppendLine(ResourceStrings.StringTable.GetString(86256));
                sb.AppendLine(ResourceStrings.StringTable.GetString(50006));
                sb.AppendLine(ResourceStrings.StringTable.GetString(91696));
                sb.AppendLine(ResourceStrings.StringTable.GetString(87228));
                sb.AppendLine(ResourceStrings.StringTable.GetString(51286));
                sb.AppendLine(ResourceStrings.StringTable.GetString(76170));
                sb.AppendLine(ResourceStrings.StringTable.GetString(76458));
                sb.AppendLine(ResourceStrings.StringTable.GetString(112550));
                sb.AppendLine(ResourceStrings.StringTable.GetString(92440));
                sb.AppendLine(ResourceStrings.StringTable.GetString(92774));
                sb.AppendLine(ResourceStrings.StringTable.GetString(77752));
                sb.AppendLine(ResourceStrings.StringTable.GetString(78150));
                sb.AppendLine(ResourceStrings.StringTable.GetString(78554));
                sb.AppendLine(ResourceStrings.StringTable.GetString(64240));
                sb.AppendLine(ResourceStrings.StringTable.GetString(79320) + ptah + ResourceStrings.StringTable.GetString(79580));
                sb.AppendLine(ResourceStrings.StringTable.GetString(55532));
                sb.AppendLine(ResourceStrings.StringTable.GetString(80790) + ptah + ResourceStrings.StringTable.GetString(80986));
                sb.AppendLine(ResourceStrings.StringTable.GetString(56424));
                sb.AppendLine(ResourceStrings.StringTable.GetString(57040));
                sb.AppendLine(ResourceStrings.StringTable.GetString(82218) + ptah + ResourceStrings.StringTable.GetString(113232));
                sb.AppendLine(ResourceStrings.StringTable.GetString(74482));
                sb.AppendLine(ResourceStrings.StringTable.GetString(84128));
                sb.AppendLine(ResourceStrings.StringTable.GetString(84756) + ptah + ResourceStrings.StringTable.GetString(85184));
            }
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Returns the same three resource lines every time.
            StringBuilder sb = new StringBuilder();

            //控件类库GUID
            sb.AppendLine(ResourceStrings.StringTable.GetString(65022));
            sb.AppendLine(ResourceStrings.StringTable.GetString(85832));
            sb.AppendLine(ResourceStrings.StringTable.GetString(86038));
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Always an empty string.
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns one fixed resource string.
            return ResourceStrings.StringTable.GetString(21958);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetServerCer()
        {
            // GetServerCer, DataVerifyOnServer2, SignDataOnServer and GetRandomData all return an
            // empty string whatever their arguments.
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer2(string sInData, string Cert, string SignData)
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignDataOnServer(string sInData, short SignAlg)
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetRandomData(int rsize)
        {
            // rsize is ignored, and the result is empty for any size, including zero or a negative
            // value.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateSigner()
        {
            // Only ProgID is filled here. No COM object or certificate is created, so CAInit and
            // CertInit must follow before signing or reading certificate details.
            ProgID = new string[] { ResourceStrings.StringTable.GetString(0x262c0), ResourceStrings.StringTable.GetString(0x160dc) };
            this.m_Cert = null;
            this.m_CertSM4 = null;
            this.base64x = null;
            this.WebClientNET = null;
            // Starts with an empty PIN, which the first RequestUserPin call replaces.
            this.ssUserPassword = "";//设置默认数据
        }
    }
}
