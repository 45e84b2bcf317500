/*
 * Detects which .NET Framework versions are present by reading the HKLM registry. The six
 * isInstalledV* methods each pass a version subkey name, such as v3.5 or v4\\Full, to
 * isVersionInstalled and return its answer. HKLM_RegQueryDWordValue reads one HKLM value as an
 * int. GetVersion1To4FromRegistry walks the NDP setup key and prints each version it finds to the
 * console. CheckFor45PlusVersion maps a numeric release key to a 4.5-or-later version label.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;

namespace BelbeLix
{
    public partial class DetectNet
    {
        public static bool isInstalledV1_1()
        {          
            return isVersionInstalled("v1.1");
        }

        public static bool isInstalledV2_0()
        {
            return isVersionInstalled("v2.0");
        }

        public static bool isInstalledV3_0()
        {
            return isVersionInstalled("v3.0");
        }

        public static bool isInstalledV3_5()
        {
            return isVersionInstalled("v3.5");
        }

        public static bool isInstalledV4_Client()
        {
            return isVersionInstalled("v4\\Client");
        }

        public static bool isInstalledV4_Full()
        {
            return isVersionInstalled("v4\\Full");
        }

        /// <summary>
        /// Returns true only when the key exists, the value is present and non-empty, and its text
        /// parses as an int, which is then written to value. The value is read through its string
        /// form, so a DWORD 528040 becomes "528040" and parses back, while text like "abc" makes
        /// TryParse return false and set value to 0. A missing key, a missing value or an exception
        /// returns false and leaves value as it was.
        /// </summary>
        private static bool HKLM_RegQueryDWordValue(string path, string valueName,ref int value)
        {
            bool bRet = false;

            try
            {
                RegistryKey key = Registry.LocalMachine;
                RegistryKey subKey;
                subKey = key.OpenSubKey(path);

                if (subKey != null)
                {
                    string s_version;

                    s_version = Conversions.ToString(subKey.GetValue(valueName, ""));
                    if (s_version != "")
                        return int.TryParse(s_version, out value);
                }
            }
            catch (Exception ex)
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// An empty machine name makes OpenRemoteBaseKey open the local machine. Each subkey
        /// starting with "v" is one version. If it has its own Version value, it is printed and its
        /// children are skipped. Otherwise, as with v4, its child profile keys are printed instead.
        /// </summary>
        private static void GetVersion1To4FromRegistry()
        {
            // Opens the registry key for the .NET Framework entry.
            using (RegistryKey ndpKey =
                RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string name = Conversions.ToString(versionKey.GetValue("Version", ""));
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        // With no Install value the version is printed without SP. Install of 1
                        // with an SP value prints it with SP, and any other combination prints
                        // nothing at this level.
                        if (install == "")
                            Console.WriteLine(versionKeyName + "  " + name);
                        else
                        {
                            if (sp != "" && install == "1")
                            {
                                Console.WriteLine(versionKeyName + "  " + name + "  SP" + sp);
                            }
                        }

                        if (name != "")
                            continue;

                        foreach (string subKeyName in versionKey.GetSubKeyNames())
                        {
                            RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                            name = Conversions.ToString(subKey.GetValue("Version", ""));
                            if (name != "")
                                sp = subKey.GetValue("SP", "").ToString();
                            install = subKey.GetValue("Install", "").ToString();
                            // A child without Install is printed under the parent key name and
                            // unindented, while installed children are indented under their own
                            // name.
                            if (install == "")
                                Console.WriteLine(versionKeyName + "  " + name);
                            else
                            {
                                if (sp != "" && install == "1")
                                {
                                    Console.WriteLine("  " + subKeyName + "  " + name + "  SP" + sp);
                                }
                                else if (install == "1")
                                {
                                    Console.WriteLine("  " + subKeyName + "  " + name);
                                }

                            }
                    
                        }
                    }
                }

            }
        }

        // Checking the version using >= enables forward compatibility.
        private static string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are tested from highest down and the first match wins. For example,
            // 400000 fails 461808, 461308 and 460798, then meets 394802, giving "4.6.2". Anything
            // below 378389 falls through to the empty string.
            if (releaseKey >= 461808)
                return "4.7.2 或更高";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            // This code should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "";
        }
    }
}
