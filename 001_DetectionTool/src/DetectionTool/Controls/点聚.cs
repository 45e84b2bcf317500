/*
 * Reads a key serial number from a hosted ActiveX annotation control when the ProgID03 setting
 * names that control, and strips a two-letter prefix from the result. Any exception shows the
 * driver message and returns an empty string.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace DetectionTool.Controls
{
    //点聚
    public class 点聚 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }
        public override string GetDeviceNum()
        {
            string progID = ini.GetConfig("ProgID03");
            if (progID.Equals("HWPOSTIL.HWPostilCtrl.1"))
            {
                try
                {
                    AxHWPOSTILLib.AxHWPostil axHWPostil1 = new AxHWPOSTILLib.AxHWPostil();
                    ((System.ComponentModel.ISupportInitialize)(axHWPostil1)).BeginInit();
                    System.Windows.Forms.Form windowsForm = new System.Windows.Forms.Form();
                    // The control gets a Form that is never shown as its container between
                    // BeginInit and EndInit, before GetValue is called.
                    windowsForm.Controls.Add(axHWPostil1);
                    ((System.ComponentModel.ISupportInitialize)(axHWPostil1)).EndInit();
                    string result = axHWPostil1.GetValue("GET_KEY_SERIALNUMBER");
                    // Matches only when the first two characters are ASCII letters. For example,
                    // "AB12345" becomes "12345", while "A123456" and "1A2345" are returned
                    // unchanged.
                    Regex reg = new Regex(@"^([a-z]|[A-Z]){2}");
                    if (reg.IsMatch(result))
                    {
                        return result.Substring(2);
                    }
                    else
                        return result;
                }
                catch (System.Exception)
                {
                    // A null result also reaches this point, because IsMatch throws on null input.
                    MessageBox.Show("未安装驱动或者驱动有异常!"); 
                    return "";
                } 
            }else 
            return "";
        }
    }
}
