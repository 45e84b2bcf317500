using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace DetectionTool.Bizlogic
{
    /// <summary>
    /// 控件注册信息:reads HKEY_CLASSES_ROOT as ole32 does (ole32 itself is not there under Mono)
    /// </summary>
    public static class CLSID
    {
        private const int CO_E_CLASSSTRING = unchecked((int)0x800401F3);

        /// <summary>
        /// HKCR\ProgID\CLSID gives the class id. Returns 0, or CO_E_CLASSSTRING with an all-zero
        /// clsid when the ProgID is not registered.
        /// </summary>
        public static int CLSIDFromProgID(string progId, out Guid clsid)
        {
            clsid = Guid.Empty;
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progId + "\\CLSID"))
            {
                string value = key == null ? null : key.GetValue("") as string;
                if (value == null)
                {
                    return CO_E_CLASSSTRING;
                }
                clsid = new Guid(value);
                return 0;
            }
        }

        /// <summary>
        /// Version of the control with this clsid (no braces): the file version of its
        /// InprocServer32 file, else its Version subkey, else "".
        /// </summary>
        public static string GetVersion(string clsid)
        {
            string keyName = "CLSID\\{" + clsid + "}";
            using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(keyName + "\\InprocServer32"))
            {
                string file = server == null ? null : server.GetValue("") as string;
                if (file != null && File.Exists(file))
                {
                    return FileVersionInfo.GetVersionInfo(file).FileVersion ?? "";
                }
            }
            using (RegistryKey version = Registry.ClassesRoot.OpenSubKey(keyName + "\\Version"))
            {
                string value = version == null ? null : version.GetValue("") as string;
                return value == null ? "" : value;
            }
        }
    }
}
