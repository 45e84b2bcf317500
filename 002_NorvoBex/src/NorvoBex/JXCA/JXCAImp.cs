/*
 * Wraps one ActiveX signing control for a CommonCA-style interface, for signing, verification,
 * envelope encryption and certificate queries. CAInit must run first: it builds a Form1 and takes
 * that form's axJITDSign2 control, which every other call uses until CAClose drops it. Most
 * queries select a certificate with SetCert and the fixed issuer DN, then read a numbered field
 * with GetCertInfo; a false SetCert result is treated as success. EpClientJS and EpClientObj emit
 * the browser-side equivalent: page objects plus EpCaObj prototype methods that repeat the same
 * SetCert/GetCertInfo sequences in script.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace NorvoBex.JXCA
{
    class JXCAImp : CommonCA
    {
         /// <summary>
         /// ProgIDs handed out by GetProgID; the array itself is returned, so a caller that changes
         /// an element changes what later calls return.
         /// </summary>
         string[] ProgIDS = new string[] {
               "iWebPDF.PDFReader",
         "JITCERTTOOLKITS.JITCertToolkitsCtrl.1" //江西CA
        };
         public override string[] GetProgID() 
         { 
             return ProgIDS;
         }
         /// <summary>
         /// Host form for the ActiveX control, created in CAInit and kept only so the control it
         /// owns stays reachable.
         /// </summary>
         Form1 frm = null;
        /// <summary>
        /// Live control used by every certificate operation; null before CAInit and after CAClose,
        /// so calls in that state throw NullReferenceException.
        /// </summary>
        public AxJITDSIGNLib_JXCA.AxJITDSign  axJITDSign2 = null;

         public JXCAImp() { }

         /// <summary>
         /// Decides personal versus unit key from the subject text (field 0): no "O=" anywhere
         /// means personal. For example "C=CN, CN=Li" gives true and "C=CN, O=Unit1, CN=Li" gives
         /// false. It reads field 0 without calling SetCert first, so it depends on whatever
         /// certificate the control last selected.
         /// </summary>
         public override bool IsPersionalKey()
         {
             object o = (axJITDSign2.GetCertInfo("SC", 0, ""));
             if (!o.ToString().Contains("O="))
             {
                 return true;
             }
             else
                 return false;
         }

         public override string HashFile(string strFileName)
         {
             // Hash is produced by the shared ComFunction helper, not by the control, so the
             // signature covers the hash text rather than the file bytes.
             return ComFunction.GetSHA1Hash(strFileName);
         }

         /// <summary>
         /// nDigest is ignored; the hash from HashFile is signed through SignData with digest 0, so
         /// file signing follows the same certificate selection and error handling as data signing.
         /// </summary>
         public override string SignFile(string strFileName, short nDigest)
         {
             string strHashData = HashFile(strFileName);
             return SignData(strHashData,0);
         }

         /// <summary>
         /// Returns 1 when the form and its control were created and 0 after showing the exception
         /// message; callers must check this before using any other member.
         /// </summary>
         public override int CAInit(int CAType)
         {
             try
             {
                 frm = new Form1();
                 axJITDSign2 = frm.axJITDSign2;
                 return 1;
             }
             catch (Exception e)
             {
                 MessageBox.Show(e.Message);
                 return 0;
             }

         }

         /// <summary>
         /// Only the control reference is cleared; the form created in CAInit is left as is.
         /// </summary>
         public override void CAClose()
         {
             axJITDSign2 = null;
         }

         /// <summary>
         /// CertType, szSignCert and szEncCert are not read. It switches the control's choose mode
         /// to 1, then selects the signing certificate by the fixed issuer DN.
         /// </summary>
         public override int CertInit(int CertType, string szSignCert, string szEncCert)
         {

             try
             {
                 axJITDSign2.SetCertChooseType(1);
                 //设置签名证书 
                 bool bSetSignCert = Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", ""));
                 // A true SetCert result returns 0 and a false one returns 1, so under the
                 // false-means-selected reading used elsewhere, 1 means a certificate was chosen.
                 // An exception also returns 0 after a message box.
                 if (bSetSignCert == true)
                     return 0;
                 return 1;
             }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message);
                 return 0;
             }
         }

         /// <summary>
         /// Selects the signing certificate by issuer DN and returns field 2 as text; if SetCert
         /// reports true, the result is the empty string instead of an error.
         /// </summary>
         public override string GetCertSN()
         {
             if (!(Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", ""))))
             {
                 object o = (axJITDSign2.GetCertInfo("SC", 2, ""));
                 return o.ToString();
             }
             return "";

         }
         /// <summary>
         /// Returns the organisation for unit keys and the subject CN for personal keys, with ""
         /// when selection fails or anything throws.
         /// </summary>
         public override string GetCertUnitName()
         {
             try
             {
                 if (!(Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", ""))))
                 {
                     object o = (axJITDSign2.GetCertInfo("SC", 0, ""));
                     int index;
                     // IsPersionalKey reads field 0 again on the certificate just selected, so
                     // both reads see the same subject.
                     if (!IsPersionalKey())
                     {
                         // Unit key: text from just after "O=" up to the next comma. For "C=CN,
                         // O=Unit1, CN=Li" the index lands on "Unit1, CN=Li" and Split keeps
                         // "Unit1".
                         index = o.ToString().IndexOf("O=") + 2;
                         string strOString = o.ToString().Substring(index);
                         return strOString.Split(',')[0];
                     }
                     else
                     {
                         // Personal key: everything after "CN=" to the end of the subject, so any
                         // fields after CN are kept too.
                         index = o.ToString().IndexOf("CN=") + 3;
                         return o.ToString().Substring(index);

                     }
                 }
                 return "";
             }
             catch (Exception)
             {
                 return "";
             }

         }

         /// <summary>
         /// Reads field 6 without selecting a certificate first, so it reports on the certificate
         /// chosen by an earlier call.
         /// </summary>
         public override string GetCertValidDate()
         {
             object objValid = (axJITDSign2.GetCertInfo("SC", 6, ""));
             return objValid.ToString();
         }
         /// <summary>
         /// WhichDN is not read; the same fixed issuer DN text, in spaced "X = Y" form, is returned
         /// on every call.
         /// </summary>
         public override string GetCertDN(string WhichDN)
         {

             return "CN = JXCA OU = JiangXi Certificate Authority O = JiangXi Information Center L = NanChang S = JiangXi C = CN";
         }

         /// <summary>
         /// Same select-then-read sequence as GetCertSN, using field 8 of the signing certificate.
         /// </summary>
         public override string GetCertConext()
         {
             if (!(Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", ""))))
             {
                 object o = (axJITDSign2.GetCertInfo("SC", 8, ""));
                 return o.ToString();
             }
             return "";

         }

         /// <summary>
         /// Detached signature of strData with the signing certificate picked by issuer DN. nDigest
         /// is not passed on. A true SetCert result gives "" silently, while an exception shows a
         /// message box and also gives "".
         /// </summary>
         public override string SignData(string strData, short nDigest)
         {
             try
             {
                 if (!Convert.ToBoolean(axJITDSign2.SetCert("SC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", "")))
                 {
                     object obj = axJITDSign2.DetachSign("", strData);
                     return obj.ToString();
                 }
                 return "";
             }
             catch (Exception)
             {
                 MessageBox.Show("签名失败，请检查锁是否插好！");
                 return "";
             }
         }


         /// <summary>
         /// Only StrDs and strOrgData reach the control; the certificate, digest and server
         /// arguments are not read. The control's "0" result is mapped to "1" (valid), and any
         /// other value or an exception maps to "0".
         /// </summary>
         public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,
                string strAddress, short intPort, short intSerVerify)
         {
             try
             {
                 object retValue = axJITDSign2.VerifyDetachedSign(StrDs, strOrgData);

                 if (retValue.ToString().Equals("0"))
                     return "1";
                 return "0";
             }
             catch
             {
                 return "0";
             }
         }

         /// <summary>
         /// Returns "0" without reading its inputs or calling the control.
         /// </summary>
         public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
         {
             try
             {

                 return "0";
                 
             }
             catch (Exception)
             {
                 return "1";
             }
         }


         /// <summary>
         /// Selects the "DC" slot by issuer DN and returns its field 8, the same field that
         /// GetEncryptSK passes to SetCert for the "EC" slot.
         /// </summary>
         public override string GetCertEncrypt()
         {
             if (!(Convert.ToBoolean(axJITDSign2.SetCert("DC", "", "", "", "C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA", ""))))
             {
                 object o = (axJITDSign2.GetCertInfo("DC", 8, ""));
                 return o.ToString();
             }
             return "";
         }

         /// <summary>
         /// Builds an encrypted envelope of strData for one of two recipients: a certificate file
         /// when strCertPath names an existing file, otherwise the encryption certificate on the
         /// key.
         /// </summary>
         public override string GetEncryptSK(string strData, string strCertPath)
         {
             ShowLog("\tGetEncryptSK");
             if (File.Exists(strCertPath))
             { 
                 ShowLog("\tJXCA使用软证书加密"); 
                // The PEM header and footer lines are removed, leaving the base64 body that
                // SetCert takes as its last argument.
                string strCertFile = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // Carriage returns are removed before logging and line feeds after, so the logged
                // text still has its line breaks while the text passed to SetCert has none.
                strCertFile = strCertFile.Replace("\r","");
                ShowLog("\tcertBase：" + strCertFile);
                strCertFile = strCertFile.Replace("\n","");
                object ret=new object();
                // Loads the file certificate into the "EC" slot. The return value is not checked,
                // so a rejected certificate only shows up later in EncryptEnvelop.
                ret = (axJITDSign2.SetCert("EC", "", "", "", "", strCertFile.ToString() ));
                object obj;
                // Envelopes strData for whatever certificate is now in the "EC" slot.
                obj =  (axJITDSign2.EncryptEnvelop("", strData));
                ShowLog("\tEncryptSK：" + obj);
                return obj.ToString();
             }
             ShowLog("\tJXCA使用CA锁加密");
             // Key path: sets choose mode 1, selects the "DC" certificate with an empty DN, copies
             // its field 8 into the "EC" slot, then envelopes. The steps must run in this order
             // because EncryptEnvelop uses the "EC" slot set just before it.
             axJITDSign2.SetCertChooseType(1);
             axJITDSign2.SetCert("DC", "", "", "", "", "");
             object obj1 =  axJITDSign2.GetCertInfo("DC", 8, "");
             object eng= axJITDSign2.SetCert("EC", "", "", "", "", obj1.ToString());
             ShowLog("\teng：" + eng);
             object obj2 = (axJITDSign2.EncryptEnvelop("", strData));
             ShowLog("\t加密SK：" + obj2);
             return obj2.ToString();
         }

         /// <summary>
         /// Opens an envelope made by GetEncryptSK; "0" from DecryptEnvelop means success, and
         /// GetData then returns the plain text. Any other code shows a message box and returns "".
         /// </summary>
         public override string GetDecryptSK(string strData)
         {
             object retValuefJm = axJITDSign2.DecryptEnvelop(strData);
             if (retValuefJm.ToString().Equals("0"))
             {
                 return axJITDSign2.GetData();
             }
             else
             {
                 MessageBox.Show("解密失败！！！");
                 return "";
             }
         }





         /// <summary>
         /// Emits client script that adds EpCaObj prototype methods driving the page objects
         /// JITDSignOcx, pObj, pExt and iWebOA through $$. The two branches define the same
         /// methods; the second one also writes most results into page fields whose ids contain the
         /// literal [PID] text.
         /// </summary>
         public override StringBuilder EpClientJS()
         {
             StringBuilder sb = new StringBuilder();
             if (UseCustomLayOut)
             {
                 // Script version of the selection rule: SetCert returning truthy means no
                 // certificate, so InitClientCert returns false in that case.
                 sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {"
    + "$$('JITDSignOcx').SetCertChooseType(1);"
    + "if($$('JITDSignOcx').SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){return false;}"
    + "else{return true;} } ");
                 sb.AppendLine(
     "EpCaObj.prototype.ClientSignCertSN = function () {"
    + "try{ var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){"
    + "return eng.getCertInfo('SC', 2, '');} }"
    + "catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
    + "try{ var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){"
    + "return eng.getCertInfo('SC', 0, '').substring(eng.getCertInfo('SC', 0, '').indexOf('CN=')+3);}}"
    + "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                 // Unit name in script: text after the first "O=" up to the next comma, or, with
                 // no "O=", text after the last "OU=" up to the next comma.
                 sb.AppendLine("EpCaObj.prototype.ClientSignCertCN2 ="
 + "function () {"
 + "try{ var eng = $$('JITDSignOcx');"
 + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){"
 + "var sub=eng.getCertInfo('SC',0,'');var temp;"
 + "if(sub.indexOf('O=')>=0){temp=sub.substring(sub.indexOf('O=')+2);return temp.substring(0,temp.indexOf(','))}"
 + "else{temp=sub.substring(sub.lastIndexOf('OU=')+3);return temp.substring(0,temp.indexOf(','))}}"
 + "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.SignCert = function () {"
    + "try{var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){ return eng.getCertInfo('SC', 8, '');}}"
    + "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                 // Besides returning field 8 of the "DC" certificate, this sets the page-level
                 // EncSn variable as a side effect.
                 sb.AppendLine("EpCaObj.prototype.EncCert = function () {"
    + "try{ if(!$$('JITDSignOcx').SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){EncSn=$$('JITDSignOcx').getCertInfo('DC', 8, '');"
    + "return $$('JITDSignOcx').getCertInfo('DC', 8, '');}}"
    + "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                 sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
    + "try{return $$('pExt').WebGetKeySn();}"
    + "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
    + "try{ return '';}"
    + "catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                 // Delegates to the global ReadSealInfo defined further down with -1, which means
                 // every seal.
                 sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {"
    + "try{ return ReadSealInfo(-1);}"
    + "catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                 sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
    + "try{var eng = $$('JITDSignOcx'); return eng.getCertInfo('SC', 6, '');}"
    + "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {"
 + "try{ return $$('pObj').ReadSealInfo(xh);}"
 + "catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { "
    + "var eng;"
    + "try{eng = $$('JITDSignOcx');eng.SetCert('SC','','','','C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');"
    + "return eng.DetachSign('', OrgData);}"
    + "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
    + "try{ return $$('JITDSignOcx').VerifyDetachedSign(SinInfo,OrgData) == '0';}"
    + "catch(ex){ThrowEx('数据验签出现异常!');}}");
                 sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {"
    + "try{var hashValue = $$('iWebOA').HashFile(FilePath);var eng=$$('JITDSignOcx');eng.SetCert('SC','','','','C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA','');"
    + "return eng.DetachSign('', hashValue); }"
    + "catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {"
    + "try{ return $$('JITDSignOcx').VerifyDetachedSign(SinInfo,$$('iWebOA').HashFile(FilePath))=='0';}"
    + "catch(ex){ThrowEx('文件验签出现异常!');}}");

                 // Same order as the key path of GetEncryptSK: choose mode 1, select "DC", copy
                 // its field 8 into "EC", then EncryptEnvelop.
                 sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {var eng;"
    + "try{eng = $$('JITDSignOcx');eng.SetCertChooseType(1); eng.SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');"
    + "var certCon = eng.getCertInfo('DC', 8, '');eng.SetCert('EC', '', '', '', '', certCon);"
    + "return eng.EncryptEnvelop('', OrgData);}"
    + "catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                 // A non-zero DecryptEnvelop code is rethrown as an Error and surfaces through
                 // ThrowEx with its description.
                 sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData);if(rtn==0){return $$('JITDSignOcx').GetData()}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                 sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = JXCA OU = JiangXi Certificate Authority O = JiangXi Information Center L = NanChang S = JiangXi C = CN';}");
                 // Loads the seals from pObj and, with xh -1, reads every seal, or only seal xh
                 // otherwise. Each becomes "n-name@@@data|||", where the data is ImgValue minus
                 // its first 65 characters, decoded using SerialNumber and re-encoded. The
                 // trailing "|||" is cut when the total exceeds 10 characters, so "1-AB@@@XYZ|||"
                 // becomes "1-AB@@@XYZ".
                 sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                 sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(6, pwd, '');}");
                 // Splits the subject on ", " and returns the value after "=" of the first part
                 // whose upper-cased text contains "ZY" past position 0. For example "OU=zy12"
                 // yields "zy12", while a part that starts with "ZY" is skipped. With no match it
                 // shows an alert and returns ''.
                 sb.AppendLine("EpCaObj.prototype.GetCertOU = function () {"
    + "try{ var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){ var str = eng.getCertInfo('SC', 0, '');"
    + " var strs= new Array(); strs=str.split(\", \"); for (i=0; i<strs.length ;i++ ) { if(strs[i].toUpperCase().indexOf(\"ZY\")>0) return strs[i].split('=')[1];}"
    + " alert('证书格式不正确！！'); return '';}}"
    + "catch(ex){ThrowEx('读取证书OU信息出现异常，请检查锁是否插好!');}}");


                 
             }
             else
             {
                 // Fixed-layout branch: same selection and certificate reads as above, but each
                 // result is also stored in its matching [PID] page field before it is returned.
                 sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {"
    + "$$('JITDSignOcx').SetCertChooseType(1);"
    + "if($$('JITDSignOcx').SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){return false;}"
    + "else{return true;} } ");
                 sb.AppendLine(
     "EpCaObj.prototype.ClientSignCertSN = function () {"
    + "try{ var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){"
    + "var rtn = eng.getCertInfo('SC', 2, '');$$('[PID]SN').value = rtn; return rtn;} }"
    + "catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {"
    + "try{ var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){"
    + "var rtn = eng.getCertInfo('SC', 0, '').substring(eng.getCertInfo('SC', 0, '').indexOf('CN=')+3);$$('[PID]CN').value = rtn; return rtn;}}"
    + "catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.ClientSignCertCN2 ="
 + "function () {"
 + "try{ var eng = $$('JITDSignOcx');"
 + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){"
 + "var sub=eng.getCertInfo('SC',0,'');var temp;var rtn;"
 + "if(sub.indexOf('O=')>=0){temp=sub.substring(sub.indexOf('O=')+2); rtn = temp.substring(0,temp.indexOf(','))}"
 + "else{temp=sub.substring(sub.lastIndexOf('OU=')+3);rtn =  temp.substring(0,temp.indexOf(','))} $$('[PID]CN').value = rtn;return rtn;}"
 + "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.SignCert = function () {"
    + "try{var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){ var rtn = eng.getCertInfo('SC', 8, ''); $$('[PID]PublicKey').value=rtn;return rtn; }}"
    + "catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                 sb.AppendLine("EpCaObj.prototype.EncCert = function () {"
    + "try{ if(!$$('JITDSignOcx').SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){EncSn=$$('JITDSignOcx').getCertInfo('DC', 8, '');"
    + "var rtn = $$('JITDSignOcx').getCertInfo('DC', 8, ''); $$('[PID]EPublicKey').value=rtn; return rtn ;}}"
    + "catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                 sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {"
    + "try{var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}"
    + "catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {"
    + "try{ var rtn ='';$$('[PID]CK').value=rtn; return rtn;}"
    + "catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                 sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {"
    + "try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}"
    + "catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                 sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {"
    + "try{var eng = $$('JITDSignOcx'); var rtn = eng.getCertInfo('SC', 6, '');$$('[PID]YXQ').value=rtn; return rtn;}"
    + "catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {"
 + "try{ return $$('pObj').ReadSealInfo(xh);}"
 + "catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                 // OrgData is written to its page field before signing, so it is stored even if
                 // DetachSign throws.
                 sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData;"
    + "var eng;"
    + "try{eng = $$('JITDSignOcx');eng.SetCert('SC','','','','C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');"
    + "var rtn = eng.DetachSign('', OrgData); $$('[PID]DS').value=rtn; return rtn;}"
    + "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                 // Verification, file signing and file verification write nothing to the page, so
                 // they match the custom-layout versions.
                 sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {"
    + "try{ return $$('JITDSignOcx').VerifyDetachedSign(SinInfo,OrgData) == '0';}"
    + "catch(ex){ThrowEx('数据验签出现异常!');}}");
                 sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {"
    + "try{var hashValue = $$('iWebOA').HashFile(FilePath);var eng=$$('JITDSignOcx');eng.SetCert('SC','','','','C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA','');"
    + "return eng.DetachSign('', hashValue); }"
    + "catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {"
    + "try{ return $$('JITDSignOcx').VerifyDetachedSign(SinInfo,$$('iWebOA').HashFile(FilePath))=='0';}"
    + "catch(ex){ThrowEx('文件验签出现异常!');}}");

                 sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {var eng;"
    + "try{eng = $$('JITDSignOcx');eng.SetCertChooseType(1); eng.SetCert('DC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '');"
    + "var certCon = eng.getCertInfo('DC', 8, '');eng.SetCert('EC', '', '', '', '', certCon);"
    + "return eng.EncryptEnvelop('', OrgData);}"
    + "catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                 sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData);if(rtn==0){return $$('JITDSignOcx').GetData()}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                 sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = JXCA OU = JiangXi Certificate Authority O = JiangXi Information Center L = NanChang S = JiangXi C = CN';}");
                 sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                 sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(6, pwd, '');}");
                 sb.AppendLine("EpCaObj.prototype.GetCertOU = function () {"
    + "try{ var eng = $$('JITDSignOcx');"
    + "if(!eng.SetCert('SC', '', '', '', 'C=CN, S=JiangXi, L=NanChang, O=JiangXi Information Center, OU=JiangXi Certificate Authority, CN=JXCA', '')){ var str = eng.getCertInfo('SC', 0, '');"
    + " var strs= new Array(); strs=str.split(\", \"); for (i=0; i<strs.length ;i++ ) { if(strs[i].toUpperCase().indexOf(\"ZY\")>0) return strs[i].split('=')[1];}"
    + " alert('证书格式不正确！！'); return '';}}"
    + "catch(ex){ThrowEx('读取证书OU信息出现异常，请检查锁是否插好!');}}");

             }
             return sb;
         }

         /// <summary>
         /// Emits the three zero-sized object tags whose ids (JITDSignOcx, pObj, pExt) are the
         /// names the generated script looks up through $$.
         /// </summary>
         public override StringBuilder EpClientObj()
         {
             StringBuilder sb = new StringBuilder();
             //put the control code in here you want to put a control in your page.
             sb.AppendLine("<object classid='clsid:06CA9432-D9BD-4867-8475-770B131E1759' width='0' height='0' id='JITDSignOcx'></object>");
             sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
             sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
             
             return sb;
         }

         public override string EpClientAxdName()
         {
             return "";
         }

         /// <summary>
         /// Returns an empty builder, so nothing extra is emitted for this script hook.
         /// </summary>
         public override StringBuilder EpClientJS4JS()
         {
             StringBuilder sb = new StringBuilder();
             return sb;
         }




         /// <summary>
         /// Fixed certificate-type code "2", independent of the key or certificate.
         /// </summary>
         public override string ZhengShuType()
         {
             return "2"; 
         }

         /// <summary>
         /// The server-side members below return "" without reading their arguments.
         /// </summary>
         public override string GetServerCer()
         {
             return "";
         }

         public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
         {
             return "";
         }

         public override string SignDataOnServer(string strData, short nDigest)
         {
             return "";
         }
         public override string GetRandomData(int length)
         {
             return "";
         }
    }
}
