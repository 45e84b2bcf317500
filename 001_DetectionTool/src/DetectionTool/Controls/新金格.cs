/*
 * Returns the key serial reported by a hosted ActiveX PDF helper control, but only when the
 * ProgID03 setting equals the expected ProgID; any other setting or any exception yields an empty
 * string.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 新金格: CheckControl
    { 
        public override bool IsShowRoot()
        {
            return true;
        }
        public override string GetDeviceNum()
        {
            string progID = ini.GetConfig("ProgID03");
            if (progID.Equals("ISIGNATUREPORTAL.iSignaturePortalCtrl.1"))
            {
                try {
                    // Creating the ActiveX wrapper needs the control to be registered; if it is
                    // not, the catch below runs.
                    AxiWebPDFHelperLib.AxPDFReaderHelper AxPDFReaderHelper1 = new AxiWebPDFHelperLib.AxPDFReaderHelper();
                    ((System.ComponentModel.ISupportInitialize)(AxPDFReaderHelper1)).BeginInit();
                    System.Windows.Forms.Form windowsForm = new System.Windows.Forms.Form();
                    // The control gets a Form that is never shown as its container between
                    // BeginInit and EndInit, before WebGetKeySN is called.
                    windowsForm.Controls.Add(AxPDFReaderHelper1);
                    ((System.ComponentModel.ISupportInitialize)(AxPDFReaderHelper1)).EndInit();
                    string result = AxPDFReaderHelper1.WebGetKeySN();
                    AxPDFReaderHelper1.Dispose();
                    return result;
                }
                catch (System.Exception)
                {
                    // Every exception ends here, whether it comes from creation, initialisation or
                    // the serial read.
                    MessageBox.Show("未安装驱动或者驱动有异常!");
                    return "";
                }
            }
            else
                return "";

        }
    }
}
