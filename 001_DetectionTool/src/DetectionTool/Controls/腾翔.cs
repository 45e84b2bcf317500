/*
 * Creates a COM object by CLSID, sets its Licence property, fetches signing certificate 0 and
 * returns that certificate's subject item 7 as text. There is no ProgID03 check and no exception
 * handling, so any failure propagates to the caller.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DetectionTool.Controls
{
    //腾翔

    public class 腾翔 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }

        //获取设备编号的函数
        private object HBNCACom = null;

        public override string GetDeviceNum()
        {

            //通过反射机制获取HBNCA的COM对象
            Type hbncatype = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));

            // The field keeps this object after the method returns; nothing here clears it.
            HBNCACom = Activator.CreateInstance(hbncatype);

            //鉴权
            hbncatype.InvokeMember("Licence",
                         System.Reflection.BindingFlags.SetProperty,
                         null, HBNCACom, new object[] { "LICENCE_TOKEN_PLACEHOLDER" });

            //获取签名证书
            object signcert = HBNCACom.GetType().InvokeMember("GetSignCert",
                System.Reflection.BindingFlags.InvokeMethod, null, HBNCACom, new object[] { 0 });

            // A null certificate or a null subject item throws here instead of returning an empty
            // string.
            return signcert.GetType().InvokeMember("GetSubjectItem",
                System.Reflection.BindingFlags.InvokeMethod, null, signcert, new object[] { 7 }).ToString();

        }
    }
}
