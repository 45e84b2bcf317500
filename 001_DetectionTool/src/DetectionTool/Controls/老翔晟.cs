/*
 * Returns the serial read from a hosted ActiveX control when the ProgID03 setting names that
 * control, and an empty string otherwise. The logic matches the class in 翔晟.cs line for line, so a
 * change to one may need to be made in the other.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    //老翔晟
    public class 老翔晟 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }
        public override string GetDeviceNum()
        {
            string progID = ini.GetConfig("ProgID03");
            if (progID.Equals("OCXTOCHEN.OcxToChenCtrl.1"))
            {
                try
                {
                    AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                    ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                    // The control gets a Form that is never shown as its container between
                    // BeginInit and EndInit, before ReadSerial is called with 4.
                    System.Windows.Forms.Form windowsForm = new System.Windows.Forms.Form();
                    windowsForm.Controls.Add(axOcxToChen1);
                    ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();
                    string result = axOcxToChen1.ReadSerial(4);
                    axOcxToChen1.Dispose();
                    return result;
                }
                catch (System.Exception)
                {
                    // Any exception from creating or calling the control shows this message and
                    // yields an empty string.
                    MessageBox.Show("未安装驱动或者驱动有异常!"); 
                    return "";
                }
            }
            else
                return "";
            
        }
    }
}
