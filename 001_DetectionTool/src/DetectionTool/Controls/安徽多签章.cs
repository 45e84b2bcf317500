/*
 * Subclass chosen by the SignatureName setting. It reads the device serial through a typed COM
 * wrapper, but only when ProgID03 equals one specific ProgID.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 安徽多签章:CheckControl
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

            // Same as the belrevio variant: only this ProgID triggers reading the serial.
            if (ProgID.Equals("HSICCertX.CertX.1"))
            {
                // If creating the object or the serial call fails, a driver message is shown and
                // control falls through to return an empty string.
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
