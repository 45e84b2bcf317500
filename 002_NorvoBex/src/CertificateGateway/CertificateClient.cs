/*
 * Wraps a COM component, created from a CLSID held in the string table, behind the
 * HardwareFingerprintProvider overrides so callers can read certificate fields, sign and verify
 * data, and wrap or unwrap keys. CAInit stores the instance in the shared ComObject field and
 * CAClose drops it. Every other method that touches ComObject expects the field to be set already,
 * except DataVerifyOnServer, which creates it when null. Field readers all run one call chain:
 * PrepareComObject, a selector call with 0 or 1, a parameterless call, then a query call whose
 * integer picks the field. Component results are compared with table entry 968 to choose the
 * success path, and the script-building methods return page text assembled from table entries.
 */
using System;
using System.Web;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;

namespace CertificateGateway
{
    internal class CertificateClient : MachineIdentity.HardwareFingerprintProvider
    {
        /// <summary>
        /// Live COM instance that every late-bound call goes through. It is null until CAInit or
        /// DataVerifyOnServer creates it, and null again after CAClose; calls made while it is null
        /// fail when GetType is invoked on it.
        /// </summary>
        public object ComObject;
        /// <summary>
        /// Two ProgID strings taken from the string table, set once by the constructor.
        /// </summary>
        string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field's own array, not a copy, so a caller that writes into it changes
            // what later calls see.
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateClient()
        {
            ComObject = null;
            progIds = new string[] { ResourceStrings.StringTable.GetString(127252), ResourceStrings.StringTable.GetString(298580) };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // Any failure here is caught below and reported as 0: new Guid throws on a
                // malformed table string, and CreateInstance throws when the CLSID cannot be
                // activated. The parameter d is not read.
                Type def = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(285946)));
                ComObject = Activator.CreateInstance(def);
                return 1;
            }
            catch
            {
                // On failure ComObject keeps whatever it held before, so an earlier instance stays
                // usable.
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference, without calling Marshal.ReleaseComObject, so the
            // underlying COM object lives until the runtime wrapper is collected.
            ComObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareComObject()
        {
            try
            {
                // Late-bound call by name with the single argument 1. The catch also covers a null
                // ComObject, so callers continue after the message box even when preparation
                // failed.
                ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286136), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 1 });
            }
            catch (Exception)
            {
                MessageBox.Show(ResourceStrings.StringTable.GetString(343840));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            //和具体登录有关，默认返回1
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            PrepareComObject();
            // No try block here, so failures from the component propagate to the caller, and a
            // null return from the query would throw on ToString.
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 0 });//使用数字证书当前登录用户
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null);
            // Query index 4 selects the field returned; the readers below differ only in this
            // index and in the selector argument.
            return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286248), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 4 }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same chain as GetCertSN with query index 8, but any exception, including a null
                // ComObject, is turned into an empty string.
                PrepareComObject();
                ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 0 });//使用数字证书当前登录用户
                ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null);
                return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286248), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 8 }).ToString();
            }
            catch (Exception)
            {

                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            PrepareComObject();
            // Selector 1 instead of the 0 used by the serial-number and unit-name readers,
            // followed by query index 6; exceptions propagate.
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 1 });
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null);
            return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286248), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 6 }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            // Ignores d and returns a fixed table string.
            return ResourceStrings.StringTable.GetString(343868);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Selector 0 with query index 9; GetCertEncrypt uses the same index with selector 1.
            PrepareComObject();
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 0 });//使用数字证书当前登录用户
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null);
            return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286248), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 9 }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            // Calls the same member PrepareComObject calls, but without its try/catch, so a
            // failure here propagates instead of showing a message. The parameter e is never read.
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286136), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 1 });
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 0 });//使用数字证书当前登录用户
            // The parameterless call must return table entry 968 before signing is attempted; any
            // other value falls through to the message and an empty result.
            if (ResourceStrings.StringTable.GetString(968) == ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null).ToString())
            {
                if (ResourceStrings.StringTable.GetString(968) == ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286384), BindingFlags.InvokeMethod, null, ComObject, new Object[] { d, ResourceStrings.StringTable.GetString(4098) }).ToString())
                {
                    // The signature is fetched by a separate parameterless call, so the component
                    // holds the result in its own state between the sign call and this one.
                    return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286396), BindingFlags.InvokeMethod, null, ComObject, null).ToString();//返回签名结果
                }
                else
                {
                    MessageBox.Show(ResourceStrings.StringTable.GetString(343952));
                    return "";
                }
            }
            else
            {
                MessageBox.Show(ResourceStrings.StringTable.GetString(343952));
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short @as, short bj)
        {
            // Arguments go to the component in the order d, i, e, which swaps the second and third
            // parameters relative to this method's signature. The parameters o, p, @as and bj are
            // not read.
            string bk = ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286426), BindingFlags.InvokeMethod, null, ComObject, new Object[] { d, i, e, ResourceStrings.StringTable.GetString(4098), ResourceStrings.StringTable.GetString(968) }).ToString();
            if (bk == ResourceStrings.StringTable.GetString(968)) return ResourceStrings.StringTable.GetString(4098); else return ResourceStrings.StringTable.GetString(968);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            // Lazy creation without a try block, so an activation failure propagates here, unlike
            // CAInit, which reports 0.
            if (ComObject == null)
            {
                Type type=Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(285946)));
                ComObject = Activator.CreateInstance(type);
            }
            string p = ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286426), BindingFlags.InvokeMethod, null, ComObject, new Object[] { d, i, e, ResourceStrings.StringTable.GetString(4098), ResourceStrings.StringTable.GetString(968) }).ToString();
            // Returns table entry 968 when the component returns entry 968, and entry 4098 for any
            // other string.
            if (p == ResourceStrings.StringTable.GetString(968)) return ResourceStrings.StringTable.GetString(968); else return ResourceStrings.StringTable.GetString(4098);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            PrepareComObject();
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 1 });
            ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null);
            return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286248), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 9 }).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            string result = "";
            // e is treated as a file path. When the file exists, its text has four table strings
            // removed before being handed to the component. Otherwise the certificate is read from
            // the component through selector 1 and query index 9.
            if (File.Exists(e))
            {
                WriteLog(ResourceStrings.StringTable.GetString(343966));
                string certText = File.ReadAllText(e).Replace(ResourceStrings.StringTable.GetString(7414), "").Replace(ResourceStrings.StringTable.GetString(7472), "");
                certText = certText.Replace(ResourceStrings.StringTable.GetString(10504), "");
                certText = certText.Replace(ResourceStrings.StringTable.GetString(10510), "");
                // Success is recognised only when the call returns entry 968; the wrapped key is
                // then fetched by a separate parameterless call.
                if (ResourceStrings.StringTable.GetString(968) == ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286710), BindingFlags.InvokeMethod, null, ComObject, new Object[] { d, certText, ResourceStrings.StringTable.GetString(4098) }).ToString())
                {
                    result = ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286738), BindingFlags.InvokeMethod, null, ComObject, null).ToString();
                }
            }
            else
            {
                WriteLog(ResourceStrings.StringTable.GetString(344002));
                // Repeats PrepareComObject's call but without its catch, so failures on this path
                // propagate.
                ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286136), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 1 });
                ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286186), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 1 });

                ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286224), BindingFlags.InvokeMethod, null, ComObject, null);
                string cert = ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286248), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 9 }).ToString();
                // An empty certificate leaves result as the empty string, which passes through the
                // trimming below unchanged.
                if ("" != cert)
                {
                    if (ResourceStrings.StringTable.GetString(968) == ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286710), BindingFlags.InvokeMethod, null, ComObject, new Object[] { d, cert, ResourceStrings.StringTable.GetString(4098) }).ToString())
                    {
                        result = ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286738), BindingFlags.InvokeMethod, null, ComObject, null).ToString();
                    }
                }
            }
            string encryptedKey = result.ToString();
            // Drops the final character of the component's output, for example "ABCD" becomes
            // "ABC". The length check keeps Substring from being called with -1 on an empty
            // result.
            if (encryptedKey.Length > 0)
                encryptedKey = encryptedKey.Substring(0, encryptedKey.Length - 1);
            WriteLog(encryptedKey);
            return encryptedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            // The first call takes d and must return table entry 968. Only then is the key read
            // with argument 0; any other status gives an empty string.
            string ret = ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286808), BindingFlags.InvokeMethod, null, ComObject, new Object[] { d }).ToString();//返回的对称密钥是字符串类型
            if (ResourceStrings.StringTable.GetString(968) == ret)
            {
                return ComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(286836), BindingFlags.InvokeMethod, null, ComObject, new Object[] { 0 }).ToString();
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Both variants have the same two opening lines and the same seven closing lines, and
            // differ only in the nine lines between them. Each AppendLine adds a line terminator,
            // so the entries must stay in this order.
            if (UseCustomLayOut)
            {
                //兼容自定义签章展现
                sb.AppendLine(ResourceStrings.StringTable.GetString(98470));
                sb.AppendLine(ResourceStrings.StringTable.GetString(344038));
                sb.AppendLine(ResourceStrings.StringTable.GetString(287466));
                sb.AppendLine(ResourceStrings.StringTable.GetString(344258));
                sb.AppendLine(ResourceStrings.StringTable.GetString(288612));
                sb.AppendLine(ResourceStrings.StringTable.GetString(289042));
                sb.AppendLine(ResourceStrings.StringTable.GetString(289468));
                sb.AppendLine(ResourceStrings.StringTable.GetString(289728));
                sb.AppendLine(ResourceStrings.StringTable.GetString(144834));
                sb.AppendLine(ResourceStrings.StringTable.GetString(289854));
                sb.AppendLine(ResourceStrings.StringTable.GetString(344706));
                sb.AppendLine(ResourceStrings.StringTable.GetString(290968));
                sb.AppendLine(ResourceStrings.StringTable.GetString(345380));
                sb.AppendLine(ResourceStrings.StringTable.GetString(292020));
                sb.AppendLine(ResourceStrings.StringTable.GetString(292492));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346070));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346526));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346708));
            }
            else
            {
                sb.AppendLine(ResourceStrings.StringTable.GetString(98470));
                sb.AppendLine(ResourceStrings.StringTable.GetString(344038));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346896));
                sb.AppendLine(ResourceStrings.StringTable.GetString(347426));
                sb.AppendLine(ResourceStrings.StringTable.GetString(347952));
                sb.AppendLine(ResourceStrings.StringTable.GetString(348476));
                sb.AppendLine(ResourceStrings.StringTable.GetString(348998));
                sb.AppendLine(ResourceStrings.StringTable.GetString(349354));
                sb.AppendLine(ResourceStrings.StringTable.GetString(349560));
                sb.AppendLine(ResourceStrings.StringTable.GetString(349900));
                sb.AppendLine(ResourceStrings.StringTable.GetString(350424));
                sb.AppendLine(ResourceStrings.StringTable.GetString(290968));
                sb.AppendLine(ResourceStrings.StringTable.GetString(345380));
                sb.AppendLine(ResourceStrings.StringTable.GetString(292020));
                sb.AppendLine(ResourceStrings.StringTable.GetString(292492));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346070));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346526));
                sb.AppendLine(ResourceStrings.StringTable.GetString(346708));
            }

            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Two table lines, each appended with a line terminator, form the object markup
            // returned to the caller.
            sb.AppendLine(ResourceStrings.StringTable.GetString(298374));
            sb.AppendLine(ResourceStrings.StringTable.GetString(351272));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder on each call.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns a fixed table string regardless of state.
            return ResourceStrings.StringTable.GetString(21958);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignDataOnServer(string d, short e)
        {
            // Ignores its arguments and returns an empty string for any input; the three methods
            // below behave the same way.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer2(string d, string e, string i)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetServerCer()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetRandomData(int d)
        {
            return "";
        }
    }
}
