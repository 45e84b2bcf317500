/*
 * Reads a device serial from hardware through late-bound COM calls on an object created from a
 * fixed CLSID. The calls run in a fixed order: query the device type, set that type back,
 * initialise the device, read a user data file, then Base64-decode the text read. Each step
 * depends on the previous one, and any exception along the way ends in a driver message and an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 翔晟_河源:CheckControl
    {
        private object HYCACom = null;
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
                try
                { 
                    // The 0 here is only a starting value. It is overwritten by the type the
                    // device reports, which is then passed unchanged to the setter.
                    int GDCA_DEVICE_TYPE_M100SK1_S = 0; 
                    Type elemType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                    HYCACom = Activator.CreateInstance(elemType);  
                    //获取设备类型
                    GDCA_DEVICE_TYPE_M100SK1_S= Convert.ToInt32(HYCACom.GetType().InvokeMember("GDCA_GetDeviceType",
                       BindingFlags.InvokeMethod, null, this.HYCACom, new object[] { }));

                    //设置设备类型
                    HYCACom.GetType().InvokeMember("GDCA_SetDeviceType", BindingFlags.InvokeMethod, null, HYCACom, new object[] { GDCA_DEVICE_TYPE_M100SK1_S });

                    //初始化设备 
                    HYCACom.GetType().InvokeMember("GDCA_Initialize", BindingFlags.InvokeMethod, null, this.HYCACom, new object[] { });
  
                    List<string> DeviceNum = new List<string>();    
                    // Passes the fixed arguments 0xFFEA, 1, 0 and 1024 to the read call. The text
                    // is stored in a list, and only its first entry is decoded.
                    DeviceNum.Add(HYCACom.GetType().InvokeMember("GDCA_ReadUsrDataFile", BindingFlags.InvokeMethod, null, this.HYCACom,
                    new object[] { 0xFFEA,1,0,1024 }).ToString()); 
                                 
                    // The decoded result is cast with "as", so a result that is not a string comes
                    // back as null rather than throwing.
                    return HYCACom.GetType().InvokeMember("GDCA_Base64Decode", BindingFlags.InvokeMethod, null,
                     HYCACom, new object[] { DeviceNum[0] }) as string;
 
                }
                catch (Exception)
                {
                    MessageBox.Show("未安装驱动或者驱动有异常!"); 
                    return "";
                }
                finally
                {
                    HYCACom = null;
                    // On every exit path the COM reference is dropped and a full garbage
                    // collection is forced.
                    GC.Collect();
                }
        }
    }
}
