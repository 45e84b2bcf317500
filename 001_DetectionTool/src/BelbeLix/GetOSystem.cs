/*
 * Identifies the running Windows release and the processor address width. GetSystemName joins the
 * OS major and minor version as text and compares the result against the version constants to
 * choose a name; for example, 6 and 1 become "6.1", which gives "Windows7". GetOSBit asks WMI for
 * Win32_Processor.AddressWidth and falls back to 32 when that fails.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Linq;
using System.Management;

namespace BelbeLix
{
    public class GetOSystem
    {
        private const string Windows2000 = "5.0";
        private const string WindowsXP = "5.1";
        private const string Windows2003 = "5.2";
        private const string Windows2008 = "6.0";
        private const string Windows7 = "6.1";
        private const string Windows8OrWindows81 = "6.2";
        private const string Windows10 = "10.0";
        
        /// <summary>
        /// Written only through setOSystemName. When GetSystemName finds no match, it keeps its
        /// last value, which is null before any match.
        /// </summary>
        private string OSystemName;
        private void setOSystemName(string oSystemName)
        {
            OSystemName = oSystemName;
        }

        public string GetSystemName()
        {
            String osVersion = Conversions.ToString(System.Environment.OSVersion.Version.Major) + "." + Conversions.ToString(System.Environment.OSVersion.Version.Minor);

            // Passing false makes CompareString compare binary, so the text must match exactly. A
            // version such as "6.3", or any other unlisted one, takes no branch.
            if (Operators.CompareString(osVersion, Windows2000, false) == 0)
            {
                setOSystemName("Windows2000");
            }
            else if (Operators.CompareString(osVersion, WindowsXP, false) == 0)
            {
                setOSystemName("WindowsXP");
            }
            else if (Operators.CompareString(osVersion, Windows2003, false) == 0)
            {
                setOSystemName("Windows2003");
            }
            else if (Operators.CompareString(osVersion, Windows2008, false) == 0)
            {
                setOSystemName("Windows2008");
            }
            else if (Operators.CompareString(osVersion, Windows7, false) == 0)
            {
                setOSystemName("Windows7");
            }
            else if (Operators.CompareString(osVersion, Windows8OrWindows81, false) == 0)
            {
                setOSystemName("Windows8.OrWindows8.1");
            }
            else if (Operators.CompareString(osVersion, Windows10, false) == 0)
            {
                setOSystemName("Windows10");
            }

            return OSystemName;
        }

        public int GetOSBit()
        {
            int bit;
            String addressWidth = string.Empty;
            ConnectionOptions options = new ConnectionOptions();
            ManagementScope scope = new ManagementScope("\\\\localhost", options);
            ObjectQuery objectQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
            ManagementObjectSearcher researcher = new ManagementObjectSearcher(scope, objectQuery);
            ManagementObjectCollection collection;
            try
            {
                collection = researcher.Get();
                foreach (ManagementObject mm in collection)
                {
                    // With several processor rows, each pass overwrites the width, so the last row
                    // reported is used.
                    addressWidth = mm["AddressWidth"].ToString();
                }
                bit = int.Parse(addressWidth);
            }
            catch (Exception ex)
            {
                // Any failure is written to the console and reported as 32 bits. This includes
                // int.Parse on an empty string when the query returns no rows.
                System.Console.WriteLine(ex.ToString());
                bit = 32;
            }

            return bit;
        }
    }
}
