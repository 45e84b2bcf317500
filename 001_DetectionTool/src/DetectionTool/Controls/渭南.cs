/*
 * Reads a USB key serial through a COM object created by CLSID, with no ProgID03 check. When the
 * serial comes back empty, it asks the same object for its last error code and maps the known
 * codes to user messages. The COM reference is kept in a field only for the duration of the call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DetectionTool.Controls
{
    /// <summary>
    /// <remarks>
    /// 渭南中新
    /// </remarks>
    /// </summary>
    public class 渭南 : CheckControl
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

                Type GDCAType = Type.GetTypeFromCLSID(new Guid("2955BC67-2478-40D1-881D-343C23F31848"));

                // Stored in the field so that the finally block can clear it on every exit path.
                GDCACom = Activator.CreateInstance(GDCAType);

                //获取设备SN号
                string sDevSN = GDCACom.GetType().InvokeMember("GetUsbKeySN", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { }).ToString();

                // An empty serial counts as a failure only when the error code says so; an error
                // code of "0" falls through and returns the empty serial.
                if (sDevSN == "")
                {
                    string errcode = GDCACom.GetType().InvokeMember("GetLastError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { }).ToString();
                    // Codes are compared as exact strings, so a differently formatted value such
                    // as "0X80001001" would fall to the generic error branch.
                    if (errcode == "0x80001001")
                    {
                        MessageBox.Show("插入了多支key，请同时只插入1支key进行操作");

                        return "";
                    }
                    else if (errcode == "0x000000E0")
                    {
                        MessageBox.Show("没有插入key，请插入1支key进行操作");

                        return "";
                    }
                    else if (errcode != "0")
                    {
                        // Any other non-zero code is shown as it was returned, for example
                        // "获取设备SN失败，错误码:0x1234".
                        MessageBox.Show("获取设备SN失败，错误码:" + errcode);

                        return "";
                    }

                }

                return sDevSN;
            }
            catch (System.Exception)
            {
                // This also catches a null result from the COM call, because calling ToString on
                // it throws.
                MessageBox.Show("未安装驱动或者驱动有异常!");

                return "";
            }

            finally
            {
                // Runs after every return in try and catch, so the field holds no COM object
                // between calls.
                GDCACom = null;
            }

        }
    }
}
