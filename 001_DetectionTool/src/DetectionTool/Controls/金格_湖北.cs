/*
 * Reads a key serial through a late-bound COM object created by CLSID. There is no provider setup
 * and no ProgID03 check. Any exception, including one from an unregistered class, shows the driver
 * message and returns an empty string.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DetectionTool.Controls; 

namespace DetectionTool.Controls
{
    public class 金格_湖北 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }

        //获取设备编号的函数
        private object HBHRCACom = null;

        public override string GetDeviceNum()
        {
            try
            {
                //通过反射机制获取COM对象

                Type HBHRCAType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));

                HBHRCACom = Activator.CreateInstance(HBHRCAType);

                //获取设备SN号
                string sDevSN = HBHRCACom.GetType().InvokeMember("GetKeySN", System.Reflection.BindingFlags.InvokeMethod, null, HBHRCACom, null).ToString();

                return sDevSN;
            }
            catch (System.Exception)
            {
                MessageBox.Show("未安装驱动或者驱动有异常!");

                return "";
            }

            finally
            {
                // Runs after both the normal return and the catch, so the field is always null
                // between calls.
                HBHRCACom = null;
            }

        }
    }
}
