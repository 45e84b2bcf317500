/*
 * Builds a device number from the signing certificate on a USB key, using a COM control created by
 * CLSID. GetDeviceNum creates the control, then calls Login2 to make sure the key is initialized.
 * It then reads the signing certificate by label, looks up two OID fields in it and joins them.
 * Login2 and Login run the same steps: check the session, finalize, detect the device type, set
 * it, initialize and check the error code. Login also asks for the PIN and calls GDCA_Login. Both
 * methods dereference GDCACom, so GetDeviceNum must have set it first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace DetectionTool.Controls
{
	[ComVisible(true)]
    public class 广东信鉴易:CheckControl
    {
        /// <summary>
        /// Null until GetDeviceNum runs; calling Login or Login2 before then throws a
        /// NullReferenceException.
        /// </summary>
        private object GDCACom = null;//控件操作类

        public override bool IsShowRoot()
        {
            return false;
        }
        public override string GetDeviceNum()
        {
            Type objType = null;
            // Type.GetTypeFromCLSID does not throw when the CLSID is unregistered; CreateInstance
            // then fails inside the try below, so the message box shows it.
            objType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));//实例化CAP控件  		
            try
            {
                GDCACom = Activator.CreateInstance(objType);
                // Login2 never asks for a PIN. When it returns false, this method returns an empty
                // string and shows no message.
                if (Login2())
                {
                    object object1 = null;
                    object object2 = null;
                    object object4 = null;

                    // The certificate object returned here is passed unchanged as the first
                    // argument to both OID lookups below.
                    object1 = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                    object2 = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { object1, 2, "1.2.86.21.1.1",0 });
                    object4 = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { object1, 2, "1.2.86.21.1.3", 0 });
                    // The value for OID ending .3 comes first, then the one ending .1; for example
                    // "AB" and "123" give "AB123".
                    string USBKEY_SN = object4.ToString() + object2.ToString();
                    return USBKEY_SN;
                }
                else
                    return "";
            }
            catch (Exception e)
            {
                // Any COM or reflection failure, including a null lookup result, shows the full
                // exception text with its stack trace.
                MessageBox.Show(e.ToString());
                return "";
            }
        }

        /// <summary>
        /// Gets the key ready without a PIN. A zero from GDCA_isLogin(2) counts as already logged
        /// in, and the method returns true at once. Otherwise it finalizes and re-detects the
        /// device, and it returns true only if GetError reports zero after initialization.
        /// </summary>
        public bool Login2()
        {
            //判断是否已经登录
            object object1 = GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 });
            if (Convert.ToInt32(object1) != 0)
            {
                //尚未登录
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A negative device type means no usable device. Any other value is passed back
                // unchanged to GDCA_SetDeviceType.
                object object2 = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(object2) < 0)
                {
                    return false;
                }
                else
                {
                    object object3 = null;
                    // The results of SetDeviceType and Initialize are discarded; success depends
                    // only on the GetError check.
                    object3 = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { object2 });
                    object3 = GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    object object4 = GDCACom.GetType().InvokeMember("GetError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    if (System.Convert.ToInt32(object4) != 0)
                    {
                        // The error text is fetched but not used; the caller only sees false.
                        GDCACom.GetType().InvokeMember("GetErrorInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                        GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                //已经登录
                return true;
            }


        }//控件登录函数
        /// <summary>
        /// Runs the same initialization sequence as Login2, without the GetErrorInfo call, and then
        /// asks for the PIN. It returns true only if GDCA_Login answers "0". The device is
        /// finalized after an initialization failure or a rejected PIN.
        /// </summary>
        public bool Login()
        {
            object object1 = GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 });
            if (Convert.ToInt32(object1) != 0)
            {
                //尚未登录
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                object object2 = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(object2) < 0)
                {
                    return false;
                }
                else
                {
                    object object3 = null;
                    object3 = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { object2 });
                    object3 = GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    object object4 = GDCACom.GetType().InvokeMember("GetError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    if (System.Convert.ToInt32(object4) != 0)
                    {
                        GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                        return false;
                    }
                    else
                    { 
                         NorvoBex.frmPassWord pwd = new  NorvoBex.frmPassWord();
                         // A cancelled dialog ends the login without trying a PIN.
                         if (pwd.ShowDialog() != DialogResult.OK) return false;
                        string UKeyPwd = pwd.passText;
                        object object5 = GDCACom.GetType().InvokeMember("GDCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, UKeyPwd});
                        // The result is compared as a string, so a numeric 0 and a string "0" both
                        // count as success.
                        if (object5.ToString() == "0")
                        {
                            return true;
                        }
                        else
                        {
                            GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                            return false;
                        }
                    }
                }
            }
            else
            {
                //系统已经登录，不需继续
                return true;
            }
        }//控件登录函数

    }
}
