/*
 * Wraps certificates from the local certificate store as a signing and session-key provider for a
 * base class that is overridden here, and emits the browser script and object markup that go with
 * it. CAInit must run first: it creates the COM object that RequestPin queries for the PIN.
 * CertInit, SignData and the key methods fill the sign and encrypt certificate fields either by a
 * filtered store search or by a selection dialog. SignData and GetDecryptSK set the PIN on the
 * certificate before using it. CAClose clears the cached certificates and Base64 helper but leaves
 * the PIN device and PIN in place.
 */
using NetONEX;
using System;
using System.Management;
using System.Reflection;
using System.Text;
using System.Web;

namespace CertificateSigning
{
	internal partial class CertificateProvider : MachineIdentity.HardwareFingerprintProvider
	{
		/// <summary>
		/// Always two empty strings, set in the constructor and handed out as-is by GetProgID.
		/// </summary>
		private string[] progIds;

		private CertificateX signCertificate;

		private CertificateX encryptCertificate;

		private Base64XClass base64;

		/// <summary>
		/// COM object created late-bound in CAInit and called through reflection; it stays null
		/// until CAInit succeeds, and RequestPin throws if called before that.
		/// </summary>
		private object passwordDevice;

		/// <summary>
		/// Overwritten on every RequestPin call, so a later call never reuses an earlier PIN unless
		/// the device returns it again.
		/// </summary>
		private string userPin;

		private CertificateProvider.LogHandler logHandler;

		public delegate void LogHandler(CertificateProvider.LogLevel loglevel, string info);

		public CertificateProvider()
		{
			this.progIds = new string[]{ "", "" };
			this.signCertificate = null;
			this.encryptCertificate = null;
			this.base64 = null;
			this.passwordDevice = null;
			this.userPin = "";
		}

		public string RequestPin()
		{
			// Both members are called by name through reflection because the object is only known
			// by its CLSID. A null return from either call throws on ToString.
			this.userPin = this.passwordDevice.GetType().InvokeMember("GetPassWD", BindingFlags.InvokeMethod, null, this.passwordDevice, new object[0]).ToString();
			string text = this.passwordDevice.GetType().InvokeMember("GetPassWDType", BindingFlags.InvokeMethod, null, this.passwordDevice, new object[0]).ToString();
			string result;
			// The dialog appears only for the "Dict" type with an empty device PIN. With a
			// non-empty "Dict" PIN, or any type other than "Cloud", the device value is returned
			// unchanged.
			if (text == "Dict" && this.userPin == "")
			{
				NorvoBex.frmPassWord frmPassWord = new NorvoBex.frmPassWord();
				frmPassWord.ShowDialog();
				this.userPin = frmPassWord.passText;
				result = this.userPin;
			}
			else if (text == "Cloud")
			{
				// For "Cloud" the user only sees a message box and gets an empty PIN, so the
				// following UserPIN assignment sets an empty string.
				System.Windows.Forms.MessageBox.Show("加密机请现到后台对您的加密机应用程序开启基本密码选项。");
				result = "";
			}
			else
			{
				result = this.userPin;
			}
			return result;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		public void AddLogHandler(CertificateProvider.LogHandler value)
		{
			// Lock-free add: combine with a snapshot and publish only if the field still holds
			// that snapshot. CompareExchange returns what it found, and a mismatch means another
			// thread changed the handler, so the loop retries with the new value.
			CertificateProvider.LogHandler handler = this.logHandler;
			CertificateProvider.LogHandler handler2;
			do
			{
				handler2 = handler;
				CertificateProvider.LogHandler value2 = (CertificateProvider.LogHandler)Delegate.Combine(handler2, value);
				handler = System.Threading.Interlocked.CompareExchange<CertificateProvider.LogHandler>(ref this.logHandler, value2, handler2);
			}
			while (handler != handler2);
		}

		public void RemoveLogHandler(CertificateProvider.LogHandler value)
		{
			// Same retry loop as AddLogHandler but with Delegate.Remove; removing a handler that
			// is not in the list leaves the chain unchanged.
			CertificateProvider.LogHandler handler = this.logHandler;
			CertificateProvider.LogHandler handler2;
			do
			{
				handler2 = handler;
				CertificateProvider.LogHandler value2 = (CertificateProvider.LogHandler)Delegate.Remove(handler2, value);
				handler = System.Threading.Interlocked.CompareExchange<CertificateProvider.LogHandler>(ref this.logHandler, value2, handler2);
			}
			while (handler != handler2);
		}

		private void WriteLog(CertificateProvider.LogLevel d, string e)
		{
			if (this.logHandler != null)
			{
				this.logHandler(d, e);
			}
		}

		public void LoadSignCertificate()
		{
			// A new collection each time, so every call searches the store again rather than
			// reusing an earlier result.
			CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
			certificateCollectionXClass.CF_KeyUsage = 32;
			certificateCollectionXClass.CryptoInterface = 3;
			certificateCollectionXClass.CF_Issuer_Contains = "GDCA";
			// When Load returns 1 the single match is used without asking. Any other result opens
			// the selection dialog, and a null from a cancelled dialog throws on the Quiet
			// assignment, which CertInit and SignData catch.
			int num = certificateCollectionXClass.Load();
			if (num == 1)
			{
				this.signCertificate = certificateCollectionXClass.GetAt(0);
			}
			else
			{
				this.signCertificate = certificateCollectionXClass.SelectCertificateDialog();
				this.signCertificate.Quiet = 1;
			}
		}

		public void LoadEncryptCertificate()
		{
			CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
			// Same search as LoadSignCertificate except for the key-usage value, so the two fields
			// can end up holding different certificates.
			certificateCollectionXClass.CF_KeyUsage = 16;
			certificateCollectionXClass.CryptoInterface = 3;
			certificateCollectionXClass.CF_Issuer_Contains = "GDCA";
			int num = certificateCollectionXClass.Load();
			if (num == 1)
			{
				this.encryptCertificate = certificateCollectionXClass.GetAt(0);
			}
			else
			{
				this.encryptCertificate = certificateCollectionXClass.SelectCertificateDialog();
				this.encryptCertificate.Quiet = 1;
			}
		}

		public override int CAInit(int type)
		{
			int result;
			try
			{
				// Any failure to resolve or create the COM class is reported as 0 instead of an
				// exception.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("{250FFB1A-454F-44F5-AC90-93AE9A98D566}"));
				this.passwordDevice = Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (Exception)
			{
				result = 0;
			}
			return result;
		}

		public override void CAClose()
		{
			// passwordDevice and userPin are left as they are, so RequestPin still works after
			// close without calling CAInit again.
			this.signCertificate = null;
			this.encryptCertificate = null;
			this.base64 = null;
		}

		public override int CertInit(int method, string certIdentity, string caIdentity)
		{
			int result;
			try
			{
				// Only missing certificates are loaded, so repeated calls keep the earlier
				// selection and do not reopen the dialog. The parameters are not used.
				if (this.signCertificate == null)
				{
					this.LoadSignCertificate();
				}
				if (this.encryptCertificate == null)
				{
					this.LoadEncryptCertificate();
				}
				result = 1;
			}
			catch (Exception)
			{
				result = 0;
			}
			return result;
		}

		public override string GetCertSN()
		{
			return this.signCertificate.SerialNumber;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				// The subject is split on commas and the sixth part is taken. Example: "C=CN,
				// ST=A, L=B, O=C, OU=D, CN=E" gives " CN=E", and splitting on '=' yields "E". A
				// subject with fewer than six parts throws IndexOutOfRange and returns "".
				string[] array = this.signCertificate.Subject.Split(new char[]
				{
					','
				});
				result = array[5].Split(new char[]
				{
					'='
				})[1];
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			return this.signCertificate.NotAfterSystemTime;
		}

		public override string GetCertDN(string oid)
		{
			// The oid argument is not consulted; the issuer string is returned for every value.
			return this.signCertificate.Issuer;
		}

		public override string GetCertConext()
		{
			return this.signCertificate.Content;
		}

		public override string SignData(string sourceData, short base64)
		{
			try
			{
				// The sign certificate is looked up again on every call, even if CertInit already
				// loaded it. The base64 parameter is not used, and any failure, including a
				// cancelled dialog or a missing PIN device, becomes "".
				this.LoadSignCertificate();
				this.userPin = this.RequestPin();
				this.signCertificate.UserPIN = this.userPin;
				return this.signCertificate.PKCS1String(sourceData).ToString();
			}
			catch (Exception)
			{
				return "";
			}
		}

		public override string DataVerify(string certData, string CertSzOID_X509_CERT, string signData, short CertEncodeingType, string Digest, short Base64, short DigestIsHex)
		{
			string result;
			try
			{
				CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
				// Here CertSzOID_X509_CERT carries the Base64 certificate and certData the signed
				// plain text, which is Base64-encoded before PKCS1Verify. Zero from the verify
				// maps to "假", any other value to "真", and exceptions also give "假".
				CertificateX certificateX = certificateCollectionXClass.CreateCertificateBase64(CertSzOID_X509_CERT);
				this.base64 = new Base64XClass();
				result = ((certificateX.PKCS1Verify(signData, this.base64.EncodeString(certData)) == 0) ? "假" : "真");
			}
			catch
			{
				result = "假";
			}
			return result;
		}

		public override string DataVerifyOnServer(string signData, string CertSzOID_X509_CERT, string clinetSignData)
		{
			string result;
			try
			{
				CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
				CertificateX certificateX = certificateCollectionXClass.CreateCertificateBase64(CertSzOID_X509_CERT);
				Base64XClass base64XClass = new Base64XClass();
				// Same check as DataVerify with a local Base64 helper, except that the exception
				// text and stack trace are also logged through the registered handlers.
				result = ((certificateX.PKCS1Verify(clinetSignData, base64XClass.EncodeString(signData)) == 0) ? "假" : "真");
			}
			catch (Exception ex)
			{
				this.WriteLog(CertificateProvider.LogLevel.Error, "DataVerifyOnServer Failed,thorw an exception:" + ex.ToString() + ",stackTrace:" + ex.StackTrace);
				result = "假";
			}
			return result;
		}

		public override string GetCertEncrypt()
		{
			return this.encryptCertificate.Content;
		}

		public override string GetEncryptSK(string PlainSessionKey, string devType)
		{
			string result = "";
			// devType is treated as a file path. If the file exists it is read as a PEM
			// certificate; otherwise the encryption certificate is looked up in the store.
			if (System.IO.File.Exists(devType))
			{
				this.WriteLogFile("加载BASE64编码的文本文件中的证书");
				// Removing the PEM markers and all CR/LF characters leaves only the Base64 body
				// that CreateCertificateBase64 accepts.
				string certData = System.IO.File.ReadAllText(devType).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				certData = certData.Replace("\r", "");
				certData = certData.Replace("\n", "");
				this.base64 = new Base64XClass();
				CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
				CertificateX certificateX = certificateCollectionXClass.CreateCertificateBase64(certData);
				// The session key is Base64-encoded before it is sealed. GetDecryptSK decodes
				// after opening, so the two calls round-trip the plain key.
				result = certificateX.EnvSeal(this.base64.EncodeString(PlainSessionKey));
			}
			else
			{
				this.WriteLogFile("从证书存储中直接查找证书");
				CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
				this.base64 = new Base64XClass();
				certificateCollectionXClass.CF_KeyUsage = 16;
				certificateCollectionXClass.CryptoInterface = 3;
				certificateCollectionXClass.CF_Issuer_Contains = "GDCA";
				int num = certificateCollectionXClass.Load();
				if (num == 1)
				{
					this.encryptCertificate = certificateCollectionXClass.GetAt(0);
				}
				else
				{
					this.encryptCertificate = certificateCollectionXClass.SelectCertificateDialog();
					// A cancelled dialog yields "" here instead of throwing, and the previous
					// encryptCertificate value has already been replaced with null.
					if (this.encryptCertificate == null) return "";
					this.encryptCertificate.Quiet = 1;
				}
				// Unlike the file branch, this stores the found certificate in encryptCertificate,
				// so it affects later GetCertEncrypt calls.
				result = this.encryptCertificate.EnvSeal(this.base64.EncodeString(PlainSessionKey));
			}
			return result;
		}

		public override string GetDecryptSK(string EncryptedSessionKey)
		{
			CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
			this.base64 = new Base64XClass();
			certificateCollectionXClass.CF_KeyUsage = 16;
			certificateCollectionXClass.CryptoInterface = 3;
			certificateCollectionXClass.CF_Issuer_Contains = "GDCA";
			int num = certificateCollectionXClass.Load();
			if (num == 1)
			{
				this.encryptCertificate = certificateCollectionXClass.GetAt(0);
			}
			else
			{
				this.encryptCertificate = certificateCollectionXClass.SelectCertificateDialog();
				if (this.encryptCertificate == null) return "";
				this.encryptCertificate.Quiet = 1;
			}
			// The PIN is only needed for opening, because that uses the private key, which is why
			// GetEncryptSK never asks for it.
			this.userPin = this.RequestPin();
			this.encryptCertificate.UserPIN = this.userPin;
			string value = this.encryptCertificate.EnvOpen(EncryptedSessionKey);
			// EnvOpen yields the Base64 text that GetEncryptSK sealed; decoding it restores the
			// original plain session key.
			return this.base64.DecodeString(value);
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			return stringBuilder;
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Needs a live ASP.NET request, since HttpContext.Current is null outside one.
			// Trimming the trailing slash turns a root path "/" into "", so the URL still begins
			// with a single slash. The version value is the current millisecond, 0 to 999.
			string text = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/epclient_GDCA.js?version=" + DateTime.Now.Millisecond + "&dxd=3";
			// The custom-layout script only loads the external file and defines a loadCertWin that
			// does nothing visible; the other branch also defines helpers that write or inject the
			// ActiveX object.
			if (this.UseCustomLayOut)
			{
				stringBuilder.AppendLine("var g_p11Module = \"\";");
				stringBuilder.AppendLine("var g_randVal = Math.random();");
				stringBuilder.AppendLine("var g_bWrongCertIsInserted = false;");
				stringBuilder.AppendLine("var g_signature = \"\";");
				stringBuilder.AppendLine("var g_encryptedSessionKey  = \"\";");
				stringBuilder.AppendLine("var gb_isDemoUSBKEY=false;");
				stringBuilder.AppendLine("var g_deviceSN = \"\";");
				stringBuilder.AppendLine("var gp_PopupCertInfo = \"\";");
				stringBuilder.AppendLine("var gp_useHasPIN = \"\";");
				stringBuilder.AppendLine("var g_p11Module = \"\";");
				stringBuilder.AppendLine("var g_randVal = Math.random();");
				stringBuilder.AppendLine("var g_bWrongCertIsInserted = false;");
				stringBuilder.AppendLine("var g_signature = \"\";");
				stringBuilder.AppendLine("var g_encryptedSessionKey  = \"\";");
				stringBuilder.AppendLine("var gb_isDemoUSBKEY=false;");
				stringBuilder.AppendLine("var g_deviceSN = \"\";");
				stringBuilder.AppendLine("var gp_PopupCertInfo = \"\";");
				stringBuilder.AppendLine("var gp_useHasPIN = \"\";");
				stringBuilder.AppendLine("function loadCertWin(){");
				stringBuilder.AppendLine("var g_randVal = Math.random();");
				stringBuilder.AppendLine("}");
				stringBuilder.AppendLine("var requestObj  = null;");
				// The closing tag is emitted as '<' + '/script>' so that the generated text never
				// contains a literal end tag, which would end an enclosing script element early.
				stringBuilder.AppendLine("document.write('<script src=\"" + text + "\"><' + '/script>');");
			}
			else
			{
				stringBuilder.AppendLine("var g_p11Module = \"\";");
				stringBuilder.AppendLine("var g_randVal = Math.random();");
				stringBuilder.AppendLine("var g_bWrongCertIsInserted = false;");
				stringBuilder.AppendLine("var g_signature = \"\";");
				stringBuilder.AppendLine("var g_encryptedSessionKey  = \"\";");
				stringBuilder.AppendLine("var gb_isDemoUSBKEY=false;");
				stringBuilder.AppendLine("var g_deviceSN = \"\";");
				stringBuilder.AppendLine("var gp_PopupCertInfo = \"\";");
				stringBuilder.AppendLine("var gp_useHasPIN = \"\";");
				stringBuilder.AppendLine("var g_p11Module = \"\";");
				stringBuilder.AppendLine("var g_randVal = Math.random();");
				stringBuilder.AppendLine("var g_bWrongCertIsInserted = false;");
				stringBuilder.AppendLine("var g_signature = \"\";");
				stringBuilder.AppendLine("var g_encryptedSessionKey  = \"\";");
				stringBuilder.AppendLine("document.write('<script src=\"" + text + "\"><' + '/script>');");
				stringBuilder.AppendLine("function writeEpClientObj(){");
				stringBuilder.AppendLine("\tdocument.write('<OBJECT xmlns:msdt=\"urn:schemas-microsoft-com:datatypes\" id=\"epClientCtl_GDCA\" classid=\"clsid:141D860E-6E9D-4C64-88B9-ED45918F53F5\"></OBJECT>');");
				stringBuilder.AppendLine("}");
				stringBuilder.AppendLine("function loadCertWin(){");
				// The popup opens the same script URL as the included file, under a fixed window
				// name, so repeated calls reuse one window.
				stringBuilder.AppendLine("\twindow.open(\"" + text + "\",\"loadCertWinGDCA\",\"toolbar=no, menubar=no,scrollbars=no,resizable=no,location=no, status=no\",true);");
				stringBuilder.AppendLine("}");
				stringBuilder.AppendLine("function setInnerHTML(){");
				// Targets the span with id DivEpClientObj that EpClientObj emits, so the two
				// outputs must appear on the same page.
				stringBuilder.AppendLine("\tdocument.getElementById(\"DivEpClientObj\").innerHTML='<OBJECT xmlns:msdt=\"urn:schemas-microsoft-com:datatypes\" id=\"epClientCtl_GDCA\" classid=\"clsid:141D860E-6E9D-4C64-88B9-ED45918F53F5\"></OBJECT>';");
			}
			return stringBuilder;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<span id=\"DivEpClientObj\">");
			// Uses the same id and classid as the script helpers, so script code can find this
			// object whichever way it was inserted.
			stringBuilder.AppendLine("\t<object xmlns:msdt=\"urn:schemas-microsoft-com:datatypes\" id=\"epClientCtl_GDCA\" classid=\"clsid:141D860E-6E9D-4C64-88B9-ED45918F53F5\"></object>");
			stringBuilder.AppendLine("</span>");
			return stringBuilder;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return "GDCACERT";
		}

		public override string GetServerCer()
		{
			return "";
		}

		public override string DataVerifyOnServer2(string clinetSignData, string certData, string certSzOID_X509_CERT)
		{
			return "";
		}

		public override string SignDataOnServer(string sourceData, short base64)
		{
			return "";
		}

		public override string GetRandomData(int maxLen)
		{
			return "";
		}
	}
}
