/*
 * Reads a USB key serial number through a COM control, but only when the configured ProgID03 value
 * equals one specific ProgID string; otherwise it returns an empty string. The control is created
 * from a fixed CLSID, and its GetSN method is called late-bound through reflection.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Management;
namespace DetectionTool.Controls
{
    [ComVisible(true)]
    public class renredor : CheckControl
    {
        /// <summary>
        /// Replaced by a new COM instance on each matching GetDeviceNum call; nothing else in this
        /// class reads it.
        /// </summary>
        object YCNCACom = null;//控件操作类


        public override bool IsShowRoot()
        {
            return true;
        }

        public override string GetDeviceNum()
        {
            String ProgID03 = ini.GetConfig("ProgID03");
            if (ProgID03.Equals("FTUnionControl.CNH.1"))
            {
                string USBKEY_SN = "";
                try
                {           
                    Type objType2 = null;
                    objType2 = Type.GetTypeFromCLSID(new Guid("611DB7CE-A914-4699-8A42-FF5961F45EB5"));//实例化CAP控件  		
                    YCNCACom = Activator.CreateInstance(objType2);
                    // A null result makes the ToString below throw, which lands in the catch just
                    // like a missing control.
                    object object1 = YCNCACom.GetType().InvokeMember("GetSN", System.Reflection.BindingFlags.InvokeMethod, null, YCNCACom, new object[] { });
                    USBKEY_SN = object1.ToString();
                    return USBKEY_SN;
                }
                catch (Exception)
                {
                    MessageBox.Show("未安装驱动或者驱动有异常!");
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

      
    }
}
