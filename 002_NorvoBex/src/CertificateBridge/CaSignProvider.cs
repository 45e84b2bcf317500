/*
 * Wraps the NetONEX certificate component as a provider for signing, signature checks and
 * session-key envelopes, and also supplies client script text kept in the resource string table.
 * CertInit fills the signing and encryption certificate fields by loading a filtered certificate
 * collection, taking the single match or letting the user pick one. The getters then read
 * properties of those fields and return an empty string when a field is null or a read throws.
 * SignData and the local branch of GetEncryptSK share one cached PIN, asked for once through a
 * password dialog and kept until a SignData failure clears it. CAClose drops the certificates but
 * keeps that PIN.
 */
namespace CertificateBridge
{
    using NorvoBex;
    using NetONEX;
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;

    /// <summary>
    /// The getters read certificate fields that only CertInit, SignData, GetEncryptSK or
    /// GetDecryptSK assign, so calling a getter before any of those yields an empty string rather
    /// than an exception.
    /// </summary>
    internal class CaSignProvider : MachineIdentity.HardwareFingerprintProvider
    {
        /// <summary>
        /// Set to two empty strings by the constructor and handed out by reference from GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Filled by LoadSignCertificate; null until then and again after CAClose.
        /// </summary>
        private CertificateX signCertificate;
        /// <summary>
        /// Filled by LoadEncryptCertificate or by the key-envelope methods, which reload it on
        /// every call.
        /// </summary>
        private CertificateX encryptCertificate;
        /// <summary>
        /// Several methods replace this with a fresh encoder before use, so no state carries over
        /// between calls.
        /// </summary>
        private Base64XClass base64;
        /// <summary>
        /// An empty string means no PIN is cached; SignData and GetEncryptSK prompt only in that
        /// case and then reuse the stored value.
        /// </summary>
        private string userPin;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls see.
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSignCertificate()
        {
            // Filters the collection with key-usage value 0x20; LoadEncryptCertificate uses 0x10
            // with the same interface setting.
            CertificateCollectionXClass clazz = new CertificateCollectionXClass {
                CF_KeyUsage = 0x20,
                CryptoInterface = 3
            };
            int num = clazz.Load();
            // Exactly one match is taken without asking. Zero or several matches fall through to
            // the picker dialog.
            if (num == 1)
            {
                this.signCertificate = clazz.GetAt(0);
            }
            else
            {
                this.signCertificate = clazz.SelectCertificateDialog();
                // Quiet is set only on a certificate chosen in the dialog, not on an automatically
                // taken single match.
                this.signCertificate.Quiet = 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadEncryptCertificate()
        {
            // Same selection rule as LoadSignCertificate, with the 0x10 key-usage filter.
            CertificateCollectionXClass clazz = new CertificateCollectionXClass {
                CF_KeyUsage = 0x10,
                CryptoInterface = 3
            };
            int num = clazz.Load();
            if (num == 1)
            {
                this.encryptCertificate = clazz.GetAt(0);
            }
            else
            {
                this.encryptCertificate = clazz.SelectCertificateDialog();
                this.encryptCertificate.Quiet = 1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int siteNo)
        {
            try
            {
                // Needs no setup here; the certificates are loaded later by CertInit.
                return 1;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // The PIN is left untouched, so a PIN cached before close is reused after the next
            // CertInit.
            this.signCertificate = null;
            this.encryptCertificate = null;
            this.base64 = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int siteNo, string providerName, string keyContainerName)
        {
            try
            {
                // Signing is loaded first; if it throws, the encryption certificate is not loaded
                // and the catch returns 0. Both loads may show a picker, so a user can see up to
                // two dialogs.
                this.LoadSignCertificate();
                this.LoadEncryptCertificate();
                return 1;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // A null certificate throws here and the catch turns that into an empty string,
                // the shared result of all the getters for "not loaded".
                return this.signCertificate.SerialNumber;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                int num;
                string str = this.signCertificate.Subject;
                // Two layouts of the subject string are handled. If the first marker is present,
                // the unit name is the third '@'-separated field after the second marker;
                // otherwise it is the text after that marker's first three characters.
                if (str.Contains(ResourceStrings.StringTable.GetString(48236)))
                {
                    num = this.signCertificate.Subject.IndexOf(ResourceStrings.StringTable.GetString(48262));
                    str = this.signCertificate.Subject.Substring(num);
                    string[] strArray = str.Split(new char[] { '@' });
                    // Fewer than three '@'-separated parts raise an index exception, which the
                    // catch returns as an empty string.
                    str = strArray[2];
                }
                else
                {
                    // If the marker is absent, IndexOf gives -1, Substring(-1) throws, and the
                    // method returns an empty string.
                    num = this.signCertificate.Subject.IndexOf(ResourceStrings.StringTable.GetString(48262));
                    str = this.signCertificate.Subject.Substring(num);
                    if (str.Contains(ResourceStrings.StringTable.GetString(48272)))
                    {
                        int num2 = str.IndexOf(ResourceStrings.StringTable.GetString(48272));
                        // Keeps characters from index 3 up to the end marker; e.g. a 12-character
                        // tail with the end marker at index 9 yields the 6 characters at indices 3
                        // through 8.
                        str = str.Substring(3, num2 - 3);
                    }
                    else
                    {
                        // With no end marker, everything after the first three characters is kept;
                        // a tail shorter than three characters throws and returns an empty string.
                        str = str.Substring(3, str.Length - 3);
                    }
                }
                return str;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return this.signCertificate.NotAfterSystemTime;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string isuname)
        {
            try
            {
                // Returns the issuer of the signing certificate regardless of the argument passed.
                return this.signCertificate.Issuer;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return this.signCertificate.Content;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string txt, short verifyType)
        {
            try
            {
                // Reloads the certificate on each call, so when several certificates match, the
                // picker appears for every signature.
                this.LoadSignCertificate();
                if (this.userPin == "")
                {
                    frmPassWord word = new frmPassWord();
                    word.ShowDialog();
                    this.userPin = word.passText;
                }
                // The cached PIN is applied to whatever certificate was just loaded.
                this.signCertificate.UserPIN = this.userPin;
                return this.signCertificate.PKCS1String(txt).ToString();
            }
            catch (Exception)
            {
                // Clearing the PIN on any failure makes the next call prompt again instead of
                // reusing a value that just failed.
                this.userPin = "";
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string txt, string cert, string signData, short signType, string certSN, short verifyCert, short level)
        {
            try
            {
                // The collection serves only to build a certificate from the caller's base64 text;
                // the loaded key store is not touched.
                CertificateCollectionXClass clazz = new CertificateCollectionXClass();
                CertificateX verifyCertificate = clazz.CreateCertificateBase64(cert);
                this.base64 = new Base64XClass();
                // The plain text is base64-encoded before the check. A nonzero PKCS1Verify result
                // returns string 968; zero returns string 4098, the same string the catch returns,
                // so a malformed certificate reads as a failed check.
                return (!(verifyCertificate.PKCS1Verify(signData, this.base64.EncodeString(txt)) != 0) ? ResourceStrings.StringTable.GetString(4098) : ResourceStrings.StringTable.GetString(968));
            }
            catch
            {
                return ResourceStrings.StringTable.GetString(4098);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string cert, string signData, string plainText)
        {
            try
            {
                CertificateCollectionXClass clazz = new CertificateCollectionXClass();
                CertificateX verifyCertificate = clazz.CreateCertificateBase64(cert);
                // Same check as DataVerify but with a local encoder, leaving the base64 field
                // unchanged.
                Base64XClass encoder = new Base64XClass();
                return (!(verifyCertificate.PKCS1Verify(signData, encoder.EncodeString(plainText)) != 0) ? ResourceStrings.StringTable.GetString(4098) : ResourceStrings.StringTable.GetString(968));
            }
            catch
            {
                return ResourceStrings.StringTable.GetString(4098);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return this.encryptCertificate.Content;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certContent)
        {
            try
            {
                string str = "";
                // The argument is treated as a file path when such a file exists, otherwise it is
                // not read at all.
                if (System.IO.File.Exists(certContent))
                {
                    this.WriteLog(ResourceStrings.StringTable.GetString(48278));
                    // Four marker strings are stripped from the file text so that only base64
                    // certificate content reaches CreateCertificateBase64.
                    certContent = System.IO.File.ReadAllText(certContent).Replace(ResourceStrings.StringTable.GetString(7414), "").Replace(ResourceStrings.StringTable.GetString(7472), "");
                    certContent = certContent.Replace(ResourceStrings.StringTable.GetString(10504), "");
                    certContent = certContent.Replace(ResourceStrings.StringTable.GetString(10510), "");
                    this.base64 = new Base64XClass();
                    CertificateCollectionXClass clazz = new CertificateCollectionXClass();
                    CertificateX recipientCertificate = clazz.CreateCertificateBase64(certContent);
                    // The session key is base64-encoded, then sealed to the certificate read from
                    // the file; no PIN is needed on this path.
                    str = recipientCertificate.EnvSeal(this.base64.EncodeString(sessionKey));
                }
                else
                {
                    this.WriteLog(ResourceStrings.StringTable.GetString(48308));
                    CertificateCollectionXClass clazz2 = new CertificateCollectionXClass();
                    this.base64 = new Base64XClass();
                    // Repeats the LoadEncryptCertificate selection inline, overwriting the
                    // encryption certificate field as a side effect.
                    clazz2.CF_KeyUsage = 0x10;
                    clazz2.CryptoInterface = 3;
                    int num = clazz2.Load();
                    if (num == 1)
                    {
                        this.encryptCertificate = clazz2.GetAt(0);
                    }
                    else
                    {
                        this.encryptCertificate = clazz2.SelectCertificateDialog();
                        this.encryptCertificate.Quiet = 1;
                    }
                    // Shares the cached PIN with SignData; a failure here returns an empty string
                    // but keeps the cached PIN.
                    if (this.userPin == "")
                    {
                        frmPassWord word = new frmPassWord();
                        word.ShowDialog();
                        this.userPin = word.passText;
                    }
                    this.encryptCertificate.UserPIN = this.userPin;
                    // Seals the base64-encoded key to the provider's own encryption certificate.
                    str = this.encryptCertificate.EnvSeal(this.base64.EncodeString(sessionKey));
                }
                return str;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptSessionKey)
        {
            try
            {
                CertificateCollectionXClass clazz = new CertificateCollectionXClass();
                this.base64 = new Base64XClass();
                clazz.CF_KeyUsage = 0x10;
                clazz.CryptoInterface = 3;
                int num = clazz.Load();
                if (num == 1)
                {
                    this.encryptCertificate = clazz.GetAt(0);
                }
                else
                {
                    this.encryptCertificate = clazz.SelectCertificateDialog();
                    this.encryptCertificate.Quiet = 1;
                }
                // EnvOpen uses the freshly selected encryption certificate; its result is
                // base64-decoded, mirroring the EncodeString step GetEncryptSK applies before
                // sealing.
                string enVal = this.encryptCertificate.EnvOpen(encryptSessionKey);
                return this.base64.DecodeString(enVal);
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Lines are appended in a fixed order, and the caller receives the builder itself to
            // extend or render.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(ResourceStrings.StringTable.GetString(48338));
            builder.AppendLine(ResourceStrings.StringTable.GetString(48550));
            builder.AppendLine(ResourceStrings.StringTable.GetString(48766));
            builder.AppendLine(ResourceStrings.StringTable.GetString(48988));
            builder.AppendLine(ResourceStrings.StringTable.GetString(21750));
            // Reads the current request's application path, so this must run inside an HTTP
            // request; outside one HttpContext.Current is null and the call throws, since nothing
            // here catches.
            string str = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.GetString(49204);
            // Each of these six lines puts the application path between the same prefix and a
            // different suffix, producing one path-based entry per line.
            builder.AppendLine(ResourceStrings.StringTable.GetString(49210) + str + ResourceStrings.StringTable.GetString(49286));
            builder.AppendLine(ResourceStrings.StringTable.GetString(49210) + str + ResourceStrings.StringTable.GetString(49352));
            builder.AppendLine(ResourceStrings.StringTable.GetString(49210) + str + ResourceStrings.StringTable.GetString(49434));
            builder.AppendLine(ResourceStrings.StringTable.GetString(49210) + str + ResourceStrings.StringTable.GetString(49510));
            builder.AppendLine(ResourceStrings.StringTable.GetString(49210) + str + ResourceStrings.StringTable.GetString(49596));
            builder.AppendLine(ResourceStrings.StringTable.GetString(49210) + str + ResourceStrings.StringTable.GetString(49682));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // Both layouts share the entries from 50006 to 51706 and from 55532 to 60586; they
            // differ only in the first line and in the block between those two runs.
            if (this.UseCustomLayOut)
            {
                builder.AppendLine(ResourceStrings.StringTable.GetString(49770));
                builder.AppendLine(ResourceStrings.StringTable.GetString(50006));
                builder.AppendLine(ResourceStrings.StringTable.GetString(50348));
                builder.AppendLine(ResourceStrings.StringTable.GetString(50814));
                builder.AppendLine(ResourceStrings.StringTable.GetString(51286));
                builder.AppendLine(ResourceStrings.StringTable.GetString(51706));
                builder.AppendLine(ResourceStrings.StringTable.GetString(51922));
                builder.AppendLine(ResourceStrings.StringTable.GetString(52194));
                builder.AppendLine(ResourceStrings.StringTable.GetString(53064));
                builder.AppendLine(ResourceStrings.StringTable.GetString(53306));
                builder.AppendLine(ResourceStrings.StringTable.GetString(53554));
                builder.AppendLine(ResourceStrings.StringTable.GetString(53822));
                builder.AppendLine(ResourceStrings.StringTable.GetString(54708));
                builder.AppendLine(ResourceStrings.StringTable.GetString(54978));
                builder.AppendLine(ResourceStrings.StringTable.GetString(55254));
                builder.AppendLine(ResourceStrings.StringTable.GetString(55532));
                builder.AppendLine(ResourceStrings.StringTable.GetString(56044));
                builder.AppendLine(ResourceStrings.StringTable.GetString(56424));
                builder.AppendLine(ResourceStrings.StringTable.GetString(57040));
                builder.AppendLine(ResourceStrings.StringTable.GetString(57782));
                builder.AppendLine(ResourceStrings.StringTable.GetString(58556));
                builder.AppendLine(ResourceStrings.StringTable.GetString(58692));
                builder.AppendLine(ResourceStrings.StringTable.GetString(58976));
                builder.AppendLine(ResourceStrings.StringTable.GetString(59906));
                builder.AppendLine(ResourceStrings.StringTable.GetString(60116));
                builder.AppendLine(ResourceStrings.StringTable.GetString(60586));
                return builder;
            }
            // Default layout, taken when UseCustomLayOut is false.
            builder.AppendLine(ResourceStrings.StringTable.GetString(61046));
            builder.AppendLine(ResourceStrings.StringTable.GetString(50006));
            builder.AppendLine(ResourceStrings.StringTable.GetString(50348));
            builder.AppendLine(ResourceStrings.StringTable.GetString(50814));
            builder.AppendLine(ResourceStrings.StringTable.GetString(51286));
            builder.AppendLine(ResourceStrings.StringTable.GetString(51706));
            builder.AppendLine(ResourceStrings.StringTable.GetString(61250));
            builder.AppendLine(ResourceStrings.StringTable.GetString(61602));
            builder.AppendLine(ResourceStrings.StringTable.GetString(62532));
            builder.AppendLine(ResourceStrings.StringTable.GetString(62866));
            builder.AppendLine(ResourceStrings.StringTable.GetString(63208));
            builder.AppendLine(ResourceStrings.StringTable.GetString(63568));
            builder.AppendLine(ResourceStrings.StringTable.GetString(63888));
            builder.AppendLine(ResourceStrings.StringTable.GetString(64240));
            builder.AppendLine(ResourceStrings.StringTable.GetString(64598));
            builder.AppendLine(ResourceStrings.StringTable.GetString(55532));
            builder.AppendLine(ResourceStrings.StringTable.GetString(56044));
            builder.AppendLine(ResourceStrings.StringTable.GetString(56424));
            builder.AppendLine(ResourceStrings.StringTable.GetString(57040));
            builder.AppendLine(ResourceStrings.StringTable.GetString(57782));
            builder.AppendLine(ResourceStrings.StringTable.GetString(58556));
            builder.AppendLine(ResourceStrings.StringTable.GetString(58692));
            builder.AppendLine(ResourceStrings.StringTable.GetString(58976));
            builder.AppendLine(ResourceStrings.StringTable.GetString(59906));
            builder.AppendLine(ResourceStrings.StringTable.GetString(60116));
            builder.AppendLine(ResourceStrings.StringTable.GetString(60586));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Emits 21750 and 48988, which EpClientJS4JS also emits, but here in the opposite
            // order and after its own first line.
            builder.AppendLine(ResourceStrings.StringTable.GetString(65022));
            builder.AppendLine(ResourceStrings.StringTable.GetString(21750));
            builder.AppendLine(ResourceStrings.StringTable.GetString(48988));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty name, as do GetServerCer, DataVerifyOnServer2, SignDataOnServer and
            // GetRandomData, whatever their arguments.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(21958);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetServerCer()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer2(string cert, string signData, string plainText)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignDataOnServer(string hashvalue, short hashalg)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetRandomData(int randomDataLen)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaSignProvider()
        {
            // Two empty entries give GetProgID a non-null array of length 2.
            this.progIds = new string[] { "", "" };
            this.signCertificate = null;
            this.encryptCertificate = null;
            this.base64 = null;
            // Starts with no cached PIN, so the first SignData or local GetEncryptSK call shows
            // the password dialog.
            this.userPin = "";
        }

    }
}
