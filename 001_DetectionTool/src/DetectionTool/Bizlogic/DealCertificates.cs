/*
 * Calls the native deleteReg export of DelCertificates.dll through a static wrapper. The Instance
 * getter builds a new DealCertificates on every read, and any exception from the native call is
 * shown in a message box and then rethrown.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace DetectionTool.Bizlogic
{
    /// <summary>
    /// 处理证书类
    /// </summary>
    public class DealCertificates
    {
        private static DealCertificates m_Instance = null;
        /// <summary>
        /// 实例化
        /// </summary>
        public static DealCertificates Instance
        {
            get
            {
                m_Instance = new DealCertificates();                
                return m_Instance;
            }
        }
        /// <summary>
        /// 清除IE证书
        /// </summary>
        [DllImport("DelCertificates.dll", EntryPoint = "deleteReg")]
        public static extern Boolean deleteReg();
        public static void delCertificates()
        {
             
            try
            {
                deleteReg();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
                // The rethrown exception keeps only ex.Message, so the full text with the stack
                // trace reaches the user only through the message box above.
                throw new System.Exception("清除IE证书失败" + ex.Message);
            }
        }
    }
}
