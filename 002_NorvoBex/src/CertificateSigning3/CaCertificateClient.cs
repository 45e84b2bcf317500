/*
 * Wraps a COM certificate component, created late-bound from a CLSID, behind the
 * CertificateClientBase overrides, and calls every COM method by name through InvokeMember. CAInit
 * creates the component and stores it in the inherited CaObject. CertInit then uses CaObject to
 * set up the component and fetch a certificate, which it stores in the inherited CertContent.
 * GetEncryptSK and GetDecryptSK rely on both, so the calls must come in that order: CAInit, then
 * CertInit, then key encryption or decryption. DataVerifyOnServer creates its own separate COM
 * object on each call, and the remaining overrides return fixed or string-table text.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace CertificateSigning3
{
    internal class CaCertificateClient : CertificateClientBase
    {
        /// <summary>
        /// Filled once in the constructor, so GetProgID works even before CAInit has run.
        /// </summary>
        private string[] progIds;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
		{
			// Returns the field's own array rather than a copy, so a caller that changes an
			// element changes what every later call sees.
			return progIds;
		}


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			// An invalid GUID string or an unregistered class both throw inside this try block, so
			// either one produces the message box and a return of 0.
			try
			{
				Type caType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(141204)));
                CaObject = Activator.CreateInstance(caType);

				return 1;
			}
			catch (Exception ex)
			{
				// The error is shown to the user instead of being thrown, so the caller learns
				// only that the result was 0.
				MessageBox.Show(ex.Message);
				return 0;
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
            // After this, CertInit returns 0 because its catch block absorbs the
            // NullReferenceException, but GetEncryptSK and GetDecryptSK have no catch block and
            // will throw.
            CaObject = null;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string e, string i)
		{
			// Any exception from either COM call ends in a return of 0, and CertContent keeps
			// whatever value it had before.
			try
			{
				//初始化SVS客户端
                CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(154150), BindingFlags.InvokeMethod, null, CaObject, new object[] { ResourceStrings.StringTable.GetString(154182), ResourceStrings.StringTable.GetString(154198), ResourceStrings.StringTable.GetString(968) });
                //获取证书
                object certResult = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114658), BindingFlags.InvokeMethod, null, CaObject, new object[0]);
				// A result of more than 0 means the separator is present but not at the very
				// start. A separator at index 0, or no separator at all, sends the whole result to
				// the else branch.
				int separatorIndex = certResult.ToString().IndexOf(ResourceStrings.StringTable.GetString(114732));
				if (separatorIndex > 0)
				{
					// The same string-table entry is used here as a regular-expression pattern, so
					// any metacharacters in it take effect, and matching ignores case, unlike the
					// IndexOf test above.
					string[] parts = Regex.Split(certResult.ToString(), ResourceStrings.StringTable.GetString(114732), RegexOptions.IgnoreCase);
					// The loop bound of Length - 1 keeps parts[l + 1] in range, and the first pair
					// of equal neighbours wins. For parts [A, A, B], CertContent becomes A at l =
					// 0. If no two neighbours are equal, CertContent is left unchanged and the
					// method still returns 1.
					for (int l = 0; l < parts.Length - 1; l++)
					{
						if (parts[l] == parts[l + 1])
						{

							CertContent = parts[l];
							break;
						}
					}
				}
                else
                {
                    // Without a usable separator, the whole COM result becomes the certificate
                    // text.
                    CertContent = certResult.ToString();
                }

				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			// This COM object is independent of CaObject, so the method works without CAInit, and
			// a new instance is created on every call.
			Type svsType = null;
			object svsObject = null;
			try
			{
				svsType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(154230)));
				svsObject = Activator.CreateInstance(svsType);
                // The arguments are passed in the order e, d, i, which is not the order of the
                // parameters.
                object temp = svsObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114864), BindingFlags.InvokeMethod, null, svsObject, new object[] { e, d, i });
				// If the COM method returns anything other than a boxed Int32, the cast throws an
				// InvalidCastException, which neither catch clause handles, so it reaches the
				// caller.
				int verifyResult = (Int32)temp;
				// A result of 0 maps to one string-table entry, and every other value maps to a
				// second one.
				if (verifyResult == 0)
				{
					return ResourceStrings.StringTable.GetString(968);
				}
				else
				{
					return ResourceStrings.StringTable.GetString(4098);
				}
			}
			catch (TargetInvocationException ex)
			{
				// Reflection wraps an exception thrown by the COM method in a
				// TargetInvocationException, so the message shown comes from the inner exception.
				throw new Exception(ResourceStrings.StringTable.GetString(35360) + ex.InnerException.Message);
			}
			catch (COMException comEx)
			{
				// Prefers the inner exception's message when there is one, and otherwise uses the
				// COMException's own message.
				throw new Exception(ResourceStrings.StringTable.GetString(35360) + (comEx.InnerException != null ? comEx.InnerException.Message : comEx.Message));
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string d, string e)
		{
            // When e names an existing file, the server certificate is read from it, with two
            // string-table entries removed from the text. Otherwise the public certificate is
            // derived from CertContent. Both paths then query the certificate level, set mode 257
            // or 785 from the result, and encrypt d with that certificate. No exception in this
            // method is caught.
            if (File.Exists(e))
            {
                // SetenvAt is called with a different string-table value in each branch, and it
                // runs before any COM call on that path.
                SetenvAt(ResourceStrings.StringTable.GetString(154306));
                //读服务器加密证书 --- 用于加密本地的密钥
                string serverCert = File.ReadAllText(e).Replace(ResourceStrings.StringTable.GetString(7414), "").Replace(ResourceStrings.StringTable.GetString(7472), "");//服务端公钥证书
                //获取证书级数
                string certLevel = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114802), BindingFlags.InvokeMethod, null, CaObject, new object[] { serverCert.ToString(), 3 }).ToString();
                // This is an exact string comparison on the ToString of the COM result, so any
                // other value, including an unexpected one, falls through to the 785 branch.
                if (certLevel == ResourceStrings.StringTable.GetString(141470))
                {
                    //设置服务器加密证书 --- 单证书加密就默认证书2了
                    CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141512), BindingFlags.InvokeMethod, null, CaObject, new object[] { 257 });
                    //获取加密后KEY Base64
                    object encrypted = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141384), BindingFlags.InvokeMethod, null, CaObject, new object[] { serverCert.ToString(), d });
                    return encrypted.ToString();
                }
                else
                {
                    //设置服务器加密证书 --- 双证书加密
                    CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141512), BindingFlags.InvokeMethod, null, CaObject, new object[] { 785 });
                    //获取加密后KEY Base64
                    object encrypted = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141384), BindingFlags.InvokeMethod, null, CaObject, new object[] { serverCert.ToString(), d });
                    return encrypted.ToString();
                }
            }
            else
            {
                // File.Exists returns false for a null, empty or invalid path, so all of those
                // come here, and this branch needs CertInit to have set CertContent first.
                SetenvAt(ResourceStrings.StringTable.GetString(154338));
                //获取证书公钥用于加密
                object publicCert = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114908), BindingFlags.InvokeMethod, null, CaObject, new object[] { CertContent });
                //获取证书级数
                string certLevel = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(114802), BindingFlags.InvokeMethod, null, CaObject, new object[] { publicCert.ToString(), 3 }).ToString();
                if (certLevel == ResourceStrings.StringTable.GetString(141470))
                {
                    //设置服务器加密证书 --- 单证书加密就默认证书2了
                    CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141512), BindingFlags.InvokeMethod, null, CaObject, new object[] { 257 });
                    //获取加密后KEY Base64
                    object encrypted = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141384), BindingFlags.InvokeMethod, null, CaObject, new object[] { publicCert.ToString(), d });
                    return encrypted.ToString();
                }
                else
                {
                    //设置服务器加密证书 --- 双证书加密
                    CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141512), BindingFlags.InvokeMethod, null, CaObject, new object[] { 785 });
                    //获取加密后KEY Base64
                    object encrypted = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141384), BindingFlags.InvokeMethod, null, CaObject, new object[] { publicCert.ToString(), d });
                    return encrypted.ToString();
                }
            }
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			// Uses the certificate stored by CertInit together with d. It has no catch block, so a
			// failure in the COM call, or a CaObject left null, reaches the caller as an
			// exception.
			object decrypted = CaObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141556), BindingFlags.InvokeMethod, null, CaObject, new object[] { CertContent, d });
			return decrypted.ToString();
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder builder = new StringBuilder();
			// The inherited UseCustomLayOut flag chooses between two sequences of string-table
			// lines. Several entries appear in both sequences, in different positions.
			if (UseCustomLayOut)
			{
				// Each AppendLine adds the entry followed by Environment.NewLine, so the returned
				// builder holds one entry per line, in the order listed.
				builder.AppendLine(ResourceStrings.StringTable.GetString(141610));
				builder.AppendLine(ResourceStrings.StringTable.GetString(154370));
				builder.AppendLine(ResourceStrings.StringTable.GetString(155160));
				builder.AppendLine(ResourceStrings.StringTable.GetString(142302));
				builder.AppendLine(ResourceStrings.StringTable.GetString(142880));
				builder.AppendLine(ResourceStrings.StringTable.GetString(143262));
				builder.AppendLine(ResourceStrings.StringTable.GetString(143628));
				builder.AppendLine(ResourceStrings.StringTable.GetString(155312));
				builder.AppendLine(ResourceStrings.StringTable.GetString(155564));
				builder.AppendLine(ResourceStrings.StringTable.GetString(156144));
				builder.AppendLine(ResourceStrings.StringTable.GetString(145094));
				builder.AppendLine(ResourceStrings.StringTable.GetString(156406));
				builder.AppendLine(ResourceStrings.StringTable.GetString(146342));
				builder.AppendLine(ResourceStrings.StringTable.GetString(146758));
				builder.AppendLine(ResourceStrings.StringTable.GetString(147226));
				builder.AppendLine(ResourceStrings.StringTable.GetString(156776));
				builder.AppendLine(ResourceStrings.StringTable.GetString(157856));
				builder.AppendLine(ResourceStrings.StringTable.GetString(148614));
				builder.AppendLine(ResourceStrings.StringTable.GetString(158524));
            }
			else
			{
				builder.AppendLine(ResourceStrings.StringTable.GetString(154370));
				builder.AppendLine(ResourceStrings.StringTable.GetString(155160));
				builder.AppendLine(ResourceStrings.StringTable.GetString(149316));
				builder.AppendLine(ResourceStrings.StringTable.GetString(149972));
				builder.AppendLine(ResourceStrings.StringTable.GetString(158768));
				builder.AppendLine(ResourceStrings.StringTable.GetString(150822));
				builder.AppendLine(ResourceStrings.StringTable.GetString(159216));
				builder.AppendLine(ResourceStrings.StringTable.GetString(151622));
				builder.AppendLine(ResourceStrings.StringTable.GetString(159556));
				builder.AppendLine(ResourceStrings.StringTable.GetString(152592));
				builder.AppendLine(ResourceStrings.StringTable.GetString(159894));
				builder.AppendLine(ResourceStrings.StringTable.GetString(146342));
				builder.AppendLine(ResourceStrings.StringTable.GetString(146758));
				builder.AppendLine(ResourceStrings.StringTable.GetString(147226));
				builder.AppendLine(ResourceStrings.StringTable.GetString(156776));
				builder.AppendLine(ResourceStrings.StringTable.GetString(160388));
				builder.AppendLine(ResourceStrings.StringTable.GetString(148614));
				builder.AppendLine(ResourceStrings.StringTable.GetString(158524));
            }
			return builder;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Builds a new two-line builder on each call, so callers can modify it without
			// affecting later results.
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(ResourceStrings.StringTable.GetString(153638));
			builder.AppendLine(ResourceStrings.StringTable.GetString(160900));
			return builder;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns a new empty builder on each call.
			StringBuilder builder = new StringBuilder();
			return builder;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
            return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Returns a fixed string-table entry.
			return ResourceStrings.StringTable.GetString(21958);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetServerCer()
		{
            return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer2(string d, string e, string i)
		{
            return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignDataOnServer(string d, short e)
		{
            return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetRandomData(int d)
		{
            return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateClient()
        {
            GeneratedStubs.NoOpHelper.DoNothing();
            // These are the two entries that GetProgID later returns, in this order.
            progIds = new[] { ResourceStrings.StringTable.GetString(161104), ResourceStrings.StringTable.GetString(154072) };
        }
    }
}
