/*
 * Customises only the browser side of the SELBEVEX integration; every server-side signing,
 * verification and envelope method is inherited unchanged and uses the same COM object.
 * EpClientObj embeds the signing control plus two further objects: ZJAx for cloud stamps and
 * DeviceAx for the device serial. EpClientJS emits a prototype that uses these objects.
 * UseCustomLayOut again chooses between only returning values and also writing them into "[PID]"
 * fields.
 */
using System;
using System.Runtime;
using System.Text;
using System.Configuration;
using NorvoBex.SELBEVEX;

namespace NorvoBex.ZJSNCA
{
    /// <summary>
    /// 定制版CA控件实现
    /// </summary>
    class ZJSNCAImp : SELBEVEXImp 
    {
        /// <summary>
        /// 客户端辅助代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            if (UseCustomLayOut)
            {
                string ZJSQZVerifyURL = ConfigurationManager.AppSettings["ZJSQZVerifyURL"];
                // ZJSQZVerifyURL must hold at least four '@'-separated parts: "p0@p1@p2@p3" splits
                // into URLs[0] to URLs[3], which become the first four arguments of the fallback
                // cloud-stamp call. Fewer parts throw IndexOutOfRangeException, and a missing
                // setting throws NullReferenceException at Split, both while the page script is
                // being built.
                string[] URLs = ZJSQZVerifyURL.Split('@');
                string ZJSCerVerifyDQ = ConfigurationManager.AppSettings["ZJSCerVerifyDQ"];
                string ZJSCerVerifyURL = ConfigurationManager.AppSettings["ZJSCerVerifyURL"];
                // InitClientCert only returns true; unlike the base script, it passes no
                // verification URL to the component.
                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').ESSClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Like the inherited GetCertUnitName, this keeps the third '@' field of the
                // subject for issuers containing the marker, so "a@b@c" yields "c".
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN(); var dn = $$('CAx').ESSGetCertIssuer(); if(dn.toUpperCase().lastIndexOf('CFCA')>0) return rtn.split('@')[2];else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return  $$('CAx').ESSSignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').ESSEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The device serial comes from the DeviceAx object instead of the JSAx object that
                // the base class uses.
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DeviceAx').Alvorio_GetDevSN(0);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CAx').ESSCertSubjectKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').ESSGetCertDeadline();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Seal info first tries the cloud-stamp object with fixed arguments. Only an empty
                // result triggers a second call with the four configured values and the
                // certificate serial read from CAx, and that second result is returned as it is.
                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('ZJAx').Ep_InitCloudStamp('XSKeyOperator', 'XSKeyOperator_Psw','','',''); if(rtn=='') { var signsn = $$('CAx').ESSClientSignCertSN(); return $$('ZJAx').Ep_InitCloudStamp('" + URLs[0] + "','" + URLs[1] + "','" + URLs[2] + "','" + URLs[3] + "',signsn);} else return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // An empty decryption result shows an alert, and the function then returns
                // undefined rather than the empty string.
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn == '') alert('解密失败！！'); else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // The PIN check is delegated to the page element with that id, using a fixed first
                // argument and an empty third one, instead of the base script's constant 1.
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(28, pwd, '');}");
                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
            else
            {
                // Only the stamp setting is read in this branch, and the same four-part rule
                // applies to it.
                string ZJSQZVerifyURL = ConfigurationManager.AppSettings["ZJSQZVerifyURL"];
                string[] URLs = ZJSQZVerifyURL.Split('@');
                sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;} ");
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Stores the derived name, not the raw subject, in "[PID]CN".
                sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN(); var dn = $$('CAx').ESSGetCertIssuer();var rtn1; if(dn.toUpperCase().lastIndexOf('CFCA')>0) rtn1 = rtn.split('@')[2];else rtn1 = rtn; $$('[PID]CN').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn =  $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('CAx').ESSCertSubjectKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Whichever call produced the seal info, its result is written to "[PID]QZ" before
                // returning, even when it is an empty string.
                sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('ZJAx').Ep_InitCloudStamp('XSKeyOperator', 'XSKeyOperator_Psw','','',''); if(rtn=='') { var signsn = $$('CAx').ESSClientSignCertSN(); rtn = $$('ZJAx').Ep_InitCloudStamp('" + URLs[0] + "','" + URLs[1] + "','" + URLs[2] + "','" + URLs[3] + "',signsn);} $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                sbJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn == '') alert('解密失败！！'); else return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(28, pwd, '');}");
                sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertIssuer();}");
            }
           return sbJS;
        }
        /// <summary>
        /// 客户端云盾CTRL
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbJS = new StringBuilder();
            // CAx is the same control that SELBEVEXImp embeds. ZJAx and DeviceAx replace its JSAx
            // object and match the ids that the script from EpClientJS looks up.
            sbJS.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            sbJS.AppendLine("<object classid='clsid:11B8AF4D-B07A-47CC-9566-9D551B2C677F' height='0' width='0' id='ZJAx' ></object>");
            sbJS.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            return sbJS;
        }
        /// <summary>
        /// js调用中初始化CA对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJS = new StringBuilder();
            return sbJS;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
