/*
 * Adapts a COM certificate client to the signing and encryption members that
 * MachineIdentity.HardwareFingerprintProvider declares, calling every client method by name
 * through reflection. CAInit must succeed first, because it creates the client object that every
 * certificate, sign, verify, encrypt and decrypt call reads. Most of those calls begin by parsing
 * a certificate id out of the client's user list in GetCertificateId, and then pass that id, or
 * the value the client returns for it, into a second client call. The EpClient members return
 * fixed browser markup that loads an ActiveX control in the page, and several members are fixed
 * stubs that return an empty string or a string-table entry.
 */
using System;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using CertSigning;

namespace CertSigning
{
    /// <summary>
    /// Overrides the base provider's members, and its state is only the COM client reference and
    /// the three ProgID strings the constructor sets; secondaryClient is only ever set to null, by
    /// CAClose.
    /// </summary>
    class CertificateSigner : MachineIdentity.HardwareFingerprintProvider
    {
        /// <summary>
        /// Late-bound COM object from CAInit; it is null before CAInit succeeds and after CAClose,
        /// and any member that invokes on it then fails with a NullReferenceException, caught or
        /// not depending on the method.
        /// </summary>
        private object caClient;

        private object secondaryClient;

        /// <summary>
        /// Filled once by the constructor with three string-table entries and never changed after
        /// that.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Returns the same array instance the constructor built, not a copy, so a caller that
        /// writes into it changes what later calls return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Creates the COM client from a fixed CLSID and returns 1 on success or 0 on any
        /// exception, leaving caClient as it was. The argument d is not read. Calling it again
        /// replaces the existing client with a new instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // GetTypeFromCLSID still yields a type when the class is not registered, so a
                // missing registration shows up as an exception from CreateInstance, which the
                // catch below turns into 0.
                Type tt = Type.GetTypeFromCLSID(new Guid("2f87f3c9-4299-478f-b702-4884df114e2b"));
                caClient = Activator.CreateInstance(tt);

                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }


        /// <summary>
        /// Drops both client references without calling into the COM object, so later certificate
        /// calls fail until CAInit runs again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            caClient = null;
            secondaryClient = null;
        }

        /// <summary>
        /// Does no work: it ignores all three arguments and always reports success as 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {

            return 1;
        }

        /// <summary>
        /// Gets the certificate id from the client's GetUserList text: it takes everything before
        /// the first "N/A", then everything after the first "SN" in that prefix. For example
        /// "userSN12345N/Arest" gives prefix "userSN12345" and id "12345". Any failure, including a
        /// null caClient, is logged and gives "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetCertificateId()
        {
            string certId = "";
            try
            {
                if (string.IsNullOrEmpty(certId))
                {
                    // The whole list is written to the log before parsing, so a failed parse can
                    // be traced from the log.
                    string userList = caClient.GetType().InvokeMember("GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[0]).ToString();
                    WriteLog("UserList=" + userList);
                    // If "N/A" is absent, IndexOf gives -1 and Substring throws, so the catch
                    // returns "".
                    int endIndex = userList.IndexOf("N/A");
                    string prefix = userList.Substring(0, endIndex);
                    // If "SN" is absent from the prefix, IndexOf gives -1, the start becomes 1 and
                    // the length becomes prefix.Length - 1, so the result is the prefix without
                    // its first character. For "abcd" that gives "bcd".
                    certId = prefix.Substring(prefix.IndexOf("SN") + 2, prefix.Length - prefix.IndexOf("SN") - 2);
                }
                return certId;
            }
            catch (Exception ex)
            {
                // Logs the exception message with a fixed prefix and returns an empty id, which
                // callers then pass into the client as is.
                WriteLog("出错：" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Gets the client's value for the certificate id with GetValue, then asks X509GetCertInfo
        /// for item 2 of it. An empty value short-circuits to "", and any exception, such as a null
        /// client or a null value, also gives "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                object obj = caClient.GetType().InvokeMember("GetValue",
                     (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                     caClient, new object[] { this.GetCertificateId() });
                // ToString on a null result throws here, and the catch below turns that into "".
                if (obj.ToString() == "")
                    return "";

                return caClient.GetType().InvokeMember("X509GetCertInfo",
                    (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                    caClient, new object[] { obj, 2 }).ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Same two-step lookup as GetCertSN, with the same empty and exception handling, but it
        /// requests item 17 from X509GetCertInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                object obj = caClient.GetType().InvokeMember("GetValue",
                     (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                     caClient, new object[] { this.GetCertificateId() });
                if (obj.ToString() == "")
                    return "";

                return caClient.GetType().InvokeMember("X509GetCertInfo",
                    (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                    caClient, new object[] { obj, 17 }).ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Requests item 12 and reformats its first eight characters, read as YYYYMMDD, into
        /// YYYY-MM-DD. This method has no try/catch, so a null client, a null value or a result
        /// shorter than eight characters throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            object obj = caClient.GetType().InvokeMember("GetValue",
                (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                caClient, new object[] { this.GetCertificateId() });
            if (obj.ToString() == "")
                return "";

            object dt = caClient.GetType().InvokeMember("X509GetCertInfo",
                (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                caClient, new object[] { obj, 12 });

            // The slices are 0-4, 4-6 and 6-8, so "12345678xyz" becomes "1234-56-78" and anything
            // after the eighth character is dropped.
            string year = dt.ToString().Substring(0, 4);
            string month = dt.ToString().Substring(4, 2);
            string day = dt.ToString().Substring(6, 2);
            return year + "-" + month + "-" + day;//"YYYYMMDD"
        }

        /// <summary>
        /// Requests item 34 for the certificate value. Unlike the members above it neither tests
        /// the value for "" nor catches exceptions, and the argument d is not read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            object obj = caClient.GetType().InvokeMember("GetValue",
                (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                caClient, new object[] { this.GetCertificateId() });

            return caClient.GetType().InvokeMember("X509GetCertInfo",
                (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                caClient, new object[] { obj, 34 }).ToString();
        }


        /// <summary>
        /// Returns the client's GetValue result for the current certificate id as a string. There
        /// is no exception handling, so a null client or a null result throws to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            return caClient.GetType().InvokeMember("GetValue",
                (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                caClient, new object[] { this.GetCertificateId() }).ToString();
        }


        /// <summary>
        /// Signs d with the client's SignP1 under the current certificate id; e is not read. On an
        /// exception it shows the message in a Windows Forms message box and returns the signature
        /// still at its initial "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            string signature = "";
            try
            {
                signature = caClient.GetType().InvokeMember("SignP1",
                   (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                   caClient, new object[] { this.GetCertificateId(), d }).ToString();

                return signature;
            }
            catch (System.Exception ex)
            {
                // This blocks the calling thread until the user closes the box, and it needs a
                // UI-capable session.
                System.Windows.Forms.MessageBox.Show(ex.Message);

                return signature;
            }
        }

        /// <summary>
        /// Passes the parameters to VerifyP1 in the order e, d, i, so the first two are swapped
        /// relative to this signature. The remaining four parameters are not read. The result is
        /// mapped to one of two string-table entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short @as, short bj)
        {
            try
            {
                // The client result is converted with Convert.ToBoolean, so it must be a bool, a
                // number or the text "True" or "False"; anything else throws and falls into the
                // catch.
                object verified = caClient.GetType().InvokeMember("VerifyP1",
                    (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                    caClient, new object[] { e, d, i });

                // Entry 4098 is returned only for a true result; a false result returns 968.
                if (Convert.ToBoolean(verified))
                    return ResourceStrings.StringTable.GetString(4098);
                else
                    return ResourceStrings.StringTable.GetString(968);
            }
            catch (System.Exception ex)
            {
                // Exceptions return 968, the same entry as a false result, so a caller cannot tell
                // a failed call from a rejected signature.
                return ResourceStrings.StringTable.GetString(968);

            }
        }


        /// <summary>
        /// Does not contact any server: it always returns entry 968, the same value DataVerify
        /// returns for a false or failed check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            return ResourceStrings.StringTable.GetString(968);
        }


        /// <summary>
        /// Invokes the client member whose name is string-table entry 114908 with the current
        /// certificate id; GetEncryptSK uses the same member when it has no certificate file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            return caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114908),
                (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                caClient, new object[] { this.GetCertificateId() }).ToString();
        }


        /// <summary>
        /// Encrypts d with the client's EncryptDataEx2, choosing the key material from e: if e
        /// names an existing file, the file's certificate text is used; otherwise the member named
        /// by entry 114908 is called with the current certificate id. Neither branch catches
        /// exceptions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string dt;
            // Any e that is not an existing file path, including null or an empty string, takes
            // the else branch, since File.Exists returns false for those.
            if (System.IO.File.Exists(e))
            {
                WriteLog("读文件：");
                // Strips the PEM BEGIN and END marker lines so that only the body text is left for
                // the client.
                dt = System.IO.File.ReadAllText(e).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // The verbatim literal holds a real line break, so this removes line breaks in the
                // form saved in this source file; the next Replace removes the literal
                // four-character text backslash-r-backslash-n, not a real CR LF.
                dt = dt.Replace(@"
", "");
                dt = dt.Replace(@"\r\n", "");
                return this.caClient.GetType().InvokeMember("EncryptDataEx2",
                    (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                    caClient, new object[] { dt, d }).ToString();
            }
            else
            {
                // Here the object returned by the entry-114908 member is passed to EncryptDataEx2
                // as it is, not converted to a string as in the file branch.
                WriteLog("使用签名证书加密");
                object obj = this.caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114908),
                    (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                    caClient, new object[] { this.GetCertificateId() });
                return this.caClient.GetType().InvokeMember("EncryptDataEx2",
                    (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                    caClient, new object[] { obj, d }).ToString();
            }

        }

        /// <summary>
        /// Decrypts d with DecryptDataEx2 under the current certificate id. On an exception it
        /// shows a message box and returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            string result = "";
            try
            {
                return caClient.GetType().InvokeMember("DecryptDataEx2",
                  (System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), null,
                  caClient, new object[] { this.GetCertificateId(), d }).ToString();
            }
            catch (Exception ex)
            {
                // As in SignData, this blocks until the box is closed.
                System.Windows.Forms.MessageBox.Show(ex.Message);

                return result;
            }
        }

        /// <summary>
        /// Builds the page markup for certificate management and returns a new builder on each
        /// call. The base class's UseCustomLayOut flag chooses between two layouts. Both declare
        /// the same hidden inputs and the same label ids, each holding "*" as placeholder text,
        /// plus the same key-check and request script.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder e = new System.Text.StringBuilder();
            // The custom layout adds a titled outer table and helper scripts; the other layout is
            // a centred single window table.
            if (this.UseCustomLayOut)
            {
                e.AppendLine(@"<OBJECT ID=""NetCAX"" CLASSID=""CLSID:5A4D44CA-271A-4953-9DDD-AF8A94D719D0"" width=0 height=0></OBJECT>");
                e.AppendLine(@"<script src=""/client/control/hebca_ctrl_for_sxom_cas/supaxautoconn.js""></script>");
                e.AppendLine(@"<BASE target=_self>");
                e.AppendLine(@"<input type=""hidden"" id=""hidSpare"" name=""hidSpare"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""txtRelax"" name=""txtRelax"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""administratorPassword"" name=""administratorPassword"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""hidDivName"" name=""hidDivName"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""hidTest"" name=""hidTest"" value="""">");
                e.AppendLine(@"<input id=""hidSessionId"" name=""hidSessionId"" value="""" type=""hidden"">");
                e.AppendLine(@"<table cellSpacing=""0"" cellPadding=""3"" border=0 class=""linetab"" width=""780"" id=""outercontainer"">");
                e.AppendLine(@"	<input type=""hidden"" id=""__EVENTTARGET"" name=""__EVENTTARGET"" value="""">");
                e.AppendLine(@"	<input type=""hidden"" id=""__EVENTARGUMENT"" name=""__EVENTARGUMENT"" value="""">");
                e.AppendLine(@"	<table cellSpacing=""0"" cellPadding=""3"" border=""0"" width=""100%"" height=""100%"">");
                e.AppendLine(@"		<tbody>");
                e.AppendLine(@"			<tr>");
                e.AppendLine(@"				<td class=""trtitle"" style=""PADDING-LEFT: 10px"" height=""23"" align=""left"">密码重置</td>");
                e.AppendLine(@"			</tr>");
                e.AppendLine(@"		</tbody>");
                e.AppendLine(@"	</table>");
                e.AppendLine(@"	<table id=""ose"">");
                e.AppendLine(@"	<tr>");
                e.AppendLine(@"	  <td align=center>");
                // pri opens a fixed page in a new window and does not read the element it looks
                // up. PictURLToBase64 needs jQuery on the page for $.Deferred, and it never
                // settles its promise if pictURL is empty.
                e.AppendLine(@"		<script language=""javascript"">");
                e.AppendLine(@"function pri(divname)");
                e.AppendLine(@"{");
                e.AppendLine(@"    var prn = document.getElementById(divname);");
                e.AppendLine(@"    //prn.print();");
                e.AppendLine(@"    window.open(""11.html"");");
                e.AppendLine(@"}");
                e.AppendLine(@"//将图片转换为BASE64");
                e.AppendLine(@"function PictURLToBase64(pictURL)");
                e.AppendLine(@"");
                e.AppendLine(@"{          ");
                e.AppendLine(@"    var image = new Image();");
                e.AppendLine(@"    image.src = pictURL;           ");
                e.AppendLine(@"    var deferred = $.Deferred();            ");
                e.AppendLine(@"    if (pictURL) {");
                e.AppendLine(@"        image.onload = function () {");
                e.AppendLine(@"           imageToBase64(image,deferred);");
                e.AppendLine(@"        }");
                e.AppendLine(@"    }            ");
                e.AppendLine(@"    return deferred.promise(); //new added by Robin          ");
                e.AppendLine(@"");
                e.AppendLine(@"}");
                e.AppendLine(@"function imageToBase64(image,deferred)");
                e.AppendLine(@"{");
                e.AppendLine(@"    ");
                e.AppendLine(@"   var canvas = document.createElement(""canvas"");");
                e.AppendLine(@"    canvas.width = image.width;");
                e.AppendLine(@"    canvas.height = image.height;");
                e.AppendLine(@"    var context = canvas.getContext(""2d"");");
                e.AppendLine(@"    context.drawImage(image, 0, 0, image.width, image.height);");
                e.AppendLine(@"    ");
                e.AppendLine(@"");
                // toDataURL can throw for images loaded from another origin, because that taints
                // the canvas, and the promise is then never resolved or rejected.
                e.AppendLine(@"    var url = canvas.toDataURL('image/png');");
                e.AppendLine(@"");
                e.AppendLine(@"    //#region deferred object is resolved");
                e.AppendLine(@"    if (url) {            ");
                e.AppendLine(@"       deferred.resolve(url);");
                e.AppendLine(@"    }");
                e.AppendLine(@"    else {");
                e.AppendLine(@"        deferred.reject();");
                e.AppendLine(@"    }");
                e.AppendLine(@"}         ");
                e.AppendLine(@"		</script>");
                e.AppendLine(@"	   <div id=""toPrint"">");
                e.AppendLine(@"		<div id=""in"">");
                e.AppendLine(@"			<table border=0 class=""linetab"" align=""center"" id=""tbmain"" width=""100%"">");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td style=""padding-left: 10px"">证书状态：");
                e.AppendLine(@"						<label id=""_ctl2_lblCertStatus"">*</label>");
                e.AppendLine(@"						<label id=""_ctl2_lblWarn"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td style=""padding-left: 10px"">单位名称：");
                e.AppendLine(@"						<label id=""_ctl2_lblUnitName"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td style=""padding-left: 10px"">证书序列号：");
                e.AppendLine(@"						<label id=""_ctl2_lblCertID"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td style=""padding-left: 10px"">证书有效期：");
                e.AppendLine(@"						<label id=""_ctl2_lblCertDate"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td style=""padding-left: 10px"">证书标识：");
                e.AppendLine(@"						<label id=""_ctl2_lblCertDn"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"			</table>");
                e.AppendLine(@"		</div>");
                e.AppendLine(@"		</div>");
                e.AppendLine(@" </td>");
                e.AppendLine(@"	</tr>");
                e.AppendLine(@"	</table>");
                e.AppendLine(@"<SCRIPT LANGUAGE=""javascript"">");
                e.AppendLine(@"<!--");
                // Runs as soon as the script is parsed and alerts when the control's FindCert
                // returns 0 for the named provider.
                e.AppendLine(@"	if( 0 == NetCAX.FindCert(""SGD.SSL.CSP.AUX05"",""2"")) alert(""无效key!"");");
                e.AppendLine(@"function bfOnSaveData()");
                e.AppendLine(@"{");
                // bfOnSaveData needs forms named ra_form and ssl_form on the page; it builds a
                // PKCS#10 request whose subject ends with the DN field's value and stores it with
                // a 2048-bit algorithm setting.
                e.AppendLine(@"	ra_form.certRequest.value = NetCAX.CreatePKCS10(""SGD.SSL.CSP.AUX05"", ""2"",""ST=上海, C=CN,CN="" + ssl_form.DN.value,1);");
                e.AppendLine(@"	ra_form.szCertAlgLen.value = ""SGD.SSL.AUX05_BITS:2048"";");
                e.AppendLine(@"}");
                e.AppendLine(@"//-->");
                e.AppendLine(@"//application.cfm");
                e.AppendLine(@"</SCRIPT>");
                e.AppendLine(@"	<OBJECT ");
                e.AppendLine(@"id=""NetCAX"" classid=""CLSID:5A4D44CA-271A-4953-9DDD-AF8A94D719D0"" ");
                e.AppendLine(@"codebase=""NetCAX.CAB#version=6,0,2,2"" width=0 height=0></OBJECT>");
            }
            else
            {
                // The same head elements, labels and script as the custom branch, without the
                // helper image and print functions.
                e.AppendLine(@"<OBJECT ID=""NetCAX"" CLASSID=""CLSID:5A4D44CA-271A-4953-9DDD-AF8A94D719D0"" width=0 height=0></OBJECT>");
                e.AppendLine(@"<script src=""/client/control/hebca_ctrl_for_sxom_cas/supaxautoconn.js""></script>");
                e.AppendLine(@"<BASE target=_self>");
                e.AppendLine(@"<input type=""hidden"" id=""hidSpare"" name=""hidSpare"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""txtRelax"" name=""txtRelax"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""administratorPassword"" name=""administratorPassword"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""hidDivName"" name=""hidDivName"" value="""">");
                e.AppendLine(@"<input type=""hidden"" id=""hidTest"" name=""hidTest"" value="""">");
                e.AppendLine(@"<input id=""hidSessionId"" name=""hidSessionId"" value="""" type=""hidden"">	");
                e.AppendLine(@"<table cellSpacing=""0"" cellPadding=""3"" border=""0"" width=""100%"" height=""100%"">");
                e.AppendLine(@"	<tr>");
                e.AppendLine(@"	  <td align=""center"">");
                e.AppendLine(@"      <table class=""window"" cellSpacing=""0"" cellPadding=""0"" width=""450"" border=""0"">");
                e.AppendLine(@"        <tr>");
                e.AppendLine(@"          <td id=""windowtitle"" style=""PADDING-RIGHT: 10px; PADDING-LEFT: 10px; PADDING-BOTTOM: 5px; PADDING-TOP: 5px"" align=""left"">卡证管理</td>");
                e.AppendLine(@"        </tr>");
                e.AppendLine(@"		<tr>");
                e.AppendLine(@"          <td id=""windowbody"" align=""center"">");
                e.AppendLine(@"			<table border=""0"" class=""form"" align=""center"" width=""360px"" >");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"                 <td colspan=""2"" style=""padding-top: 18px"">证书状态：");
                e.AppendLine(@"						<label id=""_ctl2_lblCertStatus"">*</label>");
                e.AppendLine(@"						<label id=""_ctl2_lblWarn"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td colspan=""2"">单位名称：<label id=""_ctl2_lblUnitName"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td colspan=""2"">证书序列号：<label id=""_ctl2_lblCertID"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"					<td colspan=""2"">证书有效期：");
                e.AppendLine(@"						<label id=""_ctl2_lblCertDate"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"				<tr>");
                e.AppendLine(@"							<td colspan=""2"" style=""padding-bottom:18px"">证书标识：");
                e.AppendLine(@"							<label id=""_ctl2_lblCertDn"">*</label></td>");
                e.AppendLine(@"				</tr>");
                e.AppendLine(@"			</table>");
                e.AppendLine(@"  		</td>");
                e.AppendLine(@"		</TR>");
                e.AppendLine(@"		</TABLE>");
                e.AppendLine(@" </td>");
                e.AppendLine(@"	</tr>");
                e.AppendLine(@"	</table>");
                e.AppendLine(@"<SCRIPT LANGUAGE=""javascript"">");
                e.AppendLine(@"<!--");
                e.AppendLine(@"	if( 0 == NetCAX.FindCert(""SGD.SSL.CSP.AUX05"",""2"")) alert(""无效key!"");");
                e.AppendLine(@"function bfOnSaveData()");
                e.AppendLine(@"{");
                e.AppendLine(@"	ra_form.certRequest.value = NetCAX.CreatePKCS10(""SGD.SSL.CSP.AUX05"", ""2"",""ST=上海, C=CN,CN="" + ssl_form.DN.value,1);");
                e.AppendLine(@"	ra_form.szCertAlgLen.value = ""SGD.SSL.AUX05_BITS:2048"";");
                e.AppendLine(@"}");
                e.AppendLine(@"//-->");
                e.AppendLine(@"//application.cfm");
                e.AppendLine(@"</SCRIPT>");
                e.AppendLine(@"	<OBJECT ");
                e.AppendLine(@"id=""NetCAX"" classid=""CLSID:5A4D44CA-271A-4953-9DDD-AF8A94D719D0"" ");
                e.AppendLine(@"codebase=""NetCAX.CAB#version=6,0,2,2"" width=0 height=0></OBJECT>");
            }
            return e;
        }


        /// <summary>
        /// Returns only the ActiveX object tag. It uses the same CLSID and id as EpClientJS but a
        /// different codebase CAB and version.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder e = new System.Text.StringBuilder();
            e.AppendLine(@"	<OBJECT ");
            e.AppendLine(@"id=""NetCAX"" classid=""CLSID:5A4D44CA-271A-4953-9DDD-AF8A94D719D0"" ");
            e.AppendLine(@"codebase=""/client/control/hebca_ctrl_for_sxom_cas/HebcaCtrlForSXOMCAS.CAB#version=6,0,3,4"" width=0 height=0></OBJECT>");

            return e;
        }


        /// <summary>
        /// Returns an empty name on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// Returns a new, empty builder on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder e = new System.Text.StringBuilder();
            return e;
        }


        /// <summary>
        /// Returns string-table entry 21958 on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.GetString(21958);
        }

        /// <summary>
        /// GetServerCer, DataVerifyOnServer2, SignDataOnServer and GetRandomData all ignore their
        /// arguments and return "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetServerCer()
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer2(string d, string e, string i)
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignDataOnServer(string d, short e)
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetRandomData(int d)
        {
            return "";
        }

        /// <summary>
        /// Reads three fixed string-table entries into progIds; it does not create the COM client,
        /// so CAInit must still be called before any client-backed member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateSigner()
        {
            this.progIds = new string[]{
                ResourceStrings.StringTable.GetString(127252), 
                ResourceStrings.StringTable.GetString(127308), 
                ResourceStrings.StringTable.GetString(127362)
            };
        }
    }
}
