/*
 * Reads the serial number of a single inserted signing key through a late-bound COM object, but
 * only when the ProgID03 setting names the matching control. It first connects to the device and
 * checks how many keys answered, then fetches the serial. Every failure path shows a message box
 * and returns an empty string.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DetectionTool.Controls
{
    //天印  
    public class 天印 : CheckControl
    {
        public override bool IsShowRoot()
        {
            // Returns false, while every other CheckControl subclass shown here returns true.
            return false;
        }
        public override string GetDeviceNum()
        {
            string progID = ini.GetConfig("ProgID03");
            if (progID.Equals("TgSign.TgSignControl.1"))
            {
                try
                {

                    // If the class is not registered, the CreateInstance call below throws and the
                    // catch shows the driver message.
                    Type TGSignTYPE = Type.GetTypeFromCLSID(new Guid("20F0BFAA-97F3-4795-A493-6F2588D92B21"));

                    object TGSignCom = Activator.CreateInstance(TGSignTYPE);

                    object GetKeyNum = TGSignCom.GetType().InvokeMember("ConnectDevice",
                      System.Reflection.BindingFlags.InvokeMethod, null, TGSignCom, new object[] { @"ZJCAePassP11v211.dll" });//验证KEY最多只能插入1把。

                    // The connect result is read as a key count: 2 or more means several keys, and
                    // 0 or -1 means no key was found. Any other value, such as 1, goes on to read
                    // the serial.
                    int KeyNum = Convert.ToInt32(GetKeyNum);
                    if (KeyNum > 1)//返回1是一把
                    {
                        MessageBox.Show("对不起您插了多把KEY！");
                    }
                    else if (KeyNum == 0 || KeyNum == -1)//等于0，验证设备连接失败；等于-1 表示ConnectDevice 参数错误或未指定加密模块(中金CAKEY设备必须指定加密模块)
                    {
                        MessageBox.Show("对不起没有检测到KEY！");

                    }
                    else
                    {
                        //获取SN号示例   
                        object oSN = TGSignCom.GetType().InvokeMember("GetKeySerialNumber",
                       System.Reflection.BindingFlags.InvokeMethod, null, TGSignCom, new object[] { });

                        return oSN.ToString(); 
                    }
                }
                catch  
                {
                    MessageBox.Show("未安装驱动或者驱动有异常!"); 
                }
                // Reached after the several-keys, no-key and exception paths, so the caller gets
                // an empty string for each of them.
                return ""; 
            }
            else
                return "";
        }
    }
}
