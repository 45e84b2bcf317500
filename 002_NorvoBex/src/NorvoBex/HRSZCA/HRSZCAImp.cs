/*
 * Implements the CommonCA operations for one certificate provider by driving a COM object through
 * late-bound reflection calls and by emitting matching browser-side HTML and JavaScript. CAInit
 * creates the COM object. CertInit, SignData and the key-based branch of GetEncryptSK choose a
 * certificate from the user's store, filtered by one issuer DN, and keep it in the shared certobj
 * field. The read methods (serial number, subject CN, expiry, issuer, encoded certificate) then
 * query certobj, so they depend on an earlier selection. Signing, verification, envelope
 * encryption and decryption are passed to the COM object, and the EpClient* methods produce script
 * that makes the same selection in the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.HRSZCA
{
    class HRSZCAImp : CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID. Nothing else in this class reads it; the COM object
        /// itself is created by CLSID in CAInit.
        /// </summary>
        private string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "iTrusPTA.iTrusPTA.1" };
        /// <summary>
        /// Late-bound COM object created by CAInit, or lazily by DataVerifyOnServer. Every store,
        /// filter, verify and decrypt call goes through it via InvokeMember. It is null before
        /// CAInit and after CAClose, and most methods dereference it without a check.
        /// </summary>
        private object hrszocx = null;
        /// <summary>
        /// Certificate chosen for the session and shared by all read, sign and encrypt methods.
        /// CertInit, SignData, GetCertConext, GetCertEncrypt and GetEncryptSK overwrite it, so
        /// whichever of these ran last decides what the getters report.
        /// </summary>
        private object certobj = null;
        /// <summary>
        /// Holds the certificate returned by the selection dialog; each assignment is copied
        /// straight into certobj.
        /// </summary>
        private object t_Certsnew = null;

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the COM object from its CLSID and returns 1. On any failure it shows the
        /// exception message in a MessageBox and returns 0. CAType is not read. This must succeed
        /// before CertInit, SignData, GetCertEncrypt, GetEncryptSK or GetDecryptSK, which all use
        /// hrszocx.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type tn = Type.GetTypeFromCLSID(new Guid("F1F0506B-E2DC-4910-9CFC-4D7B18FEA5F9"));
                hrszocx = Activator.CreateInstance(tn);
                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Chooses the session certificate by issuer DN and returns 1 when certobj ends up set, 0
        /// otherwise. The arguments are not read. Any exception, including a null hrszocx when
        /// CAInit has not run, is caught and returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                String[] IsserDNArr = new String[] { "CN=天威诚信测试 User CA, OU=测试部试用, O=天诚安信试用" };  
                object Filter;
                object MyCerts;
                // The DN array has a single entry, so there is one pass. A count of 0 falls
                // through to the final return 0.
                for (int j = 0; j < IsserDNArr.Length; j++)
                {
                    // The filter is cleared before the issuer is set, so criteria from an earlier
                    // call cannot narrow this query. MyCertificates is read after the filter is
                    // set, so the count and contents reflect only certificates from this issuer.
                    Filter = hrszocx.GetType().InvokeMember("Filter", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                    Filter.GetType().InvokeMember("Clear", System.Reflection.BindingFlags.InvokeMethod, null, Filter, null);
                    Filter.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.SetProperty, null, Filter, new object[] { IsserDNArr[j]});
                    MyCerts = hrszocx.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                    int vart_Count = Convert.ToInt32(MyCerts.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, MyCerts, null));
                    if (vart_Count == 0)//如果数组==0，循环下一个DN
                    {
                        continue;
                    }
                    else if (vart_Count > 1)
                    {
                        // When several certificates match, the COM dialog lets the user pick one.
                        // The method returns 1 without checking the result for null.
                        t_Certsnew = MyCerts.GetType().InvokeMember("SelCertByGUI", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, new object[] { 0 });
                        certobj = t_Certsnew;
                        return 1;
                    }
                    else
                    {
                        // With exactly one match, the loop ends holding the last (only) item. If
                        // the enumeration yields nothing, certobj keeps whatever an earlier call
                        // left there, and that value decides the 1 or 0 result.
                        object CertEnum = MyCerts.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, null);
                        System.Collections.IEnumerator enumerator = CertEnum as System.Collections.IEnumerator;
                        while (enumerator.MoveNext())
                        {
                            certobj = enumerator.Current;
                        }
                        if (certobj != null)
                            return 1;
                        else
                            return 0;
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Drops both references; t_Certsnew is left as is. Afterwards, methods that dereference
        /// hrszocx without a null check throw until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            hrszocx = null;
            certobj = null;
        }

        //取证书序列号
        public override string GetCertSN()
        {
            // A null certobj or a failed property read is caught and turned into an empty string.
            try
            {
                return certobj.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, certobj, null).ToString();
            }
            catch
            {
                return "";
            }
        }

        //取证书使用者
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the text after "CN=" in the first comma-separated subject item that
                // contains it. For "CN=Test, O=Dept" the items are "CN=Test" and " O=Dept", so the
                // result is "Test". With no CN item it returns "". A comma inside the CN value
                // would cut it short.
                string CertSubject = "";
                string CertUnitName = certobj.GetType().InvokeMember("subject", System.Reflection.BindingFlags.GetProperty, null, certobj, null).ToString();
                string[] everyitem = CertUnitName.Split(',');
                for (int i = 0; i < everyitem.Length; i++)
                {
                    if (everyitem[i].Contains("CN="))
                    {
                        // IndexOf takes the first "CN=" in the item, while the generated
                        // ClientSignCertCN script uses lastIndexOf. The two agree only when an
                        // item has a single occurrence.
                        CertSubject = everyitem[i].Substring(everyitem[i].IndexOf("CN=") + 3);
                        break;
                    }
                    else
                        continue;
                }
                return CertSubject;
            }
            catch (Exception)
            {
                return "";
            }
        }

        //取证书有效期
        public override string GetCertValidDate()
        {
            // Returns "" only when no certificate is selected. A ValidTo string that
            // DateTime.Parse cannot read throws a FormatException to the caller, because there is
            // no catch here.
            if (certobj == null)
                return "";
            string strDate = certobj.GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, certobj, null).ToString();
            // ValidTo arrives in the same text form as a JavaScript Date string. Cutting this
            // time-zone suffix leaves a date and time that DateTime.Parse can read as local time.
            strDate = strDate.Replace(" GMT+0800 (中国标准时间)", " ");//ValidTo等与JS WebCtrl里面的Data返回值一致；
            DateTime certvaliddate = DateTime.Parse(strDate);
            // Builds the same layout as the generated formatDate script, with no zero padding. A
            // month of 3, a day of 7 and a minute of 5 come out as 3月, 7日 and 5分.
            return certvaliddate.Year + "年" + certvaliddate.Month + "月" + certvaliddate.Day + "日" + certvaliddate.Hour + "时" + certvaliddate.Minute + "分" + certvaliddate.Second + "秒";
        }

        //取证书属性
        public override string GetCertDN(string WhichDN)
        {
            if (certobj == null)
                return "";
            // Always returns the issuer string; WhichDN is not read.
            return certobj.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.GetProperty, null, certobj, null).ToString();
        }

        //取证书内容"证书"
        public override string GetCertConext()
        {
            // A certificate that is already selected is returned encoded straight away. Otherwise
            // the code falls back to the unfiltered store.
            if (certobj != null)
                return certobj.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { 2 }).ToString();
            object Filter;
            object MyCerts;
            Filter = hrszocx.GetType().InvokeMember("Filter", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
            // Clearing the filter without setting an issuer lists every personal certificate. The
            // loop leaves certobj on the last one. If the store is empty, certobj stays null and
            // the final call throws.
            Filter.GetType().InvokeMember("Clear", System.Reflection.BindingFlags.InvokeMethod, null, Filter, null);
            MyCerts = hrszocx.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
            object CertEnum = MyCerts.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, null);
            System.Collections.IEnumerator enumerator = CertEnum as System.Collections.IEnumerator;
            while (enumerator.MoveNext())
            {
                certobj = enumerator.Current;
            }
            return certobj.GetType().InvokeMember("GetEncodedCert",System.Reflection.BindingFlags.InvokeMethod,null,certobj,new object[] { 2 }).ToString();
        }

        /// <summary>
        /// Runs the same issuer-DN selection as CertInit but keeps going instead of returning. It
        /// then signs with certobj, which may still hold a certificate from an earlier call when
        /// nothing matched. It returns "" only when no certificate has ever been chosen. nDigest is
        /// not read, and exceptions are not caught.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            String[] IsserDNArr = new String[] { "CN=天威诚信测试 User CA, OU=测试部试用, O=天诚安信试用" };
            object Filter;
            object MyCerts;
            for (int j = 0; j < IsserDNArr.Length; j++)
            {
                Filter = hrszocx.GetType().InvokeMember("Filter", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                Filter.GetType().InvokeMember("Clear", System.Reflection.BindingFlags.InvokeMethod, null, Filter, null);
                Filter.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.SetProperty, null, Filter, new object[] { IsserDNArr[j]});
                MyCerts = hrszocx.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                int vart_Count = Convert.ToInt32(MyCerts.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, MyCerts, null));
                if (vart_Count == 0)//如果数组==0，循环下一个DN
                {
                    continue;
                }
                else if (vart_Count > 1)
                {
                    t_Certsnew = MyCerts.GetType().InvokeMember("SelCertByGUI", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, new object[] { 0 });
                    certobj = t_Certsnew;
                }
                else
                {
                    object CertEnum = MyCerts.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, null);
                    System.Collections.IEnumerator enumerator = CertEnum as System.Collections.IEnumerator;
                    while (enumerator.MoveNext())
                    {
                        certobj = enumerator.Current;
                    }
                }
            }
            if (certobj == null)
                return "";
            // The flag value 20 equals 0x14, which is OUTPUT_BASE64_CS (0x04) OR INNER_CONTENT_CS
            // (0x10), the same combination the generated SignData script passes to SignMessageEx.
            return certobj.GetType().InvokeMember("SignMessageEx",
                System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { strData, 20, false }).ToString();
        }

        /// <summary>
        /// Only the original data and the signature are passed on; the certificate and the server
        /// arguments are not read. Success is signalled by VerifySignature returning without an
        /// exception, which gives "1". Any exception gives "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                hrszocx.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, hrszocx, new object[] { strOrgData, StrDs, 1 });
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Return codes are the reverse of DataVerify: "0" means verified and "1" means
        /// VerifySignature threw through reflection. Callers must not treat the two methods'
        /// results alike.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the COM object on demand, so this can run on a server where CAInit was
                // never called.
                if (hrszocx == null)
                {
                    Type tn = Type.GetTypeFromCLSID(new Guid("F1F0506B-E2DC-4910-9CFC-4D7B18FEA5F9"));
                    hrszocx = Activator.CreateInstance(tn);
                }
                hrszocx.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, hrszocx, new object[] { OrgDate, Ds, 1 });
                return "0";
            }
            catch (System.Reflection.TargetInvocationException)
            {
                return "1";
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COMException from creating the object or binding the call is rethrown with a
                // message saying the component is not installed on the server. Other exception
                // types propagate unchanged.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
            }
        }

        /// <summary>
        /// Always replaces certobj with the last certificate in the unfiltered store and returns it
        /// encoded. This changes what the other getters report afterwards. An empty store leaves
        /// certobj null, and the final call throws.
        /// </summary>
        public override string GetCertEncrypt()
        {
            object Filter;
            object MyCerts;
            Filter = hrszocx.GetType().InvokeMember("Filter", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
            Filter.GetType().InvokeMember("Clear", System.Reflection.BindingFlags.InvokeMethod, null, Filter, null);
            MyCerts = hrszocx.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
            object CertEnum = MyCerts.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, null);
            System.Collections.IEnumerator enumerator = CertEnum as System.Collections.IEnumerator;
            while (enumerator.MoveNext())
            {
                certobj = enumerator.Current;
            }
            return certobj.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { 2 }).ToString();
        }

        /// <summary>
        /// Returns strData enveloped for one recipient certificate. When strCertPath names an
        /// existing file, that file's certificate is used. Otherwise a certificate is chosen from
        /// the key's store by issuer DN. Either branch overwrites certobj. Exceptions are not
        /// caught.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strEnvelopedSK = "";
            if (System.IO.File.Exists(strCertPath))
            {
                this.ShowLog("\tHRSZCA使用软证书加密");
                // Removes the PEM header and footer lines and CRLF pairs, leaving the base64 body
                // on one line. A file with LF-only line endings keeps its newlines, because only
                // "\r\n" is replaced.
                String strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                object RootCertificates = hrszocx.GetType().InvokeMember("RootCertificates", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                object RootCertEnum = RootCertificates.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, RootCertificates, null);
                System.Collections.IEnumerator RootCertEnumerator = RootCertEnum as System.Collections.IEnumerator;
                // Takes the first root certificate only to get a certificate object.
                // CreateFromStream then loads the file's certificate into that same object. An
                // empty root store leaves certobj as it was before this call.
                while (RootCertEnumerator.MoveNext())
                {
                    certobj = RootCertEnumerator.Current;
                    break;
                }
                certobj.GetType().InvokeMember("CreateFromStream", System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { strCert });
                // A fresh, empty collection holds exactly the one recipient, so the envelope is
                // made for that certificate alone.
                object encryptCerts = hrszocx.GetType().InvokeMember("GetEmptyCertificates", System.Reflection.BindingFlags.InvokeMethod, null, hrszocx, null);
                encryptCerts.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, encryptCerts, new object[] { certobj });
                strEnvelopedSK = encryptCerts.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, encryptCerts, new object[] { strData, 4 }).ToString();
            }
            else
            {
                this.ShowLog("\tHRSZCA使用CA锁加密");
                object encryptCerts = hrszocx.GetType().InvokeMember("GetEmptyCertificates", System.Reflection.BindingFlags.InvokeMethod, null, hrszocx, null);
                //添加本次加密所使用的证书，可采用遍历方式对所有证书数据进行加密
                String[] IsserDNArr = new string[]{"CN=天威诚信测试 User CA, OU=测试部试用, O=天诚安信试用"};
                object Filter;
                object MyCerts;
                for (int j = 0; j < IsserDNArr.Length; j++)
                {
                    // Same selection as CertInit. If no DN matches, certobj keeps its earlier
                    // value, possibly null, and that value is added as the recipient.
                    Filter = hrszocx.GetType().InvokeMember("Filter", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                    Filter.GetType().InvokeMember("Clear", System.Reflection.BindingFlags.InvokeMethod, null, Filter, null);
                    Filter.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.SetProperty, null, Filter, new object[] { IsserDNArr[j] });
                    MyCerts = hrszocx.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, hrszocx, null);
                    int vart_Count = Convert.ToInt32(MyCerts.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, MyCerts, null));
                    if (vart_Count == 0)//如果数组==0，循环下一个DN
                    {
                        continue;
                    }
                    else if (vart_Count > 1)
                    {
                        t_Certsnew = MyCerts.GetType().InvokeMember("SelCertByGUI", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, new object[] { 0 });
                        certobj = t_Certsnew;
                    }
                    else
                    {
                        object CertEnum = MyCerts.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, MyCerts, null);
                        System.Collections.IEnumerator enumerator = CertEnum as System.Collections.IEnumerator;
                        while (enumerator.MoveNext())
                        {
                            certobj = enumerator.Current;
                        }
                    }
                }
                encryptCerts.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, encryptCerts, new object[] { certobj });
                return encryptCerts.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, encryptCerts, new object[] { strData, 4 }).ToString();
            }
            return strEnvelopedSK;
        }

        /// <summary>
        /// Decrypts with the COM object directly, with no certificate chosen here. Any failure,
        /// including a null hrszocx, returns an empty string.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return hrszocx.GetType().InvokeMember("DecryptMessage",
                System.Reflection.BindingFlags.InvokeMethod, null, hrszocx, new object[] { strData, 1 }).ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a fixed empty string; no server-side certificate is provided.
        /// </summary>
        public override string GetServerCer()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed empty string without verifying anything.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed empty string; no server-side signing is done.
        /// </summary>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed empty string whatever length is requested.
        /// </summary>
        public override string GetRandomData(int length)
        {
            return "";
        }

        /// <summary>
        /// Emits JavaScript that adds methods to EpCaObj.prototype and two helpers, formatDate and
        /// ReadSealInfo. Both branches share one logic: InitClientCert fills arrayCerts through
        /// filterCerts with the same issuer DN used in C#, and the getters read arrayCerts[0]. The
        /// else branch also writes each result into a page element whose id starts with the literal
        /// text [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                // Signing, file signing and encryption use arrayCerts[0] when it holds exactly one
                // certificate. Otherwise they call SelCertByGUI and alert with an empty result
                // when nothing is picked. The getters throw through ThrowEx when arrayCerts is
                // empty.
                sb.AppendLine("var arrayCerts='';");
                sb.AppendLine("function formatDate(strTime){ var date = new Date(strTime); return date.getFullYear()+\"年\"+(date.getMonth()+1)+\"月\"+date.getDate()+\"日\"+date.getHours()+\"时\"+date.getMinutes()+\"分\"+ date.getSeconds()+\"秒\"; };");

                //对签名证书进行初始化
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function(){ var arrayIssuerDN = new Array('CN=天威诚信测试 User CA, OU=测试部试用, O=天诚安信试用');arrayCerts = filterCerts(arrayIssuerDN, 0, ''); if(arrayCerts.length != 0) return true; else return false; }");
                //取证书系列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ return arrayCerts[0].SerialNumber; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //取使用者
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn =''; var unitname = arrayCerts[0].Subject; var everyitem = unitname.split(',');var dic = {};for (var i = 0; i < everyitem.length;i++) {if(everyitem[i].indexOf('CN=')>=0){ rtn = everyitem[i].substring(everyitem[i].lastIndexOf('CN=') + 3);break; }else continue}return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //取签名证书 
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ return arrayCerts[0].GetEncodedCert(2); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //取加密证书
                sb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ return arrayCerts[0].GetEncodedCert(2); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //取介质唯一识别符
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //取CK
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //取签章信息
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //取有效期
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = arrayCerts[0].ValidTo; return formatDate(rtn);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //数字签名
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var ONLY_SIGNATURE_CS\t= 0x0200; var INNER_CONTENT_CS \t= 0x10; var OUTPUT_BASE64_CS= 0x04 ; var CertFilter = iTrusPTA.Filter; CertFilter.Clear(); var cert =''; if(arrayCerts.length==1) cert =arrayCerts[0]; else cert = iTrusPTA.MyCertificates.SelCertByGUI(0); if(cert==null) { alert(\"您没有选择证书!\"); return ''; } else{ return cert.SignMessageEx(OrgData, OUTPUT_BASE64_CS|INNER_CONTENT_CS,false); }}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //数字签名验证
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var signCert = iTrusPTA.VerifySignature(OrgData, SinInfo, 1); return true; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                //文件签名
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var hashValue = $$('iWebOA').HashFile(FilePath); var ONLY_SIGNATURE_CS\t= 0x0200; var INNER_CONTENT_CS \t= 0x10; var OUTPUT_BASE64_CS= 0x04 ; var CertFilter = iTrusPTA.Filter; CertFilter.Clear();  var cert =''; if(arrayCerts.length==1) cert =arrayCerts[0]; else cert = iTrusPTA.MyCertificates.SelCertByGUI(0); if(cert==null) { alert(\"您没有选择证书!\"); return ''; } else{ return cert.SignMessageEx(hashValue, OUTPUT_BASE64_CS|INNER_CONTENT_CS,false); }}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //文件验签
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var hashValue = $$('iWebOA').HashFile(FilePath);  var signCert = iTrusPTA.VerifySignature(hashValue, SignInfo, 1); return true; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var encryptCerts =iTrusPTA.GetEmptyCertificates(); var CertFilter = iTrusPTA.Filter; CertFilter.Clear(); var cert =''; if(arrayCerts.length==1) cert =arrayCerts[0]; else cert = iTrusPTA.MyCertificates.SelCertByGUI(0);var encryMsg = ''; if(cert == null){ alert('没有找到数字证书');} else { encryptCerts.Add(cert); return encryptMessage(OrgData, encryptCerts); }} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //解密
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ return decryptMessage(JiaMiData); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //取颁发机构
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { return arrayCerts[0].Issuer; }");
                //方法扩展
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) }} return '' }");
                // The generated CheckPin returns 1 for any argument.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            else
            {
                // Same script as the branch above, except the getters and SignData also copy their
                // return values into the [PID] form fields. In that version SignData stores an
                // empty DS value when no certificate is picked.
                sb.AppendLine("var arrayCerts='';");
                sb.AppendLine("function formatDate(strTime){ var date = new Date(strTime); return date.getFullYear()+\"年\"+(date.getMonth()+1)+\"月\"+date.getDate()+\"日\"+date.getHours()+\"时\"+date.getMinutes()+\"分\"+ date.getSeconds()+\"秒\"; };");

                //对签名证书进行初始化
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function(){ var arrayIssuerDN = new Array('CN=天威诚信测试 User CA, OU=测试部试用, O=天诚安信试用');arrayCerts = filterCerts(arrayIssuerDN, 0, ''); if(arrayCerts.length != 0) return true; else return false; }");
                //取证书系列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = arrayCerts[0].SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //取使用者
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn =''; var unitname = arrayCerts[0].Subject; var everyitem = unitname.split(',');var dic = {};for (var i = 0; i < everyitem.length;i++) {if(everyitem[i].indexOf('CN=')>=0){ rtn = everyitem[i].substring(everyitem[i].lastIndexOf('CN=') + 3);break; }else continue} $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //取签名证书 
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = arrayCerts[0].GetEncodedCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //取加密证书
                sb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = arrayCerts[0].GetEncodedCert(2); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //取介质唯一识别符
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //取CK
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //取签章信息
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //取有效期
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = arrayCerts[0].ValidTo; var rtn1 = formatDate(rtn);$$('[PID]YXQ').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //数字签名
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{  $$('[PID]OrgData').value=OrgData; var ONLY_SIGNATURE_CS\t= 0x0200; var INNER_CONTENT_CS \t= 0x10; var OUTPUT_BASE64_CS= 0x04 ; var CertFilter = iTrusPTA.Filter; CertFilter.Clear(); var cert =''; if(arrayCerts.length==1) cert =arrayCerts[0]; else cert = iTrusPTA.MyCertificates.SelCertByGUI(0); var rtn = '';if(cert==null) { alert(\"您没有选择证书!\"); } else{  rtn = cert.SignMessageEx(OrgData, OUTPUT_BASE64_CS|INNER_CONTENT_CS,false); } $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //数字签名验证
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var signCert = iTrusPTA.VerifySignature(OrgData, SinInfo, 1); return true; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                //文件签名
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try { var hashValue = $$('iWebOA').HashFile(FilePath); var ONLY_SIGNATURE_CS\t= 0x0200; var INNER_CONTENT_CS \t= 0x10; var OUTPUT_BASE64_CS= 0x04 ; var CertFilter = iTrusPTA.Filter; CertFilter.Clear(); var cert =''; if(arrayCerts.length==1) cert =arrayCerts[0]; else cert = iTrusPTA.MyCertificates.SelCertByGUI(0);if(cert==null) { alert(\"您没有选择证书!\"); return ''; } else{ return cert.SignMessageEx(hashValue, OUTPUT_BASE64_CS|INNER_CONTENT_CS,false); }}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //文件验签
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try { var hashValue = $$('iWebOA').HashFile(FilePath);  var signCert = iTrusPTA.VerifySignature(hashValue, SignInfo, 1); return true; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ var encryptCerts =iTrusPTA.GetEmptyCertificates(); var CertFilter = iTrusPTA.Filter; CertFilter.Clear(); var cert =''; if(arrayCerts.length==1) cert =arrayCerts[0]; else cert = iTrusPTA.MyCertificates.SelCertByGUI(0); var encryMsg = ''; if(cert == null){ alert('没有找到数字证书');} else { encryptCerts.Add(cert); return encryptMessage(OrgData, encryptCerts); }} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //解密
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ return decryptMessage(JiaMiData); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //取颁发机构
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { return arrayCerts[0].Issuer; }");
              
                //方法扩展
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // ReadSealInfo, emitted just above, joins each seal as "index-name@@@data|||" and
                // drops the trailing "|||" with length - 3. It returns "" when LoadSignature
                // succeeds or when the joined text is 10 characters or shorter.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            return sb;
        }

        /// <summary>
        /// Emits two zero-size ActiveX object tags with the ids pObj and pExt. The generated script
        /// reaches them as $$('pObj'), for seal reading, and $$('pExt'), for the key serial, so
        /// these tags must be on the page with that script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Needs a live HttpContext. TrimEnd plus "/" makes the prefix end in exactly one
            // slash: an application path of "/" gives "/", and "/app" or "/app/" gives "/app/".
            string app = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // These files are expected to supply the page-side helpers the generated script calls,
            // such as filterCerts, encryptMessage and decryptMessage; the order of the tags is the
            // order they load in the page.
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + app + "JavaScript/pta.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + app + "JavaScript/jquery.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + app + "JavaScript/itrusca.func.js\"></script>");
            return sb;
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed type code "1".
        /// </summary>
        public override string ZhengShuType()
        {
            return "1";
        }
    }
}
