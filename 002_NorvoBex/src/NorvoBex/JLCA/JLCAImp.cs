/*
 * Adapts a vendor ActiveX security control to the CommonCA interface and also emits the
 * browser-side script and object tags that drive the same control in a page. CAInit creates a
 * JLFrm and keeps its hosted control in a static field, so it must run before any member that uses
 * the control, and CAClose clears that field. GetCN reads the subject of the opened certificate
 * and caches its CN entry in Theme. The serial-number, signing, encryption-certificate and
 * encryption methods pass that cached value back to the control to select the certificate. A
 * second namespace holds a COM connection-point event provider that unadvises its registered sinks
 * on cleanup.
 */
using System;
using System.Text;
using AxAXSECURITYLib.JL;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Threading;
using AlvorioCaWS.BLL;
using AlvorioCaWS.BLL.JLCommon;
using OISCASignClient;
using AlvorioCaSignClient.CommonUtil;
using AlvorioCaSignClient;
using AlvorioCaFreeProgressWS;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using NetOneX2;
using AXSECURITYLib;


namespace NorvoBex.JLCA
{
	class JLCAImp : CommonCA
	{
		/// <summary>
		/// Static, so every JLCAImp instance shares the control from the latest CAInit. It is null
		/// before CAInit and after CAClose, and members that use it then throw
		/// NullReferenceException, which only some of them catch.
		/// </summary>
		private static AxAXSecurity AXSecurity = null;
		private static JLFrm frm = null;
		/// <summary>
		/// Holds the subject's CN entry including its "CN=" prefix. An empty value means it has not
		/// been read yet, and members that need it call GetCN lazily. It belongs to each instance,
		/// unlike the shared control.
		/// </summary>
		string Theme = "";

		string[] ProgIDS = new String[] { "", "" };
		public override string[] GetProgID()
		{
			return ProgIDS;
		}

		//初始化
		public override int CAInit(int CAType)
		{
			try
			{
				// Creating the form instantiates the hosted control, and its property is kept so
				// later calls need not go through the form. Any failure is shown in a message box
				// and reported as 0.
				frm = new JLFrm();
				AXSecurity = frm.axAXSecurity1;
				return 1;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
				return 0;
			}
		}

		//关闭
		public override void CAClose()
		{
			AXSecurity = null;
		}

		//获取证书信息
		public override int CertInit(int CertType, string szSignCert, string szEncCert)
		{
			try
			{
				//从客户端直接读取证书，打开签名证书
				bool success = AXSecurity.OpenCert(0, "", 1);
				if (success)
				{
					GetCN();
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
				return 0;
			}
		}

		public void GetCN()
		{
			// For a subject like "C=XX, CN=abc@unit, O=Y", start points at "CN=" and temp2 becomes
			// "CN=abc@unit, O=Y". stop is the first comma, so Theme becomes "CN=abc@unit". If
			// "CN=" or a following comma is absent, IndexOf returns -1 and Substring throws
			// ArgumentOutOfRangeException, leaving Theme unchanged.
			string temp = AXSecurity.GetCertInfo(1, "");
			int start = temp.IndexOf("CN=");
			string temp2 = temp.Substring(start, temp.Length - start);
			int stop = temp2.IndexOf(",");
			Theme = temp2.Substring(0, stop);
		}

		//获取证书序列号
		public override string GetCertSN()
		{
			if (Theme == "")
				GetCN();
			// Reopens the certificate by the cached CN before reading, so the serial comes from
			// that certificate whatever an earlier call left open. The result of OpenCert is not
			// checked here.
			AXSecurity.OpenCert(1, Theme, 1);
			object cert = AXSecurity.GetCertInfo(2, "");
			return cert.ToString();
		}


		//获取证书主题中的CN
		public override string GetCertUnitName()
		{
			try
			{
				if (Theme == "")
					GetCN();
				// With Theme "CN=abc@unit", the text after "CN=" is "abc@unit", and the second
				// '@'-separated segment ("unit") is returned. Without '@' the whole value "abc"
				// comes back. Exceptions, including those from GetCN, yield an empty string.
				if (Theme.Contains("@"))
				{
					string name = Theme.Substring(Theme.IndexOf("CN=") + 3, Theme.Length - Theme.IndexOf("CN=") - 3);
					return name.Split('@')[1];
				}
				return Theme.Substring(Theme.IndexOf("CN=") + 3, Theme.Length - Theme.IndexOf("CN=") - 3);
			}
			catch (Exception)
			{
				return "";
			}
		}

		//获取证书有效期
		public override string GetCertValidDate()
		{
			object cert = AXSecurity.GetCertEndDate();
			// Appends a midnight time to the end date from the control, so a date D becomes "D
			// 00:00:00". The script's CertYouXiaoQi adds the same suffix.
			string cert2 = cert + " 00:00:00";
			return cert2.ToString();
		}



		//获取证书DN项
		public override string GetCertDN(string WhichDN)
		{
			object cert = AXSecurity.GetCertInfo(3, "");
			return cert.ToString();
		}


		//获取签名证书
		public override string GetCertConext()
		{
			string ContextString = AXSecurity.GetCertInfo(5, "");
			return ContextString;
		}

		//签名
		public override string SignData(string strData, short nDigest)
		{
			try
			{

				if (Theme == "")
					GetCN();
				// The signer is selected by the cached CN. After signing, the certificate is
				// reopened with the same arguments GetCertSN uses, leaving the control on that
				// certificate. Any exception shows a message box asking to check that the key is
				// plugged in and returns an empty string.
				AXSecurity.SetSignerCert(1, Theme);
				string signVlaue2 = AXSecurity.SignString(strData, false);
				AXSecurity.OpenCert(1,Theme,1);
				return signVlaue2;
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show("签名失败，请检查锁是否插好！");
				return "";
			}
		}
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
		{
			try
			{
				// Returns "1" when the control reports a valid signature and "0" when it does not
				// or when it throws, so an error and a failed check look the same to callers.
				bool verify = AXSecurity.VerifyString(StrDs, false, true, strOrgData);
				if (verify)
				{
					return "1";
				}
				else
				{
					return "0";
				}
			}
			catch
			{
				return "0";
			}
		}

		//服务器端验证数据
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
			try
			{
				// Uses a separate SignedMessage object rather than the hosted control, so this
				// path depends neither on CAInit nor on the cached Theme.
				AXSecurityLib.SignedMessage signVerify = new AXSecurityLib.SignedMessage();
				signVerify.Detached = false;
				signVerify.CheckedCertificates = true;
				bool Result = signVerify.VerifyString(Ds,"");
				if (Result)
				{
					X509Certificate2 certificatecurrent = signVerify.SignerCertificate;
					byte[] signdata = signVerify.SignedContent;

					string SignContent = System.Text.Encoding.Default.GetString(signdata);				
					byte[] myBuyer = System.Text.Encoding.Default.GetBytes(Cer);				
					X509Certificate2 tradingCAcert = new X509Certificate2(myBuyer);

					string Theme = tradingCAcert.SerialNumber;
					string CertSeriaNumber = certificatecurrent.SerialNumber;
					// The result convention is the reverse of DataVerify. "0" means the signature
					// verified, the signer's serial equals the serial of Cer, and the embedded
					// content equals OrgDate; any mismatch or failed verification gives "1". Cer
					// and the signed bytes are converted with the system default encoding, and the
					// local Theme here hides the field.
					if (Theme.Equals(CertSeriaNumber) && OrgDate.Equals(SignContent))
						return "0";
					else
						return "1";
				}
				else
				{
					return "1";
				}
			}
			catch (Exception)
			{
				// Any exception, including a Cer that cannot be parsed, is replaced by one
				// carrying only a fixed message, so the original cause is not passed to the
				// caller.
				throw new Exception("签名数据异常！");
			}
		}

		//获取加密证书
		public override string GetCertEncrypt()
		{
			if (Theme == "")
				GetCN();
			// Returns "" when OpenCert with selector 2 fails. Otherwise it reads the certificate
			// and reopens with selector 1, leaving the same certificate open that GetCertSN and
			// SignData leave.
			if (!AXSecurity.OpenCert(1, Theme, 2)) return "";
			string cert = AXSecurity.GetCertInfo(5, "");
			AXSecurity.OpenCert(1, Theme, 1);
			return cert;
		}

		//加密会话密钥
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string result = "";
			if (File.Exists(strCertPath))
			{
				ShowLog("\tJLCA使用软证书加密");
				// When the certificate file exists, the PEM header, footer and line breaks are
				// stripped so only the Base64 body reaches AddCertEncode. RemoveAllCertEncodes
				// runs first so certificates added by earlier calls are not also used.
				string backcertStr = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				backcertStr = backcertStr.Replace("\r", "");
				backcertStr = backcertStr.Replace("\n", "");
				AXSecurity.RemoveAllCertEncodes();
				AXSecurity.AddCertEncode(backcertStr);
				result = AXSecurity.PubKeyEncryptString(strData);
				return result;
			}
			else
			{
				// Without the file, the recipient is taken from the token by the cached CN.
				ShowLog("\tJLCA使用CA锁加密");
				if (Theme == "")
					GetCN();
				AXSecurity.AddRecipientCert(1, Theme);

				result = AXSecurity.EncryptString(strData);
				return result;
			}
		}

		//解密会话密钥
		public override string GetDecryptSK(string strData)
		{
			// Decrypts using whatever state the control currently holds; exceptions propagate to
			// the caller.
			String result = AXSecurity.DecryptString(strData);
			return result;
		}


		//客户端js方法
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut comes from the base class. Both branches define the same EpCaObj
            // methods, which reach the controls through the ids emitted by EpClientObj. The other
            // branch also writes each value it reads into a page element whose id starts with the
            // literal '[PID]'.
            if (UseCustomLayOut)
            {
                // InitClientCert sets the script's Theme with substring(3, stop), so it holds the
                // CN value without the "CN=" prefix, unlike the C# field.
                sb.AppendLine("var Theme;");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {var ret=$$('AXSecurity').OpenCert(0,'',1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(','); Theme=temp2.substring(3,stop);return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);return $$('AXSecurity').GetCertInfo(2,'');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(','); var rtn = temp2.substring(3,stop);if(rtn.indexOf('@')>0) return rtn.split('@')[1]; else return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('AXSecurity').OpenCert(1,Theme,1);return $$('AXSecurity').GetCertInfo(5,'');}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{$$('AXSecurity').OpenCert(1,Theme,2);return $$('AXSecurity').GetCertInfo(5,''); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('BCCom').GetDeviceNum();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return ''; }");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{return $$('BCCom').GetDeviceSealImg();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var date= $$('AXSecurity').GetCertEndDate();return date+' 00:00:00';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('AXSecurity').SetSignerCert(1,Theme);return $$('AXSecurity').SignString(OrgData,false );}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('AXSecurity').VerifyString(SinInfo,false,true, OrgData);}catch(ex){ThrowEx('数据签名验证出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);$$('AXSecurity').SetSignerCert(1,Theme);return $$('AXSecurity').SignString(hashvalue,false ); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('AXSecurity').VerifyString(SignInfo,false,true,hashvalue);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                // Encrypt selects the recipient with AddRecipientCert(0,'') rather than the
                // script's Theme.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('AXSecurity').AddRecipientCert(0,'');return  $$('AXSecurity').EncryptString(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{return $$('AXSecurity').DecryptString(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ return $$('AXSecurity').GetCertInfo(3,'');}catch(ex){ThrowEx('读取颁发者DN项!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(12, pwd, 'FEITIAN ePassNG RSA Cryptographic Service Provider');}");
            }
            else
            {
                sb.AppendLine("var Theme;");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {var ret=$$('AXSecurity').OpenCert(0,'',1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(','); Theme=temp2.substring(3,stop);return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var rtn= $$('AXSecurity').GetCertInfo(2,'');$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var temp=$$('AXSecurity').GetCertInfo(1,'');var start=temp.indexOf('CN='); var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(',');var rtn=''; if(temp2.indexOf('@')>0) rtn= temp2.substring(3,stop).split('@')[1]; else rtn= temp2.substring(3,stop); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{$$('AXSecurity').OpenCert(1,Theme,1);var rtn= $$('AXSecurity').GetCertInfo(5,'');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{$$('AXSecurity').OpenCert(1,Theme,2);var rtn= $$('AXSecurity').GetCertInfo(5,'');$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('BCCom').GetDeviceNum();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {$$('[PID]CK').value= '';return ''; }");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn= $$('BCCom').GetDeviceSealImg();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('AXSecurity').OpenCert(1,Theme,1);var date= $$('AXSecurity').GetCertEndDate();var rtn= date+' 00:00:00';$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('AXSecurity').SetSignerCert(1,Theme);var rtn= $$('AXSecurity').SignString(OrgData,false );$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('AXSecurity').VerifyString(SinInfo,false,true, OrgData);}catch(ex){ThrowEx('数据签名验证出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);$$('AXSecurity').SetSignerCert(1,Theme);return $$('AXSecurity').SignString(hashvalue,false ); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('AXSecurity').VerifyString(SignInfo,false,true,hashvalue);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('AXSecurity').AddRecipientCert(0,'');return  $$('AXSecurity').EncryptString(OrgData); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{return $$('AXSecurity').DecryptString(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ return $$('AXSecurity').GetCertInfo(3,'');}catch(ex){ThrowEx('读取颁发者DN项!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(12, pwd, 'FEITIAN ePassNG RSA Cryptographic Service Provider');}");
            }
            return sb;
        }
		//客户端插件
		public override System.Text.StringBuilder EpClientObj() 
		{ 
			StringBuilder sb = new StringBuilder();
			// The id attributes must stay 'AXSecurity' and 'BCCom', because the script from
			// EpClientJS looks the controls up by those ids.
			sb.AppendLine("<object classid='clsid:F5A1E785-0D4A-4E07-A3E7-15B1D3AF52E6' width='0' height='0' id='AXSecurity' ></object>");
			sb.AppendLine("<object classid='clsid:7E1D09A7-A45A-4324-82A5-297D105A5882' width='0' height='0' id='BCCom' ></object>");
			
			return sb;
		}

		//返回插件名称
		public override string EpClientAxdName()
		{
			return "";
		}

		//返回证书类型
		public override string ZhengShuType()
		{
			return "2"; //JLCA
		}

		//返回JS方法
		public override StringBuilder EpClientJS4JS()
		{
			// Returns an empty builder. GetServerCer, DataVerifyOnServer2, SignDataOnServer and
			// GetRandomData below likewise return an empty string for every input.
			StringBuilder sb = new StringBuilder();
			return sb;
		}

		//①GetServerCer获取服务器端公钥证书  
		public override string GetServerCer()
		{
			return "";
		}
		//②DataVerifyOnServer2验证数据
		public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
		{
			return "";
		}

		//④SignDataOnServer返回服务器端数据签名
		public override string SignDataOnServer(string strData, short nDigest)
		{
			return "";
		}
		///⑦GetRandomData获取随机数
		public override string GetRandomData(int length)
		{
			return "";
		}

	}
}

namespace AXSECURITYLib.JL
{
	/// <summary>
	/// Tracks COM connection-point event sinks for the control's event interface. The constructor
	/// keeps the container, Init looks up the connection point and creates an empty sink list, and
	/// Finalize unadvises the sinks and releases the point.
	/// </summary>
	internal sealed class _DAXSecurityEvents_EventProvider : _DAXSecurityEvents_Event, IDisposable
        {
            private ArrayList m_aEventSinkHelpers;
            private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
            private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
            public _DAXSecurityEvents_EventProvider(Object obj1)
            {
                // The cast throws InvalidCastException if obj1 does not implement
                // IConnectionPointContainer.
                this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj1;
            }
            public void Dispose()
            {
                // Runs the same cleanup as Finalize, then tells the garbage collector to skip
                // finalization for this object.
                this.Finalize();
                GC.SuppressFinalize(this);
            }

            public void Finalize()
            {
                // Locks on this so two cleanups cannot interleave. If Init never ran, the
                // connection point is null and only the lock is taken. Each sink is unadvised by
                // its cookie before the connection point is released, and any exception is
                // swallowed so cleanup does not throw.
                Monitor.Enter(this);
                try
                {
                    if (this.m_ConnectionPoint != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        for (int i = 0; i < count; i++)
                        {
                            _DAXSecurityEvents_SinkHelper sink = (_DAXSecurityEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                            this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
            private void Init()
            {
                System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
                // The interface id is built from this fixed byte array, and FindConnectionPoint
                // uses it to obtain the event connection point before the sink list is created.
                byte[] aGuid = new byte[] { 0xeb, 0x66, 0x44, 0x89, 0x47, 0xa4, 0x6d, 0x46, 0x88, 0xd2, 0x93, 0x42, 0xae, 0x40, 0xba, 0xce };
                Guid IID_Event = new Guid(aGuid);
                this.m_ConnectionPointContainer.FindConnectionPoint(ref IID_Event, out pConnectionPoint);
                this.m_ConnectionPoint = pConnectionPoint;
                this.m_aEventSinkHelpers = new ArrayList();
            }
        }
}
