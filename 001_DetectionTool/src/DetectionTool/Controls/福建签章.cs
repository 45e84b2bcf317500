/*
 * Subclass chosen by the SignatureName setting. It shows root checks and reports an empty device
 * serial, leaving the base ProgID checks unchanged.
 */
namespace DetectionTool.Controls
{
    public class 福建签章:CheckControl
    {
        private object FJCACom = null;        
        public override bool IsShowRoot()
        {
            return true;
        }
        /// <summary>
        /// 得到设备序列号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        { 
            return "";           
        }
    }
}
