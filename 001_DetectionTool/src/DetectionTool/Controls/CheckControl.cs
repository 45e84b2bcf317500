/*
 * Base class for checking whether the signing, decryption and key ActiveX controls named by the
 * ProgID01, ProgID02 and ProgID03 settings resolve to a CLSID. It also reads their versions, looks
 * up root certificates and supplies a device serial. Instance picks the subclass named by the
 * SignatureName setting read through CheckCertificates.Instance, so the certificate-side instance
 * is built first. Subclasses override IsShowRoot and GetDeviceNum, which the base leaves at true
 * and an empty string. Check and GetVersion share the same ProgID-to-CLSID lookup, keyed by
 * setting name.
 */
using System;
using DetectionTool.Bizlogic;
using System.Runtime.InteropServices;
using DetectionTool.Certificates;
using System.Security.Cryptography.X509Certificates;
using System.Management; 
using System.Reflection;

namespace DetectionTool.Controls
{
    /// <summary>
    /// 签章控件类
    /// </summary>
    public class CheckControl
    {
        /// <summary>
        /// 单对象
        /// </summary>
        private static CheckControl m_Instance = null;
        /// <summary>
        /// 实例化
        /// </summary>
        public static CheckControl Instance
        {
            get
            {
                // Resolution mirrors CheckCertificates.Instance. The type name is
                // "DetectionTool.Controls." plus the control name, and the base class is used when
                // no such type exists in this assembly.
                if (m_Instance == null)
                {
                    //加载当前程序集
                    Assembly myAssembky = Assembly.GetExecutingAssembly();
                    string myControlType = CheckCertificates.Instance.GetSignatureType();
                    string myClassType = "DetectionTool.Controls." + myControlType;

                    //得到动态数据类型
                    Type myType = myAssembky.GetType(myClassType);

                    if (myType != null)
                    {
                        //实例化
                        m_Instance = Activator.CreateInstance(myType, new object[0]) as CheckControl;
                    }
                    else
                    {
                        m_Instance = new CheckControl();
                    }
                }
                return m_Instance;
            }
        }
        //实例化配置文件
        protected Ini ini = new Ini();
        /// <summary>
        /// 初始化方法
        /// </summary>
        public CheckControl()
        {
            
        }
        /// <summary>
        /// 签章控件是否可用方法
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        private bool Check(string Name)
        {
            string ProgID = ini.GetConfig(Name);
            // A blank ProgID setting counts as unavailable, without calling the lookup at all.
            if (ProgID != "")
            {
                Guid clsid = new Guid();
                // Availability is judged by whether clsid differs from Guid's default value after
                // the lookup.
                CLSID.CLSIDFromProgID(ProgID, out clsid);
                if (clsid.ToString() != "00000000-0000-0000-0000-000000000000")
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// 得到版本
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        private string GetVersion(string Name)
        {
            string ProgID = ini.GetConfig(Name);
            if (ProgID != "")
            {
                Guid clsid = new Guid();
                CLSID.CLSIDFromProgID(ProgID, out clsid);
                if (clsid.ToString() != "00000000-0000-0000-0000-000000000000")
                {
                    // The version is looked up by the CLSID's string form, so it is read only for
                    // a ProgID that resolved.
                    return CLSID.GetVersion(clsid.ToString());
                }
                else
                    return "";
            }
            else
                return "";
        }
        /// <summary>
        /// 得到签章控件是否可用方法
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckSignature()
        {
            // Each pair of public check and version methods shares one setting key: ProgID01 for
            // signing, ProgID02 for decryption, ProgID03 for the key control.
            return Check("ProgID01");           
        }
        /// <summary>
        /// 得到签章控件的版本
        /// </summary>
        /// <returns></returns>
        public virtual string GetSignatureVersion()
        {
            return GetVersion("ProgID01");
        }
        /// <summary>
        /// 得到解密控件是否可用方法
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckDecryptObj()
        {
            return Check("ProgID02");
        }
        /// <summary>
        /// 得到解密控件的版本
        /// </summary>
        /// <returns></returns>
        public virtual string GetDecryptObjVersion()
        {
            return GetVersion("ProgID02");
        }
        /// <summary>
        /// 得到密钥控件是否可用方法
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckKeyObj()
        {
            return Check("ProgID03");
        }
        /// <summary>
        /// 得到密钥控件的版本
        /// </summary>
        /// <returns></returns>
        public virtual string GetKeyObjVersion()
        {
            return GetVersion("ProgID03");
        }
        /// <summary>
        /// 是否所有根证书都要检查
        /// </summary>
        /// <returns></returns>
        public virtual bool IsShowRoot()
        { 
            return true;
        }
        /// <summary>
        /// 检查根证书是否可用
        /// </summary>
        /// <param name="RootName">根证书名称</param>
        /// <returns>True:可用,False:无效</returns>
        public virtual bool CheckRoot(string RootName)
        {
            // Searches the current user's trusted root store and returns true on the first
            // certificate whose Subject has RootName after its first character. For example,
            // Subject "CN=Foo" contains "Foo" at index 3, so RootName "Foo" matches.
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            foreach (X509Certificate2 x509 in store.Certificates)
            {
                if (x509.Subject.IndexOf(RootName) > 0)
                {
                    store.Close();
                    return true;
                }              
            }
            store.Close();
            return false;
        }
        /// <summary>
        /// 得到设备序列号
        /// </summary>
        /// <returns></returns>
        public virtual string GetDeviceNum()
        {
            // Base default is no device serial. Subclasses that can query hardware override this.
            return "";
        }
        
    }
}
