/*
 * Adapts a COM control, created from a fixed CLSID, to the CommonCA interface. CAInit stores the
 * instance in LSDCA, and every other server-side call reaches it by late binding through
 * InvokeMember, so CAInit must succeed before them. Signing-certificate reads call SelectCert(1)
 * before their getter, and the encryption-certificate read calls SelectCert(2). EpClientObj and
 * EpClientJS emit browser markup and script that drive this control and a second one by element
 * id. The remaining overrides return empty or constant values.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.LSCA
{
    class LSCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands back this array itself, so a caller that changes an element changes it
        /// for later calls too.
        /// </summary>
        string[] ProgIDS = new string[] { "PDFINTERFACE.pdfInterfaceCtrl.1", "Ocx4CQC.CertInfo" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Null until CAInit succeeds and again after CAClose; while null, each InvokeMember call
        /// below throws NullReferenceException. Only GetCertUnitName catches that and returns "".
        /// </summary>
        object LSDCA = null;

        /// <summary>
        /// CAType is not read. The result is 1 when the instance is created, or 0 after the
        /// exception message is shown in a message box, for example when no control is registered
        /// under the CLSID.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {

                Type dcaType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                LSDCA = Activator.CreateInstance(dcaType);
                return 1;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }

        public override void CAClose()
        {
            LSDCA = null;
        }

        /// <summary>
        /// The three arguments are not passed on; only signing slot 1 is selected.
        /// Convert.ToBoolean maps the control's answer to 1 or 0: for example a numeric 0 or the
        /// string "False" gives 0, and any nonzero number gives 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                //选择签名证书
                object objRet = LSDCA.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, LSDCA, new object[] { 1 });
                if (Convert.ToBoolean(objRet)) return 1;
                return 0;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return 0;
            }
        }


        /// <summary>
        /// Selects slot 1 first so the serial number read next belongs to the signing certificate.
        /// Nothing is caught, so a control failure reaches the caller as an exception.
        /// </summary>
        public override string GetCertSN()
        {
            //选择签名证书
            object objRet1 = LSDCA.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, LSDCA, new object[] { 1 });
            //获取证书序列号
            object objRet = LSDCA.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, LSDCA, null);
            return objRet.ToString();
        }

        /// <summary>
        /// Reads from whichever certificate is currently selected, because no SelectCert call is
        /// made here. Any exception, including a null LSDCA, turns into "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                //获取证书组织机构代码
                object objRet = LSDCA.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, LSDCA, null);
                return objRet.ToString();
            }
            catch (System.Exception ex)
            {                
                return "";
            }
        }

        /// <summary>
        /// Like GetCertUnitName, no certificate is selected first. Unlike it, failures are not
        /// caught.
        /// </summary>
        public override string GetCertValidDate()
        {
            //获取证书有效日期
            object objRet = LSDCA.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, LSDCA, null);
            return objRet.ToString();
        }

        /// <summary>
        /// The result is always the issuer DN of the slot 1 certificate, whatever WhichDN holds.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            //选择签名证书
            object objRet1 = LSDCA.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, LSDCA, new object[] { 1 });
            //获取证书颁发者DN
            object objRet = LSDCA.GetType().InvokeMember("GetIssuerDN", BindingFlags.InvokeMethod, null, LSDCA, null);
            return objRet.ToString();
        }

        /// <summary>
        /// Returns the content the control reports for the signing certificate, as text.
        /// </summary>
        public override string GetCertConext()
        {
            //选择签名证书
            object objRet1 = LSDCA.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, LSDCA, new object[] { 1 });
            //获取证书
            object objRet = LSDCA.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, LSDCA, null);
            return objRet.ToString();
        }

        /// <summary>
        /// The control receives strData and a fixed 0; nDigest does not reach it.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            object objRet = LSDCA.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, LSDCA, new object[] { strData, 0 });
            return objRet.ToString();
        }

        /// <summary>
        /// Only the original data and the signature are forwarded, with an empty certificate and
        /// fixed 1, 0, 0, 0. The control's result is inverted into this method's convention: a
        /// control result of "0" becomes "1", and any other value, such as "5", becomes "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            Object objRet = LSDCA.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, LSDCA, new object[] { strOrgData, "", StrDs, 1, 0, 0, 0 });
            if (objRet.ToString() == "0")
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Same read as GetCertConext, but slot 2 is selected first, so the content comes from the
        /// encryption certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            //选择加密证书
            object objRet1 = LSDCA.GetType().InvokeMember("SelectCert", BindingFlags.InvokeMethod, null, LSDCA, new object[] { 2 });
            //获取证书
            object objRetEn = LSDCA.GetType().InvokeMember("GetCertConext", BindingFlags.InvokeMethod, null, LSDCA, null);
            return objRetEn.ToString();
        }

        /// <summary>
        /// Picks the key source from strCertPath. An existing file is read as certificate text and
        /// passed to GetEnCryptByPfx, with errors shown and "" returned. Otherwise the control's
        /// own GetEnCryptSK is used, and its exceptions are not caught.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            object objRet;
            if (System.IO.File.Exists(strCertPath))//如果文件存在，使用文件加密
            {
                try
                {
                    ShowLog("\tLSCA使用软证书加密");
                    // Strips the PEM header and footer lines and every CRLF so that only the
                    // base64 body is passed to the control. Bare LF line breaks are left in the
                    // text.
                    string certContext = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    objRet = LSDCA.GetType().InvokeMember("GetEnCryptByPfx", BindingFlags.InvokeMethod, null, LSDCA, new object[] { certContext, 0, strData, 0 });
                    return objRet.ToString();
                }
                catch (System.Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.ToString());
                    return "";
                }
            }
            else
            {//如果文件不存在，使用客户端
                ShowLog("\tLSCA使用CA锁加密");
                objRet = LSDCA.GetType().InvokeMember("GetEnCryptSK", BindingFlags.InvokeMethod, null, LSDCA, new object[] { strData });
                return objRet.ToString();
            }
        }

        /// <summary>
        /// The control returns either the decrypted text or a status code, distinguished only by
        /// value.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            Object objRet = LSDCA.GetType().InvokeMember("GetDeCryptSK", BindingFlags.InvokeMethod, null, LSDCA, new object[] { strData });
            // The values -1, 1 through 5, 401 and 402 count as failure: a message box is shown and
            // "" is returned. Any other string, including an empty one, is returned as the result.
            // Plain text that happens to equal one of these codes is also treated as failure.
            if (objRet.ToString() == "-1" || objRet.ToString() == "1" || objRet.ToString() == "2" || objRet.ToString() == "3" || objRet.ToString() == "4" || objRet.ToString() == "5" || objRet.ToString() == "401" || objRet.ToString() == "402")
            {
                System.Windows.Forms.MessageBox.Show("解密失败！");
                return "";
            }
            else
            {
                return objRet.ToString();
            }
        }

        /// <summary>
        /// Writes EpCaObj methods that find controls by the ids EpClientObj writes ('LSDCA',
        /// 'CFAx'). 'iWebOA' is not written by EpClientObj. When UseCustomLayOut is false, each
        /// read also stores its result in its hidden field ('[PID]SN', '[PID]CN', ...).
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Both branches define the same set of EpCaObj methods; they differ only in whether
            // results are also written to hidden fields. The text '[PID]' is emitted literally and
            // is not replaced in this method.
            StringBuilder strJs = new StringBuilder();
            if (UseCustomLayOut)
            {
                strJs.AppendLine("EpCaObj.prototype.InitClientCert = function(){ return $$('LSDCA').SelectCert(1); }");
                strJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ $$('LSDCA').SelectCert(1); return $$('LSDCA').GetCertSN();}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('LSDCA').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('LSDCA').SelectCert(1); return $$('LSDCA').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('LSDCA').SelectCert(2); return $$('LSDCA').GetCertConext();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The key identifier is read after selecting slot 2, so it comes from the
                // encryption certificate, unlike the serial number, which is read after selecting
                // slot 1.
                strJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('LSDCA').SelectCert(2); return $$('LSDCA').GetCertKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Device serial and seal information come from the CFAx control, not LSDCA. The
                // argument 4 is passed to ReadSerial unchanged.
                strJs.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('CFAx').ReadSerial(4); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{  return $$('CFAx').ReadSealInfo(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('LSDCA').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Always returns null, so the catch block never runs.
                strJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return null; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ return $$('LSDCA').SignData(OrgData,0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Uses the same call and the same zero-means-success rule as DataVerify on the
                // server, but returns a message string instead of "1" or "0".
                strJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var rtn= $$('LSDCA').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0);if(rtn==0){return '验签成功！';}else{ return '验签失败！';}}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // The file is hashed by an element with id 'iWebOA', and that hash is signed in
                // place of the file contents.
                strJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('LSDCA').SignData(hashvalue,0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);var rtn= $$('LSDCA').DataVerify(hashvalue,'', SignInfo, 1, 0, 0, 0);if(rtn==0){return '验签成功！';}else{ return '验签失败！';} }catch(ex){ThrowEx('文件验签出现异常!');}}");
                strJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('LSDCA').GetEnCryptSK(OrgData);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Same failure codes as GetDecryptSK, but the script alerts and still returns the
                // code instead of an empty string.
                strJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('LSDCA').GetDeCryptSK(JiaMiData);if(rtn==-1||rtn==1||rtn==2||rtn==3||rtn==4||rtn==5||rtn==401||rtn==402){alert('解密失败！');return rtn;} else {return rtn;} } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strJs.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('LSDCA').GetIssuerDN();}");
                // Accepts any PIN: always returns 1 without reading pwd.
                strJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
            }
            else
            {
                // Besides returning the SelectCert result, this writes it into the '[PID]SN'
                // field. ClientSignCertSN overwrites the same field with the serial number.
                strJs.AppendLine("EpCaObj.prototype.InitClientCert = function(){ var rtn= $$('LSDCA').SelectCert(1); $$('[PID]SN').value=rtn;return rtn;}");
                strJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ $$('LSDCA').SelectCert(1); var rtn= $$('LSDCA').GetCertSN();$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn= $$('LSDCA').GetCertUnitName();$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('LSDCA').SelectCert(1); var rtn= $$('LSDCA').GetCertConext();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('LSDCA').SelectCert(2); var rtn= $$('LSDCA').GetCertConext();$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{$$('LSDCA').SelectCert(2); var rtn= $$('LSDCA').GetCertKeyID(); $$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn=$$('LSDCA').GetCertValidDate();$$('[PID]YXQ').value=rtn;return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return null; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ return $$('LSDCA').SignData(OrgData,0); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ var rtn= $$('LSDCA').DataVerify(OrgData, '', SinInfo, 1, 0, 0, 0);if(rtn==0){return '验签成功！';}else{ return '验签失败！';}}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strJs.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('LSDCA').SignData(hashvalue,0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath);var rtn= $$('LSDCA').DataVerify(hashvalue,'', SignInfo, 1, 0, 0, 0);if(rtn==0){return '验签成功！';}else{ return '验签失败！';} }catch(ex){ThrowEx('文件验签出现异常!');}}");
                strJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('LSDCA').GetEnCryptSK(OrgData);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('LSDCA').GetDeCryptSK(JiaMiData);if(rtn==-1||rtn==1||rtn==2||rtn==3||rtn==4||rtn==5||rtn==401||rtn==402){alert('解密失败！');return rtn;} else {return rtn;} } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strJs.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('LSDCA').GetIssuerDN();}");
                strJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return 1;}");
                // Returns the same builder as the final return below, which only the
                // UseCustomLayOut branch reaches.
                return strJs;
            }


            return strJs;
        }

        /// <summary>
        /// Returns an empty name rather than a control name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        //返回网页证书类型
        public override string ZhengShuType()
        {
            // Constant "1" for every call.
            return "1";
        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids 'LSDCA' and 'CFAx' are the ones the script
        /// from EpClientJS looks up with $$. The first CLSID is the same one CAInit instantiates on
        /// the server side.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder objJs = new StringBuilder();
            objJs.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='LSDCA'></object>");//lsca控件
            objJs.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");

            return objJs;

        }
        //返回网页中调用的js代码
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is added to the page.
            StringBuilder strJs = new StringBuilder();
            return strJs;
        }

        public override string GetServerCer()
        {
            // Not implemented in this adapter, so callers get "".
            return "";
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Always returns "" without contacting anything.
            return "";
        }

        public override string SignDataOnServer(string strData, short nDigest)
        {
            // Always returns "", so no server-side signature is produced.
            return "";
        }

        public override string GetRandomData(int length)
        {
            // Always returns "" whatever length is requested.
            return "";
        }
    }
}
