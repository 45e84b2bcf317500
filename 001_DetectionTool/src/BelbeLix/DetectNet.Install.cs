namespace BelbeLix
{
    public partial class DetectNet
    {
        /// <summary>
        /// True when HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP\version has Install = 1.
        /// </summary>
        private static bool isVersionInstalled(string version)
        {
            // A failed read gives false, and only the exact value 1 counts as installed; 0 or any
            // other number does not.
            int install = 0;
            if (HKLM_RegQueryDWordValue("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\" + version, "Install", ref install))
            {
                return install == 1;
            }
            return false;
        }
    }
}
