/*
 * Selected by the SignatureName setting. It keeps every base ProgID check, shows root checks and
 * reports an empty device serial.
 */
namespace DetectionTool.Controls
{
    public class 同智伟业:CheckControl
    {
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
