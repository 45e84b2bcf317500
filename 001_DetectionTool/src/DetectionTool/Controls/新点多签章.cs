/*
 * Subclass chosen by the SignatureName setting. It reads the device serial through a typed COM
 * wrapper only for one specific ProgID03 value.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 新点多签章:CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;            
        }
        /// <summary>
        /// 得到设备序列号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            string ProgID = ini.GetConfig("ProgID03");
            
            // Any other ProgID03 value, including a blank one, skips the device query. A failed
            // query shows a message and also ends with an empty string.
            if (ProgID.Equals("HSICCertX.CertX.1"))
            {
                try
                {
                    HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                    return cert.Epoint_GetDevSN(0).ToString();
                }
                catch (Exception)
                {
                    MessageBox.Show("未安装驱动或者驱动有异常!");
                }

            }

            return "";            
        }
    }
}
