/*
 * Builds a machine identity string from hardware and registry values and declares the native
 * CryptoAPI and key driver entry points that the rest of the class works with.
 * GetCurrentMachineKey joins the MAC address, disk serial, CPU ID, the value from GetBiosSerial
 * and a registry value with "|" separators, then strips control and punctuation characters so the
 * key holds mainly letters, digits and separators. Each WMI getter swallows its own exceptions and
 * returns a fixed fallback string. The timing helpers share a static counter frequency that
 * GetTimestamp must fill before GetElapsedSeconds divides by it.
 */
using System;
using System.Security.Cryptography;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MachineIdentity
{
    /// <summary>
    /// CA证书编码DLL的底层实现
    /// </summary>
    internal abstract partial class HardwareFingerprintProvider : NorvoBex.CABase
    {
        /// <summary>
        /// Ticks per second of the performance counter, shared by all instances; it stays zero
        /// until GetTimestamp is first called.
        /// </summary>
        private static long performanceFrequency;
        private string cachedMachineKey;
        public static uint PrimaryProviderType;
        public static uint CryptFlags;
        public static uint KeyLengthFlags;
        public static uint SecondaryProviderType;
        public static uint EncryptionFlags;
        public static uint HashAlgorithmId;
        public static uint KeyAlgorithmId;
        private string serialCache;
        private string keyInfoCache;

        #region 性能分析函数


        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
        ref long count);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(ref
        long count);

        /// <summary>
        /// 获得计数器的值
        /// </summary>
        public long GetTimestamp()
        {
            long x = 0;
            // The frequency is queried only once, on the first call, and reused afterwards.
            if (performanceFrequency == 0)
                QueryPerformanceFrequency(ref performanceFrequency);
            QueryPerformanceCounter(ref x);
            return x;
        }

        /// <summary>
        /// 获得从start到现在的时间
        /// </summary>
        /// <param name="start">开始时间</param>
        /// <returns></returns>
        public double GetElapsedSeconds(long start)
        {
            long end = 0;
            QueryPerformanceCounter(ref end);
            long ran = end - start;
            // If GetTimestamp was never called, performanceFrequency is still zero and this double
            // division yields Infinity or NaN instead of seconds. With 10,000,000 ticks per
            // second, a difference of 25,000,000 ticks gives 2.5 seconds.
            return (double)(ran) / performanceFrequency;
        }
        #endregion

        #region WindowsAPI声明
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyHash(
            IntPtr hHash);//销毁Hash对象

        [DllImport("advapi32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern bool CryptAcquireContextW(
            ref IntPtr hProv,
            String pszContainer, //密钥容器的名称
            String pszProvider, //CSP名称
            uint dwProvType, //Provider
            uint dwFlags //flags值
            );

        [DllImport("advapi32.dll")]
        public static extern bool CryptCreateHash(
            IntPtr hProv,//CSP句柄
            uint Algid, //hash算法
            uint hKey, //为NULL
            uint dwFlags, //为0
            ref IntPtr hHash //返回的hash对象
        );

        [DllImport("advapi32.dll")]
        public static extern bool CryptHashData(
            IntPtr hHash,//hash对象句柄
            byte[] pbData, //待hash处理的数据，内存地址。
            uint dwDataLen, //待处理数据长度
            uint dwFlags //为0
        );

        [DllImport("advapi32.dll")]
        public static extern bool CryptDeriveKey(
            IntPtr hProv, // CSP句柄
            uint Algid, // 对称密钥算法
            IntPtr hBaseData, // Hash对象句柄
            uint dwFlags, // 为0
            ref IntPtr hKey // 密钥句柄
        );

        /// <summary>
        /// On input pdwDataLen holds the plaintext length and on output the ciphertext length;
        /// dwBufLen is the capacity of pbData, which must leave room for the padding a block cipher
        /// adds on the final block.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptEncrypt(
            IntPtr hKey, // 加密密钥句柄
            IntPtr hHash, // Hash对象句柄
            [MarshalAsAttribute(UnmanagedType.Bool)]bool Final, // 是否为最后一块
            int dwFlags, // 通常为0
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] byte[] pbData, // 待加密明文数据
            ref int pdwDataLen, // 明文数据的长度
            int dwBufLen // 密文数据缓冲区的长度
        );
        
        /// <summary>
        /// Decryption works in place: pdwDataLen goes in as the ciphertext length and comes back as
        /// the plaintext length after padding is removed.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDecrypt(
            IntPtr hKey, // 加密密钥句柄
            IntPtr hHash, // Hash对象句柄
            [MarshalAsAttribute(UnmanagedType.Bool)]bool Final, // 是否为最后一块
            int dwFlags, // 通常为0
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] byte[] pbData, // 待解密密文数据
            ref int pdwDataLen // 数据的长度
        );

        /// <summary>
        /// 释放生成的key对象，生成的所有CSP对象都需要释放。
        /// </summary>
        /// <param name="hKey"></param>
        /// <returns></returns>
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyKey(
            IntPtr hKey // 加密密钥句柄
        );

        /// <summary>
        /// 释放CSP对象。既CryptAcquireContextW()创建的对像。
        /// </summary>
        /// <param name="hCsp"></param>
        /// <param name="dwtempflag"></param>
        /// <returns></returns>
        [DllImport("advapi32.dll")]
        public static extern uint CryptReleaseContext(
            IntPtr hCsp,//CSP句柄
            uint dwtempflag//通常为0
            );

        #region 增加密钥序列号读取函数

        /// <summary>
        /// 指定序列号读取物理序列号
        /// </summary>
        /// <param name="SealData"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        [DllImport("ZKeyDriver.Dll")]
        public static extern IntPtr XSKeyReadSerial(Byte[] SealData, int len);

        [DllImport("ZKeyDriver.Dll")]
        public static extern IntPtr XSKeyReadKeyInfo(Byte[] Info, int len);

        [DllImport("ZKeyDriver.Dll")]
        public static extern IntPtr XSKeyReadSealData(Byte[] SealData, int len);
        #endregion
        #endregion

        #region 重写方法
        /// <summary>
        /// 获取客户端MAC地址
        /// </summary>
        /// <returns></returns>
        public override string GetMACAddr()
        {
            try
            {
                string MacAddress = "";
                ManagementClass MAC = new ManagementClass("Win32_NetworkAdapterConfiguration");

                ManagementObjectCollection MOC = MAC.GetInstances();

                foreach (ManagementObject MO in MOC)
                {

                    // Only the first adapter with IP enabled is used; if none qualifies, the
                    // result is an empty string. Any exception yields the literal "null" instead.
                    if ((bool)MO["IPEnabled"] == true)
                    {
                        // Colons are removed, so "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E".
                        MacAddress = MO["MacAddress"].ToString().Replace(":", "");
                        break;
                    }
                }
                return MacAddress;
            }
            catch
            {
                return "null";
            }
        }

        internal static string GetBiosSerial()
        {
            try
            {
                ManagementClass MAC = new ManagementClass("Win32_NetworkAdapterConfiguration");

                ManagementObjectCollection MOC = MAC.GetInstances();
                string SerialNumber = "";
                foreach (ManagementObject MO in MOC)
                {
                    // Only the first instance of Win32_NetworkAdapterConfiguration is read; any
                    // exception, including a null property, returns an empty string.
                    SerialNumber = MO["SerialNumber"].ToString();
                    break;
                }
                return SerialNumber;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取客户端磁盘卷标
        /// </summary>
        /// <returns></returns>
        public override string GetHardDiskID()
        {
            try
            {
                string HDiskID = "";
                ManagementClass drive = new ManagementClass("win32_physicalmedia");

                ManagementObjectCollection mocDrives = drive.GetInstances();

                foreach (ManagementObject mo in mocDrives)
                {
                    try
                    {
                        // The inner try lets an instance whose Tag or SerialNumber cannot be read
                        // be skipped instead of aborting the whole search; the first match on
                        // drive 0 or 1 wins.
                        if (mo.Properties["Tag"].Value.ToString() == @"\\.\PHYSICALDRIVE0" ||
                            mo.Properties["Tag"].Value.ToString() == @"\\.\PHYSICALDRIVE1")
                        {
                            HDiskID = (string)mo.Properties["SerialNumber"].Value;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
                // Fallback when neither drive matched or its serial was null or empty: take the
                // serial of the first instance, which may itself be null.
                if (string.IsNullOrEmpty(HDiskID))
                {
                    foreach (ManagementObject mo in mocDrives)
                    {
                        HDiskID = (string)mo.Properties["SerialNumber"].Value;
                        break;
                    }
                }

                return HDiskID;
            }
            catch
            {
                // The literal string "null" is returned, not a null reference, so it still joins
                // into the machine key as text.
                return "null";
            }
        }
        /// <summary>
        /// 获取CPUID
        /// </summary>
        /// <returns></returns>
        public override string GetCPUID()
        {
            try
            {
                string cpuinfo = "";
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // There is no break, so on a machine with several processors the ID of the
                    // last one listed is kept.
                    cpuinfo = mo.Properties["ProcessorID"].Value.ToString();
                }
                return cpuinfo;
            }
            catch
            {
                return "null";
            }
        }

        /// <summary>
        /// 获取客户端机器标识串(SystemIdentity)
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentMachineKey()
        {
            // Both keys are opened read-only, since only a value is read from them.
            var regkey = Registry.ClassesRoot.OpenSubKey(@"CLSID\{33311ABA-44A4-40B0-9FC3-D29A558ADD51}", false);
            // Each missing key level leaves SystemIdentity null, and a null object joins into the
            // string as empty text, so the key then ends with a bare "|".
            var regkey2 = regkey != null ? regkey.OpenSubKey("InprocServer32", false) : null;
            object SystemIdentity = null;
            if (regkey2 != null)
                SystemIdentity = regkey2.GetValue("");
            // The order of parts is fixed, so the same hardware always yields the same string; a
            // failing getter contributes its fallback text, such as "null", rather than stopping
            // the build.
            string data = GetMACAddr() + "|" + GetHardDiskID() + "|" + GetCPUID() + "|" + GetBiosSerial() + "|" + SystemIdentity;
            // Characters 0 to 8, 11, 12 and 14 to 47 are removed; tab (9), line feed (10) and
            // carriage return (13) are kept.
            data = data.Replace(((char)0).ToString(), "");
            for (int i = 0; i <= 8; i++)
            {
                data = data.Replace(((char)i).ToString(), "");

            }
            data = data.Replace(((char)11).ToString(), "");
            data = data.Replace(((char)12).ToString(), "");
            // The range 14 to 47 also removes space and the ASCII punctuation up to '/', stopping
            // just before the digit '0'. For example, a disk serial "  WD-ABC 123." becomes
            // "WDABC123", while the "|" separators (code 124) survive.
            for (int i = 14; i < 48; i++)
            {
                data = data.Replace(((char)i).ToString(), "");

            }

            // Two machines with the same letters and digits but different spacing or dashes in a
            // serial produce the same key.
            return data;
        }
        #endregion
    }
}
