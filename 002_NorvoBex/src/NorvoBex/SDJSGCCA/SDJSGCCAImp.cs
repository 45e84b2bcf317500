/*
 * Adapts the inherited certificate adapter so that signing, verification and envelope decryption
 * use the detached PKCS#7 calls on the COM object the base class creates. Each COM call reuses the
 * base field holding that object and the ClientID picked by the base CertInit, so CAInit and
 * CertInit must have run first. Some methods switch a mode on the object right before the real
 * call, and that setting stays on the shared object for later calls. The server-side and
 * random-data members return empty strings.
 */
using System;
using System.Text;
using NorvoBex;
using NorvoBex.SDRCCA;
using System.IO;

namespace NorvoBex.SDJSGCCA {
    /// <summary>
    /// 山东建设工程数字证书认证中心
    /// </summary>
    class SDJSGCCAImp : SDRCCAImp
    {
        /// <summary>
        /// This array is separate from the private array of the same name in the base class.
        /// GetProgID hands out this array itself, so a caller that changes an element changes it
        /// for every later call.
        /// </summary>
        String[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "SDCASecurityClient.CASecurityClient.1" };

        /// <summary>
        /// 返回驱动程序ProgId
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 用户证书签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">1为SHA1,0为MD5</param>
        /// <returns>Base64编码签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            // SOF_SetDetachedMode is called with 1 before signing, and the setting is left on the
            // shared object. Signatures made here are checked by DataVerify through the detached
            // verify call, which takes the original text alongside the signature.
            g_clsSDRCCA.GetType().InvokeMember("SOF_SetDetachedMode", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 1 });
            object objRet = g_clsSDRCCA.GetType().InvokeMember("SOF_SignDataByP7", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID, strData });
            // There is no catch here, unlike the base SignData, so a COM error or a null result
            // reaches the caller as an exception instead of an empty string.
            return objRet.ToString();
        }

        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="strCer">公钥证书</param>
        /// <param name="nDigest">哈希算法</param>
        /// <returns>长</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Encoding mode 2 is set before verifying, as GetDecryptSK also does.
            g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncodingMode", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 2 });
            object objRet = g_clsSDRCCA.GetType().InvokeMember("SOF_VerifyDetachedSignedDataByP7", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { StrDs, strOrgData });
            // The cast throws InvalidCastException if the COM call returns something other than a
            // boxed boolean.
            if (((bool)objRet) == true)
            {
                // Item 2 is read from the signature package and compared with strCer by exact,
                // case-sensitive ordinal equality. Any difference in whitespace or encoding gives
                // "0", even though the signature verified.
                String objCertView = g_clsSDRCCA.GetType().InvokeMember("SOF_GetP7SignDataInfo", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { StrDs, 2 }).ToString();
                if (objCertView.Equals(strCer))
                    return "1";
                else
                    return "0";
            }
            // A failed verification also gives "0", so the result does not tell a bad signature
            // apart from a certificate mismatch.
            return "0";
        }

        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns>密文</returns>
        /// 2019-01-18    加入支持软证书
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            /*    2019-01-18    2019-01-18    2019-01-18    加入支持软证书    */
            string strDataEn;
            // An existing file at strCertPath selects the software-certificate path. A null, empty
            // or missing path makes File.Exists return false and falls through to the device path.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSDJSCGCA使用软证书加密");
                String enccert = "";
                StreamReader sr = new StreamReader(strCertPath, Encoding.Default);
                String line;
                // ReadLine strips line terminators, so a multi-line certificate file is joined
                // into one string. Any header lines in it are kept as they are.
                while ((line = sr.ReadLine()) != null)
                {
                    enccert = enccert + line;
                }
                object objEncData = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { enccert, strData });
                strDataEn = objEncData.ToString();
            }
            else
            {
                ShowLog("\tSDJSCGCA使用CA锁加密");
                // Exports the exchange certificate of the ClientID set by CertInit and envelopes
                // the data for it. No encryption method is chosen first, unlike in the base class.
                object objEnCert = g_clsSDRCCA.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID });
                object objEncData = g_clsSDRCCA.GetType().InvokeMember("SOF_EncodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { objEnCert.ToString(), strData });
                strDataEn = objEncData.ToString();
            }
            return strDataEn;
        }

        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns>明文</returns>
        public override string GetDecryptSK(string strData)
        {
            // Encoding mode 2 is set on the shared object before decrypting with ClientID's key.
            g_clsSDRCCA.GetType().InvokeMember("SOF_SetEncodingMode", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { 2 });
            object objRet = g_clsSDRCCA.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", System.Reflection.BindingFlags.InvokeMethod, null, g_clsSDRCCA, new object[] { ClientID, strData });
            return objRet.ToString();
        }

        /// <summary>
        /// 页面js调用获取到的驱动名
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is added to the page.
            StringBuilder strJs = new StringBuilder();
            return strJs;
        }

        /// <summary>
        /// 获取服务器端证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // This member and the three below it return empty strings without touching the COM
            // object.
            return "";
        }

        /// <summary>
        /// 服务端验证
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
        /// 用户证书签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest">1为SHA1,0为MD5</param>
        /// <returns>Base64编码签名值</returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// 获取随机值 
        /// </summary>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            return "";
        }
    }
}
