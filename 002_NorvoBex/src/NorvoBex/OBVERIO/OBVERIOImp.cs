/*
 * Supplies the browser-side parts of one client certificate kit that the CommonCA base class asks
 * for: the ActiveX ProgIDs to probe for, hidden object tags, and a block of JavaScript that fills
 * in EpCaObj.prototype methods. The script from EpClientJS reaches each control through the page's
 * $$ lookup using the ids that EpClientObj assigns, so both outputs must go on the same page and
 * their ids must stay in step. Signing, verifying, encryption, PIN checks and seal reading all run
 * in the browser. The server-side overrides return empty strings.
 */
using System;
using System.Text;

namespace NorvoBex.OBVERIO
{
    class OBVERIOImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance on every call, so a caller that changes its
        /// elements changes what later callers see.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1", "OCXTOCHEN.OcxToChenCtrl.1" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut comes from CommonCA. Both branches append identical lines, so with
            // the code as written the flag does not change the generated script.
            if (UseCustomLayOut)
            {//自定义
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                // SelectCert(1) must run before GetCertSn so that the serial number is read from
                // the signing certificate. Any exception from the control is reported through
                // ThrowEx with a message asking the user to check the key.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // When GetCertUnitName is empty, the name is cut out of the DN text. If the DN
                // holds the 'OID.2.5.4.45=entCert2' marker, the result is the text between the
                // last 'O=' and the last ', L='. Otherwise it is the text between the last 'G='
                // and the last ', OU='. For example, 'CN=x, G=Foo, OU=y' yields 'Foo'.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var UnitName=$$('DigitalSignOCX').GetCertUnitName();if(UnitName==''){var fname=$$('DigitalSignOCX').GetCertDN();if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){return fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{return fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='))}}else{return UnitName}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // SelectCert(2) switches the control to the encryption certificate.
                // CertSubjectKeyID also selects slot 2, while the signing-side calls select slot
                // 1.
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Unlike its neighbours, this method calls no SelectCert first, so it reads from
                // whichever certificate the control last selected.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // This calls a ReadSealInfo method on the pObj control itself, not the page-level
                // ReadSealInfo function defined at the end of this script.
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The result is true only when DataVerify returns the string '1'. Any other return
                // value gives false, and a thrown error goes to ThrowEx.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Unlike the other handlers, Decrypt adds the control's ex.description to its
                // error message.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
                // Seals are read only when pObj.LoadSignature(true) returns a falsy value;
                // otherwise the function returns ''. An xh of -1 takes every seal, and any other
                // value takes only index xh. Each seal contributes '(i+1)-name@@@data|||', where
                // data is ImgValue with its first 65 characters dropped, then run through
                // WebBase64Decode and WebBase64Encode. The final three characters are removed, so
                // two seals A and B give '1-A@@@x|||2-B@@@y'. A result of ten characters or fewer,
                // such as '1-A@@@x|||', returns ''.
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {//默认主页面
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var UnitName=$$('DigitalSignOCX').GetCertUnitName();if(UnitName==''){var fname=$$('DigitalSignOCX').GetCertDN();if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){return fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{return fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='))}}else{return UnitName}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}");
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Every control is emitted at zero width and height, so it stays invisible. The id on
            // each tag is the name the generated script passes to $$.
            sb.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            // pObj and pExt use the same classid, which gives two separate instances of one
            // control. The script reads seals through pObj and the key serial number through pExt.
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='JG'></object>");
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Always returns "2" for this kit; the meaning of the code is defined by the callers of
        /// CommonCA.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Returns an empty builder, so this kit adds nothing to the JS-only output.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        /// <summary>
        /// This override and the three below return empty strings and touch no server-side
        /// certificate or random source; every crypto step for this kit runs in the generated
        /// browser script.
        /// </summary>
        public override string GetServerCer()
        {
            return "";
        }
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }
        public override string SignDataOnServer(string strData, Int16 nDigest)
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
