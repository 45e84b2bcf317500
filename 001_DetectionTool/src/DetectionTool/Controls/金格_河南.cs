/*
 * Reads a device serial number through a late-bound COM object created by CLSID, after registering
 * a certificate provider on it. It has no ProgID03 check. Any exception shows the driver message
 * and returns an empty string, and the COM reference is cleared on every exit.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DetectionTool.Controls
{
    public class 金格_河南 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }

        //获取设备编号的函数
        private object GDCACom = null;

        public override string GetDeviceNum()
        {
            try
            {
                //通过反射机制获取GDCA的COM对象

                Type GDCAType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));

                GDCACom = Activator.CreateInstance(GDCAType);

                //根据地市代码动态注册相应的证书服务提供商
                GDCACom.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "XACA", 0, "" });

                //【设备信息】证书序列号
                string sDevSN = GDCACom.GetType().InvokeMember("KS_GetDeviceSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null).ToString();

                return sDevSN;
            }
            catch (System.Exception)
            {
                MessageBox.Show("未安装驱动或者驱动有异常!");

                return "";
            }

            finally
            {
                // Runs after each return, so the field holds no COM object between calls.
                GDCACom = null;
            }

        }
    }
}
