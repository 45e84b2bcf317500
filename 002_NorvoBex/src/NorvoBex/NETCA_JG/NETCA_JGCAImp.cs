/*
 * Adapts a COM control, created from a fixed CLSID, to the CommonCA interface by calling its ESS
 * methods through late-bound reflection. It also emits the browser-side script and object tags
 * that drive the same control on a page. CAInit must run first to create the control. CertInit
 * then loads the client certificates and caches the signing and encryption certificates as strings
 * in instance fields, which the certificate queries, signing and encryption reuse.
 * DataVerifyOnServer and GetEncryptSK call ESSInitClientCert themselves, and DataVerifyOnServer
 * also creates the control if none exists; CAClose drops the reference, after which direct calls
 * fail until CAInit runs again.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace NorvoBex.NETCA_JG
{
    class NETCA_JGCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; both entries are empty strings, so no ProgID is offered
        /// from this class.
        /// </summary>
        string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Late-bound COM instance shared by all methods; it is null before CAInit and after
        /// CAClose, and the InvokeMember calls below dereference it.
        /// </summary>
        private object CryptoAgent_JG = null;

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the COM object is created and 0 on any exception, e.g. when no class is
        /// registered for the CLSID; CAType is not consulted.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // A failure here or in Activator.CreateInstance is swallowed by the catch and
                // reported only as 0, leaving CryptoAgent_JG null.
                Type type = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                CryptoAgent_JG = Activator.CreateInstance(type);
                return 1;
            }
            catch
            {
                return 0;//实例化控件在客户端异常
            }
        }

        public override void CAClose()
        {
            CryptoAgent_JG = null;
        }

        /// <summary>
        /// Filled by CertInit, and encrybase64 also by the device branch of GetEncryptSK; both stay
        /// empty strings until then, so earlier queries pass an empty certificate to the control.
        /// </summary>
        string signbase64 = ""; string encrybase64 = "";
        /// <summary>
        /// Needs CAInit first; if the control is still null the reflective call throws and the
        /// method returns 0. Index 0 of ESSGetUserCert is stored as the signing certificate and
        /// index 1 as the encryption certificate.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Must precede the two ESSGetUserCert calls so that the control has the client
                // certificates loaded before they are read.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);

                signbase64 = CryptoAgent_JG.GetType().InvokeMember("ESSGetUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 0 }).ToString();//获取签名证书
                encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSGetUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 1 }).ToString();//获取加密证书
                return 1;
            }
            catch (Exception ex)
            {
                return 0;//调用方法异常
            }
        }

        /// <summary>
        /// Asks the control for item 5 of the cached signing certificate. Unlike GetCertUnitName
        /// there is no catch, so a null control or a failing call throws to the caller.
        /// </summary>
        public override string GetCertSN()
        {
            object returnValue = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 5 });
            return returnValue.ToString();
        }

        /// <summary>
        /// Reads item 2 of the cached signing certificate; any exception, including a null control,
        /// becomes an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                object returnValue = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 2 });
                return returnValue.ToString();
            }
            catch (Exception ex)
            {
                return "";//调用方法异常
            }
        }
        /// <summary>
        /// Reads item 4 of the cached signing certificate; exceptions propagate to the caller.
        /// </summary>
        public override string GetCertValidDate()
        {
            object returnValue = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 4 });
            return returnValue.ToString();
        }

        /// <summary>
        /// Reads item 1 of the cached signing certificate; exceptions propagate to the caller.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            object returnValue = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 1 });
            return returnValue.ToString();
        }



        /// <summary>
        /// Returns the signing certificate cached by CertInit without calling the control; it is
        /// empty if CertInit has not succeeded.
        /// </summary>
        public override string GetCertConext()
        {
            return signbase64;
        }

        /// <summary>
        /// Signs with the cached signing certificate and the fixed trailing arguments 0 and 1, the
        /// same arguments the client script's SignData passes, so both sides sign the same way.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            object returnValue = CryptoAgent_JG.GetType().InvokeMember("ESSSignData", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, signbase64, 0, 1 }).ToString();
            return returnValue.ToString();
        }

        /// <summary>
        /// Verifies with the local control; only strOrgData and StrDs reach ESSVerifyData. A
        /// control result of "0" maps to "1", and any other result or exception maps to "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string returnValue = CryptoAgent_JG.GetType().InvokeMember ("ESSVerifyData",System.Reflection.BindingFlags.InvokeMethod,null,CryptoAgent_JG, 
                    new object[] { strOrgData, StrDs,0 }).ToString();
                if (!string.IsNullOrEmpty(returnValue) && returnValue=="0")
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

        /// <summary>
        /// Creates the control if needed and reloads the client certificates before verifying, so
        /// it works without an earlier CAInit or CertInit. Its return codes run opposite to
        /// DataVerify: "0" when the control returns "0", and "1" for any other result and for any
        /// exception.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (CryptoAgent_JG == null)
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                    CryptoAgent_JG = Activator.CreateInstance(type);
                }
                CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                string returnValue = CryptoAgent_JG.GetType().InvokeMember("ESSVerifyData", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { OrgDate, Ds, 0 }).ToString();
                if (!string.IsNullOrEmpty(returnValue) && returnValue == "0")
                {
                    return "0";
                }
                return "1";
            }
            catch(Exception ex)
            {
                return "1";
            }
        }


        /// <summary>
        /// Returns the cached encryption certificate; the device branch of GetEncryptSK refreshes
        /// this value.
        /// </summary>
        public override string GetCertEncrypt()
        {         

            return encrybase64;
        }
        /// <summary>
        /// Chooses the key source by whether strCertPath names an existing file. A file is read as
        /// PEM text and used for public-key encryption; otherwise the encryption certificate is
        /// read from the inserted device and used to build an envelope.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string cert2Base64;
            if (System.IO.File.Exists(strCertPath))//软证书加密
            {
                ShowLog("\tNETCA_JG使用软证书加密");
                // Strips the PEM header and footer, and then CR and LF, so only the base64 body is
                // passed; e.g. a BEGIN line, two body lines and an END line become the two body
                // lines joined into one string.
                cert2Base64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert2Base64 = cert2Base64.Replace("\r", "");
                cert2Base64 = cert2Base64.Replace("\n", "");
                return CryptoAgent_JG.GetType().InvokeMember("ESSPublicKeyEncryptData", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, cert2Base64, 0 }).ToString();
            }
            else//插锁加密
            {
                ShowLog("\tNETCA_JG使用CA锁加密");
                // Reinitialises the client certificates and overwrites the cached encrybase64, so
                // a later GetCertEncrypt returns this value.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitClientCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSGetUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { 1 }).ToString();//获取加密证书
                var rtn = CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopEncData", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, encrybase64, 0 }).ToString();
                return rtn;
            }
        }

        /// <summary>
        /// Opens an envelope with the control, passing only strData and 0; no certificate is given.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopDecData", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, 0 }).ToString();
        }

        /// <summary>
        /// Builds the client script that defines EpCaObj prototype methods calling the page object
        /// with id KG. Both branches make the same control calls; the non-custom branch also copies
        /// each value it reads into a page element whose id begins with the [PID] text as written
        /// here. The script-level signbase64 and encrybase64 are filled only by InitClientCert, so
        /// it must run before the other methods.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                sb.AppendLine(@"var signbase64 =''; var encrybase64 ='';  ");
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function(){  $$('KG').ESSInitClientCert(); signbase64= $$('KG').ESSGetUserCert(0); encrybase64 = $$('KG').ESSGetUserCert(1);  return true; }");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function() { try{ return $$('KG').ESSGetCertItemInfo(signbase64, 5); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('KG').ESSGetCertItemInfo(signbase64,2);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function() { try{ return signbase64;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function() { try{ return encrybase64;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () { try{ return $$('KG').ESSDeviceNum();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () { try{ return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () { try{ return ReadSealInfo(-1); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('KG').ESSGetCertItemInfo(signbase64,4);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData){ try{ return $$('KG').ESSSignData( OrgData, signbase64, 0,1); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // Compares the control's result with 0, the same rule DataVerify uses for a
                // verified signature, and returns the boolean.
                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // Hashes the file with the object with id iWebOA and signs the hash, not the file
                // contents; VerifyFile hashes again the same way, so the two must use the same
                // hashing call.
                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSSignData( hashvalue, signbase64, 0,1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSVerifyData(hashvalue, SignInfo, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('KG').ESSEnvelopDecData(JiaMiData,0); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                // Collects seals from the pObj object when LoadSignature(true) is falsy; an xh of
                // -1 takes every seal, any other value only index xh. Each seal adds
                // (index+1)-name@@@data|||, and the trailing ||| is cut. E.g. one seal named A
                // with data xyz builds 1-A@@@xyz|||, which is longer than 10 characters, so
                // 1-A@@@xyz is returned; 10 or fewer characters yield ''.
                sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { return $$('KG').ESSGetCertItemInfo(signbase64, 1);}");
            }
            else
            {
                sb.AppendLine(@"var signbase64 =''; var encrybase64 ='';  ");
                sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function(){  $$('KG').ESSInitClientCert(); signbase64= $$('KG').ESSGetUserCert(0); encrybase64 = $$('KG').ESSGetUserCert(1);  return true; }");
                // Returns the serial number and also stores it in the page field, so the page
                // keeps what was read.
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64, 5); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,2);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.SignCert = function() { try{ var rtn = signbase64;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.EncCert = function() { try{ var rtn = encrybase64;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('KG').ESSDeviceNum();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // Records the input and the resulting signature in page fields before returning
                // the signature.
                sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('KG').ESSSignData( OrgData, signbase64, 0,1); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                sb.AppendLine(@"EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSSignData( hashvalue, signbase64, 0,1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSVerifyData(hashvalue, SignInfo, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");

                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

                sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('KG').ESSEnvelopDecData(JiaMiData,0); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                sb.AppendLine(@"function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { return $$('KG').ESSGetCertItemInfo(signbase64, 1);}");
            }
            return sb;
        }

        /// <summary>
        /// Emits three zero-size object tags; KG and pObj are the ids the script from EpClientJS
        /// looks up, so these tags must be on the same page as that script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<object classid='clsid:4F5C67DF-A70C-452C-B898-2EC74AB22B89' width='0' height='0' id='KG'></object>");
            sb.AppendLine(@"<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine(@"<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder, so no extra script is produced.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        /// <summary>
        /// No axd name is supplied; an empty string is returned.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed type code "2" reported to callers.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// No server certificate is supplied; an empty string is returned.
        /// </summary>
        public override string GetServerCer()
        {
            return "";
        }
        #region 废弃的方法
        /// <summary>
        /// Returns an empty string without touching the control, as do the other two methods in
        /// this region.
        /// </summary>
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
        #endregion
    }
}
