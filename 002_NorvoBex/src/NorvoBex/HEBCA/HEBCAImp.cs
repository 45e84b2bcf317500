/*
 * Adapts a certificate-authority client, reached only through late-bound COM automation, to the
 * CommonCA interface. CAInit creates the COM object by class ID, sets its licence and stores it in
 * g_clsHEBCA, which every certificate method then uses, so CAInit must succeed before any of them
 * is called and CAClose drops the reference. Signing, certificate queries and decryption each
 * first call SelectSignCert or SelectEncryptCert on that object, then invoke a member by name on
 * the certificate it returns. Encryption and decryption build a PKCS#7 object, add one recipient
 * certificate, envelope or unenvelope Base64 data, then clear the recipients. The
 * unified-interface members at the end return empty results.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
namespace NorvoBex.HEBCA
{
    class HEBCAImp : CommonCA
    {
        /// <summary>
        /// Candidate COM ProgIDs handed back unchanged by GetProgID; the array holds two entries
        /// and nothing in this class changes it.
        /// </summary>
        string[] ProgIDS = {"iWebPDF.PDFReader","HebcaP11X.CertMgr.1"};
        /// <summary>
        /// COM client object shared by every method below; it is null until CAInit succeeds and
        /// again after CAClose, and methods without a try block then throw a NullReferenceException
        /// to their caller.
        /// </summary>
        private object g_clsHEBCA;
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public  override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID without throwOnError returns a Type even when the class is not
                // registered, so a missing component surfaces as a COMException from
                // CreateInstance and lands in the catch below.
                Type clsHEBCA = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));
                g_clsHEBCA = Activator.CreateInstance(clsHEBCA);
                // The licence is set through a property setter right after creation, before any
                // certificate member is invoked on the object.
                clsHEBCA.InvokeMember("Licence",
                                      BindingFlags.SetProperty,
                                      null,
                                      g_clsHEBCA,
                     new object[] { "LICENCE_PLACEHOLDER" }
                                    );


                // 1 means the object was created and licensed; on any failure the exception text
                // is shown in a message box and 0 is returned.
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
            // Only the reference is dropped; any later call that reads g_clsHEBCA fails until
            // CAInit runs again.
            g_clsHEBCA = null;
        }

        /// <summary>
        /// The certificate type and both certificate strings are ignored, and the try body cannot
        /// throw, so this always returns 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        public override string GetCertSN()
        {
          
            // Each query selects the signing certificate afresh instead of caching it, so every
            // call goes through SelectSignCert again.
            object SignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                        new object[] { });
            // No try block here, so a failed selection or serial lookup propagates to the caller,
            // unlike GetCertUnitName which swallows errors.
            object result = SignCert.GetType().InvokeMember("GetSerialNumberHex",
                                               BindingFlags.InvokeMethod,
                                               null,
                                               SignCert,
                                               new object[] { });
            return result.ToString();
        }

        public override string GetCertUnitName()
        {
            try
            {
                object SignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                        new object[] { });
                // The subject item requested is "CN", so the unit name reported is the subject
                // common name of the signing certificate.
                object result = SignCert.GetType().InvokeMember("GetSubjectItem",
                                                   BindingFlags.InvokeMethod,
                                                   null,
                                                   SignCert,
                                                   new object[] { "CN" });
                return result.ToString();
            }
            catch (Exception)
            {
                // Any failure, including a null g_clsHEBCA, yields an empty string rather than an
                // exception.
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            object SignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert",
                                                         BindingFlags.InvokeMethod,
                                                         null,
                                                         g_clsHEBCA,
                                                         new object[] { });
            // NotAfter is read as a property, not called as a method, and the text returned is
            // whatever ToString gives for the value the component returns.
            object result = SignCert.GetType().InvokeMember("NotAfter",
                                                   BindingFlags.GetProperty,
                                                   null,
                                                   SignCert,
                                                   new object[] { });
            return result.ToString();
        }

        public override string GetCertDN(string WhichDN)
        {
            // The same fixed distinguished-name string is returned whatever WhichDN asks for; no
            // certificate is consulted.
            return "CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN";
        }

        public override string GetCertConext()
        {
            object SignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                         new object[] { });
            // Returns the signing certificate itself as Base64 text, which callers can pass on as
            // the signer's certificate.
            object result = SignCert.GetType().InvokeMember("GetCertB64",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       SignCert,
                                                       new object[] { });
            return result.ToString();
        }

        public override string SignData(string strData, short nDigest)
        {
            object SignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                         new object[] { });
            // nDigest is not forwarded; SignText always receives the data and the literal 1.
            object result = SignCert.GetType().InvokeMember("SignText",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        SignCert,
                                                        new object[] { strData, 1});
            return result.ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                object SignCert = g_clsHEBCA.GetType().InvokeMember("SelectSignCert",
                                                            BindingFlags.InvokeMethod,
                                                            null,
                                                            g_clsHEBCA,
                                                             new object[] { });
                // The value returned by VerifySignatureText is not inspected; the method yields
                // "1" whenever the call completes and "0" if any step throws. strCer, nDigest,
                // strAddress, intPort and intSerVerify are unused.
                object result = SignCert.GetType().InvokeMember("VerifySignatureText",
                                                            BindingFlags.InvokeMethod,
                                                            null,
                                                            SignCert,
                                                            new object[] { strOrgData, StrDs, 1});
                return "1";
            }
            catch 
            {
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            // Same selection pattern as the signing queries but for the encryption certificate,
            // returned as Base64.
            object EncCert = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                         new object[] { });
            object result = EncCert.GetType().InvokeMember("GetCertB64",
                                                      BindingFlags.InvokeMethod,
                                                      null,
                                                      EncCert,
                                                      new object[] { });
            return result.ToString();
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string result;
            // File.Exists is false for a null, empty or missing path, so those cases take the
            // CA-key branch below instead of throwing.
            if (System.IO.File.Exists(strCertPath)) //软证书加密
            {
                base.ShowLog("\tHEBCA使用软证书加密");
                string certp7 = "";
                // Lines are concatenated with no separator, so a multi-line Base64 file becomes
                // one string; for example lines "MIIB" and "AbC=" give "MIIBAbC=".
                StreamReader sr = new StreamReader(strCertPath, Encoding.Default);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    certp7 += line;
                }
                // A new PKCS#7 object is created per call, so recipients from earlier calls cannot
                // leak in, and the removal step below leaves this one empty.
                object eb7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       g_clsHEBCA,
                                                       new object[] { });
                eb7.GetType().InvokeMember("AddRecipientCert",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            eb7,
                                            new object[] { certp7 });
                // The envelope is produced from strData with the literal mode 2, before the
                // recipient list is cleared.
                object b64 = eb7.GetType().InvokeMember("EnvelopB64",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            eb7,
                                            new object[] { strData,2 });
                //清除加密证书
                eb7.GetType().InvokeMember("RemoveAllRecipientCert",
                                           BindingFlags.InvokeMethod,
                                           null,
                                           eb7,
                                           new object[] { });
               // The Base64 envelope was captured before the recipients were removed, so clearing
               // them does not affect the returned text.
               result= b64.ToString();
            }
            else //用CA锁加密
            {
                base.ShowLog("\tHEBCA使用CA锁加密");
                // Without a certificate file, the recipient is the encryption certificate selected
                // from the CA device, so the data is enveloped to that certificate's holder.
                object objCert = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                         new object[] { });
                object b64 = objCert.GetType().InvokeMember("GetCertB64",
                                                          BindingFlags.InvokeMethod,
                                                          null,
                                                          objCert,
                                                          new object[] { });


                object eb7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       g_clsHEBCA,
                                                       new object[] { });
                eb7.GetType().InvokeMember("AddRecipientCert",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            eb7,
                                            new object[] { b64 });
                // Same envelope call and mode as the file branch; only the source of the recipient
                // certificate differs.
                object b64result = eb7.GetType().InvokeMember("EnvelopB64",
                                           BindingFlags.InvokeMethod,
                                           null,
                                           eb7,
                                            new object[] { strData, 2 });
                //清除加密证书
                eb7.GetType().InvokeMember("RemoveAllRecipientCert",
                                           BindingFlags.InvokeMethod,
                                           null,
                                           eb7,
                                           new object[] { });
                result = b64result.ToString();
            }
            return result;
        }

        public override string GetDecryptSK(string strData)
        {
            // Mirrors the CA-key branch of GetEncryptSK: the same selected encryption certificate
            // is added as recipient, so an envelope made there is the input expected here.
            object objEncCert = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        g_clsHEBCA,
                                                         new object[] { });
            object b64 = objEncCert.GetType().InvokeMember("GetCertB64",
                                                          BindingFlags.InvokeMethod,
                                                          null,
                                                          objEncCert,
                                                          new object[] { });


            object eb7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7",
                                                               BindingFlags.InvokeMethod,
                                                               null,
                                                               g_clsHEBCA,
                                                               new object[] { });
            eb7.GetType().InvokeMember("AddRecipientCert",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        eb7,
                                        new object[] { b64.ToString() });
            // UnEnvelopB64 takes the Base64 envelope and its result is read before the recipients
            // are cleared; a COM error propagates because there is no try block.
            object result = eb7.GetType().InvokeMember("UnEnvelopB64",
                                       BindingFlags.InvokeMethod,
                                       null,
                                       eb7,
                                        new object[] { strData });
            //清除加密证书
            eb7.GetType().InvokeMember("RemoveAllRecipientCert",
                                       BindingFlags.InvokeMethod,
                                       null,
                                       eb7,
                                       new object[] { });
            return result.ToString();
        }

        /// <summary>
        /// No script is generated for this CA; callers always get an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        #region 统一接口新增加的
        /// <summary>
        /// 获取服务器证书,不同证书系统差异极大,一般不会用到,仅公共自建系统需要用到
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // Server-side certificate retrieval is not provided by this CA; callers always receive
            // an empty string.
            return "";
        }
        /// <summary>
        /// 验证签名,不同证书系统差异极大,一般不会用到,公共自建系统需要用到
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Server-side verification is not provided here; every input yields an empty string,
            // not "0" or "1".
            return "";
        }
        /// <summary>
        /// 服务器签名,不同证书系统差异极大,一般不会用到,公共自建系统需要用到
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            // Server-side signing is not provided here; the data and digest are ignored and an
            // empty string is returned.
            return "";
        }
        /// <summary>
        /// 获取随机数,不同证书系统差异极大,一般不会用到,公共自建系统需要用到
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            // No random data is produced; the requested length is ignored and an empty string is
            // returned.
            return "";
        }
        #endregion
    }
}
