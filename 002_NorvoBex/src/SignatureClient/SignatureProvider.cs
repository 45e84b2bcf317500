/*
 * Adapts a late-bound certificate API object held in obAPI to the CertificateClientBase contract,
 * calling its methods by name through reflection with InvokeMember. Every method name, device
 * argument and text literal comes from StringTable by numeric key. GetEncryptSK opens a device,
 * gets its input text from a file or from the API itself, and calls one method with that text and
 * 3. The result picks one of two numbers for a second call, and a third call then takes the text
 * and the certificate serial number. EpClientJS and EpClientObj build lines of client text from
 * the table, and the constructor fills the ID array that GetProgID returns.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using StringTable = ResourceStrings.StringTable;

namespace SignatureClient
{
    class SignatureProvider : CertificateClientBase
    {
        /// <summary>
        /// Set once in the constructor to two table strings; GetProgID hands out this same array,
        /// so a caller that changes an entry changes what later calls see.
        /// </summary>
        private string[] strProID;
        public override string[] GetProgID()
        {
            return strProID;
        }

        /// <summary>
        /// strXML is read as a path: if a file exists there, its text is the input; otherwise the
        /// input comes from a call on obAPI with apiParam, and a different device argument is
        /// opened. Both branches then run the same check, set and call steps.
        /// </summary>
        public override string GetEncryptSK(string userCertSn, string strXML)
        {
            string ret;
            if (File.Exists(strXML))
            {
                OpenDevice(StringTable.GetString(141314));

                // Each Replace removes every occurrence of its table string from the file text
                // before that text is passed to the API.
                string strBack1 = File.ReadAllText(strXML).Replace(StringTable.GetString(7414), "").Replace(StringTable.GetString(7472), "");

                // The check result goes through ToString, so a null return from the API throws
                // NullReferenceException here.
                string flag = obAPI.GetType().InvokeMember(StringTable.GetString(114802), BindingFlags.InvokeMethod, null, obAPI, new object[] { strBack1, 3 }).ToString();
                // Only an exact, case-sensitive match selects 257; any other result, including an
                // empty string, selects 785.
                if (flag == StringTable.GetString(141470))
                {
                    // This call must come before the call below, which uses the same strBack1 and
                    // userCertSn in both branches.
                    obAPI.GetType().InvokeMember(StringTable.GetString(141512), BindingFlags.InvokeMethod, null, obAPI, new object[] { 257 });
                    object obj = obAPI.GetType().InvokeMember(StringTable.GetString(141384), BindingFlags.InvokeMethod, null, obAPI, new object[] { strBack1, userCertSn });
                    ret = obj.ToString();
                }
                else
                {
                    obAPI.GetType().InvokeMember(StringTable.GetString(141512), BindingFlags.InvokeMethod, null, obAPI, new object[] { 785 });
                    object obj = obAPI.GetType().InvokeMember(StringTable.GetString(141384), BindingFlags.InvokeMethod, null, obAPI, new object[] { strBack1, userCertSn });
                    ret = obj.ToString();
                }
            }
            else
            {
                OpenDevice(StringTable.GetString(141438));
                // obj_c is converted with ToString again at each later use rather than stored as a
                // string.
                object obj_c = obAPI.GetType().InvokeMember(StringTable.GetString(114908), BindingFlags.InvokeMethod, null, obAPI, new object[] { apiParam });
                string flag = obAPI.GetType().InvokeMember(StringTable.GetString(114802), BindingFlags.InvokeMethod, null, obAPI, new object[] { obj_c.ToString(), 3 }).ToString();
                if (flag == StringTable.GetString(141470))
                {
                    obAPI.GetType().InvokeMember(StringTable.GetString(141512), BindingFlags.InvokeMethod, null, obAPI, new object[] { 257 });
                    object obj = obAPI.GetType().InvokeMember(StringTable.GetString(141384), BindingFlags.InvokeMethod, null, obAPI, new object[] { obj_c.ToString(), userCertSn });
                    ret = obj.ToString();
                }
                else
                {
                    obAPI.GetType().InvokeMember(StringTable.GetString(141512), BindingFlags.InvokeMethod, null, obAPI, new object[] { 785 });
                    object obj = obAPI.GetType().InvokeMember(StringTable.GetString(141384), BindingFlags.InvokeMethod, null, obAPI, new object[] { obj_c.ToString(), userCertSn });
                    ret = obj.ToString();
                }
            }
            return ret;
        }
        public override string GetDecryptSK(string EncryptSk)
        {
            // No device is opened here, so the result depends on the state obAPI already has from
            // earlier calls.
            object obj = obAPI.GetType().InvokeMember(StringTable.GetString(141556), BindingFlags.InvokeMethod, null, obAPI, new object[] { apiParam, EncryptSk });
            return obj.ToString();
        }
        /// <summary>
        /// UseCustomLayOut selects one of two fixed line sequences. Both contain the 689662 and
        /// 155160 entries and end with 146342, 146758, 147226 and 156776, then one differing key,
        /// then 148614 and 158524. AppendLine adds a line break after each entry.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();
            if (UseCustomLayOut)
            {
                strJS.AppendLine(StringTable.GetString(141610));
                strJS.AppendLine(StringTable.GetString(689662));
                strJS.AppendLine(StringTable.GetString(155160));
                strJS.AppendLine(StringTable.GetString(142302));
                strJS.AppendLine(StringTable.GetString(142880));
                strJS.AppendLine(StringTable.GetString(143262));
                strJS.AppendLine(StringTable.GetString(143628));
                strJS.AppendLine(StringTable.GetString(155312));
                strJS.AppendLine(StringTable.GetString(144262));
                strJS.AppendLine(StringTable.GetString(156144));
                strJS.AppendLine(StringTable.GetString(145094));
                strJS.AppendLine(StringTable.GetString(156406));
                strJS.AppendLine(StringTable.GetString(146342));
                strJS.AppendLine(StringTable.GetString(146758));
                strJS.AppendLine(StringTable.GetString(147226));
                strJS.AppendLine(StringTable.GetString(156776));
                strJS.AppendLine(StringTable.GetString(157856));
                strJS.AppendLine(StringTable.GetString(148614));
                strJS.AppendLine(StringTable.GetString(158524));
            }
            else
            {
                strJS.AppendLine(StringTable.GetString(689662));
                strJS.AppendLine(StringTable.GetString(155160));
                strJS.AppendLine(StringTable.GetString(149316));
                strJS.AppendLine(StringTable.GetString(149972));
                strJS.AppendLine(StringTable.GetString(158768));
                strJS.AppendLine(StringTable.GetString(150822));
                strJS.AppendLine(StringTable.GetString(159216));
                strJS.AppendLine(StringTable.GetString(151622));
                strJS.AppendLine(StringTable.GetString(159556));
                strJS.AppendLine(StringTable.GetString(152592));
                strJS.AppendLine(StringTable.GetString(159894));
                strJS.AppendLine(StringTable.GetString(146342));
                strJS.AppendLine(StringTable.GetString(146758));
                strJS.AppendLine(StringTable.GetString(147226));
                strJS.AppendLine(StringTable.GetString(156776));
                strJS.AppendLine(StringTable.GetString(160388));
                strJS.AppendLine(StringTable.GetString(148614));
                strJS.AppendLine(StringTable.GetString(158524));
            }
            return strJS;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder strObj = new StringBuilder();
            // The two entries are always appended in this order.
            strObj.AppendLine(StringTable.GetString(153638));
            strObj.AppendLine(StringTable.GetString(160900));
            return strObj;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder on every call.
            StringBuilder strJS = new StringBuilder();
            return strJS;
        }
        public override string EpClientAxdName()
        {
            // Always returns an empty string.
            return "";
        }
        public override string ZhengShuType()
        {
            // The only value here comes from the table, not from the device.
            return StringTable.GetString(21958);
        }
        public override string GetServerCer()
        {
            return "";
        }
        /// <summary>
        /// Ignores all three arguments and returns an empty string.
        /// </summary>
        public override string DataVerifyOnServer2(string signedData, string randomData, string cerName)
        {
            return "";
        }
        public override string SignDataOnServer(string randomData, short certType)
        {
            // Ignores both arguments and returns an empty string.
            return "";
        }
        public override string GetRandomData(int dataLen)
        {
            // dataLen is not used; the result is always empty.
            return "";
        }
        public SignatureProvider()
        {
            // GetProgID returns these two entries in this order.
            strProID = new string[] { StringTable.GetString(161104), StringTable.GetString(154072) };
        }
    }
}
