/*
 * Reads a key series number through a hosted ActiveX control after selecting a fixed CSP name.
 * There is no ProgID03 check and no try/catch, so a missing control or failed call throws to the
 * caller.
 */
using System.Windows.Forms;

namespace DetectionTool.Controls
{
    public class 贵安 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }
        public override string GetDeviceNum()
        {
            AxSZCAPKIALib.AxSZCAPKIA axSZCAPKIA1 = new AxSZCAPKIALib.AxSZCAPKIA();
            ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA1)).BeginInit();
            System.Windows.Forms.Form windowsForm = new System.Windows.Forms.Form();
            windowsForm.Controls.Add(axSZCAPKIA1);
            ((System.ComponentModel.ISupportInitialize)(axSZCAPKIA1)).EndInit();
            // The CSP is set before the series number is read, so the read uses that provider.
            axSZCAPKIA1.AxSetCSP("EnterSafe ePass3003 CSP For SZCA v1.0"); 
            return axSZCAPKIA1.AxGetKeySeriesNumber(); 
        }
    }
}
