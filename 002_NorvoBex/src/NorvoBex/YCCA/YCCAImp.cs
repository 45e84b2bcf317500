/*
 * Supplies the client script and ActiveX object tags for one CA type by overriding CFCAImp's
 * generators, and reports its certificate type as "2". EpClientJS adds methods to the EpCaObj
 * prototype that EpCa's header script defines. Each method calls one of the objects EpClientObj
 * renders, or iWebOA from EpCa, and sends failures through ThrowEx. The UseCustomLayOut flag, set
 * by EpCa before the script is built, chooses between methods that only return values and methods
 * that also copy them into the '[PID]' hidden fields.
 */
using System.Text;

namespace NorvoBex.YCCA
{
    /// <summary>
    /// Members not overridden here, such as DataVerifyOnServer and GetProgID, come from CFCAImp or
    /// its bases.
    /// </summary>
    class YCCAImp:NorvoBex.CFCA.CFCAImp
    {
        /// <summary>
        /// Returns script text that is pasted into EpCa's header script after '[PID]' is replaced
        /// with the control's client ID and '_'. The text relies on $$, ThrowEx and EpCaObj already
        /// being defined there. Because EpCa registers the script once per page, the branch taken
        /// and the [PID] value come from the first EpCa control on the page.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Signing-certificate reads call SelectCert(1) first and encryption-certificate and
            // key-ID reads call SelectCert(2) first, so each read does not depend on the slot an
            // earlier call left selected. CertYouXiaoQi calls no SelectCert, so it reads whatever
            // slot was last selected. VerifyData and VerifyFile return true only when the verify
            // object returns '1'. InitClientCert always returns true, so the EpCaObj constructor
            // never raises its certificate error for this CA type.
            StringBuilder returnValue = new StringBuilder();
            // Custom layout: no hidden fields are generated, so each method only returns what the
            // device reports and the page must store the values itself.
            if (this.UseCustomLayOut)
            {
                //初使化客户端证书对象
                returnValue.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                //读取客户端签名证书三证合一签名
                returnValue.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //读取客户端签名证书三证合一CN信息
                returnValue.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //读用户签名证书证书PublicKey
                returnValue.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //读用户加密证书证书PublicKey
                returnValue.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //客户端设备唯一标识符
                returnValue.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //读取USB-KEY中的CERTSubjectKeyID信息（即证书的使用者的密钥标识）
                returnValue.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //读取USB-KEY中的单位签章信息（图片）
                returnValue.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //客户端有效期
                returnValue.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //读取CA数据信息
                returnValue.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                //签名
                returnValue.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //验签
                returnValue.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //文件签名
                returnValue.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //文件验签
                returnValue.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密
                returnValue.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //解密
                returnValue.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //获取版本及CA基本信息
                returnValue.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
                //检查PIN码
                returnValue.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(4, pwd, 'YCRA01 CSP v1.0');}");
            }
            else
            {
                //初使化客户端证书对象
                returnValue.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                //读取客户端签名证书三证合一签名
                returnValue.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //读取客户端签名证书三证合一CN信息
                returnValue.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //读用户签名证书证书PublicKey
                returnValue.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
                //读用户加密证书证书PublicKey
                returnValue.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //客户端设备唯一标识符
                returnValue.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //读取USB-KEY中的CERTSubjectKeyID信息（即证书的使用者的密钥标识）
                returnValue.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //读取USB-KEY中的单位签章信息（图片）
                returnValue.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //客户端有效期
                returnValue.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //读取CA数据信息
                returnValue.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                //签名
                returnValue.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //验签
                returnValue.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                //文件签名
                returnValue.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('DigitalSignOCX').SignFile(FilePath, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //文件验签
                returnValue.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ return ($$('DSVerifyOCX').FileVerify(FilePath, SingCerInfo, SignInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密
                returnValue.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                //解密
                returnValue.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //获取版本及CA基本信息
                returnValue.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'O = CFCA Operation CA2. C = CN';}");
                //检查PIN码
                returnValue.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(4, pwd, 'YCRA01 CSP v1.0');}");
            }

            // In the default branch the methods together fill all ten hidden fields GenControl
            // creates. SignData writes OrgData before signing and DS after it, and SignCert writes
            // PublicKey, which are the three values SignProperty.IsVaildate posts back for server
            // verification. ReadQianZhangInfo, the file methods, Encrypt, Decrypt, Bfjg and
            // CheckPin are the same in both branches and write no field.
            return returnValue;
        }
        /// <summary>
        /// 取得页面客户端OBJECTS
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            // The IDs DigitalSignOCX, DSVerifyOCX, EncryptOCX, DeCryptOCX and CFAx must match the
            // $$ lookups in EpClientJS. EpCa writes these tags into its rendered div, next to its
            // own iWebOA tag.
            StringBuilder returnValue = new StringBuilder();
            returnValue.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            returnValue.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            returnValue.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            returnValue.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            // CFAx serves DeviceNum, QianZhangInfo and ReadQianZhangInfo in the client script.
            returnValue.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
             return returnValue;
        }
        /// <summary>
        /// 取得客户端axd的名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
           // An empty name tells EpCa to add no external script tag.
           return "";
        }
       /// <summary>
       ///处理客户端调用的JS
       /// </summary>
       /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // An empty builder adds nothing in front of EpCa's header script.
            StringBuilder returnValue = new StringBuilder();
            return returnValue;
        }
        public override string ZhengShuType()
        {
            // Passed unchanged to callers through CAInstance.ZhengShuType.
            return "2";
        }
    }
}
