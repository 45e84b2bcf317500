/*
 * Adapts a hardware-certificate CA component to the HBEZCA.HBEZCAImp base. It reports two COM
 * ProgIDs and verifies signatures on the server by loading an interop assembly from disk and
 * calling its methods through reflection. It also emits the browser-side script and object tags.
 * EpClientObj inserts ActiveX objects with ids Ocx and DJAx, and the script from EpClientJS
 * reaches them by those ids, so both outputs belong on the same page. Server verification creates
 * a new component instance on each call and reads the CAVerifyURL app setting. The remaining
 * overrides return empty values.
 */
using System;
using System.Web;
using System.Reflection;
using System.Windows.Forms;
using System.Configuration;
using System.Text;

namespace NorvoBex.HBESCA
{
	internal class HBESCAImp:HBEZCA.HBEZCAImp
	{
		/// <summary>
		/// GetProgID hands out this array itself, not a copy, so any caller that changes an element
		/// changes it for every later caller.
		/// </summary>
		private string[] ProgIDS=new string[]{"HWPOSTIL.HWPostilCtrl.1"			//WebOffice
												 ,"JITComVCTK.JITVCTK.1"		//MTOA
											 };
		public override string[] GetProgID()
		{
			return this.ProgIDS;
		}
		#region DATAverifyOnserver 远程数字签名的验签方法，非数字签名产品可以不用实现
		/// <summary>
		/// Resolves the component type at run time instead of referencing it at compile time. Any
		/// failure inside Assembly.LoadFile is replaced by one generic message, and the original
		/// exception is discarded. A type lookup that returns null raises its own message. Both
		/// exceptions pass straight through DataVerifyOnServer, because its catch clauses do not
		/// match plain Exception.
		/// </summary>
		private Type GetDynCAType()
		{
			String mypath="";
			// HttpContext.Current is null outside a web request, for example in a desktop host or
			// a background thread. In that case the executable's startup folder is searched
			// instead of the site's bin folder.
			if (HttpContext.Current!=null)
				mypath=HttpContext.Current.Server.MapPath("~\\bin");
			else
				mypath=Application.StartupPath;
			Assembly mydllass;
			try
			{
				// LoadFile needs an absolute path, which is why the folder comes from MapPath or
				// StartupPath rather than being a relative name.
				mydllass = Assembly.LoadFile(mypath + "\\Interop.SVS_S_SDK_COMLib.dll");
			}
			catch
			{
				throw new Exception("CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请从DllImport获取。");	
			}
			Type mydyntype = mydllass.GetType("SVS_S_SDK_COMLib.CSVS_S_SDKClass");
			if (mydyntype == null) 
			{
				throw new Exception("CA模块丢失，请检查。");
			}
			return mydyntype;
		}


		/// <summary>
		/// 在服务器端做数字签名的验签
		/// </summary>
		/// <param name="OrgDate">原文</param>
		/// <param name="Cer">签名者的证书，该证书是用Base64编码过的，长度可能在4000左右，包含空格</param>
		/// <param name="Ds">签名的数据，也是Base64编码过的</param>
		/// <returns>如果要是验签通过，请返回0,否则返回其他值</returns>
		public override string DataVerifyOnServer(string OrgDate,string Cer,string Ds)
		{
            // Runs three calls in a fixed order on one new instance: SOF_SetServerInfo, then
            // SOF_SetHashMethod only when the server call returned 0, then
            // SOF_VerifySignedDataPkcs7 with Ds. If the server call returns anything but 0,
            // verification still runs, without the hash method being set.
            try
            {
                Type cadyntype = GetDynCAType();
                object caobj = Activator.CreateInstance(cadyntype);
                MethodInfo mtif = null;
                mtif = cadyntype.GetMethod("SOF_SetServerInfo");
                if (mtif == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                String verifyServer = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                string[] vsv = verifyServer.Split(':');
                // The argument order and types must match the COM method's signature, or Invoke
                // fails.
                object[] serverargs = new object[] { vsv[0], Convert.ToInt32(vsv[1]), "/hbcaDSS/hbusiness", 30 };
                object retvalueset = mtif.Invoke(caobj, serverargs);
                if (Convert.ToInt32(retvalueset) == 0)
                {
                    mtif = cadyntype.GetMethod("SOF_SetHashMethod");
                    if (mtif == null)
                    {
                        throw new Exception("CA模块函数丢失，请检查。");
                    }
                    object[] hv = new object[] { "SHA1" };
                    mtif.Invoke(caobj, hv);
                }
                mtif = cadyntype.GetMethod("SOF_VerifySignedDataPkcs7");
                object[] args = new object[] { Ds };
                if (mtif == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }
                object retvalue = mtif.Invoke(caobj, args);
                // The component's result may come back as a bool or as a number. A true bool
                // passes; any other bool fails. Otherwise the value is converted to an integer,
                // and 0 means passed, so 0 gives "0" and 7 gives "1".
                if (retvalue is bool ? (bool)retvalue : Convert.ToInt32(retvalue) == 0)
                {                  
                    return "0";
                }
                else
                {
                    return "1";
                }               
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Reflection wraps an exception thrown inside an invoked COM method in
                // TargetInvocationException. Only the inner message is kept in the new exception.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + e.InnerException.Message);
            }
            catch (System.Runtime.InteropServices.COMException e1)
            {
                // Catches a COMException that reaches this method unwrapped, such as one raised
                // while creating the instance.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + e1.Message);
            }
		}

		#endregion
		#region ClientJS 返回当前版本的js插件

		/// <summary>
		/// 客户端JS定义，所有验证码都是通用的
		/// </summary>
		/// <returns>带格式的JS</returns>
		public override StringBuilder EpClientJS() 
		{
            // Builds JavaScript that adds methods to EpCaObj.prototype. Both branches define the
            // same methods with the same device calls. The default branch also copies each value
            // it reads or signs into a page element whose id starts with the literal text [PID].
            // The custom-layout branch only returns the values.
            StringBuilder js = new StringBuilder();
            if (UseCustomLayOut)
            {
                // InitClientCert always reports success. InitSCert and InitECert select the
                // signing ('SC') or encryption ('EC') certificate on Ocx, filtered by a fixed
                // issuer name. Every reader calls one of them first, so each call reselects its
                // certificate and does not depend on an earlier call.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;} ");
                js.AppendLine("function InitSCert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','SC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                js.AppendLine("function InitECert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','EC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                //CertSerialNoHex：证书序列号
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 2, '');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //SignUserDN：证书使用者
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 9, '')}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //EntCert:企业证书
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 8, '');}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                //RepresentCert:法人证书
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ InitECert(); return $$('Ocx').GetCertInfo('EC', 8, '');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                //DeviceNum:设备唯一标识符
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                //CertSubjectKeyID:使用者密钥标识符  
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                //CertYouXiaoQi:有效期               
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitSCert(); return $$('Ocx').GetCertInfo('SC', 6, '').replace('年', '-').replace('月', '-').replace('日', '');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                //将图片转换成字符串，其中图片的路径是服务器端的路径，在做水印时用到
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                //对字符串数据的签名
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ InitSCert(); return $$('Ocx').attachsignstr('', OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //对字符串数据验证签名
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyAttachedSign(SinInfo)=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");

		//对文件进行数字签名
		js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);InitSCert();return $$('Ocx').attachsignstr('', hashValue); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

		//对指定的文件进行验证
		js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyAttachedSign(SinInfo)=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");

                //使用公钥对数据加密
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); return $$('Ocx').EncryptEnvelopStr('',OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                //私钥解密
                js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var i=$$('Ocx').DecryptEnvelop(JiaMiData);if(i==0){return $$('Ocx').GetData();}else{throw(new Error(-1,i))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                //防伪检查
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN';}");

                //母卡PIN码校验
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');}");
            }
            else
            {
                // Every method below that writes to $$('[PID]...') needs a matching element on the
                // page. If that element is missing, the assignment throws, and the surrounding
                // catch reports it as a device error.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;} ");
                js.AppendLine("function InitSCert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','SC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                js.AppendLine("function InitECert(){$$('Ocx').SetCertChooseType(1);$$('Ocx').SetCertEx('MY','EC',  '', '', '', 'CN=HBCA, O=HuiBei Digital Certificate Authority Center CO.LTD, L=WUHAN, S=HUBEI, C=CN', '');} ");
                //CertSerialNoHex：证书序列号
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitSCert(); var rtn= $$('Ocx').GetCertInfo('SC', 2, '');$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //SignUserDN：证书使用者
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitSCert(); var rtn= $$('Ocx').GetCertInfo('SC', 9, '');$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                //EntCert:企业证书
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitSCert(); var rtn= $$('Ocx').GetCertInfo('SC', 8, '');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                //RepresentCert:法人证书
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ InitECert(); var rtn= $$('Ocx').GetCertInfo('EC', 8, '');$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                //DeviceNum:设备唯一标识符
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                //CertSubjectKeyID:使用者密钥标识符  
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                //CertYouXiaoQi:有效期               
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitSCert(); var rtn= $$('Ocx').GetCertInfo('SC', 6, '').replace('年', '-').replace('月', '-').replace('日', '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                //将图片转换成字符串，其中图片的路径是服务器端的路径，在做水印时用到
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");


                //对字符串数据的签名
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;InitSCert(); var rtn= $$('Ocx').attachsignstr('', OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //对字符串数据验证签名
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyAttachedSign(SinInfo)=='0';}catch(ex){ThrowEx('数据验签出现异常!');}}");

		//对文件进行数字签名
		js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var hashValue = $$('iWebOA').HashFile(FilePath);InitSCert();return $$('Ocx').attachsignstr('', hashValue); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

		//对指定的文件进行验证
		js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return $$('Ocx').VerifyAttachedSign(SinInfo)=='0';}catch(ex){ThrowEx('文件验签出现异常!');}}");

                //使用公钥对数据加密
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); return $$('Ocx').EncryptEnvelopStr('',OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                //私钥解密
                js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var i=$$('Ocx').DecryptEnvelop(JiaMiData);if(i==0){return $$('Ocx').GetData();}else{throw(new Error(-1,i))}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                //防伪检查
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN';}");

                //母卡PIN码校验
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(4, pwd, 'HHUK JDZY CSP V3.0');}");
            
            }
            // Returns the builder without a trailing wrapper, so the caller decides where the
            // script is placed.
            return js;
		}

		#endregion
		#region ClientObj 客户端用到的对象插入的内容，不如MouseOver客户端插件，或者 XinDong客户端AJAX对象push的AXMOUDLEJS

		/// <summary>
		/// 客户端对象返回，为了增加代码易读性，建议缩进四个空格
		/// </summary>
		/// <returns>带格式的对象包含字符串</returns>
		public override StringBuilder EpClientObj() 
		{
			// The ids Ocx and DJAx must stay identical to the $$('Ocx') and $$('DJAx') lookups in
			// EpClientJS. The SignFile, CheckPin and SignData scripts also call an element with id
			// iWebOA, which this method does not emit.
			StringBuilder mysb = new StringBuilder();
			mysb.AppendLine(@"<object classid='clsid:707C7D52-85A8-4584-8954-573EFCE77488' width='0' height='0' id='Ocx'></object>");
			mysb.AppendLine(@"<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
			return mysb;
		}
		#endregion
		#region ClientJS4JS 返回当前版本的js脚本，给客户端用

		/// <summary>
		/// 返回空的客户端JS
		/// </summary>
		/// <returns>带格式的JS</returns>
		public override StringBuilder EpClientJS4JS()
		{
			// Returns a new empty builder on each call, so callers may append to it safely.
			StringBuilder mysb = new StringBuilder();			
			return mysb;
		}
		#endregion

		/// <summary>
		/// An empty name is returned for this component.
		/// </summary>
		public override string EpClientAxdName()
		{
			return "";
		}
		/// <summary>
		/// 证书类型 1表示软证书，2表示硬件证书，3表示远程证书
		/// </summary>
		/// <returns>表示该证书类型</returns>
		public override string ZhengShuType()
		{
			// Per the summary above, "2" selects the hardware-certificate type.
			return "2";
		}
		/// <summary>
		/// 返回证书信息字符串
		/// </summary>
		/// <returns>字符串</returns>
		public override string GetServerCer()
		{
			// No server certificate is provided; callers receive an empty string.
			return "";
		}
		/// <summary>
		/// 服务器端验证签名 DataVerifyOnServer方法是现在的，这个方法是原来的，建议不要使用
		/// </summary>
		/// <returns>通过返回0,否则都返回1</returns>
		public override string DataVerifyOnServer2(string OrgDate,string Cer,string Ds)
		{       
			// No verification is performed; the result is always an empty string, which is neither
			// "0" nor "1".
			return "";
		}
		/// <summary>
		/// 通过服务器对指定数据进行信名
		/// </summary>
		/// <param name="strData">需要签名的数据字符串</param>
		/// <param name="nDigest">摘要方式，1为指定摘要方式 0为缺省摘要方式</param>
		/// <returns>Base64编码的签名结果</returns>
		public override string SignDataOnServer(string strData,short nDigest)
		{
			// Server-side signing is not done here; strData and nDigest are ignored and an empty
			// string is returned.
			return "";
		}
		/// <summary>
		/// 获得随机的数据
		/// </summary>
		/// <param name="length">随机数据长度,固定为8位</param>
		/// <returns>字符串</returns>
		public override string GetRandomData(int length)
		{
			// Returns an empty string whatever length is requested.
			return "";
		}
	}
}
