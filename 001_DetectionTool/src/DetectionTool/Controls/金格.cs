/*
 * Returns the key serial from a hosted ActiveX signature control when the ProgID03 setting equals
 * the expected ProgID. On any other setting or on any exception it returns an empty string.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 金格 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }

        public override string GetDeviceNum()
        {
            string progID = ini.GetConfig("ProgID03");
            if (progID.Equals("iSignatureManage.SignatureManageCtrl"))
            {
                try
                {
                    AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal1 = new AxiSignaturePortalLib.AxiSignaturePortal();
                    ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal1)).BeginInit();
                    // The control gets a Form that is never shown as its container between
                    // BeginInit and EndInit, before any method is called on it.
                    System.Windows.Forms.Form windowsForm = new System.Windows.Forms.Form();
                    windowsForm.Controls.Add(axiSignaturePortal1);
                    ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal1)).EndInit();
                    // Called with false before WebGetKeySn, and only after EndInit.
                    axiSignaturePortal1.WebShowInternalMsg(false);
                    string result = axiSignaturePortal1.WebGetKeySn();
                    axiSignaturePortal1.Dispose();
                    return result;
                }
                catch (System.Exception )
                {
                    // Any exception from creating, initialising or calling the control shows this
                    // message and yields an empty string.
                    MessageBox.Show("未安装驱动或者驱动有异常!");

                    return "";
                } 
            }
            else
                return "";
        }
    }
}
