/*
 * Wraps a COM component that is created from a CLSID and driven entirely through late-bound
 * InvokeMember calls, exposing it through the overrides of HardwareFingerprintProvider. Every
 * member name, key string and the CLSID come from StringTable, so the component's protocol shows
 * only as a sequence of table entries. CAInit must succeed before any other component call,
 * because those methods dereference caComponent, and CAClose drops it again. Signing-side calls
 * first hand the component signCertConfig and encryption-side calls hand it encryptCertConfig,
 * then both run the same probe-and-query sequence. A PIN entered once through frmPassWord is
 * cached in pinCode and reused by SignData and GetDecryptSK.
 */
namespace CertificateAuthClient
{
    using NorvoBex;
    using MachineIdentity;
    using ResourceStrings;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;

    internal class CaCertificateProvider : HardwareFingerprintProvider
    {
        /// <summary>
        /// Backing array for GetProgID. The constructor fills it with two empty strings and nothing
        /// else in this class changes it.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound COM instance created by CAInit. It is null before CAInit succeeds and after
        /// CAClose. Calling GetType() on it then throws NullReferenceException, which becomes ""
        /// only where a method wraps that call in a try block.
        /// </summary>
        private object caComponent;
        /// <summary>
        /// Configuration string loaded in the constructor. It is passed to the member named by
        /// entry 265592 before the signing-side operations CertInit and SignData.
        /// </summary>
        private string signCertConfig;
        /// <summary>
        /// Counterpart of signCertConfig, passed to the same member before GetDecryptSK and before
        /// GetEncryptSK when that method finds no file.
        /// </summary>
        private string encryptCertConfig;
        /// <summary>
        /// Cached PIN shared by SignData and GetDecryptSK. The empty string means no PIN has been
        /// entered, so the dialog is shown. If the dialog's passText is empty, pinCode stays empty
        /// and the dialog appears again on the next call.
        /// </summary>
        private string pinCode;
        /// <summary>
        /// Returns the field itself, not a copy, so a caller that writes into the array changes
        /// what later callers receive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Creates the COM instance from the CLSID text in entry 900958 and stores it in
        /// caComponent. Returns 1 on success and 0 if either parsing the GUID or creating the
        /// instance throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.GetString(900958)));
                this.caComponent = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Only clears the reference. Any method that touches the component afterwards throws until
        /// CAInit runs again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            this.caComponent = null;
        }

        /// <summary>
        /// Selects the signing configuration and probes the component, returning 1 when the probe
        /// reports success and 0 otherwise. There is no try block, so component exceptions, or a
        /// null caComponent, reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int aut, string cert, string key)
        {
            Type type = this.caComponent.GetType();
            // Step one of the sequence shared with SignData passes signCertConfig to the member
            // named by entry 265592.
            string name = StringTable.GetString(265592);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { this.signCertConfig };
            type.InvokeMember(name, invokeAttr, null, target, args);
            Type type2 = this.caComponent.GetType();
            // Step two calls the member named by entry 479186 with the integer 1, and its return
            // value is not used.
            string str3 = StringTable.GetString(479186);
            invokeAttr = BindingFlags.InvokeMethod;
            object obj4 = this.caComponent;
            args = new object[] { 1 };
            type2.InvokeMember(str3, invokeAttr, null, obj4, args);
            Type type3 = this.caComponent.GetType();
            string str5 = StringTable.GetString(479168);
            invokeAttr = BindingFlags.InvokeMethod;
            object obj6 = this.caComponent;
            // Step three calls the member named by entry 479168 with six arguments, the first
            // being the key string from entry 462776. Its result is read as a boolean and false is
            // the success case: false gives 1 and true gives 0. The getters below make the same
            // call and continue only on false.
            args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
            object obj7 = type3.InvokeMember(str5, invokeAttr, null, obj6, args);
            if (Convert.ToBoolean(obj7))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Runs the six-argument probe and, on false, reads the member named by entry 901376 with
        /// integer argument 2. It never calls the configuration member, so it reads from whatever
        /// configuration the component was last given. Any exception, including one from a null
        /// caComponent, yields "", and so does a true probe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                Type type = this.caComponent.GetType();
                string name = StringTable.GetString(479168);
                BindingFlags invokeAttr = BindingFlags.InvokeMethod;
                object target = this.caComponent;
                object[] args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
                if (!Convert.ToBoolean(type.InvokeMember(name, invokeAttr, null, target, args)))
                {
                    Type type2 = this.caComponent.GetType();
                    string str3 = StringTable.GetString(901376);
                    invokeAttr = BindingFlags.InvokeMethod;
                    object obj4 = this.caComponent;
                    args = new object[] { StringTable.GetString(462776), 2, "" };
                    return type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the same query member with integer 0 and takes the part before the first comma,
        /// then the part after its first '='. For example "A=one,B=two" gives "one", and "A=x=y"
        /// gives "x". A first segment without '=' makes the [1] index throw, and the catch turns
        /// that into "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                Type type = this.caComponent.GetType();
                string name = StringTable.GetString(479168);
                BindingFlags invokeAttr = BindingFlags.InvokeMethod;
                object target = this.caComponent;
                object[] args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
                if (!Convert.ToBoolean(type.InvokeMember(name, invokeAttr, null, target, args)))
                {
                    Type type2 = this.caComponent.GetType();
                    string str3 = StringTable.GetString(901376);
                    invokeAttr = BindingFlags.InvokeMethod;
                    object obj4 = this.caComponent;
                    args = new object[] { StringTable.GetString(462776), 0, "" };
                    string str = type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
                    string[] strArray = str.Split(new char[] { ',' });
                    return strArray[0].Split(new char[] { '=' })[1].ToString();
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Uses the same probe-then-query pattern with integer argument 6. There is no try block,
        /// so component errors propagate instead of becoming "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(479168);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
            if (!Convert.ToBoolean(type.InvokeMember(name, invokeAttr, null, target, args)))
            {
                Type type2 = this.caComponent.GetType();
                string str3 = StringTable.GetString(901376);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj4 = this.caComponent;
                args = new object[] { StringTable.GetString(462776), 6, "" };
                return type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
            }
            return "";
        }

        /// <summary>
        /// Uses the same pattern with integer argument 1, and exceptions again propagate. SignData
        /// and GetDecryptSK read this same integer-1 value to decide whether a PIN is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string flag)
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(479168);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
            if (!Convert.ToBoolean(type.InvokeMember(name, invokeAttr, null, target, args)))
            {
                Type type2 = this.caComponent.GetType();
                string str3 = StringTable.GetString(901376);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj4 = this.caComponent;
                args = new object[] { StringTable.GetString(462776), 1, "" };
                return type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
            }
            return "";
        }

        /// <summary>
        /// Uses the same pattern with integer argument 8 on the key string from entry 462776.
        /// GetCertEncrypt issues the identical query on the key string from entry 463146.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(479168);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
            if (!Convert.ToBoolean(type.InvokeMember(name, invokeAttr, null, target, args)))
            {
                Type type2 = this.caComponent.GetType();
                string str3 = StringTable.GetString(901376);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj4 = this.caComponent;
                args = new object[] { StringTable.GetString(462776), 8, "" };
                return type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
            }
            return "";
        }

        /// <summary>
        /// Signs in this order: select signCertConfig, call entry 479186 with 1, probe, read the
        /// query for integer 1, supply a PIN if that text contains the marker, then call the member
        /// named by entry 901426 and return its text. The first two calls sit outside the try
        /// block, so their exceptions propagate, while later failures return "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string dataToBeSigned, short p7flag)
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(265592);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { this.signCertConfig };
            type.InvokeMember(name, invokeAttr, null, target, args);
            Type type2 = this.caComponent.GetType();
            string str3 = StringTable.GetString(479186);
            invokeAttr = BindingFlags.InvokeMethod;
            object obj4 = this.caComponent;
            args = new object[] { 1 };
            type2.InvokeMember(str3, invokeAttr, null, obj4, args);
            try
            {
                Type type3 = this.caComponent.GetType();
                string str5 = StringTable.GetString(479168);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj6 = this.caComponent;
                args = new object[] { StringTable.GetString(462776), "", "", "", StringTable.GetString(901034), "" };
                object obj7 = type3.InvokeMember(str5, invokeAttr, null, obj6, args);
                string str = "";
                if (!Convert.ToBoolean(obj7))
                {
                    Type type4 = this.caComponent.GetType();
                    string str7 = StringTable.GetString(901376);
                    invokeAttr = BindingFlags.InvokeMethod;
                    object obj8 = this.caComponent;
                    args = new object[] { StringTable.GetString(462776), 1, "" };
                    str = type4.InvokeMember(str7, invokeAttr, null, obj8, args).ToString();
                }
                else
                {
                    // A true probe result ends signing with "" before any PIN prompt.
                    return "";
                }
                // The test is > 0, so the marker from entry 22406 counts only when it appears
                // after the first character. A match at index 0, or no match, skips the PIN step
                // and goes straight to signing.
                if (str.ToString().IndexOf(StringTable.GetString(22406)) > 0)
                {
                    // The prompt appears only while no PIN is cached. The modal dialog blocks
                    // until it is closed, and its passText is kept for later calls.
                    if (this.pinCode == "")
                    {
                        frmPassWord word = new frmPassWord();
                        word.ShowDialog();
                        this.pinCode = word.passText;
                    }
                    // Hands the PIN to the member named by entry 901402 before signing, and its
                    // return value is ignored.
                    Type type5 = this.caComponent.GetType();
                    string str9 = StringTable.GetString(901402);
                    invokeAttr = BindingFlags.InvokeMethod;
                    object obj9 = this.caComponent;
                    args = new object[] { this.pinCode };
                    type5.InvokeMember(str9, invokeAttr, null, obj9, args);
                }
                Type type6 = this.caComponent.GetType();
                string str11 = StringTable.GetString(901426);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj10 = this.caComponent;
                // The first argument is always the empty string. ToString() on a null result
                // throws, and the catch turns that into "".
                args = new object[] { "", dataToBeSigned };
                return type6.InvokeMember(str11, invokeAttr, null, obj10, args).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Delegates to the member named by entry 901456 with p10Data and oriData. When the
        /// result's text equals entry 968 the method returns entry 4098, and for any other result
        /// it returns entry 968, so callers see the table's values rather than the component's raw
        /// text. A null result throws on ToString().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string oriData, string oriSign, string p10Data, short isp10, string ocspData, short flg1, short flg2)
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(901456);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { p10Data, oriData };
            object obj2 = type.InvokeMember(name, invokeAttr, null, target, args);
            if (obj2.ToString() == StringTable.GetString(968))
            {
                return StringTable.GetString(4098);
            }
            return StringTable.GetString(968);
        }

        /// <summary>
        /// Returns entry 968 for every input without touching the component. This is the same value
        /// DataVerify returns when the component's result differs from entry 968.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string oriData, string oriSign, string p10Data)
        {
            return StringTable.GetString(968);
        }

        /// <summary>
        /// Runs the probe-then-query sequence on the key string from entry 463146 with integer 8.
        /// It does not select encryptCertConfig first, and exceptions propagate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(479168);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { StringTable.GetString(463146), "", "", "", StringTable.GetString(901034), "" };
            if (!Convert.ToBoolean(type.InvokeMember(name, invokeAttr, null, target, args)))
            {
                Type type2 = this.caComponent.GetType();
                string str3 = StringTable.GetString(901376);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj4 = this.caComponent;
                args = new object[] { StringTable.GetString(463146), 8, "" };
                return type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
            }
            return "";
        }

        /// <summary>
        /// Takes one of two paths depending on whether a file exists at sbLogPath. File.Exists
        /// returns false for null, empty or invalid paths, which selects the second path. Both
        /// paths end by calling the member named by entry 901566 with an empty string and theCert,
        /// and they return its text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string theCert, string sbLogPath)
        {
            string content;
            object[] args;
            if (File.Exists(sbLogPath))
            {
                // This branch has no try block, so file read errors and component errors
                // propagate.
                this.WriteLog(StringTable.GetString(901502));
                content = File.ReadAllText(sbLogPath);
                // Removes every occurrence of four table strings from the file text before handing
                // it to the member named by entry 901532. The result of that call is ignored.
                content = content.Replace(StringTable.GetString(7414), "").Replace(StringTable.GetString(7472), "");
                content = content.Replace(StringTable.GetString(10504), "");
                content = content.Replace(StringTable.GetString(10510), "");
                Type type = this.caComponent.GetType();
                string name = StringTable.GetString(901532);
                BindingFlags invokeAttr = BindingFlags.InvokeMethod;
                object target = this.caComponent;
                args = new object[] { content };
                type.InvokeMember(name, invokeAttr, null, target, args);
                Type type2 = this.caComponent.GetType();
                string str3 = StringTable.GetString(901566);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj4 = this.caComponent;
                args = new object[] { "", theCert };
                return type2.InvokeMember(str3, invokeAttr, null, obj4, args).ToString();
            }
            // Without the file, the component is switched to encryptCertConfig and the entry
            // 479186 call is repeated, as on the signing path.
            this.WriteLog(StringTable.GetString(901604));
            Type type3 = this.caComponent.GetType();
            string str5 = StringTable.GetString(265592);
            BindingFlags flags4 = BindingFlags.InvokeMethod;
            object obj5 = this.caComponent;
            args = new object[] { this.encryptCertConfig };
            type3.InvokeMember(str5, flags4, null, obj5, args);
            Type type4 = this.caComponent.GetType();
            string str6 = StringTable.GetString(479186);
            flags4 = BindingFlags.InvokeMethod;
            object obj7 = this.caComponent;
            args = new object[] { 1 };
            type4.InvokeMember(str6, flags4, null, obj7, args);
            try
            {
                Type type5 = this.caComponent.GetType();
                string str7 = StringTable.GetString(479168);
                flags4 = BindingFlags.InvokeMethod;
                object obj8 = this.caComponent;
                args = new object[] { StringTable.GetString(463146), "", "", "", StringTable.GetString(901034), "" };
                // Here the probe's result is discarded, so the final call runs whether the probe
                // returns true or false. Any exception inside this try block gives "".
                type5.InvokeMember(str7, flags4, null, obj8, args);
                Type type6 = this.caComponent.GetType();
                string str9 = StringTable.GetString(901566);
                flags4 = BindingFlags.InvokeMethod;
                object obj9 = this.caComponent;
                args = new object[] { "", theCert };
                return type6.InvokeMember(str9, flags4, null, obj9, args).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Mirrors SignData on the encryption side. It selects encryptCertConfig, calls entry
        /// 479186 with 1, probes and queries with the key from entry 463146, supplies the PIN and
        /// passes sEncData to the member named by entry 478868. There is no try block, so every
        /// component error reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sEncData)
        {
            Type type = this.caComponent.GetType();
            string name = StringTable.GetString(265592);
            BindingFlags invokeAttr = BindingFlags.InvokeMethod;
            object target = this.caComponent;
            object[] args = new object[] { this.encryptCertConfig };
            type.InvokeMember(name, invokeAttr, null, target, args);
            Type type2 = this.caComponent.GetType();
            string str3 = StringTable.GetString(479186);
            invokeAttr = BindingFlags.InvokeMethod;
            object obj4 = this.caComponent;
            args = new object[] { 1 };
            type2.InvokeMember(str3, invokeAttr, null, obj4, args);
            Type type3 = this.caComponent.GetType();
            string str5 = StringTable.GetString(479168);
            invokeAttr = BindingFlags.InvokeMethod;
            object obj6 = this.caComponent;
            args = new object[] { StringTable.GetString(463146), "", "", "", StringTable.GetString(901034), "" };
            object obj7 = type3.InvokeMember(str5, invokeAttr, null, obj6, args);
            string str = "";
            if (!Convert.ToBoolean(obj7))
            {
                Type type4 = this.caComponent.GetType();
                string str7 = StringTable.GetString(901376);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj8 = this.caComponent;
                args = new object[] { StringTable.GetString(463146), 1, "" };
                str = type4.InvokeMember(str7, invokeAttr, null, obj8, args).ToString();
            }
            else
            {
                // A true probe result returns "" before any PIN prompt or decrypt call.
                return "";
            }
            // Uses the same > 0 marker test as SignData and the same pinCode cache, so a PIN
            // entered while signing is reused here and the reverse holds too.
            if (str.ToString().IndexOf(StringTable.GetString(22406)) > 0)
            {
                if (this.pinCode == "")
                {
                    frmPassWord word = new frmPassWord();
                    word.ShowDialog();
                    this.pinCode = word.passText;
                }
                Type type5 = this.caComponent.GetType();
                string str9 = StringTable.GetString(901402);
                invokeAttr = BindingFlags.InvokeMethod;
                object obj9 = this.caComponent;
                args = new object[] { this.pinCode };
                type5.InvokeMember(str9, invokeAttr, null, obj9, args);
            }
            Type type6 = this.caComponent.GetType();
            string str11 = StringTable.GetString(478868);
            invokeAttr = BindingFlags.InvokeMethod;
            object obj10 = this.caComponent;
            args = new object[] { sEncData };
            object obj11 = type6.InvokeMember(str11, invokeAttr, null, obj10, args);
            // The result is fetched only when the decrypt call's text equals entry 968, by calling
            // the parameterless member named by entry 901634. Any other outcome returns "".
            if (obj11.ToString() == StringTable.GetString(968))
            {
                return this.caComponent.GetType().InvokeMember(StringTable.GetString(901634), BindingFlags.InvokeMethod, null, this.caComponent, null).ToString();
            }
            return "";
        }

        /// <summary>
        /// Builds a new block of 21 lines from the string table on each call and picks one of two
        /// line sets by the inherited UseCustomLayOut flag. Both sets begin with entries 901652 and
        /// 903262 and end with 588248, and they share 174542, 911078 and 586220 at the 13th, 15th
        /// and 17th positions. AppendLine ends every line with Environment.NewLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                builder.AppendLine(StringTable.GetString(901652));
                builder.AppendLine(StringTable.GetString(903262));
                builder.AppendLine(StringTable.GetString(904882));
                builder.AppendLine(StringTable.GetString(905666));
                builder.AppendLine(StringTable.GetString(906430));
                builder.AppendLine(StringTable.GetString(907246));
                builder.AppendLine(StringTable.GetString(908418));
                builder.AppendLine(StringTable.GetString(909160));
                builder.AppendLine(StringTable.GetString(25284));
                builder.AppendLine(StringTable.GetString(25546));
                builder.AppendLine(StringTable.GetString(909906));
                builder.AppendLine(StringTable.GetString(584240));
                builder.AppendLine(StringTable.GetString(174542));
                builder.AppendLine(StringTable.GetString(910172));
                builder.AppendLine(StringTable.GetString(911078));
                builder.AppendLine(StringTable.GetString(911448));
                builder.AppendLine(StringTable.GetString(586220));
                builder.AppendLine(StringTable.GetString(912364));
                builder.AppendLine(StringTable.GetString(913348));
                builder.AppendLine(StringTable.GetString(914502));
                builder.AppendLine(StringTable.GetString(588248));
            }
            else
            {
                builder.AppendLine(StringTable.GetString(901652));
                builder.AppendLine(StringTable.GetString(903262));
                builder.AppendLine(StringTable.GetString(915138));
                builder.AppendLine(StringTable.GetString(915504));
                builder.AppendLine(StringTable.GetString(916016));
                builder.AppendLine(StringTable.GetString(916578));
                builder.AppendLine(StringTable.GetString(917414));
                builder.AppendLine(StringTable.GetString(917914));
                builder.AppendLine(StringTable.GetString(918418));
                builder.AppendLine(StringTable.GetString(918732));
                builder.AppendLine(StringTable.GetString(919048));
                builder.AppendLine(StringTable.GetString(919346));
                builder.AppendLine(StringTable.GetString(174542));
                builder.AppendLine(StringTable.GetString(919756));
                builder.AppendLine(StringTable.GetString(911078));
                builder.AppendLine(StringTable.GetString(920476));
                builder.AppendLine(StringTable.GetString(586220));
                builder.AppendLine(StringTable.GetString(921136));
                builder.AppendLine(StringTable.GetString(921754));
                builder.AppendLine(StringTable.GetString(922492));
                builder.AppendLine(StringTable.GetString(588248));
            }
            return builder;
        }

        /// <summary>
        /// Returns a new three-line builder of fixed table entries on every call. It depends
        /// neither on the component nor on UseCustomLayOut.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(StringTable.GetString(922790));
            builder.AppendLine(StringTable.GetString(923012));
            builder.AppendLine(StringTable.GetString(34282));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed text of entry 21958, independent of any state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.GetString(21958);
        }

        /// <summary>
        /// Returns a new empty builder on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// This method and the three below it return "" for any input and never touch the
        /// component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetServerCer()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer2(string oriData, string oriSign, string p10Data)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignDataOnServer(string dataToBeSigned, short p7flag)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetRandomData(int length)
        {
            return "";
        }

        /// <summary>
        /// Prepares state only and does not create the COM component, so CAInit must still be
        /// called before any component-using method. The two configuration strings are read once
        /// here and stay fixed for the instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaCertificateProvider()
        {
            this.progIds = new string[] { "", "" };
            this.caComponent = null;
            this.signCertConfig = StringTable.GetString(923220);
            this.encryptCertConfig = StringTable.GetString(924648);
            this.pinCode = "";
        }
    }
}
