/*
 * Returns the key ID read from a hosted ActiveX PDF editor control when the ProgID03 setting names
 * that control, and an empty string otherwise or on any error.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    //安证通

    public class 安证通 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }
        public override string GetDeviceNum()
        {
            string progID = ini.GetConfig("ProgID03");
            if (progID.Equals("PDFREADER_OCX.PDFReader_OCXCtrl.1"))
            {
                try
                {
                    AxiWebPDFEditorLib.AxiWebPDFEditor axiWebPDFEditor = new AxiWebPDFEditorLib.AxiWebPDFEditor();
                    ((System.ComponentModel.ISupportInitialize)(axiWebPDFEditor)).BeginInit();
                    // The control is added to a Form that is never shown, between BeginInit and
                    // EndInit, so it has a container when initialisation ends and before GetKeyID
                    // is called.
                    System.Windows.Forms.Form windowsForm = new System.Windows.Forms.Form();
                    windowsForm.Controls.Add(axiWebPDFEditor);
                    ((System.ComponentModel.ISupportInitialize)(axiWebPDFEditor)).EndInit();
                    string result = axiWebPDFEditor.GetKeyID();
                    // Only the control is disposed here; the host Form is not disposed.
                    axiWebPDFEditor.Dispose();
                    return result;
                }
                catch (System.Exception )
                {
                    // Any exception from creating or calling the control, such as an unregistered
                    // ActiveX class, shows the driver message and yields an empty string.
                    MessageBox.Show("未安装驱动或者驱动有异常!");
                    return "";
                } 
            }
            else
                return "";
        }
    }
}
