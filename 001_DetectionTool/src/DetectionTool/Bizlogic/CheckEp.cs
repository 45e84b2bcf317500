/*
 * Provides one shared instance that builds a lookup from each check item's display name to its
 * index string, numbered "0" through "10" in the order the items are listed.
 */
using System.Collections.Generic;

namespace DetectionTool.Bizlogic
{
    /// <summary>
    /// 易标准检测版本
    /// 诚易 
    /// </summary>
    class CheckEp
    {
        private static CheckEp m_Instance = null;

        /// <summary>
        /// Created on the first read and the same object is returned afterwards.
        /// </summary>
        public static CheckEp Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CheckEp();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call, so a caller may change its copy without affecting
        /// later calls; the method is virtual, so a subclass may return a different item set.
        /// </summary>
        public virtual Dictionary<string, string> InitCheckItemMap()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                { "Framework版本", "0" },
                { "Office版本", "1" },
                { "转换插件(SP)", "2" },
                { "OFFICE2010的KB2854066补丁", "3" },
                { "AlvorioCA版本", "4"},
                { "NorvoBex版本", "5"},
                { "刻录控件(NS)", "6" },
                { "ACCESS引擎", "7" },
                { "SoapSDK", "8" },
                { "PrintSpooler服务", "9" },
                { "签章控件(XS)版本", "10" } 
            };
            return dictionary;
        }
    }
}
