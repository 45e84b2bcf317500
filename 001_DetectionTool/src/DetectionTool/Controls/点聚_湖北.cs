/*
 * Reads the key serial by late binding to a COM class created from a fixed CLSID, so it needs no
 * ProgID setting.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 点聚_湖北:CheckControl
    {
        private object HBHRCACom = null;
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
            try
            {
                Type elemType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
                // A failure in creating the object or invoking GetKeySN lands in the catch, which
                // shows a driver message and returns an empty string.
                HBHRCACom = Activator.CreateInstance(elemType);

                //读取序列号
                return HBHRCACom.GetType().InvokeMember("GetKeySN",
                    BindingFlags.InvokeMethod, null, HBHRCACom, null).ToString();

            }
            catch (Exception)
            {
                MessageBox.Show("未安装驱动或者驱动有异常!");
                return "";
            }
            finally
            {
                // Runs after both the success and failure paths, so the field holds no COM object
                // between calls.
                HBHRCACom = null;
            }
            
        }
    }
}
