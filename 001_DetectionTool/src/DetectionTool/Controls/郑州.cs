/*
 * Takes the certificate control from a freshly built Form1, configures certificate selection and
 * returns certificate info item 9. It has no exception handling.
 */
using System.Windows.Forms;
using DetectionTool.Controls; 

namespace DetectionTool.Controls
{
    //郑州

    public class 郑州 : CheckControl
    {
        public override bool IsShowRoot()
        {
            return true;
        }
        /// <summary>
        /// Public and overwritten on each call, so it holds the control from the most recent Form1.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl axHncaCtrl = null;
        //获取设备编号的函数
        public override string GetDeviceNum()
        {

            //通过功能类获取控件
            NorvoBex.HNNCA.Form1 form1 = new NorvoBex.HNNCA.Form1();
            axHncaCtrl = form1.axHncaCtrl;

            // The choose type and the SetCertEx filter are set before GetCertInfo reads the
            // certificate.
            axHncaCtrl.SetCertChooseType(1);

            axHncaCtrl.SetCertEx("SC", "", "", "", "", "", "SM2");
            //获取设备编号
            return axHncaCtrl.GetCertInfo(9, "");
        }
    }
}
