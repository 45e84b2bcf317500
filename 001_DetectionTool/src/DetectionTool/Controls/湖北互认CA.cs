/*
 * Reads a USB key serial number by creating a COM control from a fixed CLSID and calling its
 * GetKeySN method late-bound. Any failure, such as an unregistered control or a null result, shows
 * the exception text and returns an empty string.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Management;
namespace DetectionTool.Controls
{
	[ComVisible(true)]
	public class 湖北互认CA:CheckControl
	{
		public override bool IsShowRoot()
		{
			return false;
		}
		public override string GetDeviceNum()
		{
String USBKEY_SN="";
// A local variable, so each call creates and uses its own control instance.
object HBCACom=null;
				try
				{
					Type objType2 = null;
		        	objType2 = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));//实例化CAP控件  		
        			HBCACom = Activator.CreateInstance(objType2);
					object object1 = HBCACom.GetType().InvokeMember("GetKeySN", System.Reflection.BindingFlags.InvokeMethod, null, HBCACom, new object[] {});
                    USBKEY_SN=object1.ToString();
					return USBKEY_SN;	
				}
				catch (Exception e2)
				{
				        MessageBox.Show(e2.ToString());
				        return "";
				}
			
		}
	}
}
