/*
 * Reports whether the machine-wide policy that disables registry editing tools is in effect, by
 * reading one value under HKEY_LOCAL_MACHINE. A missing policy key or a missing value counts as
 * not locked.
 */
using System;
using Microsoft.Win32; 
  

namespace DetectionTool.Bizlogic
{
    public class CheckReg
    {
        private static CheckReg m_Instance = null;

        public static CheckReg Instance
        {
            get
            {
                // Each read of Instance builds a new object, so no state is shared between reads.
                m_Instance = new CheckReg();

                return m_Instance;
            }
        }

        /// <summary>
        /// Returns true when DisableRegistryTools is set to anything but "0", or when reading the
        /// policy key throws; otherwise false.
        /// </summary>
        public virtual bool regIslocked()
        {
            RegistryKey rLM = Registry.LocalMachine;

            try
            {
                // Opened read-only, so only read permission on the policy key is needed.
                RegistryKey rSubKey = rLM.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\system", false);

                if (rSubKey == null)
                {
                    return false;
                }
                else if (rSubKey.GetValue("DisableRegistryTools") == null)
                {
                    return false;
                }
                else if (rSubKey.GetValue("DisableRegistryTools").ToString() != "0")
                {
                    // Reached for any value whose text form is not "0"; for example, a DWORD of 1
                    // converts to "1" and so reports locked.
                    return true;
                }
                else
                {
                    rSubKey.Close();
                    return false;
                }

            }
            catch (Exception)
            {
                return true;
            }
        }

    }
}
