/*
 * Runs certificate and signing self-tests. A region-specific subclass, chosen by the 地区 app
 * setting, can override any of the virtual checks. Settings come from a per-instance Ini object,
 * and the checks call static init, encrypt, decrypt, sign and verify methods on a helper class.
 * The decrypt and verify checks each do a full round trip on the fixed test strings in EncryptData
 * and SignData, which subclasses can replace because the fields are protected.
 */
using System;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using DetectionTool.Bizlogic;
using System.Configuration;
using System.Reflection;

namespace DetectionTool.Certificates
{
    /// <summary>
    /// 签名类
    /// </summary>
    public class CheckCertificates
    {
        private static CheckCertificates m_Instance = null;
        public static CheckCertificates Instance
        {
            get
            {
                // Built lazily on first access. The type name is "DetectionTool.Certificates."
                // plus the 地区 value, so a value X resolves DetectionTool.Certificates.X. When no
                // such type exists in this assembly, the base class is used.
                if (m_Instance == null)
                {
                    //加载当前程序集
                    Assembly myAssembky = Assembly.GetExecutingAssembly();

                    //地区
                    string Region = ConfigurationManager.AppSettings["地区"];
                    string myClassType = "DetectionTool.Certificates." + Region;

                    //得到动态数据类型
                    Type myType = myAssembky.GetType(myClassType);

                    if (myType != null)
                    {
                        //实例化
                        m_Instance = Activator.CreateInstance(myType, new object[0]) as CheckCertificates;
                    }
                    else
                    {
                        m_Instance = new CheckCertificates();
                    }
                }
                return m_Instance;
            }
        }
        protected Ini ini = new Ini();
        //加密数据
        protected string EncryptData = "MTIzNDU2Nzg5MDEyMzQ1Njc4OTAxMjM0NTY3ODkwMTIzNDU2Nzg5MDEyMzQ1Njc4OTAxMjM0NTY3ODkwMTIzNDU2Nzg5MDEyMzQ1Njc4OTAxMjM0NTY3ODkwMTIzNDU2Nzg5MDEyMzQ1Njc4OTAxMjM0NTY3ODkwMTIzNDU2Nzg=";       
       
       //签名数据
        protected string SignData = "MQ==";
        public CheckCertificates()
        {
            
        }
        /// <summary>
        /// 获取电子印章类型
        /// </summary>
        /// <returns></returns>
        public virtual string GetCAType()
        {
            return ini.GetConfig("UseCAName");
        }
        /// <summary>        
        /// 获取签章控件名称
        /// </summary>
        /// <returns></returns>
        public string GetSignatureType()
        {
            return ini.GetConfig("SignatureName");
        }
       /// <summary>
       /// 证书有效时间
       /// </summary>
       /// <returns></returns>
        public virtual DateTime? GetValidateDate()
        {
            // Scans the current user's personal store and returns NotAfter of the first
            // certificate whose Issuer contains a configured name at a position after its first
            // character. Returns null when no certificate matches.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            foreach(X509Certificate2 x509 in store.Certificates)
            {
                string PersonalCA = ini.GetConfig("PersonalCA");
                // PersonalCA may hold several comma-separated names. For example, "A,B" gives two
                // names, tried in order for each certificate. A single name takes the else branch,
                // which matches the whole setting.
                string[] cas = PersonalCA.Split(',');
                if(cas.Length>1)
                {
                    for(int i = 0;i<=cas.Length-1;i++)
                    {
                        if(x509.Issuer.IndexOf(cas[i])>0)
                        {
                            // The store is closed before each early return as well as after the
                            // loop.
                            store.Close();
                            return x509.NotAfter;
                        }
                    }
                }
                else
                {
                    if(x509.Issuer.IndexOf(PersonalCA)>0)
                    {
                        store.Close();
                        return x509.NotAfter;
                    }
                }
            }
            store.Close();

            return null;
        }
        /// <summary>
        /// 签章控件是否可用
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckInit()
        {
            // The CAType setting must parse as an integer, or int.Parse throws. The check passes
            // only when the init call returns exactly 1.
            return EPointCA.CAInit(int.Parse(ini.GetConfig("CAType"))) == 1;
        }
        /// <summary>
        /// 证书控件是否可用
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckCertInit()
        {
            return EPointCA.EpCertInit(0, "", "") == 1;
        }
        /// <summary>
        /// 是否存在加密的安全参数
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckEncrypt()
        {
            return EPointCA.GetEncryptSK(EncryptData, "") != "";
        }
        /// <summary>
        /// 是否有解密的安全参数
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckDecrypt()
        {
            // Encrypts EncryptData, decrypts the result, and passes only if the original text
            // comes back unchanged.
            return EPointCA.GetDecryptSK(EPointCA.GetEncryptSK(EncryptData, "")) == EncryptData;
        }
        /// <summary>
        /// 是否给数据进行签名
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckSignData()
        {
            return EPointCA.EpSignData(SignData, 0) != "";
        }
        /// <summary>
        /// 是否能进行验证
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckVerifyData()
        {
            // Signs SignData again and verifies that signature against the current certificate
            // content. Any result other than the string "0" counts as success.
            return EPointCA.EpDataVerify(SignData, EPointCA.GetCertConext(), EPointCA.EpSignData(SignData, 0), 0, "", 0, 0) != "0";
        }
        /// <summary>
        /// 证书有效时间
        /// </summary>
        /// <returns></returns>
        public virtual string GetCertTime()
        {
            return EPointCA.GetCertValidDate();
        }
    }
}
