/*
 * Produces the browser-side pieces of a certificate signing integration on top of NETCA_JGCAImp:
 * HTML that embeds four zero-size ActiveX objects, and a JavaScript block that attaches
 * certificate, signing, verification, encryption, seal and PIN methods to EpCaObj.prototype by
 * calling those objects. In the generated script, InitClientCert has to run first, because it
 * fills the signbase64 and encrybase64 globals that most of the other methods read. Server-side
 * verification is passed to the base class after one message is raised through the LogInfo event,
 * whose handlers are attached and detached without locks.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.DALRAVEX
{
	/// <summary>
	/// Overrides the client-script, object-tag and verification hooks of NETCA_JGCAImp; any member
	/// not overridden here keeps the base behaviour.
	/// </summary>
	class DALRAVEXImp: NorvoBex.NETCA_JG.NETCA_JGCAImp
    {
        /// <summary>
        /// Severity handed to LogInfo subscribers; within this class only Info is ever raised, from
        /// DataVerifyOnServer.
        /// </summary>
        public enum LogLevel
        {
            Info,
            Warn,
            Debug,
            Error
        }
        #region 日志打印
        public delegate void loginDelegate(LogLevel loglevel, string info);
        /// <summary>
        /// Backing field for LogInfo; it is null while nothing is subscribed.
        /// </summary>
        private loginDelegate m_LogInfo;
        /// <summary>
        /// The new modifier means that, where the base declares a LogInfo member, code holding a
        /// base-typed reference reaches that member and not this event.
        /// </summary>
        public new event loginDelegate LogInfo
        {
            add
            {
                loginDelegate tmp;
                loginDelegate curr = m_LogInfo;
                // Retry loop: build the combined delegate from the value read, then
                // CompareExchange stores it only if the field still holds that value. If another
                // thread changed the field in between, curr comes back different, so the loop
                // repeats with the fresh value and no handler is lost.
                do
                {
                    tmp = curr;
                    loginDelegate res = (loginDelegate)Delegate.Combine(tmp, value);
                    curr = System.Threading.Interlocked.CompareExchange(ref m_LogInfo, res, tmp);
                } while (tmp != curr);
            }
            remove
            {
                loginDelegate tmp;
                loginDelegate curr = m_LogInfo;
                do
                {
                    tmp = curr;
                    // Delegate.Remove returns null when the last handler is removed, which sets
                    // the field back to null so WriteLog raises nothing.
                    loginDelegate res = (loginDelegate)Delegate.Remove(tmp, value);
                    curr = System.Threading.Interlocked.CompareExchange(ref m_LogInfo, res, tmp);
                } while (tmp != curr);
            }
        }
        private void WriteLog(LogLevel loglevel, string info)
        {
            // Does nothing when no handler is attached; otherwise every handler runs synchronously
            // on the caller's thread, in subscription order.
            if (m_LogInfo != null) m_LogInfo(loglevel, info);
        }
        #endregion

        /// <summary>
        /// Logs the plain text, certificate and signature value as one Info message, then returns
        /// the base result unchanged; any exception from the base call propagates.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // String concatenation turns a null argument into an empty string, so the log call
            // itself does not fail on null input.
            WriteLog(LogLevel.Info, "示例单位服务器验签：原文为：" + OrgDate + "签名证书为：" + Cer + "签名值为： " + Ds);
            return base.DataVerifyOnServer(OrgDate, Cer, Ds);
        }

        /// <summary>
        /// UseCustomLayOut picks one of two script variants that define the same methods. The
        /// second variant reads certificates through ESSGetUserCert rather than ESSSignCert, and
        /// also copies each value it reads into page elements whose ids begin with the literal text
        /// [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder JS = new StringBuilder();

            if (UseCustomLayOut)
            {
                // These globals start empty on every page load; methods that use them before
                // InitClientCert runs pass empty strings to the objects.
                JS.AppendLine("var signbase64 =''; var encrybase64 ='';  ");
                JS.AppendLine("var csp='CIDC Cryptographic Service Provider v1.0.0';");
                // Certificate index 0 fills the signing global and index 1 fills the encryption
                // global, matching how SignData and Encrypt use them later.
                JS.AppendLine("EpCaObj.prototype.InitClientCert = function(){  $$('KG').ESSInitClientCert(); signbase64= $$('KG').ESSSignCert(0); encrybase64 = $$('KG').ESSSignCert(1);  return true; }");
                JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ return $$('KG').ESSGetCertItemInfo(signbase64, 5); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('KG').ESSGetCertItemInfo(signbase64,2);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ return signbase64;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ return encrybase64;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('KG').ESSDeviceNum();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always yields an empty string in this variant; the else branch likewise writes
                // an empty value.
                JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Reads every seal by passing -1, while ReadQianZhangInfo below calls a method on
                // the pObj object instead of the script function ReadSealInfo.
                JS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return ReadSealInfo(-1); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('KG').ESSGetCertItemInfo(signbase64,4);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ return $$('KG').ESSSignData( OrgData, signbase64, 0,1); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The SingCerInfo argument is ignored; the method returns true only when
                // ESSVerifyData returns 0.
                JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Signs the hash string that iWebOA computes for the file, not the file content,
                // so VerifyFile must hash the file the same way before checking.
                JS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSSignData( hashvalue, signbase64, 0,1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSVerifyData(hashvalue, SignInfo, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty result shows an alert but is still returned as an empty string;
                // exceptions are rethrown through ThrowEx with the object's description.
                JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = $$('KG').ESSEnvelopDecData(JiaMiData,0); if(rtn=='') alert (\"解密失败，请使用正确的锁解密\"); return rtn;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Returns an empty string when LoadSignature(true) is truthy. With xh = -1 every
                // seal is read; otherwise only index xh. Each seal adds "n-name@@@data|||" with n
                // counted from 1, where data is ImgValue from index 65 on, decoded using
                // SerialNumber and then re-encoded. With two seals named A and B the result is
                // "1-A@@@x|||2-B@@@y", with the trailing separator cut off; a total of ten
                // characters or fewer gives an empty string.
                JS.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                JS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('KG').ESSGetCertItemInfo(signbase64, 1);}");
                // First checks the PIN through the signx object; a result of '10000' returns 1,
                // and any other result falls back to iWebOA's CheckUserPin and returns that value.
                JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { $$('signx').XJCA_KeyInsert(csp);var a = $$('signx').XJCA_VerifyPin(csp,pwd); if(a.toString()=='10000'){return 1;}else return $$('iWebOA').CheckUserPin(12, pwd, 'EnterSafe ePass3003 CSP v1.0');}");
            }
            else
            {
                // Same script as above, plus page-field writes.
                JS.AppendLine("var signbase64 =''; var encrybase64 ='';  ");
                JS.AppendLine("var csp='CIDC Cryptographic Service Provider v1.0.0';");
                JS.AppendLine("EpCaObj.prototype.InitClientCert = function(){  $$('KG').ESSInitClientCert(); signbase64= $$('KG').ESSGetUserCert(0); encrybase64 = $$('KG').ESSGetUserCert(1);  return true; }");
                // The read value is stored in the [PID]SN element before it is returned; if that
                // element is missing, the error is caught and reported through ThrowEx with the
                // lock-check message.
                JS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64, 5); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,2);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = signbase64;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = encrybase64;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('KG').ESSDeviceNum();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Records both the input text and the resulting signature in page fields, so that
                // a form post carries them.
                JS.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('KG').ESSSignData( OrgData, signbase64, 0,1); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                JS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSSignData( hashvalue, signbase64, 0,1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSVerifyData(hashvalue, SignInfo, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                JS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                JS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('KG').ESSEnvelopDecData(JiaMiData,0);if(rtn=='') alert (\"解密失败，请使用正确的锁解密\"); return rtn; } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                JS.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                JS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('KG').ESSGetCertItemInfo(signbase64, 1);}");
                JS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { $$('signx').XJCA_KeyInsert(csp);var a = $$('signx').XJCA_VerifyPin(csp,pwd); if(a.toString()=='10000'){return 1;}else return $$('iWebOA').CheckUserPin(12, pwd, 'EnterSafe ePass3003 CSP v1.0');}");
            }
            return JS;
        }

        /// <summary>
        /// The ids KG, pObj, pExt and signx are the names the generated script looks up through $$,
        /// so renaming any of them breaks the matching calls.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder HTML = new StringBuilder();
			HTML.AppendLine("<object classid='clsid:4F5C67DF-A70C-452C-B898-2EC74AB22B89' width='0' height='0' id='KG'></object>");
            HTML.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            HTML.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            HTML.AppendLine("<object classid='CLSID:1A90914C-7DA9-4638-B9CF-838F9DDF2AD1' width='0' height='0' id='signx' ></object>");

            return HTML;
        }

        /// <summary>
        /// No extra script is needed for this variant, so an empty builder is returned.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder JS = new StringBuilder();
            return JS;
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed type code "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
