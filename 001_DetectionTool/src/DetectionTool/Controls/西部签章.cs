/*
 * Reads the device serial through a typed COM wrapper only when ProgID03 equals one specific
 * ProgID. Otherwise, or after a failure reported in a message box, it returns an empty string.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 西部签章:CheckControl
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

            if (ProgID.Equals("CWCATSA.CWCATSACtrl.1"))
            {
                try
                {
                    CWCATSALib.CWCATSAClass cert = new CWCATSALib.CWCATSAClass();

                    return cert.GetSerialNum().ToString();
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
