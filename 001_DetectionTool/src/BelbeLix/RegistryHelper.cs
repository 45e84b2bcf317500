/*
 * Reads, writes and deletes per-user settings in an FFCell area of HKEY_CURRENT_USER, addressed by
 * one or two name segments below it. Every method swallows exceptions and reports failure through
 * its return value: "" for reads, false for writes and deletes. Reads open keys read-only and
 * never create them, while writes and deletes create the key path if it does not exist.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using Microsoft.Win32;

namespace BelbeLix
{
    public class RegistryHelper
    {

        /// <summary>
        /// The literal holds two backslash characters between SOFTWARE and FFCell, and paths below
        /// it are joined with the same two-character separator.
        /// </summary>
        const string RegSpaceName = "SOFTWARE\\\\FFCell";

        public static string GetValue(string appName, string key, string defaultValue)
        {
            string strValue = "";
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey software = currentUser.OpenSubKey(RegSpaceName + "\\\\" + appName);

                // A missing key yields "", not defaultValue. defaultValue is returned only when
                // the key exists but lacks the named value.
                if (software != null)
                    strValue = Conversions.ToString(software.GetValue(key, defaultValue));
            }
            catch (Exception ex)
            {
            }

            return strValue;
        }

        public static bool SetValue(string appName, string key, string v)
        {
            bool bSucc = false;
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey software = currentUser.CreateSubKey(RegSpaceName + "\\\\" + appName);

                if (software != null)
                {
                    // Passing a string stores a REG_SZ value. CreateSubKey opens the key writable,
                    // which OpenSubKey with one argument would not.
                    software.SetValue(key, v);
                    bSucc = true;
                }
            }
            catch (Exception ex)
            {
            }
            return bSucc;
        }

        public static bool DeleteKey(string appName, string key)
        {
            bool bSucc = false;
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey software = currentUser.CreateSubKey(RegSpaceName + "\\\\" + appName);

                if (software != null)
                {
                    // DeleteSubKey removes a subkey named key, not a value. It throws if that
                    // subkey is absent or has subkeys of its own, and the catch turns that into
                    // false.
                    software.DeleteSubKey(key);
                    bSucc = true;
                }
            }
            catch (Exception ex)
            {
            }

            return bSucc;
        }


        /// <summary>
        /// Works like the three-argument form but reads one level deeper, at FFCell, then seg0,
        /// then seg1.
        /// </summary>
        public static string GetValue(string seg0, string seg1, string key, string defaultValue)
        {
            string strValue = "";
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                RegistryKey software = currentUser.OpenSubKey(RegSpaceName + "\\\\" + seg0 + "\\\\" + seg1);

                if (software != null)
                    strValue = Conversions.ToString(software.GetValue(key, defaultValue));
            }
            catch (Exception ex)
            {
            }

            return strValue;
        }

        public static bool SetValue(string seg0, string seg1, string key, string v)
        {
            bool bSucc = false;
            try
            {
                RegistryKey currentUser = Registry.CurrentUser;
                // Creates both seg0 and seg1 levels when either is missing before writing the
                // value.
                RegistryKey software = currentUser.CreateSubKey(RegSpaceName + "\\\\" + seg0 + "\\\\" + seg1);

                if (software != null)
                {
                    software.SetValue(key, v);
                    bSucc = true;
                }
            }
            catch (Exception ex)
            {
            }
            return bSucc;
        }
    }
}
