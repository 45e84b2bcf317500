using System.Configuration;

namespace DetectionTool.Bizlogic
{
    /// <summary>
    /// 读取配置文件(DetectionTool.exe.config 的 appSettings)
    /// </summary>
    public class Ini
    {
        /// <summary>
        /// Returns the appSettings value, or null when the key is absent.
        /// </summary>
        public string GetConfig(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
