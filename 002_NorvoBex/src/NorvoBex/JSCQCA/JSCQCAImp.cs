/*
 * Supplies browser-side script and object markup for a certificate provider whose client uses
 * several separate ActiveX objects. It overrides script, markup and server members of JSCAImp and
 * inherits the rest. EpClientJS emits EpCaObj.prototype methods that find EpClientObj's objects by
 * id through $$. Each method sets input properties, calls a gt-prefixed method, and reads the
 * result back from a property such as CertInfo, B64Signature or B64SessionKey. Because those
 * objects keep properties between calls, results depend on what was set before, notably CertType
 * on ReadInfo.
 */
namespace NorvoBex.JSCQCA
{
    using NorvoBex.JSCA;
    using System.Runtime.CompilerServices;
    using System.Text;

    internal class JSCQCAImp : JSCAImp
    {
        /// <summary>
        /// Both branches define the same methods in the same order. The non-custom branch also
        /// copies results into fields whose ids begin with [PID]; InitClientCert,
        /// ReadQianZhangInfo, VerifyData, SignFile, VerifyFile, Encrypt, Decrypt, Bfjg and CheckPin
        /// write no field in either branch.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                // InitClientCert only sets ReadInfo.Debug_ to 0 and returns true; it selects no
                // certificate.
                builder.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('ReadInfo').Debug_ = 0;return true;}");
                // ReadInfo is read in three steps: set CertType, call gtGetCertInfo with a field
                // code, then read CertInfo. SN and SignCert set CertType 1, and EncCert and
                // CertSubjectKeyID set 0. CertYouXiaoQi sets none, so it reads with whichever
                // value was set last.
                builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Picks a name from code 1's value by marker. With 'OID.2.5.4.45=entCert2' it
                // takes the text after the last 'O=' up to the last ', OU=', so 'C=CN, O=Acme,
                // OU=Ops, OID.2.5.4.45=entCert2' gives 'Acme'. With 'userCert2' it takes the text
                // after the last 'G=' up to the last ', CN='. Otherwise it returns the third '@'
                // piece, so 'a@b@c' gives 'c'.
                builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ return fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ return fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { return fname.split('@')[2]; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // EncCert sets SelCertAlways to 1, and nothing in this script resets it
                // afterwards.
                builder.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum uses JSKeySerial and CheckPin uses iWebOA; EpClientObj here declares
                // neither id.
                builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('JSKeySerial').gtKeySerial();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Keeps the text before the first space, so 'AAA BBB' gives 'AAA'. With no space,
                // indexOf returns -1 and substring(0,-1) returns '', because JavaScript clamps
                // negative bounds to 0.
                builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; return dt.substring(0,dt.indexOf(' '));}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // gtPKCS1 returns 0 on success, and the Base64 signature is then read from
                // B64Signature. Any other code yields '' rather than an error. SignData passes 1
                // with data, while SignFile passes 2 with a path.
                builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var b = $$('JSsign').gtPKCS1(OrgData, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns true only for a reply of 0. The member name is resolved at run time, so
                // its spelling must stay exactly as written.
                builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                builder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var b = $$('JSsign').gtPKCS1(FilePath, 2);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(FilePath, SingCerInfo, SinInfo, 2) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                // B64SessionKey is both input and output: the data is written to it,
                // gtEncryptSessionKey runs, and on 0 the same property holds the result.
                builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A non-zero code becomes new Error(-1, rtn), and JScript exposes that second
                // argument as ex.description, so the code reaches ThrowEx's message.
                builder.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                builder.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}");
                builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(17, pwd, '');}");
            }
            else
            {
                builder.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('ReadInfo').Debug_ = 0;return true;}");
                builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo;$$('[PID]SN').value = rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Each branch declares rtn with var, which JavaScript hoists to function scope, so
                // the field assignment after the if/else sees the chosen value.
                builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ var rtn = fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { var rtn = fname.split('@')[2];} $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo;$$('[PID]PublicKey').value=rtn;return rtn;  }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn ; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSKeySerial').gtKeySerial(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo;$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('JSAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn = dt.substring(0,dt.indexOf(' '));$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // [PID]DS is written even when gtPKCS1 fails, in which case it holds ''.
                builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1);var rtn = ''; if (b == 0) {rtn = $$('JSsign').B64Signature;}else {rtn = '';} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                builder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var b = $$('JSsign').gtPKCS1(FilePath, 2);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(FilePath, SingCerInfo, SinInfo, 2) == 0);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                builder.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                builder.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}");
                builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(17, pwd, '');}");
            }
            return builder;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// These ids must match the $$ lookups in EpClientJS exactly, including the mixed case of
        /// JsEnDecrypt. JSAx uses the same classid as the JSAx tag in BJNCAImp's markup.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");
            builder.AppendLine("<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");
            builder.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            builder.AppendLine("<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");
            builder.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return builder;
        }

        /// <summary>
        /// The remaining server-side overrides return '' (ZhengShuType returns "2"), so no server
        /// signing, random data or server certificate comes through this class.
        /// </summary>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }
        public override string GetServerCer()
        {
            return "";
        }
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
