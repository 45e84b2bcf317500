/*
 * Wraps four COM components, created from fixed CLSIDs, behind the CommonCA overrides so callers
 * can read certificate fields, sign and verify data, and encrypt or decrypt session keys through
 * late-bound reflection calls. CAInit has to run first, because nearly every other method
 * dereferences the objects it stores, and CAClose drops them again; only DataVerifyOnServer
 * recreates its object on demand. The certificate readers all share one reader object and follow
 * one order: set properties, invoke gtGetCertInfo with a code, then read CertInfo. The class also
 * emits HTML object tags and JavaScript prototype methods that repeat the same component calls
 * inside a browser page.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.JSCA{
    /// <summary>
    /// Where this class checks a component's return value, it converts it to a string and treats
    /// "0" as success.
    /// </summary>
    internal class JSCAImp : CommonCA{
		#region API声明
		/// <summary>
		/// Shared by every certificate reader. Properties set by one call stay on the object for
		/// later calls. GetCertSN, GetCertValidDate, GetCertDN, GetCertConext and GetCertEncrypt
		/// have no try block, so they throw if this is null.
		/// </summary>
		public object JSReadInfo;
		public object JSsign;
		public object JSverify;
		public object JsEnDecrypt;
		/// <summary>
		/// Returned by GetProgID only; CAInit creates the objects from CLSIDs and does not use
		/// these names.
		/// </summary>
		private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1" };

		public override string[] GetProgID(){
			return ProgIDS;
		}

		/// <summary>
		/// CAType is ignored. Returns 1 only when all four objects are created and 0 if any
		/// creation throws; objects created before the failure stay assigned.
		/// </summary>
		public override int CAInit(int CAType){
			try{
                // GetTypeFromCLSID does not check registration, so an unregistered class fails at
                // CreateInstance, and the catch handles it.
                Type objType1 = Type.GetTypeFromCLSID(new Guid("5CFC9864-E612-41D0-B564-F7872562F5D7"));
                JSReadInfo = Activator.CreateInstance(objType1);

                 Type objType2 = Type.GetTypeFromCLSID(new Guid("13BAEB81-CE23-40EE-911A-04550079D820"));
                JSsign = Activator.CreateInstance(objType2);

                Type objType3 = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                JSverify = Activator.CreateInstance(objType3);

                Type objType4 = Type.GetTypeFromCLSID(new Guid("F11BC838-0D56-47F4-8984-99325F03B6BB"));
                JsEnDecrypt = Activator.CreateInstance(objType4);
				return 1;
			}
			catch (Exception){
				return 0;
			}
		}

		/// <summary>
		/// Only clears the references; the COM objects go away when the runtime collects their
		/// wrappers. Every method except DataVerifyOnServer needs CAInit again after this.
		/// </summary>
		public override void CAClose(){
            JSReadInfo = null;
			JSsign = null;
			JSverify = null;
			JsEnDecrypt = null;
		}

		/// <summary>
		/// The parameters are ignored; the method only turns Debug_ off on the reader. A null
		/// reader (CAInit not run or failed) is caught and gives 0.
		/// </summary>
		public override int CertInit(int CertType, string szSignCert, string szEncCert){
			try{
                JSReadInfo.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 0 });
				return 1;
			}
			catch (Exception){
				return 0;
			}
		}

		/// <summary>
		/// CertType must be set before gtGetCertInfo, and CertInfo is read after it. The return of
		/// gtGetCertInfo is not checked, so whatever CertInfo holds is returned, and a null
		/// CertInfo throws at ToString.
		/// </summary>
		public override string GetCertSN(){
            JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });
            JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 7 });
			object fname=JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo,new object[]{});
			return fname.ToString();
		}

		/// <summary>
		/// Picks the name by the kind marker found in CertInfo; a marker at index 0 does not count,
		/// because the check is &gt; 0. Every exception, including a null reader, ends in the catch
		/// and returns an empty string.
		/// </summary>
		public override string GetCertUnitName(){
            try{
                JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });
                JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 1 });
                object fname = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });
				// 如果是企业证书
				if(  fname.ToString().LastIndexOf( "OID.2.5.4.45=entCert2" ) > 0 ) 
					return fname.ToString().Substring(fname.ToString().LastIndexOf("O=") + 2, fname.ToString().LastIndexOf(", OU=") - fname.ToString().LastIndexOf("O=") - 2);
				// 如果是个人证书
				else if(  fname.ToString().LastIndexOf( "OID.2.5.4.45=userCert2" ) > 0 ) 
					return fname.ToString().Substring(fname.ToString().LastIndexOf("G=") + 2, fname.ToString().LastIndexOf(", CN=") - fname.ToString().LastIndexOf("G=") - 2);
				// No marker found: returns the third '@'-separated part, so "a@b@c" gives "c".
				// With fewer than two '@' the index throws and the catch returns "". In the
				// enterprise branch, "C=CN, O=Acme, OU=Dept, OID.2.5.4.45=entCert2" gives start 8
				// and length 12-6-2=4, so "Acme"; if ", OU=" came before "O=", the negative length
				// would throw and give "".
				return fname.ToString().Split('@')[2].ToString();
			}catch(Exception){
				return "" ;
			}
		}

		/// <summary>
		/// Unlike the other readers, this sets no CertType. It returns the text before the first
		/// space, so "A B" gives "A". If there is no space, IndexOf gives -1 and Substring throws,
		/// and nothing here catches it.
		/// </summary>
		public override string GetCertValidDate(){
            JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 5 });
            object fname = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });
			return fname.ToString().Substring(0, fname.ToString().IndexOf(" "));
		}

		/// <summary>
		/// Unlike GetCertSN, this checks the result of gtGetCertInfo and reads CertInfo only when
		/// that result converts to "0". An empty or null WhichDN, or one not found, returns the
		/// whole CertInfo string.
		/// </summary>
		public override string GetCertDN(string WhichDN){
			string fname = "";
            object codesn = JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 1 });
			if (Convert.ToString(codesn) == "0" || Convert.ToString(codesn) == null){
                object codedn = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });
				fname = codedn.ToString();
				if (!string.IsNullOrEmpty(WhichDN)){
					int i ;
					// A match at the very start is accepted too. The value runs to the next
					// comma, and if that comma is at index 0 or 1 the whole remainder is kept. For
					// example, "CN=" in "C=CN, CN=Bob, O=X" gives "Bob".
					i = fname.IndexOf(WhichDN);
					if (i >= 0){
					 fname = fname.Substring(i + WhichDN.Length);
						i = fname.IndexOf(",");
						if (i > 1){
							fname = fname.Substring(0, i );
						}
					}	
				}

				return fname;

			}
			// Any other result from gtGetCertInfo gives an empty string rather than an exception.
			return "";
		}
		
		/// <summary>
		/// The same steps as the SignCert script function: CertType 1, then code 8, then CertInfo.
		/// </summary>
		public override string GetCertConext(){
            JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });
			JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 8 });
            object fname = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });
			return fname.ToString();
		}

		/// <summary>
		/// nDigest is ignored; the component is always called with 1. A non-"0" result and an
		/// exception both return "", so callers cannot tell them apart from the value alone.
		/// </summary>
		public override string SignData(string strData, short nDigest){
			try{
                JSsign.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSsign, new object[] { 0 });
                object b = JSsign.GetType().InvokeMember("gtPKCS1", System.Reflection.BindingFlags.InvokeMethod, null, JSsign, new object[] { strData, 1 });
				if (Convert.ToString(b) == "0"){
                    object fname = JSsign.GetType().InvokeMember("B64Signature", System.Reflection.BindingFlags.GetProperty, null, JSsign, new object[] { });
                    return fname.ToString();
				}
				return "" ; 
			}
			catch (Exception){
				// Modal, so the caller waits until the user closes the box asking them to check
				// that the key is plugged in.
				MessageBox.Show("签名失败，请检查锁是否插好！");
				return "";
			}
		}

		/// <summary>
		/// Only the first three arguments reach the component; nDigest, strAddress, intPort and
		/// intSerVerify are ignored. Returns "1" for a valid signature and "0" otherwise, including
		/// for exceptions and a null verifier. Unlike DataVerifyOnServer, it does not set Debug_.
		/// </summary>
		public override string DataVerify(string strOrgData, string strCer, string StrDs, 
			short nDigest, string strAddress, short intPort , short intSerVerify ){
					try{
                        object fname = JSverify.GetType().InvokeMember("gtVerifySignatrue", System.Reflection.BindingFlags.InvokeMethod, null, JSverify, new object[] { strOrgData, strCer, StrDs, 1 });
                        if (Convert.ToString(fname) == "0")
                        {
                            return "1";
                        }
                        return "0";
					}
					catch{
                        return "0";
					}
		}
		/// <summary>
		/// Creates the verifier from the same CLSID as CAInit when it is null, so this works after
		/// CAClose or without CAInit. The string convention is the opposite of DataVerify's: "0"
		/// means valid and "1" means not. There is no try block, so COM errors reach the caller.
		/// </summary>
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
            if (JSverify == null)
            {
                Type objType1 = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                JSverify = Activator.CreateInstance(objType1);
            }
            JSverify.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JSverify, new object[] { 0 });
            object fname = JSverify.GetType().InvokeMember("gtVerifySignatrue", System.Reflection.BindingFlags.InvokeMethod, null, JSverify, new object[] { OrgDate, Cer, Ds, 1 });
			// A null result counts as a failed verification.
			if (fname != null && fname.ToString() == "0")
				return "0";
			else
				return "1";
		}

		/// <summary>
		/// The same steps as the EncCert script function. It leaves SelCertAlways at 1 and CertType
		/// at 0 on the shared reader for later calls; only some of the other readers set CertType
		/// again.
		/// </summary>
		public override string GetCertEncrypt(){
            JSReadInfo.GetType().InvokeMember("SelCertAlways", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 1 });
            JSReadInfo.GetType().InvokeMember("CertType", System.Reflection.BindingFlags.SetProperty, null, JSReadInfo, new object[] { 0 });
            JSReadInfo.GetType().InvokeMember("gtGetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, JSReadInfo, new object[] { 8 });
            object fname = JSReadInfo.GetType().InvokeMember("CertInfo", System.Reflection.BindingFlags.GetProperty, null, JSReadInfo, new object[] { });
			return fname.ToString();
		}

		/// <summary>
		/// Chooses the path by whether strCertPath names an existing file. File.Exists returns
		/// false for null or empty paths, so those take the key-device branch. In both branches
		/// B64SessionKey is both input and output: strData goes in, and after a "0" result reading
		/// it back gives the returned value.
		/// </summary>
		public override string GetEncryptSK(string strData, string strCertPath){
			//如果指定了存放信封的证书,则采用软证书加密的方式
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJSCA使用软证书加密");
                JsEnDecrypt.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { 0 });
                // Leaves only the base64 body of a PEM file. For example, header, "ABC\r\nDEF" and
                // footer become "ABCDEF". Spaces and tabs are not removed.
                string strContent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strContent = strContent.Replace("\r", "");
                strContent = strContent.Replace("\n", "");
                JsEnDecrypt.GetType().InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strContent });
                JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strData });
                object fname = JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, JsEnDecrypt, new object[] { });
                if (Convert.ToString(fname) == "0")
                {
                    object fnameB64Session = JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { });
                    //清楚掉证书,避免解密时出错
                    JsEnDecrypt.GetType().InvokeMember("Base64Certificate", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { "" });
                    return fnameB64Session.ToString();
                }
                // A non-"0" result gives an empty string; the certificate set above stays on the
                // object in that case.
                return "";
			}
            else
            {
                ShowLog("\tJSCA使用CA锁加密");
                JsEnDecrypt.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { 0 });
                JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strData });
                object fname = JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, JsEnDecrypt, new object[] { });
                if (Convert.ToString(fname) == "0")
                {
                    object fnameB64Cert = JsEnDecrypt.GetType().InvokeMember("B64Certificate", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { });
                    // Runs before the session key is read, so if WriteCert throws, no key is
                    // returned.
                    WriteCert(fnameB64Cert.ToString());
                    object fnameB64Session = JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { });
                    return fnameB64Session.ToString();
                }
                return "";
            }
		}
		//解密数字信封数据
		public override string GetDecryptSK(string strData){
            JsEnDecrypt.GetType().InvokeMember("Debug_", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { 0 });
            JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.SetProperty, null, JsEnDecrypt, new object[] { strData });
            object fnameDecrypt = JsEnDecrypt.GetType().InvokeMember("gtDecryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, JsEnDecrypt, new object[] { });
            if (Convert.ToString(fnameDecrypt) == "0")
            {
                object fnameB64Session = JsEnDecrypt.GetType().InvokeMember("B64SessionKey", System.Reflection.BindingFlags.GetProperty, null, JsEnDecrypt, new object[] { });
                return fnameB64Session.ToString();
			}
			else{
				return "";
			}
		}

		/// <summary>
		/// The script calls the page objects through $$ with the ids that EpClientObj gives its
		/// tags, and errors go through ThrowEx with a message. UseCustomLayOut picks which set is
		/// emitted: the custom set only returns values, while the default set also writes most
		/// results into form fields whose ids start with the literal text [PID].
		/// </summary>
		public override StringBuilder EpClientJS(){
			StringBuilder fname = new StringBuilder();
            if (UseCustomLayOut)
            {
                fname.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('ReadInfo').Debug_ = 0;return true;}");
                fname.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // JavaScript substring takes an end index, whereas C# Substring takes a length, so
                // this gives the same slice as GetCertUnitName. split('@')[2] yields undefined
                // here instead of throwing.
                fname.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ return fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ return fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { return fname.split('@')[2]; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; return dt.substring(0,dt.indexOf(' '));}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('JSsign').Debug_ = 0;var b = $$('JSsign').gtPKCS1(OrgData, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                fname.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ $$('JSsign').Debug_ = 0;var hashValue = $$('iWebOA').HashFile(FilePath);var b = $$('JSsign').gtPKCS1(hashValue, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0;var hashValue = $$('iWebOA').HashFile(FilePath); return ($$('JSverify').gtVerifySignatrue(hashValue, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                fname.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A non-zero return is thrown as an Error carrying the code, so that the catch can
                // append ex.description to its message.
                fname.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Returns a fixed issuer text and does not read the certificate.
                fname.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}");
                // "OID.2.5.4.1=" is 12 characters and "OID.2.5.4.1111=" is 15, which gives the
                // offsets. In the else branch, the first value of temp is overwritten, so only the
                // 1111 field is used. If no comma follows, indexOf gives -1 and JavaScript
                // substring treats it as 0, returning "". There is no try block, so errors reach
                // the page.
                fname.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { $$('ReadInfo').Debug_ = 0; $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(1); var frame = $$('ReadInfo').CertInfo; var start = frame.indexOf('entCert2'); var temp; var code;if(start > 0){ start = frame.indexOf(\"OID.2.5.4.1=\"); temp = frame.substring(start + 12, frame.length); code = temp.substring(0, temp.indexOf(\",\"));} else { start = frame.indexOf(\"OID.2.5.4.1=\");temp = frame.substring(start + 12, frame.length);start = frame.indexOf(\"OID.2.5.4.1111=\"); temp = frame.substring(start + 15, frame.length);code = temp.substring(0, temp.indexOf(\",\")); } return code;}");
                // Passes 1, the entered PIN and a fixed provider name to the page's CheckUserPin;
                // the result is returned unchanged.
                fname.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
            }
            else
            {
                fname.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('ReadInfo').Debug_ = 0;return true;}");
                // Same reads as the custom set, but each result is also copied into its [PID]
                // field before returning.
                fname.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ var rtn = fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { var rtn = fname.split('@')[2];} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn=dt.substring(0,dt.indexOf(' ')); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Unlike the custom version, this does not set Debug_. It records OrgData before
                // signing and always writes the DS field, with the signature or an empty string.
                fname.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1); var rtn=''; if (b == 0) { rtn=$$('JSsign').B64Signature; $$('[PID]DS').value=rtn; return rtn; }else {$$('[PID]DS').value=rtn; return rtn;}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                fname.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ $$('JSsign').Debug_ = 0;var hashValue = $$('iWebOA').HashFile(FilePath);var b = $$('JSsign').gtPKCS1(hashValue, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0;var hashValue = $$('iWebOA').HashFile(FilePath); return ($$('JSverify').gtVerifySignatrue(hashValue, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                fname.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                fname.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                fname.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}");
                fname.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { $$('ReadInfo').Debug_ = 0; $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(1); var frame = $$('ReadInfo').CertInfo; var start = frame.indexOf('entCert2'); var temp; var code;if(start > 0){ start = frame.indexOf(\"OID.2.5.4.1=\"); temp = frame.substring(start + 12, frame.length); code = temp.substring(0, temp.indexOf(\",\"));} else { start = frame.indexOf(\"OID.2.5.4.1=\");temp = frame.substring(start + 12, frame.length);start = frame.indexOf(\"OID.2.5.4.1111=\"); temp = frame.substring(start + 15, frame.length);code = temp.substring(0, temp.indexOf(\",\")); } return code;}");
                fname.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
            }
			return fname;
		}

		/// <summary>
		/// Emits five zero-size object tags. The first four use the CLSIDs that CAInit creates, and
		/// all ids match the names the EpClientJS script looks up; JSAx serves only the device and
		/// seal reads.
		/// </summary>
		public override  StringBuilder EpClientObj(){
			StringBuilder fname = new StringBuilder();
			fname.AppendLine("<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");
			fname.AppendLine("<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");
			fname.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
			fname.AppendLine("<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");
			fname.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
			return fname;
		}

		public override string EpClientAxdName(){
			return "";
		}

		/// <summary>
		/// Tries a NorvoBex folder under Application.StartupPath first. If getting or creating it
		/// throws, it falls back to the root of the current web application, which needs a current
		/// HTTP request.
		/// </summary>
		private void WriteCert(string CertContent){
			//写入到程序目录中,如果目录不存在,创建.
			string fname = "";
			try{
				fname = Application.StartupPath + "\\NorvoBex";
                if (!Directory.Exists(fname))
                {
                    Directory.CreateDirectory(fname);
                }
			}catch(Exception){
				fname=System.Web.HttpContext.Current.Server.MapPath("~");
				if(!Directory.Exists(fname)){
					Directory.CreateDirectory(fname);
				}
			}
            string CertFile = fname + "\\CertContent.txt";
			try{
                if (File.Exists(CertFile))
                {
                    File.Delete(CertFile);
                }
			}catch(Exception){
				ShowLog("删除CertContent.txt失败,生成投标文件失败");
			}
			// Append on a freshly deleted file creates it. If the delete failed and was only
			// logged, the new text goes after the old content. UTF8.GetBytes adds no byte-order
			// mark.
			FileStream Fa = File.Open(CertFile,FileMode.Append,FileAccess.Write);
			Byte[] Buffers = System.Text.Encoding.UTF8.GetBytes(CertContent);
			Fa.Write(Buffers,0,Buffers.Length);
			Fa.Close();
		}

		/// <summary>
		/// Returns an empty builder, so callers get no script from this method.
		/// </summary>
		public override  StringBuilder EpClientJS4JS(){
			StringBuilder fname = new StringBuilder();
			return fname;
		}

		public override string GetServerCer(){
			return "";
		}

		/// <summary>
		/// Returns an empty string without any verification; DataVerifyOnServer is the working
		/// path.
		/// </summary>
		public override string DataVerifyOnServer2(String OrgDate,String Cer,String Ds){
			return "";
		}
		//服务器上签名
		public override string SignDataOnServer(string strData, short nDigest){
			return "";
		}

		/// <summary>
		/// length is ignored and the result is always an empty string.
		/// </summary>
		public override string GetRandomData(int length){
			return "";
		}

		/// <summary>
		/// Returns a constant for every call, independent of any loaded certificate.
		/// </summary>
		public override string ZhengShuType(){
			return "2";
		}
		#endregion
	}
}
