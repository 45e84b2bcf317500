/*
 * Selected by the SignatureName setting. It keeps the base ProgID checks, shows root checks and
 * reports an empty device serial.
 */
namespace DetectionTool.Controls
{
    public class 翔晟_贵州:CheckControl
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
