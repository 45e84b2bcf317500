/*
 * Wraps a COM certificate control, created from a class id in CAInit, and drives it entirely
 * through late-bound InvokeMember calls to read certificate data and to sign, verify, encrypt and
 * decrypt. Most device operations follow one path: ReadCertInfo trims the control's enumeration
 * result into an enveloped-certificate string, ReadCertContent turns that into certificate
 * content, and then InvokeCertMethod or a direct InvokeMember call does the work. The only shared
 * state is the obj field, so CAInit must succeed before any reading call, and CAClose drops the
 * instance again. EpClientJS and EpClientObj emit browser script and markup that perform the same
 * operations through a control embedded in the page. Several other overrides return fixed empty or
 * constant strings.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Web.Security;
using System.Web;

namespace CertificateInterop
{
    /// <summary>
    /// Supplies the CommonCA overrides for one certificate control. Every member that reaches obj,
    /// meaning ReadCertInfo and everything built on it, needs CAInit to have returned 1 first. The
    /// markup and script builders, GetProgID and the members that return fixed strings do not touch
    /// the control.
    /// </summary>
    class CertificateProvider : NorvoBex.CommonCA
    {
        #region 私有字段
        /// <summary>
        /// Late-bound instance of the certificate control. It is null before CAInit and after
        /// CAClose, and while it is null any reading method fails with a NullReferenceException at
        /// obj.GetType().
        /// </summary>
        private object obj = null;
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so a caller that writes into it changes
        /// what later calls see. The first id is the same one used in the object tag from
        /// EpClientObj and in the script's prog_ids list.
        /// </summary>
        private string[] m_prog_id = { "IJ15OXUpS0CMrqDh.CERTOCX", "CERTOCX.CertOCXCtrl.1" };
        #endregion

        /// <summary>
        /// NoInlining stops the JIT from inlining this member into its callers, so it stays a
        /// separate frame. The same attribute is on every public member below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return m_prog_id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int id)
        {
            // The id argument is ignored. The result is 1 once the control instance exists.
            // Otherwise it is 0, after a Windows Forms message box that blocks the calling thread
            // until the user dismisses it.
            try
            {
                // GetTypeFromCLSID by itself does not fail for an unregistered class. The
                // COMException for a missing or unregistered control surfaces from CreateInstance
                // on the next line and is caught below.
                Type proType = Type.GetTypeFromCLSID(new Guid("8ACCD1DA-5A01-11D6-9D06-00508BA9EC4E"));
                obj = Activator.CreateInstance(proType);

                return 1;
            }
            catch (Exception ex) { System.Windows.Forms.MessageBox.Show(ex.Message); return 0; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only clears the reference. The runtime releases the COM object whenever it collects
            // the wrapper, and any later reading call needs a fresh CAInit.
            obj = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int id, string pass_word, string encoding)
        {
            // Ignores id, pass_word and encoding and sends nothing to the control. Callers get 1
            // without any device check.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCertInfo()
        {
            // Calls the control's EnumCert with no arguments. Everything downstream parses the
            // text of this one result.
            Object o = obj.GetType().InvokeMember("EnumCert", System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[] { });

            // Keeps only the text before the first "OK". If "OK" is absent, IndexOf gives -1 and
            // Substring(0, -1) throws ArgumentOutOfRangeException, which reaches the caller.
            int substrcount = o.ToString().IndexOf("OK");
            string substr = o.ToString().Substring(0, substrcount);
            // Takes the text starting two characters after the first underscore, through to the
            // end. Example: "AB_xyzDATA" has its underscore at 2, so it starts at 4 with length
            // 10-2-2=6 and returns "yzDATA". With no underscore, IndexOf is -1, so "XYZ" gives
            // start 1 and length 2, which is "YZ".
            string envelmedcert = substr.Substring(substr.IndexOf("_") + 2, substr.Length - substr.IndexOf("_") - 2);

            return envelmedcert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string InvokeCertProperty(string envelmedcert, string func)
        {
            // func is a selector code. XTYQSJ, SYQ and GYQ each pass only envelmedcert to the
            // control's GetCertProperty. Any other code returns "" without calling the control,
            // and ReadCertContent relies on that "" result.
            if (func == "XTYQSJ")
            {
                Object xtobj = obj.GetType().InvokeMember("GetCertProperty", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[] { envelmedcert });
                return xtobj.ToString();
            }
            else if (func == "SYQ")
            {
                // The SYQ branch reads the property twice with the same argument, and the text it
                // returns always comes from the first read.
                Object begintime = obj.GetType().InvokeMember("GetCertProperty", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[] { envelmedcert });

                Object nowtime = obj.GetType().InvokeMember("GetCertProperty", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[] { envelmedcert });

                if ((begintime) == (nowtime))
                {
                    return begintime.ToString();
                }
                else
                {
                    return begintime.ToString();
                }
            }
            else if (func == "GYQ")
            {
                // A null result from the control would make ToString throw here. An empty string
                // passes through and triggers the fallback in ReadCertContent.
                Object endtime = obj.GetType().InvokeMember("GetCertProperty", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.InvokeMethod, null, obj, new object[] { envelmedcert });
                return endtime.ToString();
            }
            else return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string InvokeCertMethod(string getmy, string returnvalue)
        {
            // For "mysn" the lookup tries properties in a fixed order, mytype, then mymail, then
            // mysn, and returns the first non-empty one. Example: if mytype is "" and mymail is
            // "a", the result is "a" and mysn is never read.
            if (returnvalue == "mysn")
            {
                Object mytype = obj.GetType().InvokeMember("GetMyProperty", BindingFlags.InvokeMethod, null, obj, new object[] { getmy, "mytype" });
                if (mytype.ToString() != "")
                {
                    return mytype.ToString();
                }

                Object mymail = obj.GetType().InvokeMember("GetMyProperty", BindingFlags.InvokeMethod, null, obj, new object[] { getmy, "mymail" });
                if (mymail.ToString() != "")
                {
                    return mymail.ToString();
                }

                Object mysn = obj.GetType().InvokeMember("GetMyProperty", BindingFlags.InvokeMethod, null, obj, new object[] { getmy, "mysn" });

                return mysn.ToString();

            }
            else
            {
                // Any other returnvalue is passed unchanged as the property name to the control's
                // GetMyProperty. That is how callers ask for "mydnname", "myenddate", "myalg" or
                // other names.
                Object mydnname = obj.GetType().InvokeMember("GetMyProperty", BindingFlags.InvokeMethod, null, obj, new object[] { getmy, returnvalue });

                return mydnname.ToString();
            }
        }

        private string ReadCertContent(string envelmedcert)
        {
            // Prefers the GYQ property. Only when that yields an empty string does it fall back to
            // XTYQSJ, so the result is empty only if both are empty.
            string certinfo = InvokeCertProperty(envelmedcert, "GYQ");
            if (certinfo == "")
            {
                certinfo = InvokeCertProperty(envelmedcert, "XTYQSJ");
            }
            return certinfo;
        }

        private void SelectAlgorithm(string certinfo)
        {
            // Reads the "myalg" property from the certificate content. The comparison with "SM2"
            // is exact and case-sensitive.
            string algorithm = InvokeCertMethod(certinfo, "myalg");
            // "SM2" maps to 1026. Any other text, including an empty string, maps to 8194.
            int algid = algorithm == "SM2" ? 1026 : 8194;
            // SetAlgorithm changes the control's state for the Encode or Decode call that follows.
            // GetEncryptSK and GetDecryptSK therefore call this first.
            obj.GetType().InvokeMember("SetAlgorithm", BindingFlags.InvokeMethod, null, obj, new object[] { algid });
        }

        private void ShowLastError()
        {
            // Reads the control's last error text after each Encode or Decode, whether or not that
            // call succeeded.
            Object lasterror = obj.GetType().InvokeMember("GetLastError", BindingFlags.InvokeMethod, null, obj, new object[] { });
            // Shows the text with a "Result: " prefix in a modal message box, so the encrypt and
            // decrypt overrides block until the user closes it.
            System.Windows.Forms.MessageBox.Show("Result: " + lasterror.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // No exception handling here. A missing "OK" in the enumeration text or a null obj
            // propagates to the caller.
            string envelmedcert = ReadCertInfo();

            string certinfo = ReadCertContent(envelmedcert);

            // "GYQ" is not the "mysn" code, so InvokeCertMethod takes its general branch and asks
            // GetMyProperty for a property named "GYQ" on the certificate content.
            string mysn = InvokeCertMethod(certinfo, "GYQ");

            return mysn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            // Any exception, including a missing device or a null obj, is turned into "". Callers
            // cannot tell a failure from an empty unit name.
            try
            {
                string envelmedcert = ReadCertInfo();

                string certinfo = ReadCertContent(envelmedcert);

                string mydnname = InvokeCertMethod(certinfo, "mydnname");

                return mydnname;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string envelmedcert = ReadCertInfo();

            string certinfo = ReadCertContent(envelmedcert);

            // The end date comes back as the control's text for the "myenddate" property,
            // unparsed.
            string endtime = InvokeCertMethod(certinfo, "myenddate");

            return endtime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string neusoft_result)
        {
            // The parameter is not used. The result matches GetCertUnitName, except that
            // exceptions here propagate instead of becoming "".
            string envelmedcert = ReadCertInfo();

            string certinfo = ReadCertContent(envelmedcert);

            string mydnname = InvokeCertMethod(certinfo, "mydnname");

            return mydnname;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Returns the certificate content exactly as ReadCertContent produced it, with no
            // extra formatting.
            string envelmedcert = ReadCertInfo();

            string certinfo = ReadCertContent(envelmedcert);

            return certinfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short MessageDigestAlg)
        {
            string envelmedcert = ReadCertInfo();

            // Signs using the trimmed enveloped string from ReadCertInfo, not the ReadCertContent
            // result. Only that string and data are passed to the control's Sign, so
            // MessageDigestAlg has no effect here.
            Object Signresult = obj.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, obj, new object[] { envelmedcert, data });
            // An empty signature becomes the failure marker string. Any other text, error-looking
            // or not, is returned as the signature.
            if (Signresult.ToString() == "")
            {
                return "NeuFalse";
            }
            else return Signresult.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string signed, string strInFileOrData, string neusoft_result, short InDataEncodingType, string OutFilePath, short OutDataEncoding, short MessageDigestAlg)
        {
            string envelmedcert = ReadCertInfo();

            // The XTYQSJ property of the enveloped certificate becomes the first argument to
            // Verify, followed by signed and the third parameter. The remaining parameters are not
            // sent.
            string mydnname = InvokeCertProperty(envelmedcert, "XTYQSJ");

            Object Verifyresult = obj.GetType().InvokeMember("Verify", BindingFlags.Default | BindingFlags.InvokeMethod, null, obj, new object[] { mydnname, signed, neusoft_result });
            // Success requires the exact text "VerifySignature success". Any other text, including
            // a difference in case, produces the false marker.
            if ((Verifyresult).ToString() == "VerifySignature success")
            {
                return "NeuTrue";
            }
            else
            {
                return "NeuFalse";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            // Produces the same value as GetCertConext, through the same two reads.
            string envelmedcert = ReadCertInfo();

            string ecert = ReadCertContent(envelmedcert);

            return ecert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strInFileOrData, string OutFilePath)
        {
            string certinfo;
            // OutFilePath is read as an input here. If a file exists at that path, its text is
            // used as the certificate content and the device is not read. File.Exists returns
            // false for null or empty paths, so those fall through to the device.
            if (File.Exists(OutFilePath))
            {
                ShowLog("GetEncryptSK: certificate read from file");
                // Removes every CR and LF so a line-wrapped certificate file becomes one string.
                // Example: "ABC\r\nDEF\n" becomes "ABCDEF".
                certinfo = File.ReadAllText(OutFilePath).Replace("\r", "").Replace("\n", "");
            }
            else
            {
                ShowLog("GetEncryptSK: certificate read from device");
                string envelmedcert = ReadCertInfo();
                certinfo = ReadCertContent(envelmedcert);
            }

            // The algorithm comes from the same certificate content that Encode receives. It must
            // be set before Encode runs.
            SelectAlgorithm(certinfo);

            // Encode takes the certificate content and the caller's data. Its result text is
            // returned unchanged after the error dialog.
            Object encryptresult = obj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, obj, new object[] { certinfo, strInFileOrData });

            ShowLastError();

            return encryptresult.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string CiphertextData)
        {
            string envelmedcert = ReadCertInfo();

            string certinfo = ReadCertContent(envelmedcert);

            SelectAlgorithm(certinfo);

            // Decode receives the trimmed enveloped string, while the algorithm above was chosen
            // from the certificate content. The trailing ToString already makes the value a
            // string, so the ToString on return only hands it back.
            Object decryptresult = obj.GetType().InvokeMember("Decode", BindingFlags.InvokeMethod, null, obj, new object[] { envelmedcert, CiphertextData }).ToString();

            ShowLastError();

            return decryptresult.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Returns JavaScript source as text. UseCustomLayOut selects between two script
            // variants, and both declare the same set of page globals.
            StringBuilder html = new StringBuilder();

            if (UseCustomLayOut)
            {
                html.AppendLine("var m_appId = \"\";");
                html.AppendLine("var m_ReturnValue = \"\";//函数返回值");

                html.AppendLine("var ESP32X = 0;");
                html.AppendLine("var ESPOBJ = null;");
                html.AppendLine("var ESP42WK = \"WX\";");
                html.AppendLine("var l_DN = \"\";");
                html.AppendLine("var l_Cert = \"\";");//证书主题
                html.AppendLine("var l_Status = \"\";");//证书状态 
                html.AppendLine("var l_ValidDate = \"\";");//证书有效期止                 
                html.AppendLine("var l_SN = \"\";");//证书序列号
                html.AppendLine("var l_enc_cert = \"\";");

                html.AppendLine("//初始化证书");
                // In this variant initialization always reports 1 and touches no control.
                html.AppendLine("function esp_init_cert(serial_num, machine_chip, setpassword, encoding) {");
                html.AppendLine("    return 1;");
                html.AppendLine("}");

                html.AppendLine("//签名");
                html.AppendLine("function esp_Sign(strInFileOrData,id, SignDataEncodingType, SignType, SignatureType, HashAlgorithmOID, strCertSN, sc_algo_oid, base64_Encoded) {");
                // The sign, verify and envelope functions in this variant call helpers such as
                // DatainternalKeyRandom, DataExternalKeySign, combatKey and getEnvelopedCert. The
                // page must already define these.
                html.AppendLine("    var sRandom=DatainternalKeyRandom(strInFileOrData);");
                html.AppendLine("    var signresult=DataExternalKeySign(getEnvelopedCert(),sRandom);");
                html.AppendLine("    return  combatKey(signresult,getEnvelopedCert(),id);");
                html.AppendLine("}");

                html.AppendLine("//签名数据验证");
                html.AppendLine("function esp_Verify(signed, SignCertNo, strInFileOrData, id, InDataEncodingType, OutFilePath, OutDataEncoding,strYib64, SignatureType,HashAlgorithmOID) {");
                // Unpacks the combined value for id. It then trims it and keeps the part before
                // the first "????" separator.
                html.AppendLine("    var envelopedata=_Decombine_Data(signed,id);");
                html.AppendLine("    envelopedata=envelopedata.replace(/(^\\s*)|(\\s*$)/g, \"\");");
                html.AppendLine("    var splitdata=envelopedata.split(\"????\");");
                html.AppendLine("    var InKeyData=DatainternalKeyFinally(strInFileOrData);");
                // Joins the first segment and the output of instance.authxdataoutexc with a
                // "|||||||" separator to form the data passed to DataExternalKeyVerify.
                html.AppendLine("    var strEnvelopedData=splitdata[0]+\"|||||||\"+instance.authxdataoutexc();");
                html.AppendLine("    var result=DataExternalKeyVerify(strEnvelopedData,InKeyData);");
                html.AppendLine("    return result;");
                html.AppendLine("}");


                html.AppendLine("//获取用户证书ENV格式字串");
                html.AppendLine("function esp_get_enc_cert(serial_num, Keytype, TokenType){");
                html.AppendLine("    //签名证书 序列号 解密证书 用户ID 用户机构代码 ");
                html.AppendLine("    //VAR Envenlope=instance.authxdataoutenc();");
                html.AppendLine("    var Envenlope=getEnvelopedCert();");
                // Returns the "ECERT=" attribute of the enveloped certificate, which ties in with
                // ZhengShuType returning "ECERT".
                html.AppendLine("    var result=instance.DN_Attribute(Envenlope,\"ECERT=\");");
                html.AppendLine("    return result;");
                html.AppendLine("}");

                html.AppendLine("//数字信封加密");
                html.AppendLine("function esp_EnvelopAndSign(strInFileOrData, id, SignDataEncodingType, SignType, SignatureType, HashAlgorithmOID, sc_algo_oid, ssl, encryptoid, base64_Encoded) {");
                html.AppendLine("    var Envenlope=getEnvelopedCert();");
                html.AppendLine("    var dataSkrandom=DatainternalKeyRandom(strInFileOrData);");
                html.AppendLine("    var data=DataExternalKeyRandomEncode(Envenlope,dataSkrandom);");
                html.AppendLine("    return data;");
                html.AppendLine("}");

                html.AppendLine("//数字信封解密");
                html.AppendLine("function esp_DevelopAndVerify(Envelope, Id, InEncodingType, OutFilePath, OutDataEncoding, SignCertBase64, Decodeoid, SignatureType, digestOID, EncodefileAlgo, base64_decoded){");
                html.AppendLine("    var Envenlope=getEnvelopedCert();");
                // The envelope is expected in "????"-separated parts, and only the second part,
                // index 1, is decrypted.
                html.AppendLine("    var userEntelope=Envelope.split(\"????\");");
                html.AppendLine("    var inData=userEntelope[1];");
                html.AppendLine("    var outData=instance.authxdataoutenc();");
                html.AppendLine("    var result=DataExternalKeyRandomDecode(Envenlope,inData,outData);");
                html.AppendLine("    return result;");
                html.AppendLine("}");

                html.AppendLine("function esp_LoadSVS(serverURL) {");
                html.AppendLine("    ");
                // The three results are combined with +. Numbers are summed and strings are
                // concatenated.
                html.AppendLine("    var resultA = instance.sysinit();"); 
                html.AppendLine("    var resultB = instance.selectdevice(\"默认设备\",\"91097e71\");");
                html.AppendLine("    var resultC = instance.findsymdevice();");
                html.AppendLine("    var result = resultA + resultB + resultC;");
                // Passes only when the combined value compares loosely equal to "1". Example:
                // numeric results 1, 0, 0 sum to 1 and pass, while 1, 1, 1 sum to 3 and fail.
                html.AppendLine("    if (result != \"1\") {");
                html.AppendLine("        alert(\"设备初始化失败：\" + result);");
                html.AppendLine("        return -1;");
                html.AppendLine("    }");
                html.AppendLine("    else {");
                html.AppendLine("        return 1;");
                html.AppendLine("    }");
                html.AppendLine("}");

                // The functions above only read instance when they are called, so declaring it
                // after them works as long as nothing calls them before this line runs.
                html.AppendLine("var instance = new Object();");
                html.AppendLine("//证书密文");
                html.AppendLine("instance.E_cert = \"\";");
                html.AppendLine("//认证请求信息");
                html.AppendLine("instance.auth_x_data_in = \"\";");
                html.AppendLine("//与之对应的通信对称密钥分量");
                html.AppendLine("instance.outsc = null;");
                html.AppendLine("//认证请求服务器对应的证书");
                html.AppendLine("instance.auth_x_data_outenc = \"\";");
                html.AppendLine("//认证请求服务器对应签名证书");
                html.AppendLine("instance.auth_x_data_outsign = \"\";");
                html.AppendLine("//认证请求服务器对应加密证书");
                html.AppendLine("instance.auth_x_data_outenc = \"\";");
            }
            else
            {
                html.AppendLine("var m_appId = \"\";");
                html.AppendLine("var m_ReturnValue = \"\";//函数返回值");

                html.AppendLine("var ESP32X = 0;");
                html.AppendLine("var ESPOBJ = null;");
                html.AppendLine("var ESP42WK = \"WX\";");
                html.AppendLine("var l_DN = \"\";");
                html.AppendLine("var l_Cert = \"\";");//证书主题
                html.AppendLine("var l_Status = \"\";");//证书状态 
                html.AppendLine("var l_ValidDate = \"\";");//证书有效期止                 
                html.AppendLine("var l_SN = \"\";");//证书序列号
                html.AppendLine("var l_enc_cert = \"\";");

                // Resets the cached certificate globals and then inserts the control before the
                // espTrigger element. Both espTable and espTrigger must exist, and EpClientObj
                // emits both. If either is missing, the function alerts and returns ESP42WK.
                html.AppendLine("function esp_LoadEsp(){");
                html.AppendLine("l_DN = \"\";");
                html.AppendLine("l_Cert = \"\";");
                html.AppendLine("l_Status = \"\";");
                html.AppendLine("l_ValidDate = \"\";");
                html.AppendLine("l_SN = \"\";");

                html.AppendLine("l_enc_cert = \"\";");
                html.AppendLine("var oESP = null;");
                html.AppendLine("var tmpDoc = null;");
                html.AppendLine("var tableName = \"espTable\";");
                html.AppendLine("var triggerName = \"espTrigger\";");
                html.AppendLine("var strMsg = \"\";");

                html.AppendLine("if (!(getId(tableName))) {");
                html.AppendLine("strMsg = \"警告:找不到ESP插入表，称为\\\"\" + tableName + \"\\\"!\";");
                html.AppendLine("alert(strMsg);");
                html.AppendLine("return ESP42WK;");
                html.AppendLine("}");
                html.AppendLine("var table = document.getElementById(tableName);");

                html.AppendLine("if (!(getId(triggerName))) {");
                html.AppendLine("strMsg = \"警告:找不到问题接收详细数据，称为\\\"\" + triggerName + \"\\\"!\";");
                html.AppendLine("alert(strMsg);");
                html.AppendLine("return ESP42WK;");
                html.AppendLine("}");
                html.AppendLine("tmpDoc = document.getElementById(triggerName);");

                html.AppendLine("var attrID;");
                html.AppendLine("var attrLocation;");
                html.AppendLine("var attrAltHTML;");

                html.AppendLine("attrID = \"ccaInstall\";");

                html.AppendLine("attrLocation = \"../CertOCX/weipinxuan.exe\";");

                html.AppendLine("attrAltHTML = \"您没有ESP控件\";");
                html.AppendLine("var codeBase = \"\";");
                html.AppendLine("var prog_ids = [\"IJ15OXUpS0CMrqDh.CERTOCX\", \"CERTOCX.CertOCXCtrl.1\", \"8ACCD1DA-5A01-11D6-9D06-00508BA9EC4E\", \"581660F5-461E-47D9-8603-8FE46A642E68\", \"D692498D-D2F8-4F1E-8D90-5ADF0132C987\"];");
                html.AppendLine("var classids = [\"clsid:8ACCD1DA-5A01-11D6-9D06-00508BA9EC4E\", \"clsid:581660F5-461E-47D9-8603-8FE46A642E68\", \"clsid:D692498D-D2F8-4F1E-8D90-5ADF0132C987\"];");
                html.AppendLine("var objectparam = \"\";");
                // isIE must be defined by the page. In IE one object tag is inserted for every
                // class id, and all of them carry the same id, "ccaInstall".
                html.AppendLine("if (isIE()) {");
                html.AppendLine("for (var i = 0; i < classids.length; i++) {");
                html.AppendLine("objectparam = \"<object id='\" + attrID + \"' classid='\" + classids[i] + \"' codebase='\" + codeBase + \"' \";");
                html.AppendLine("objectparam += \"location='\" + attrLocation + \"' style='display:block;' >\";");
                html.AppendLine("objectparam += \"<param name='Autorun' value='Yes'></param>\";");
                html.AppendLine("objectparam += \"<param name='X-UA-Compatible' value='IE=EmulateIE7'></param>\";");
                html.AppendLine("objectparam += \"<div style='background-color:gray; display:block'>\";");
                html.AppendLine("objectparam += attrAltHTML + \"</div></object>\";");
                html.AppendLine("tmpDoc.insertAdjacentHTML('BeforeBegin', objectparam);");
                html.AppendLine("}");
                html.AppendLine("}");
                html.AppendLine("else {");
                // Other browsers try prog ids in order and stop at the first one that does not
                // throw. If a "ccaInstall" element already exists, the id is registered on it
                // through addCAObject as CA1, CA2 and so on. Otherwise an embed element is
                // created.
                html.AppendLine("for (var i = 0; i < prog_ids.length; i++) {");
                html.AppendLine("try {");
                html.AppendLine("if (document.getElementById(attrID)) {");
                html.AppendLine("document.getElementById(attrID).addCAObject(prog_ids[i], \"CA\" + (i + 1), 1);");
                html.AppendLine("}");
                html.AppendLine("else {");
                html.AppendLine("var temp = document.createElement(\"embed\");");
                html.AppendLine("temp.outerHTML = \"<embed id='\" + attrID + \"' type='application/ccas-x' progid='\" + prog_ids[i] + \"' enableappinstallation='true' name='CA1' enableremotequery='true' style='display:block;' autorun='Yes'></embed><div style='background-color:gray;display:block'></div>\";");
                html.AppendLine("tmpDoc.insertAdjacentElement('BeforeBegin', temp);");
                html.AppendLine("}");
                html.AppendLine("break;");
                html.AppendLine("}");
                html.AppendLine("catch (e) {");
                // A failure on the first prog id moves on to the next. A failure on any later id
                // writes a download prompt into the page and ends the loop.
                html.AppendLine("if (0 == i) {");
                html.AppendLine("continue;");
                html.AppendLine("}");
                html.AppendLine("strMsg = \"非IE内核浏览器（包括火狐Firefox、谷歌Chrome、 Safari 以及傲游 、猎豹 、世界之窗 、360 、QQ浏览器）为了增加证书功能。\";");
                html.AppendLine("strMsg += \"<table width=1024 height=276 cellpadding=0 cellspacing=0>\";");
                html.AppendLine("strMsg += \"<tr height='276'>\";");
                html.AppendLine("strMsg += \"<td width='361'>&nbsp;</td>\";");
                html.AppendLine("strMsg += \"<td align='center' width='618'><a href='../CertOCX/weipinxuan.exe'><img src='../CertOCX/ccadown.png' border='0' width='296' height='154' /> </a></td>\";");
                html.AppendLine("strMsg += \"<td width='42'>&nbsp;</td>\";");
                html.AppendLine("strMsg += \"</tr>\";");
                html.AppendLine("strMsg += \"</table>\";");
                html.AppendLine("document.write(strMsg);");
                html.AppendLine("break;");
                html.AppendLine("}");
                html.AppendLine("}");
                html.AppendLine("}");
                html.AppendLine("return ESP42WK;");
                html.AppendLine("}");

                html.AppendLine("function getId(id) {");
                html.AppendLine("return document.getElementById(id);");
                html.AppendLine("}");

                html.AppendLine("function esp_accept_cert(strEnvelopCert, objname) {");
                html.AppendLine("strEnvelopCert = strEnvelopCert;");
                html.AppendLine("var strMsg = \"\";");
                // Builds the JSON body by concatenating strEnvelopCert into a one-field object and
                // posts it to a fixed relative path. The function itself returns nothing.
                html.AppendLine("var lPostUrl = '/CallSystem/cert/add-cert.html';");
                html.AppendLine("var data = '{\"envelopedCert\":\"' + strEnvelopCert + '\"}';");
                html.AppendLine("var lResult = '';");
                html.AppendLine("$.ajax({");
                html.AppendLine("type: \"POST\",");
                html.AppendLine("async: 'false',");
                html.AppendLine("url: lPostUrl,");
                html.AppendLine("dataType: \"text\",");
                html.AppendLine("data: data,");
                html.AppendLine("success: function(json) {");
                html.AppendLine("return true;");
                html.AppendLine("},");
                html.AppendLine("error: function(rs) {");
                html.AppendLine("return false;");
                html.AppendLine("}");
                html.AppendLine("});");
                html.AppendLine("}");

                html.AppendLine("function esp_init_cert(serial_num, machine_chip, setpassword, encoding) {");
                // oESP is assigned here without a local declaration, so it becomes page-global.
                // esp_get_enc_cert uses that global without looking the element up, so it needs
                // esp_init_cert to have run first.
                html.AppendLine("oESP = document.getElementById(\"ccaInstall\");");

                // An empty machine_chip uses CA_Init with three arguments. Any other value uses
                // CA_InitEx with the chip passed first.
                html.AppendLine("if (machine_chip == '') {");
                html.AppendLine("m_ReturnValue = oESP.CA_Init(serial_num, setpassword, encoding);");
                html.AppendLine("}");
                html.AppendLine("else {");
                html.AppendLine("m_ReturnValue = oESP.CA_InitEx(machine_chip, serial_num, setpassword, encoding);");
                html.AppendLine("}");
                // Any result of zero or below counts as failure, gives an alert, and returns 0.
                html.AppendLine("if (m_ReturnValue <= 0) {");
                html.AppendLine("alert(\"初始化CA接口失败,请确认是否已经插入正确的Key并正确安装了CA驱动程序。\");");
                html.AppendLine("return 0;");
                html.AppendLine("}");

                html.AppendLine("return 1;");
                html.AppendLine("}");

                html.AppendLine("function esp_get_enc_cert(serial_num, Keytype, TokenType) {");
                html.AppendLine("var certObj = oESP.EnumCert(serial_num);");

                // These four device codes end the call with "NoEnvelCert" and leave the matching
                // message in m_ReturnValue.
                html.AppendLine("if ((certObj == \"NONEED\") || (certObj == \"NOUSER\") || (certObj == \"E-ERROR\") || (certObj == \"DEVICEERR\")) {");
                html.AppendLine("m_ReturnValue = esp_errmsg(certObj);");
                html.AppendLine("return \"NoEnvelCert\";");
                html.AppendLine("}");
                // MOREUSER1 asks the user to confirm a login. After a successful CA_Login the
                // certificates are enumerated again. Declining or a failed login returns
                // "NoEnvelCert".
                html.AppendLine("if (certObj == \"MOREUSER1\") {");
                html.AppendLine("m_ReturnValue = esp_errmsg(certObj);");
                html.AppendLine("if (confirm(m_ReturnValue)) {");
                html.AppendLine("if (oESP.CA_Login()) {");
                html.AppendLine("certObj = oESP.EnumCert(serial_num);");
                html.AppendLine("}");
                html.AppendLine("else {");
                html.AppendLine("return \"NoEnvelCert\";");
                html.AppendLine("}");
                html.AppendLine("}");
                html.AppendLine("else {");
                html.AppendLine("return \"NoEnvelCert\";");
                html.AppendLine("}");
                html.AppendLine("}");

                html.AppendLine("if (certObj == \"MOREUSER2\") {");
                html.AppendLine("m_ReturnValue = esp_errmsg(certObj);");
                html.AppendLine("if (confirm(m_ReturnValue)) {");
                // For MOREUSER2, certObj becomes whatever CA_Login returns, and the substring step
                // below parses that value.
                html.AppendLine("certObj = oESP.CA_Login();");
                html.AppendLine("}");
                html.AppendLine("else {");
                html.AppendLine("return \"NoEnvelCert\";");
                html.AppendLine("}");
                html.AppendLine("}");

                // Drops the first three and the last two characters. Example: "ab_CERTxy" has
                // length 9, so substring(3, 7) gives "CERT".
                html.AppendLine("var envelopecert = certObj.substring(3, (certObj.length - 2));");

                html.AppendLine("var enc_cert = oESP.GetCertProperty(envelopecert, \"ECERT\");");

                html.AppendLine("l_enc_cert = enc_cert;");

                // An empty encryption certificate gives an alert and "NoEnvelCert". Otherwise the
                // certificate text is returned and is also cached in l_enc_cert.
                html.AppendLine("if (enc_cert == \"\") {");
                html.AppendLine("m_ReturnValue = \"函数getSelfCertEnvelop中enc_cert未获取到加密证书\";");
                html.AppendLine("alert(m_ReturnValue);");
                html.AppendLine("return \"NoEnvelCert\";");
                html.AppendLine("}");
                html.AppendLine("else {");
                html.AppendLine("return enc_cert;  // 返回单株证书数据");
                html.AppendLine("}");
                html.AppendLine("return m_ReturnValue;");
                html.AppendLine("}");

                // Maps a status code to a message through independent if statements and returns
                // the result in m_ReturnValue. An unknown code leaves m_ReturnValue as the
                // previous call set it, so that older text is returned.
                html.AppendLine("function esp_errmsg(code) {");
                html.AppendLine("if (code == \"NOUSER\") {");
                html.AppendLine("m_ReturnValue = \"没有证书\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"MOREUSER1\") {");
                html.AppendLine("m_ReturnValue = \"当前没有证书容器是活动的，请登录\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"MOREUSER2\") {");
                html.AppendLine("m_ReturnValue = \"您需要验证您的密码吗？\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"NOLOGIN\") {");
                html.AppendLine("m_ReturnValue = \"证书容器尚未处于登录状态，签名将自动弹出登录窗口提示用户登录\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"DEVICEERR\") {");
                html.AppendLine("m_ReturnValue = \"当前证书没有插入或证书无效\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-DataInvalid\") {");
                html.AppendLine("m_ReturnValue = \"证书数据Data为空\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-EnvelopCertInvalid\") {");
                html.AppendLine("m_ReturnValue = \"证书信封为空\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-ENVELOPUNITCODE\") {");
                html.AppendLine("m_ReturnValue = \"签名与验证签名时的机构代码要对应\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"DISCARDATTACHETYPE\") {");
                html.AppendLine("m_ReturnValue = \"弃用属性扩展域名属性\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"DISCARDATTACHEVALUE\") {");
                html.AppendLine("m_ReturnValue = \"弃用属性扩展域名属性值\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-File\") {");
                html.AppendLine("m_ReturnValue = \"包含压缩的文件信息错误，或复合文档格式错误\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-Stream\") {");
                html.AppendLine("m_ReturnValue = \"流文件格式错误\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-WordFileDatsInValid\") {");
                html.AppendLine("m_ReturnValue = \"WORD文件解析出错\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-ExcelFileDatsInValid\") {");
                html.AppendLine("m_ReturnValue = \"Excel文件解析出错\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-PowerPointFileDatsInValid\") {");
                html.AppendLine("m_ReturnValue = \"PPT文件解析出错\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-OutFileIsNote\") {");
                html.AppendLine("m_ReturnValue = \"保存文件路径错误\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-FaildMyCert\") {");
                html.AppendLine("m_ReturnValue = \"获取证书域失败\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-DataNo\") {");
                html.AppendLine("m_ReturnValue = \"数字信封无原始数据\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-OK\") {");
                html.AppendLine("m_ReturnValue = \"成功\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-AccountVerifyErr\") {");
                html.AppendLine("m_ReturnValue = \"解密/签名认证远程身份错误\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-UpdateNOW\") {");
                html.AppendLine("m_ReturnValue = \"证书型介质出错\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-UpdateNO\") {");
                html.AppendLine("m_ReturnValue = \"无个人证书更新操作\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"NOSELCERT\") {");
                html.AppendLine("m_ReturnValue = \"没有可供选择的个人证书\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"NONEED\") {");
                html.AppendLine("m_ReturnValue = \"没有对应的加密证书\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-STATUSERR\") {");
                html.AppendLine("m_ReturnValue = \"证书吊销 暂停 过期\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-DataInvalid\") {");
                html.AppendLine("m_ReturnValue = \"证书数据Data为空\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-ClientCertInvalid\") {");
                html.AppendLine("m_ReturnValue = \"签名证书为空\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-PINErr\") {");
                html.AppendLine("m_ReturnValue = \"证书PIN码错误\";");
                html.AppendLine("}");
                html.AppendLine("if (code == \"E-UserCancel\") {");
                html.AppendLine("m_ReturnValue = \"用户取消\";");
                html.AppendLine("}");
                html.AppendLine("return m_ReturnValue;");
                html.AppendLine("}");

                html.AppendLine("function esp_Sign(strInFileOrData, id, SignDataEncodingType, SignType, SignatureType, HashAlgorithmOID, strCertSN, sc_algo_oid, base64_Encoded) {");
                html.AppendLine("oESP = document.getElementById(\"ccaInstall\");");

                // IsHasCA is checked before any signing. Without the control installed, the
                // function alerts and returns "NEUFALSE".
                html.AppendLine("if (!oESP.IsHasCA()) {");
                html.AppendLine("alert(\"对不起，您需要先安装签名控件！\");");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");

                // Strips leading and trailing whitespace so the signed text matches what
                // esp_Verify later trims.
                html.AppendLine("strInFileOrData = strInFileOrData.replace(/(^\\s*)|(\\s*$)/g, \"\");");

                html.AppendLine("var sSignedData = oESP.SignPkcs7Detach(strInFileOrData, id, SignType, SignatureType, HashAlgorithmOID, strCertSN, sc_algo_oid, base64_Encoded);");
                html.AppendLine("var sSignCert = oESP.GetSignCertChain();");

                // An empty signature is reported through esp_errmsg(""), which is no known code.
                // The alert therefore shows whatever message m_ReturnValue last held.
                html.AppendLine("if ((sSignedData.length == 0)){");
                html.AppendLine("alert(esp_errmsg(sSignedData));");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");
                html.AppendLine("if ((sSignCert.length == 0)) {");
                html.AppendLine("alert(esp_errmsg(sSignedData));");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");
                html.AppendLine("var envelopedata=getEnvelopedCert ();");

                // The output has three parts separated by "????": the detached signature, the
                // signing certificate chain, and the enveloped certificate. esp_Verify splits on
                // the same separator in that order.
                html.AppendLine("var retVal = sSignedData + \"????\" + sSignCert + \"????\" + envelopedata;");
                html.AppendLine("return retVal;");
                html.AppendLine("}");

                html.AppendLine("function esp_Verify(signed, SignCertNo, strInFileOrData, id, InDataEncodingType, OutFilePath, OutDataEncoding, strYib64, SignatureType, HashAlgorithmOID) {");
                html.AppendLine("oESP = document.getElementById(\"ccaInstall\");");
                html.AppendLine("if (!oESP.IsHasCA()) {");
                html.AppendLine("m_ReturnValue = \"对不起，您需要先安装签名控件！\";");
                html.AppendLine("alert(m_ReturnValue);");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");
                html.AppendLine("var retVal;");
                html.AppendLine("signed = signed.replace(/(^\\s*)|(\\s*$)/g, \"\");");
                // signed must contain at least two "????" separators. Otherwise envelopedata is
                // undefined and reading its length below throws.
                html.AppendLine("var arr = signed.split(\"????\");");
                html.AppendLine("var p7detachData = arr[0];");
                html.AppendLine("var signedcert=arr[1];");
                html.AppendLine("var envelopedata=arr[2];");

                html.AppendLine("retVal = oESP.VerifyPkcs7Detach(p7detachData, signedcert, SignatureType, strInFileOrData, HashAlgorithmOID);");

                // Only the exact text "E-OK" counts as a valid signature. Any other code is shown
                // through esp_errmsg and returns "NEUFALSE".
                html.AppendLine("if (retVal != \"E-OK\")");
                html.AppendLine("{");
                html.AppendLine("m_ReturnValue = esp_errmsg(retVal);");
                html.AppendLine("alert(m_ReturnValue);");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");

                html.AppendLine("var VdSignedData = oESP.GetOriginalData(strInFileOrData, InDataEncodingType, OutFilePath, OutDataEncoding, strYib64);");

                // The result is "E-OK", then "#####", then the original data from GetOriginalData,
                // then the certificate text extracted below.
                html.AppendLine("retVal += \"#####\" + VdSignedData;");

                html.AppendLine("var len = envelopedata.length;");
                html.AppendLine("var index = envelopedata.indexOf(\"E-OK#\");");
                // JavaScript substring swaps its arguments when start is greater than end, so this
                // keeps the text after "E-OK#". Example: "E-OK#CERT" has len 9 and index 0, so
                // substring(9, 5) gives "CERT". If the marker is absent, index is -1 and the text
                // starts at position 4.
                html.AppendLine("var findcert = envelopedata.substring(len, index + 5);");
                html.AppendLine("retVal += findcert;");
                html.AppendLine("return retVal;");
                html.AppendLine("}");
                html.AppendLine("function esp_EnvelopAndSign(strInFileOrData, id, SignDataEncodingType, SignType, SignatureType, HashAlgorithmOID, sc_algo_oid, ssl, encryptoid, base64_Encoded) {");
                // Trims once before the control check and again after it, so the data given to
                // Encrypt carries no surrounding whitespace.
                html.AppendLine("strInFileOrData = strInFileOrData.replace(/(^\\s*)|(\\s*$)/g, \"\");");
                html.AppendLine("oESP = document.getElementById(\"ccaInstall\");");
                html.AppendLine("if (!oESP.IsHasCA()) {");
                html.AppendLine("alert(\"对不起，您需要先安装签名控件！\");");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");

                html.AppendLine("strInFileOrData = strInFileOrData.replace(/(^\\s*)|(\\s*$)/g, \"\");");
                html.AppendLine("var sDevelopdata = oESP.Encrypt(strInFileOrData, id, SignDataEncodingType, SignType, SignatureType, HashAlgorithmOID, sc_algo_oid, ssl, encryptoid, base64_Encoded);");
                html.AppendLine("var envelopedata = oESP.GetEnvelopedData();");
                html.AppendLine("var sSignCert = oESP.GetSignCertChain();");
                // Only NONEED, NOLOGIN and DEVICEERR count as failures. Any other text from
                // Encrypt, including other codes known to esp_errmsg, is packed as a successful
                // result.
                html.AppendLine("if ((sDevelopdata == \"NONEED\") || (sDevelopdata == \"NOLOGIN\")||(sDevelopdata==\"DEVICEERR\")) {");
                html.AppendLine("alert(esp_errmsg(sDevelopdata));");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");
                // Uses the same three-part "????" layout as esp_Sign. esp_DevelopAndVerify relies
                // on it.
                html.AppendLine("var retVal = sDevelopdata + \"????\" + sSignCert + \"????\" + envelopedata;");
                html.AppendLine("return retVal;");
                html.AppendLine("}");

                html.AppendLine("function esp_DevelopAndVerify(Envelope, Id, InEncodingType, OutFilePath, OutDataEncoding, SignCertBase64, Decodeoid, SignatureType, digestOID, EncodefileAlgo, base64_decoded) {");
                html.AppendLine("var userEntelope = Envelope.split(\"????\");");
                html.AppendLine("oESP = document.getElementById(\"ccaInstall\");");
                html.AppendLine("if (!oESP.IsHasCA()) {");
                html.AppendLine("m_ReturnValue = \"对不起，您需要先安装签名控件！\";");
                html.AppendLine("alert(m_ReturnValue);");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");
                html.AppendLine("var retVal;");
                html.AppendLine("var EnvelopeData = userEntelope[1];");
                // Part 0 is the signed data, part 1 the envelope, and part 2 the enveloped
                // certificate. The envelope must have at least three parts for the length read
                // below.
                html.AppendLine("var SignedData = userEntelope[0];");
                html.AppendLine("var envelopedata=userEntelope[2];");

                // The envelope part is passed as the signature and part 0 as the data, together
                // with the caller's signing certificate.
                html.AppendLine("retVal = oESP.VerifyPkcs7Detach(EnvelopeData, SignCertBase64, SignatureType, SignedData, digestOID);");
                html.AppendLine("if (retVal != \"E-OK\")");
                html.AppendLine("{");
                html.AppendLine("m_ReturnValue = esp_errmsg(retVal);");
                html.AppendLine("alert(m_ReturnValue);");
                html.AppendLine("return \"NEUFALSE\";");
                html.AppendLine("}");
                html.AppendLine("else");
                html.AppendLine("{");
                // On success, retVal becomes the message text for "E-OK" rather than the code
                // itself.
                html.AppendLine("retVal = esp_errmsg(retVal);");
                html.AppendLine("}");
                // Decrypt receives only the id and encoding options. Its output follows the
                // "#####" marker in the result.
                html.AppendLine("var vdencryptdata = oESP.Decrypt(Id, InEncodingType, OutFilePath, OutDataEncoding, Decodeoid, EncodefileAlgo, base64_decoded);");
                html.AppendLine("retVal +=\"#####\"+vdencryptdata;");

                html.AppendLine("var len=envelopedata.length;");
                html.AppendLine("var index=envelopedata.indexOf(\"E-OK#\");");
                // Uses the same substring rule as esp_Verify and appends the text after "E-OK#" in
                // the third part.
                html.AppendLine("var findcert=envelopedata.substring(len,index+5);");
                html.AppendLine("retVal+=findcert;");

                html.AppendLine("return retVal;");
                html.AppendLine("}");
            }

            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // This provider reports no client control name.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Matches the "ECERT" property name that the script in EpClientJS requests from the
            // control.
            return "ECERT";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The id "ccaInstall" is the element the generated script looks up. The tag is hidden,
            // so the control is never visible on the page.
            html.AppendLine("<object id=\"ccaInstall\" type=\"application/ccas-x\" progid=\"IJ15OXUpS0CMrqDh.CERTOCX\" enableappinstallation=\"true\" name=\"CA1\" enableremotequery=\"true\" style=\"display:none\" autorun=\"Yes\"></object>");

            // esp_LoadEsp requires both this element and espTrigger. Without them it alerts and
            // stops before inserting the control.
            html.AppendLine("<div style=\"width:0px;height:0px;display:none;\" id=\"espTable\"></div>");
            html.AppendLine("<div style=\"width:0px;height:0px;display:none;\" id=\"espTrigger\"></div>");
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder html = new StringBuilder();

            // This provider adds no extra script for this hook and returns an empty builder.
            return html;
        }

        #region 云签章


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetServerCer()
        {


            // This provider has no server certificate and returns an empty string.
            return ("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer2(String strEnvelopedDataEx, String strClientCert, String strInFileOrData)
        {
            // Server-side verification is not performed here. All three arguments are ignored and
            // the result is empty.
            return ("");

        }

        #endregion
        /// <summary>
        /// Server-side signing is not performed here. Both arguments are ignored and an empty
        /// string is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String SignDataOnServer(String _applicationId, short SignType)
        { return ("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetRandomData(int RandomLength)
        {

            // No random data is generated. The result is empty for any RandomLength, including
            // zero or negative values.
            return "";
        }
    }
}
