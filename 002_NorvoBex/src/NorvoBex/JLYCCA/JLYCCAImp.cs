/*
 * Implements the CommonCA contract for this certificate authority; most operations return fixed
 * values, and only envelope encryption and decryption do real work. GetEncryptSK and GetDecryptSK
 * each find Interop.CAPICOM.dll in either the web application's bin folder or the desktop startup
 * folder, and load it by reflection. Each then imports a certificate, adds it as a recipient of an
 * EnvelopedData object, and calls Encrypt or Decrypt on it. No state is kept between calls: every
 * call loads the assembly and creates its interop objects again.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Reflection;
using System.Windows.Forms;

namespace NorvoBex.JLYCCA
{
    internal class JLYCCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance, which holds two empty strings, so a caller
        /// that writes into the returned array changes what every later call sees.
        /// </summary>
        string[] ProgIDS = { "", "" };
        /// <summary>
        /// CA接口调用初始化
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CA对象调用初始化
        /// </summary>
        /// <returns>成功</returns>
        public override int CAInit(int CAType)
        {
            // CAType is ignored, and 1 is returned for any value.
            return 1;
        }

        /// <summary>
        /// CA接口调用退出
        /// </summary>
        public override void CAClose()
        {

        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Returns 1 whatever certificate type or certificate strings are passed; nothing is
            // stored, so the Get* certificate queries below still return "".
            return 1;
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            return "";
        }


        /// <summary>
        /// 证书CN
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            return "";
        }
        /// <summary>
        /// 证书有效日期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            return "";
        }
        /// <summary>
        /// 证书DN
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            return "";
        }
        /// <summary>
        /// 获得用于验证的本地证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            return "";
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// 验证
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
            // Returns "0" for every input; the address, port and verification flags are not read.
            return "0";
        }
        /// <summary>
        /// 服务器端验证数字签名
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">数字签名结果值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Like DataVerify, this returns "0" without looking at the original text, certificate
            // or signature.
            return "0";
        }
        /// <summary>
        /// 获得加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            return "";
        }
        /// <summary>
        /// 信封加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string dllPath = "";
            // Under ASP.NET, HttpContext.Current is set and MapPath resolves the site's bin
            // folder; in a desktop host it is null and Application.StartupPath is used instead.
            if (HttpContext.Current != null)
                dllPath = HttpContext.Current.Server.MapPath("~\\bin");
            else
                dllPath = Application.StartupPath;
            Assembly des;
            try
            {
                // Assembly.LoadFile needs an absolute path, which both branches above supply. Any
                // load failure is replaced by a new exception whose message names the DLL, so the
                // original exception is lost.
                des = Assembly.LoadFile(dllPath + "\\Interop.CAPICOM.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.CAPICOM.dll]丢失，请从DllImport获取。");
            }
            // The whole file at strCertPath is read as text and handed to Import, so it must be a
            // text-encoded certificate; a missing file throws from File.ReadAllText before any
            // interop object is created.
            string mm = File.ReadAllText(strCertPath);
            Type[] mType = des.GetTypes();
            object oldCertClass = null;
            foreach (Type t in mType)
            {
                // Every exported type that implements an interface named Certificate is created
                // and given the import. If several match, the last one is kept in oldCertClass; if
                // none match, oldCertClass stays null and null is what gets passed to Add below.
                if (t.GetInterface("Certificate") != null)
                {
                    oldCertClass = Activator.CreateInstance(t);
                    oldCertClass.GetType().InvokeMember("Import", System.Reflection.BindingFlags.InvokeMethod, null,
                        oldCertClass, new object[] { mm });
                }
            }
            mType = des.GetTypes();
            object receipItemClass = null; object certCollectionClass = null;
            string result = "";
            foreach (Type t in mType)
            {
                // For each type implementing EnvelopedData, a new envelope is created. The
                // certificate is added to its Recipients collection, strData is set as its
                // Content, and Encrypt is called; the last matching type's output becomes result.
                if (t.GetInterface("EnvelopedData") != null)
                {
                    receipItemClass = Activator.CreateInstance(t);
                    certCollectionClass = receipItemClass.GetType().InvokeMember("Recipients",
                        System.Reflection.BindingFlags.GetProperty, null, receipItemClass, null);
                    certCollectionClass.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null,
                        certCollectionClass, new object[] { oldCertClass });
                    receipItemClass.GetType().GetProperty("Content").SetValue(receipItemClass, strData, null);
                    result = receipItemClass.GetType().InvokeMember("Encrypt", System.Reflection.BindingFlags.InvokeMethod, null,
                        receipItemClass, new object[] { 0 }).ToString();
                }
            }
            // Carriage returns and line feeds are removed so the envelope travels as one line,
            // e.g. "AB\r\nCD" becomes "ABCD"; if no EnvelopedData type was found, "" is returned.
            return result.Replace("\r", "").Replace("\n", "");
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string dllPath = "";
            if (HttpContext.Current != null)
                dllPath = HttpContext.Current.Server.MapPath("~\\bin");
            else
                dllPath = Application.StartupPath;
            Assembly des;
            try
            {
                des = Assembly.LoadFile(dllPath + "\\Interop.CAPICOM.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.CAPICOM.dll]丢失，请从DllImport获取。");
            }
            // Decryption does not take a certificate path from the caller; it always reads
            // AlvorioCer.cer from the same folder the DLL was loaded from.
            string mm = File.ReadAllText(dllPath + "\\AlvorioCer.cer");
            // The certificate class is looked up by its full name instead of by interface scan; if
            // the name is absent, GetType returns null and Activator.CreateInstance throws.
            Type oType = des.GetType("CAPICOM.CertificateClass");
            object oldCertClass = Activator.CreateInstance(oType);
            oldCertClass.GetType().InvokeMember("Import", System.Reflection.BindingFlags.InvokeMethod, null,
                        oldCertClass, new object[] { mm });
            Type[] mType = des.GetTypes();
            mType = des.GetTypes();
            object receipItemClass = null; object certCollectionClass = null;
            string result = "";
            foreach (Type t in mType)
            {
                if (t.GetInterface("EnvelopedData") != null)
                {
                    receipItemClass = Activator.CreateInstance(t);
                    certCollectionClass = receipItemClass.GetType().InvokeMember("Recipients",
                        System.Reflection.BindingFlags.GetProperty, null, receipItemClass, null);
                    certCollectionClass.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null,
                        certCollectionClass, new object[] { oldCertClass });
                    // Decrypt is given the envelope text, and the recovered plaintext is then read
                    // back from the Content property.
                    receipItemClass.GetType().InvokeMember("Decrypt", System.Reflection.BindingFlags.InvokeMethod, null,
                        receipItemClass, new object[] { strData });
                    result = receipItemClass.GetType().InvokeMember("Content", System.Reflection.BindingFlags.GetProperty, null,
                        receipItemClass, null).ToString();
                }
            }
            // Returns "" when no type implements EnvelopedData.
            return result;
        }
        /// <summary>
        /// 输出JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // A new empty builder is returned on each call, so anything a caller appends does not
            // carry over to the next call.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// 输出调用对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        /// <summary>
        /// Returns "" as the client component name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 获得服务端证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            return "";
        }
        /// <summary>
        /// 进行服务端验证
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }
        /// <summary>
        /// 服务端进行签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            // Returns "" for any data and digest, so no server-side signature is produced.
            return "";
        }
        /// <summary>
        /// 获取指定长度随机数
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            // Returns "" for every length, including positive ones, so callers get a zero-length
            // string rather than length characters.
            return "";
        }
    }
}
