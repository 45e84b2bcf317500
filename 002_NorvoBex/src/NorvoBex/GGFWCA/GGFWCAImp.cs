/*
 * Adapts a COM cryptography component, created from a CLSID and driven entirely through late-bound
 * reflection calls, to the CommonCA contract. On the server it selects the signing and encryption
 * certificates, reads certificate fields, signs, verifies, and envelope-encrypts and decrypts;
 * EpClientJS and EpClientObj emit browser script and object tags that do the same work on the
 * client. Most members call straight into the CryptoAgent field, so CAInit must succeed first;
 * besides CAInit, only DataVerifyOnServer creates the component itself when the field is null. Two
 * flags remember successful certificate selection so later calls skip it. Diagnostics leave
 * through the LogInfo event, and SignDataOnServer calls an HTTP endpoint named in configuration.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Reflection;
using System.Web.Services;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

using System.Net;
using System.Diagnostics;
using System.Web;
using System.Management;
using System.Xml.XPath;

namespace NorvoBex.GGFWCA
{
    //定义日志事件以及级别的枚举

    internal class GGFWCAImp : CommonCA
    {
        /// <summary>
        /// Levels passed with each message to LogInfo subscribers; the numeric values are explicit
        /// so they stay stable if cast to int.
        /// </summary>
        public enum LogLevel { Info = 0, Warn = 1, Debug = 2, Error = 3 }
        //定义Log事件
        public delegate void loginDelegate(LogLevel loglevel, string info);
        /// <summary>
        /// Raised by WriteLog; with no subscriber attached, log messages are dropped.
        /// </summary>
        public event loginDelegate LogInfo;
        //编写日志的方法
        private void WriteLog(LogLevel loglevel, string info)
        {
            // Guards against raising an event with no handlers, which would throw a
            // NullReferenceException.
            if (LogInfo != null)
                LogInfo(loglevel, info);
        }
        /// <summary>
        /// 杭州市CA构造函数
        /// </summary>
        public GGFWCAImp()
        {
        }

        /// <summary>
        /// 提供当前CA的组件控件
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Returns the shared two-element array of empty strings, so a caller that modifies it
        /// changes what later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //CA服务器对象实例化
        private Object CryptoAgent = null;
        /// <summary>
        /// Set once the signing certificate has been selected successfully; CertInit and SignData
        /// both skip the selection call while it is true.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Same role as Istrue but for the encryption certificate, and only CertInit reads or sets
        /// it.
        /// </summary>
        private bool Istrue1 = false;
        public override int CAInit(int CAType)
        {
            // Returns 1 when the COM object is created and 0 on any failure, such as the class not
            // being registered; after a 0, CryptoAgent keeps its previous value.
            try
            {
                // Resolves the COM class by CLSID, so the component must be registered on the
                // server for this to succeed.
                Type theType = Type.GetTypeFromCLSID(new Guid("59311870-843D-402E-AFE0-318E95C48B72"));
                CryptoAgent = Activator.CreateInstance(theType);
                return 1;
            }
            catch
            {
                return 0;
            }
        }

        //CA服务释放
        public override void CAClose()
        {
            // Drops the reference only; a later call to any member that uses CryptoAgent, except
            // DataVerifyOnServer, fails until CAInit runs again.
            CryptoAgent = null;
        }

        //证书的初始化
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Selects the signing certificate and then the encryption certificate on the device;
            // it returns 1 even when a selection call returns false, so the flags rather than the
            // return value record whether selection worked.
            try
            {
                // The four arguments are passed unchanged to the component; the last one names the
                // cryptographic provider to search for the certificate.
                if (!Istrue)
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "", "CFCA FOR UKEY CSP v1.1.0" }));

                if (!Istrue1)
                    Istrue1 = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "", "CFCA FOR UKEY CSP v1.1.0" }));

                // An exception, including the null CryptoAgent case when CAInit has not run,
                // yields 0 through the catch below.
                return 1;
            }
            catch(Exception)
            {
                return 0;
            }
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            // Reads the serial number of the selected signing certificate; there is no try block,
            // so a null CryptoAgent or a component error reaches the caller as an exception.
            Object o = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "SerialNumber" });
            return o.ToString();
        }

        //获取证书单位名
        public override string GetCertUnitName()
        {
            try
            {
                // The issuer DN decides how the subject DN is parsed, because the two formats
                // handled here lay out the unit name differently.
                Object DN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "IssuerDN" });
                Object o = null;
                // The comparison is made on the upper-cased issuer, so the marker matches in any
                // letter case.
                if (DN.ToString().ToUpper().Contains("BJCA"))
                {
                    o = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "SubjectDN" });
                    string obj = o.ToString();
                    // Takes the first comma-separated part and its value after '='; for example a
                    // subject "CN=Acme,O=Org" gives "Acme".
                    string cn = obj.Split(',')[0].Split('=')[1];
                    return cn.ToString();
                }
                else
                {
                    o = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "SubjectDN" });
                    string obj = o.ToString();
                    // Takes the text between the first '@' and the next '|'; for example
                    // "1@Acme|2" gives "Acme", and a subject with no '@' throws and ends in the
                    // empty result below.
                    string cn = obj.Split('@')[1].Split('|')[0];
                    return cn.ToString();
                }
            }
            catch (Exception)
            {
                // Any failure, including a null component or an unexpected DN layout, is reported
                // as an empty unit name rather than an exception.
                return "";
            }
        }

        //获取证书有效期
        public override string GetCertValidDate()
        {
            // Returns the certificate expiry exactly as the component formats it; no parsing is
            // done here.
            Object o = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertTimeOut" });
            return o.ToString();
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // Whatever WhichDN holds, the value read is the issuer DN of the signing certificate.
            Object o = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "IssuerDN" });

            //读取证书DN信息，并返回给客户端
            return o.ToString();
        }

        /// <summary>
        /// 获取sigcert的证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // The certificate content is returned as text from the component, in whatever encoding
            // it uses.
            Object o = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertContent" });
            return o.ToString();
        }

        /// <summary>
        /// 服务器数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Selects a signing certificate only when none has been selected yet; this call passes
            // an empty provider name, unlike CertInit.
            if (!Istrue)
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "", "" }));

            // Produces a PKCS#7 signature of strData with SHA-1; the false argument is passed
            // straight to the component.
            Object o = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, "SHA-1", false });
            return o.ToString();
        }

        /// <summary>
        /// 数据核验
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Returns "1" for a valid signature and "0" for an invalid one or any exception, the
            // opposite encoding to DataVerifyOnServer.
            try
            {
                // Detached verification: the signature and the original data are passed
                // separately, and strCer is not sent because the component takes the signer from
                // the signature.
                Object o = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { StrDs, strOrgData });
                if (Convert.ToBoolean(o) == true)
                    return "1";
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 数据原文验证——服务器端——HCA专用
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0表示验证成功，1表示验证失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Returns "0" when the signature verifies and "1" otherwise, including on any
            // exception, matching the summary above.
            try
            {
                WriteLog(LogLevel.Debug, "GGFWCA 服务器验签开始");
                // Creates the component on demand, so this method works even when CAInit was never
                // called; the instance is kept in the shared field for later calls.
                if (CryptoAgent == null)
                {
                    Type theType = Type.GetTypeFromCLSID(new Guid("59311870-843D-402E-AFE0-318E95C48B72"));
                    CryptoAgent = Activator.CreateInstance(theType);
                }
                Object o = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { Ds, OrgDate });
                // If the component returns null, the ToString call throws and the catch reports
                // "1".
                WriteLog(LogLevel.Debug, "GGFWCA 服务器验签 返回值为："+o.ToString());
                if (Convert.ToBoolean(o) == true)
                    return "0";
                else
                    return "1";
            }
            catch (Exception e)
            {
                // Writes the full exception text and stack trace at Error level before reporting
                // failure.
                WriteLog(LogLevel.Error, "GGFWCA 服务器验签失败，异常为："+e.ToString()+"\r\n 错误堆栈为："+e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Reads the content of the selected encryption certificate; CertInit must have
            // selected it first.
            Object o = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "CertContent" });
            return o.ToString();
        }

        /// <summary>
        /// 使用对方公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Chooses the recipient certificate by path: an existing file is used as a PEM
            // certificate, and anything else falls back to the certificate on the device.
            string path;
            if (File.Exists(strCertPath))
            {//软证书
                ShowLog("\tGGFWCA使用软证书加密");
                // Strips the PEM header and footer and then all line breaks, leaving one Base64
                // line, the form passed to SetEncryptCert below.
                path = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                path = path.Replace("\r", "");
                path = path.Replace("\n", "");
                // Sets the recipient certificate on the component before enveloping; the returned
                // value is discarded.
                CryptoAgent.GetType().InvokeMember("SetEncryptCert", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { path }).ToString();
                // Builds a CMS envelope of strData with 3DES for the certificate just set and
                // returns it as a string.
                object objTest3 = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, "3DES" });
                return objTest3.ToString();
            }
            else
            {//CA锁证书
                ShowLog("\tGGFWCA使用CA锁加密");
                // Selects the device's encryption certificate on every call, regardless of the
                // Istrue1 flag, before enveloping with 3DES.
                CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { "", "", "", "CFCA FOR UKEY CSP v1.1.0" });
                object objTest3 = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, "3DES" });
                return objTest3.ToString();
            }
        }

        //使用自己私钥解密
        public override string GetDecryptSK(string strData)
        {
            // Opens a CMS envelope with the private key reached through the named provider; errors
            // propagate to the caller.
            Object o = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelope", BindingFlags.InvokeMethod, null, CryptoAgent, new Object[] { strData, "CFCA FOR UKEY CSP v1.1.0" });
            return o.ToString();
        }

        /// <summary>
        /// 客户端通用JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            //动态构建脚本字符串
            StringBuilder strBuilder = new StringBuilder();
            /*
             由于Common框架本身不依赖任何类型控件componment而是通过配置获取
             证书控件的名称、工程文件cab的名称、组件工程文件名称，所以统一调整为，
             CryptoAgent
             iWebOA
             Ax
             ADo...
             GGFWCA
             */
            if (UseCustomLayOut == true)
            {
                // Page-level flags that make SignInit and EncryInit select each certificate at
                // most once successfully, mirroring Istrue and Istrue1 on the server.
                strBuilder.AppendLine("var istrue =false;var istrue1=false;");
				// $$ and ThrowEx are called by the emitted script, so the page that receives it
				// must define them along with the EpCaObj constructor.
				strBuilder.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
				strBuilder.AppendLine("function EncryInit(){if(!istrue1){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','CFCA FOR UKEY CSP v1.1.0');if(!istrue1){ThrowEx('初始化加密证书失败！！');}}}");
				// In this branch the EpCaObj methods only return values; the other branch also
				// copies each value into page fields.
				strBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit();return true;}");
                //1 读取数字证书当前登录用户的 证书序列号（16进制HEX code）
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //2 读取数字证书当前登录用户的 组织机构代码
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var DN = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); var rtn ='';if(DN.toUpperCase().lastIndexOf('BJCA')>0) { rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); var cn = rtn.split(',')[0].split('=')[1]; return cn;} else{ rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); var cn1 = rtn.split('@')[1].split('|')[0]; return cn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //3 读取数字证书当前登录用户的 签名证书
                strBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {  try{ return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //4 读取数字证书当前登录用户的 加密证书
                strBuilder.AppendLine("EpCaObj.prototype.EncCert = function () { try{ EncryInit(); return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //5 读取数字证书当前登录用户的 设备唯一标识符
                strBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { return  $$('Ax').GetKeyID(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //6 读取数字证书当前登录用户的 使用者密钥标识符
                strBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //7 读取数字证书当前登录用户的 签章信息（BASE64）
                strBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('Ax').GetSignImage(3); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //8 读取数字证书当前登录用户的 证书有效期
                strBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeOut');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //9 原数据签名
                strBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0'); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //10 验签
                strBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, OrgData); }catch(ex) { ThrowEx('验证签名失败！');}}");
                //11 文件签名
                strBuilder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ $$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0'); var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', false); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //12 文件验签
                strBuilder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, hashValue); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //13 数据加密
                strBuilder.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { EncryInit(); return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData, \"3DES\"); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //14 数据解密
                strBuilder.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, ''); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                //核对方
                strBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                //CN信息+编码
                strBuilder.AppendLine("EpCaObj.prototype.CertDN = function () { return $$('CryptoAgent').getSubjectDN();}");
                // The PIN check always reports success without calling the component.
                strBuilder.AppendLine("EpCaObj.prototype.CheckPin =function (pwd) { return 1; }");
                
            }
            else
            {
            //Zwork--非--定制版
                strBuilder.AppendLine("var istrue =false;var istrue1=false;");
                // Unlike the custom branch, selection here passes an empty provider name.
                strBuilder.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectSignCert('','','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                strBuilder.AppendLine("function EncryInit(){if(!istrue1){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','');if(!istrue1){ThrowEx('初始化加密证书失败！！');}}}");
                // From here on, each method also stores its result in a page element whose id
                // begins with the literal text [PID], so those elements must exist or the
                // assignment throws into the catch.
                strBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { SignInit();return true;}");
                //1 读取数字证书当前登录用户的 证书序列号（16进制HEX code）
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value = rtn ;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //2 读取数字证书当前登录用户的 组织机构代码
                strBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var DN = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); var rtn =''; var cn=''; if(DN.toUpperCase().lastIndexOf('BJCA')>0){ rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); cn = rtn.split(',')[0].split('=')[1]; } else { rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); cn = rtn.split('@')[1].split('|')[0]; } $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //3 读取数字证书当前登录用户的 签名证书
                strBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {  try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent'); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                //4 读取数字证书当前登录用户的 加密证书
                strBuilder.AppendLine("EpCaObj.prototype.EncCert = function () { try{ EncryInit(); var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //5 读取数字证书当前登录用户的 设备唯一标识符
                strBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn = $$('Ax').GetKeyID(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //6 读取数字证书当前登录用户的 使用者密钥标识符
                strBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //7 读取数字证书当前登录用户的 签章信息（BASE64）
                strBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('Ax').GetSignImage(3); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //8 读取数字证书当前登录用户的 证书有效期
                strBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut'); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //9 原数据签名
                strBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0'); $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //10 验签
                strBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, OrgData); }catch(ex) { ThrowEx('验证签名失败！');}}");
                //11 文件签名
                strBuilder.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ $$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0'); var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').SignMsgPKCS7(hashValue, 'SHA-1', false); }catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //12 文件验签
                strBuilder.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) { try{ var hashValue = $$('iWebOA').HashFile(FilePath); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, hashValue);}catch(ex){ThrowEx('文件验签出现异常!');}}");
                //13 数据加密
                strBuilder.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { EncryInit(); return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData, \"3DES\"); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //14 数据解密
                strBuilder.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, ''); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                //核对方
                strBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
                //CN信息+编码
                strBuilder.AppendLine("EpCaObj.prototype.CertDN = function () { return $$('CryptoAgent').getSubjectDN();}");
                // Both branches define the same set of EpCaObj methods, so callers can use either
                // layout without change.
                strBuilder.AppendLine("EpCaObj.prototype.CheckPin =function (pwd) { return 1; }");
            }
            // The builder is returned unwrapped, ready for the caller to merge into the page
            // script.
            return strBuilder;
        } 
        


        /// <summary>
        /// 客户端相关的控件全部在此声明处理，各个元素间有换行，会在线上环境的指定位置处加入到页面上
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBuilder = new StringBuilder();
            // The id CryptoAgent is what the emitted script looks up, and the CLSID matches the
            // one CAInit creates on the server.
            strBuilder.AppendLine("<object classid='clsid:59311870-843D-402E-AFE0-318E95C48B72' width='0' height='0' id='CryptoAgent' ></object>");
            // The second object, with id Ax, serves the emitted DeviceNum and QianZhangInfo
            // methods.
            strBuilder.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return strBuilder;
        }

        /// <summary>
        /// CA在Activex中的名称
        /// 在不使用之取名称的时候返回""
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns "" because no ActiveX name is used, as the summary above states.
            return "";
        }

        /// <summary>
        /// 证书类型：0，管理员证书；1，本地CA证书；2，各地方CA证书。
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Reports category "2" from the list in the summary above.
            return "2";
        }
        #region 覆盖父类中不用的方法
        /// <summary>
        /// 客户端js，注：最终会在一个html页面中组合成为一个java script脚本，在编写的时候不要暴露语法错误
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            //动态构建脚本字符串
            StringBuilder strBuilder = new StringBuilder();
            // Returns an empty builder, so nothing is added to the page for this hook.
            return strBuilder;
        }
        public override string GetServerCer()
        {
            // No server certificate is provided.
            return "";
        }
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Returns an empty string instead of a verification result.
            return "";
        }
        /// <summary>
        /// 服务器端签名方法
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            string url = "";
            // The CAVerifyURL setting is required; without it the method throws before any request
            // is made.
            if (ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                url = ConfigurationManager.AppSettings["CAVerifyURL"] as string;
            else
                throw new Exception("配置文件未做配置!");
            // The data is URL-encoded and appended directly, so the configured value must already
            // end where the data belongs; for example "a b&c" is appended as "a+b%26c".
            HttpWebRequest request = WebRequest.Create(url + HttpUtility.UrlEncode(strData)) as HttpWebRequest;
            // GetResponse sends the request as a GET and throws a WebException on connection
            // failures and error status codes.
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                StreamReader reader = new StreamReader(response.GetResponseStream());
                // The response body is returned verbatim as the signature; the reader decodes it
                // as UTF-8 by default.
                return reader.ReadToEnd();
            }
        }
        #endregion

        public override string GetRandomData(int length)
        {
            // Returns an empty string whatever length is requested.
            return "";
        }
    }
}
