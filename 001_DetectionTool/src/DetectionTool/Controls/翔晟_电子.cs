/*
 * Reads the device serial by late binding to a COM object created from a fixed CLSID. It logs in
 * before querying the serial, and falls back to an empty string after showing a driver message on
 * any failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 翔晟_电子:CheckControl
    {
        private object DZYYCACom = null;
        string strPin = "";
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
                    Type elemType = Type.GetTypeFromCLSID(new Guid("0DC9CA0C-ED42-4C87-A335-1B0BD043FC71")); 
                    DZYYCACom = Activator.CreateInstance(elemType);

                    // Logs in with the arguments 1 and strPin, which is always empty here. An
                    // exception from the login skips the serial query and goes straight to the
                    // catch.
                    DZYYCACom.GetType().InvokeMember("BLicLogin",
                        BindingFlags.InvokeMethod, null,DZYYCACom,new object[]{1,strPin}); 

                    return DZYYCACom.GetType().InvokeMember("BLicGetDevSerialNum",
                        BindingFlags.InvokeMethod, null, DZYYCACom, null).ToString();
                }
                catch (Exception)
                {
                    MessageBox.Show("未安装驱动或者驱动有异常!");
                    return "";
                }
                finally
                {
                    // Cleared on both paths, so each call creates a fresh object.
                    DZYYCACom = null;
                }
            
        }
    }
}
