using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using AlvorioSoftUpdateServer.Bizlogic;

namespace TelneRa
{
    /// <summary>
    /// The updater's settings: read from UPconfig.xml (ConfigPath) by Init, where a value already set
    /// by a command line argument wins over the file.
    /// </summary>
    public sealed class UpConfig
    {
        private static readonly UpConfig instance = new UpConfig();

        private XmlDocument doc;

        public static UpConfig Instance
        {
            get { return instance; }
        }

        public string UpStyle;
        public string MainHandle;
        public string CurrentVersion;
        public string ConfigPath;
        public string MainArea;
        public string SoftName;
        public string ValidateCode;
        public string PublicCert;
        public string Type;
        public int BatchSize;
        public List<UpArea> Areas = new List<UpArea>();

        private UpConfig()
        {
        }

        public bool Init()
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(ConfigPath);
                Areas.Clear();
                foreach (XmlElement area in doc.DocumentElement.SelectNodes("Areas/Area"))
                {
                    Areas.Add(new UpArea(area.GetAttribute("Name"), area.GetAttribute("Url"), area.GetAttribute("XiaQu")));
                }
                MainArea = GetValue("MainArea");
                SoftName = GetValue("SoftName");
                ValidateCode = GetValue("ValidateCode");
                PublicCert = GetValue("PublicCert");
                Type = GetValue("Type");
                if (!int.TryParse(GetValue("BatchSize"), out BatchSize))
                    BatchSize = 102400;
                if (CurrentVersion == null)
                    CurrentVersion = GetValue("Version");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("读取配置文件失败!\r\n" + ConfigPath + "\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public bool CheckNetwork()
        {
            UpArea area = GetMainArea();
            if (area == null)
            {
                MessageBox.Show("没有选择更新通道!", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            try
            {
                new ZXGXInterface(area.Url).CheckNetWork();
                return true;
            }
            catch (Exception ex)
            {
                Log2.InsertLog("无法连接更新服务器 " + area.Url + ": " + ex.Message);
                MessageBox.Show("无法连接更新服务器!\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// The area named by MainArea, or null when none is chosen or the name is unknown.
        /// </summary>
        public UpArea GetMainArea()
        {
            return Areas.Find(a => a.Name == MainArea);
        }

        /// <summary>
        /// Writes one value (MainArea, Version) back to the config file.
        /// </summary>
        public void SaveValue(string name, string value)
        {
            doc.DocumentElement.SelectSingleNode(name).InnerText = value;
            doc.Save(ConfigPath);
        }

        private string GetValue(string name)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }
    }

    /// <summary>
    /// An update channel of the config: its name, the update server's address and its 辖区 code.
    /// </summary>
    public class UpArea
    {
        public string Name;
        public string Url;
        public string XiaQu;

        public UpArea(string name, string url, string xiaQu)
        {
            Name = name;
            Url = url;
            XiaQu = xiaQu;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
