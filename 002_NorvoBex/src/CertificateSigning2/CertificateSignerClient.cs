/*
 * Wraps a COM object, created from a CLSID taken from the string table, and exposes it through the
 * base class's certificate API: reading certificate fields, signing, verifying, and encrypting or
 * decrypting a session key. CAInit must run first, because every later call goes through caObject
 * by late-bound InvokeMember and fails with a NullReferenceException while it is null. Most public
 * getters first call SetCallParameters and then one of QueryCertificate, GetCertField,
 * SignWithCertificate or VerifySignature. Those helpers all run one setup member with the stored
 * paramName, paramIndex and paramValue before the actual member, so the fields act as shared state
 * between calls. DataVerifyOnServer alone uses a NetONEX SVS client instead of caObject, and the
 * EpClient members only assemble script text from string-table entries.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Services;
using System.Windows.Forms;
using System.IO;
using NetONEX;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CertificateSigning2
{
	class CertificateSignerClient : MachineIdentity.HardwareFingerprintProvider
	{
		#region ***声明***
		/// <summary>
		/// Set only by CAInit and cleared by CAClose; all InvokeMember calls reflect over its
		/// runtime type, so its members are resolved by name at call time.
		/// </summary>
		object caObject = null; //全局构造对象
		string[] progIds;
		/// <summary>
		/// These three values are the arguments of the setup member (table entry 94914) that runs
		/// before every certificate query, field read, signature and verification.
		/// </summary>
		string paramName;
		string paramValue;
		int mode;
		int paramIndex;

		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateSignerClient()
		{
			// paramValue gets a table default here, and SetCallParameters never overwrites it with
			// an empty string, so calls that pass "" keep this default.
			progIds = new string[] { ResourceStrings.StringTable.GetString(48170), ResourceStrings.StringTable.GetString(109282) };
			paramName = "";
			paramValue = ResourceStrings.StringTable.GetString(109340);
			mode = 0;
			paramIndex = 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the same array instance held in progIds, so a caller that changes an element
			// changes what later calls see.
			return progIds;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int flag)
		{
			try
			{
				// Any exception from resolving or instantiating the class is swallowed and
				// reported as 0; 1 means caObject now holds a live instance.
				Type type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(94838)));
				caObject = Activator.CreateInstance(type);
				return 1;
			}
			catch (Exception e)
			{
				return 0;
			}
	    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// After this, every method that touches caObject throws until CAInit is called again.
			caObject = null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int index, string name, string value)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return 0;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCallParameters(string name, int index, string value)
		{
			// A null or empty name or value is ignored and the previous field value stays. For
			// example, SetCallParameters(x, 0, "") replaces paramName but keeps paramValue as the
			// constructor default.
			if (name != null && name != "")
			{
				paramName = name;
			}
			if (index.ToString() != "")
			{
				paramIndex = index;
			}
			if (value != null && value != "")
			{
				paramValue = value;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string QueryCertificate(int certType)
		{
			// Starts as an empty string so that the setup-failure branch returns "".
			object obj = "";
			Type type = caObject.GetType();
			string name = ResourceStrings.StringTable.GetString(94914);
			System.Reflection.BindingFlags invokeAttr = System.Reflection.BindingFlags.InvokeMethod;
			object target = caObject;
			object[] args = new object[] { paramName, paramIndex, paramValue };
			object obj2;
			// The setup member's return is converted with Convert.ToInt32; any nonzero value is
			// treated as failure.
			obj2 = type.InvokeMember(name, invokeAttr, null, target, args);
			if (Convert.ToInt32(obj2) != 0)
			{
				object obj3;
				obj3 = caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(94938), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
				// On setup failure, the text from member 94938 is shown in a message box and the
				// method returns an empty string instead of querying.
				MessageBox.Show(obj3.ToString());
				return obj.ToString();
			}
			else
			{
				Type type2 = caObject.GetType();
				string name2 = ResourceStrings.StringTable.GetString(94978);
				System.Reflection.BindingFlags invokeAttr2 = System.Reflection.BindingFlags.InvokeMethod;
				object target2 = caObject;
				args = new object[] { certType };
				// The requested certificate kind is passed straight through; callers in this class
				// use 2 and 1.
				obj = type2.InvokeMember(name2, invokeAttr2, null, target2, args);
				// A nonzero status from member 95002 after the query makes the method show member
				// 94938's text. The query's result is still returned either way.
				if (Convert.ToInt32(caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(95002), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null)) != 0)
				{
					object obj4;
					obj4 = caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(94938), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
					MessageBox.Show(obj4.ToString());
				}
				return obj.ToString();
			}
		 }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetCertField(string cert, int fieldId)
		{
			object obj = "";
			Type type = caObject.GetType();
			string name = ResourceStrings.StringTable.GetString(94914);
			System.Reflection.BindingFlags invokeAttr = System.Reflection.BindingFlags.InvokeMethod;
			object target = caObject;
			object[] args = new object[] { paramName, paramIndex, paramValue };
			object obj2;
			obj2 = type.InvokeMember(name, invokeAttr, null, target, args);
			// Same setup check as QueryCertificate, but on failure it returns an empty string
			// without displaying anything.
			if (Convert.ToInt32(obj2) != 0)
			{
				object obj3;
				obj3 = caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(94938), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
				return obj.ToString();
			}
			else
			{
				Type type2 = caObject.GetType();
				string name2 = ResourceStrings.StringTable.GetString(95044);
				System.Reflection.BindingFlags invokeAttr2 = System.Reflection.BindingFlags.InvokeMethod;
				object target2 = caObject;
				// The certificate text and a numeric field id go to member 95044; the getters
				// below ask for ids 2, 15, 12 and 20.
				args = new object[] { cert, fieldId };
				obj = type2.InvokeMember(name2, invokeAttr2, null, target2, args);
				if (Convert.ToInt32(caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(95002), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null)) != 0)
				{
					object obj4;
					obj4 = caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(94938), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
				}
				return obj.ToString();
			}
	    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string SignWithCertificate(string data, int flag)
		{
			object obj = "";
			Type type = caObject.GetType();
			string name = ResourceStrings.StringTable.GetString(94914);
			System.Reflection.BindingFlags invokeAttr = System.Reflection.BindingFlags.InvokeMethod;
			object target = caObject;
			object[] args = new object[] { paramName, paramIndex, paramValue };
			object obj2;
			// Signing follows the same pattern as QueryCertificate: setup, a message and "" on
			// failure, otherwise member 95076 with the data and flag.
			obj2 = type.InvokeMember(name, invokeAttr, null, target, args);
			if (Convert.ToInt32(obj2) != 0)
			{
				object obj3;
				obj3 = caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(94938), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
				MessageBox.Show(obj3.ToString());
				return obj.ToString();
			}
			else
			{
				Type type2 = caObject.GetType();
				string name2 = ResourceStrings.StringTable.GetString(95076);
				System.Reflection.BindingFlags invokeAttr2 = System.Reflection.BindingFlags.InvokeMethod;
				object target2 = caObject;
				args = new object[] { data, flag };
				obj = type2.InvokeMember(name2, invokeAttr2, null, target2, args);
				if (Convert.ToInt32(caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(95002), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null)) != 0)
				{
					object obj4;
					obj4 = caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(94938), System.Reflection.BindingFlags.InvokeMethod, null, caObject, null);
					MessageBox.Show(obj4.ToString());
				}
				return obj.ToString();
			}
	    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string VerifySignature(string data, string certificate, string signature, int flag)
		{
			Type type = caObject.GetType();
			string name = ResourceStrings.StringTable.GetString(94914);
			System.Reflection.BindingFlags invokeAttr = System.Reflection.BindingFlags.InvokeMethod;
			object target = caObject;
			object[] args = new object[] { paramName, paramIndex, paramValue };
			object obj;
			// The setup result is stored but not examined, so member 95102 is invoked regardless
			// of it.
			obj = type.InvokeMember(name, invokeAttr, null, target, args);
			Type type2 = caObject.GetType();
			string name2 = ResourceStrings.StringTable.GetString(95102);
			System.Reflection.BindingFlags invokeAttr2 = System.Reflection.BindingFlags.InvokeMethod;
			object target2 = caObject;
			args = new object[] { data, certificate, signature, flag };
			obj = type2.InvokeMember(name2, invokeAttr2, null, target2, args);
			// ToString on the returned object throws if the member returns null; DataVerify
			// catches that case.
			return obj.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// Every getter resets the call parameters to entry 95140, index 0, and the kept
				// paramValue before querying.
				SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
				object obj = QueryCertificate(2);
				// An empty certificate string, which also comes back when setup fails,
				// short-circuits to "" without calling GetCertField.
				if (obj.ToString() != "") return GetCertField(obj.ToString(), 2);
				return "";
			}
			catch (Exception e)
			{
				return "";
			}		
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
				object obj = QueryCertificate(2);
				// Unlike GetCertSN, an empty certificate is still passed to GetCertField; only
				// exceptions are mapped to "".
				return GetCertField(obj.ToString(), 15);
			}
			catch (Exception e)
			{
				return "";
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
				object obj = QueryCertificate(2);
				// Substring(0, 6) throws if field 12 is shorter than six characters, and the catch
				// then returns "".
				string i = GetCertField(obj.ToString(), 12).Substring(0, 6);
				string o = ResourceStrings.StringTable.GetString(95152) + i;
				// The prefixed string is cut as 4, 2 and 2 characters joined by hyphens. It needs
				// at least eight characters, or Substring throws and the method returns "".
				string p = o.Substring(0, 4) + '-' + o.Substring(4, 2) + '-' + o.Substring(6, 2);
				return p;
			}
			catch (Exception e)
			{
				return "";
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string filter)
		{
			// There is no try block here, so COM or reflection exceptions reach the caller.
			SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
			object obj = QueryCertificate(2);
			return GetCertField(obj.ToString(), 20);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
			// Returns the raw certificate text of kind 2, or "" when setup fails.
			return QueryCertificate(2);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			//证书签名
			SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
			// Always signs with flag 0 under the parameters set on the line above.
			return SignWithCertificate(data, 0);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signature, string certificate, short dataType, string option, short flag, short mode)
		{
			//证书验证签名
			try
			{
				SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
				string result = VerifySignature(data, certificate, signature, 0);
				// A result equal to entry 968 maps to entry 4098. Any other result, or an
				// exception in verification, maps to entry 968.
				if (result == ResourceStrings.StringTable.GetString(968)) return ResourceStrings.StringTable.GetString(4098);
				return ResourceStrings.StringTable.GetString(968);
			}
			catch
			{
				return ResourceStrings.StringTable.GetString(968);
			}
	    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string EncodeBase64(object data)
		{
			if (data != null)
			{
				// A null input returns null without creating the NetONEX object; other inputs go
				// to Base64XClass.EncodeBytes as an object.
				NetONEX.Base64X base64X = new NetONEX.Base64XClass();
				return base64X.EncodeBytes(data);
			}
			else return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string certificate, string signature)
		{
			//SVS签名验签
			string cert = certificate;
			string sign = signature;
			NetONEX.SVSClientXClass SVS_Utils = new NetONEX.SVSClientXClass();
			// Server address comes from the string table and the port is fixed at 9188.
			SVS_Utils.ServerAddress = ResourceStrings.StringTable.GetString(95160);
			SVS_Utils.ServerPort = 9188;
			NetONEX.CertificateCollectionXClass cert_coll = new NetONEX.CertificateCollectionXClass();
			cert_coll.Load();
			string encodedData = EncodeBase64(data);
			// The data is Base64-encoded before being sent, while the certificate and signature
			// are passed exactly as received.
			int flag = SVS_Utils.SVSVerifyPKCS1(cert, sign, encodedData);
			Console.WriteLine(ResourceStrings.StringTable.GetString(95190) + (flag == 200 ? ResourceStrings.StringTable.GetString(95232) : (ResourceStrings.StringTable.GetString(95214) + flag)));
			// A status of 200 returns entry 968; any other status is returned as its decimal text,
			// for example "500".
			if (flag == 200) return ResourceStrings.StringTable.GetString(968); else return flag.ToString();

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			//证书加密证书
			SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
			return QueryCertificate(1);
			
		 }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certPath)
		{
			//对称密钥加密
			if (File.Exists(certPath))
			{
				WriteLogFile(ResourceStrings.StringTable.GetString(95240));
				// The four table strings are removed from the file text before it is handed to
				// member 95274 together with the session key.
				var pk2 = File.ReadAllText(certPath).Replace(ResourceStrings.StringTable.GetString(7414), "").Replace(ResourceStrings.StringTable.GetString(7472), "");
				pk2 = pk2.Replace(ResourceStrings.StringTable.GetString(10504), "");
				pk2 = pk2.Replace(ResourceStrings.StringTable.GetString(10510), "");
				return caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(95274), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { sessionKey, pk2 }).ToString();
			}
			else
			{
				WriteLogFile(ResourceStrings.StringTable.GetString(95308));
				// When no file exists at certPath (File.Exists is also false for null or empty
				// paths), the kind-1 certificate from the COM object is used instead.
				SetCallParameters(ResourceStrings.StringTable.GetString(95140), 0, "");
				string result = QueryCertificate(1).ToString();
				return caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(95274), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { sessionKey, result }).ToString();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			// No setup call and no try block: the encrypted key goes straight to member 95342, and
			// any failure propagates.
			return caObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(95342), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { encryptedKey }).ToString();
		 }
		#region"自定义"
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Both branches emit 25 lines and share the first seven and the last nine. They differ
			// only in the eight lines in between and in the line after entry 101368.
			if (UseCustomLayOut)
			{
				script.AppendLine(ResourceStrings.StringTable.GetString(95376));
				script.AppendLine(ResourceStrings.StringTable.GetString(95552));
				script.AppendLine(ResourceStrings.StringTable.GetString(95990));
				script.AppendLine(ResourceStrings.StringTable.GetString(96644));
				script.AppendLine(ResourceStrings.StringTable.GetString(97342));
				script.AppendLine(ResourceStrings.StringTable.GetString(98054));
				script.AppendLine(ResourceStrings.StringTable.GetString(98470));
				script.AppendLine(ResourceStrings.StringTable.GetString(98596));
				script.AppendLine(ResourceStrings.StringTable.GetString(98964));
				script.AppendLine(ResourceStrings.StringTable.GetString(99330));
				script.AppendLine(ResourceStrings.StringTable.GetString(99598));
				script.AppendLine(ResourceStrings.StringTable.GetString(99864));
				script.AppendLine(ResourceStrings.StringTable.GetString(100260));
				script.AppendLine(ResourceStrings.StringTable.GetString(100498));
				script.AppendLine(ResourceStrings.StringTable.GetString(100746));
				script.AppendLine(ResourceStrings.StringTable.GetString(101368));
				script.AppendLine(ResourceStrings.StringTable.GetString(101654));
				script.AppendLine(ResourceStrings.StringTable.GetString(101954));
				script.AppendLine(ResourceStrings.StringTable.GetString(102346));
				script.AppendLine(ResourceStrings.StringTable.GetString(102770));
				script.AppendLine(ResourceStrings.StringTable.GetString(103266));
				script.AppendLine(ResourceStrings.StringTable.GetString(103692));
				script.AppendLine(ResourceStrings.StringTable.GetString(104252));
				script.AppendLine(ResourceStrings.StringTable.GetString(104498));
				script.AppendLine(ResourceStrings.StringTable.GetString(29008));
			}
			else
			{
				script.AppendLine(ResourceStrings.StringTable.GetString(95376));
				script.AppendLine(ResourceStrings.StringTable.GetString(95552));
				script.AppendLine(ResourceStrings.StringTable.GetString(95990));
				script.AppendLine(ResourceStrings.StringTable.GetString(96644));
				script.AppendLine(ResourceStrings.StringTable.GetString(97342));
				script.AppendLine(ResourceStrings.StringTable.GetString(98054));
				script.AppendLine(ResourceStrings.StringTable.GetString(98470));
				script.AppendLine(ResourceStrings.StringTable.GetString(105230));
				script.AppendLine(ResourceStrings.StringTable.GetString(105676));
				script.AppendLine(ResourceStrings.StringTable.GetString(106122));
				script.AppendLine(ResourceStrings.StringTable.GetString(106484));
				script.AppendLine(ResourceStrings.StringTable.GetString(106844));
				script.AppendLine(ResourceStrings.StringTable.GetString(107334));
				script.AppendLine(ResourceStrings.StringTable.GetString(107618));
				script.AppendLine(ResourceStrings.StringTable.GetString(107944));
				script.AppendLine(ResourceStrings.StringTable.GetString(101368));
				script.AppendLine(ResourceStrings.StringTable.GetString(108618));
				script.AppendLine(ResourceStrings.StringTable.GetString(101954));
				script.AppendLine(ResourceStrings.StringTable.GetString(102346));
				script.AppendLine(ResourceStrings.StringTable.GetString(102770));
				script.AppendLine(ResourceStrings.StringTable.GetString(103266));
				script.AppendLine(ResourceStrings.StringTable.GetString(103692));
				script.AppendLine(ResourceStrings.StringTable.GetString(104252));
				script.AppendLine(ResourceStrings.StringTable.GetString(104498));
				script.AppendLine(ResourceStrings.StringTable.GetString(29008));
			}
			return script;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();

			// Two fixed lines from the string table make up the object markup.
			script.AppendLine(ResourceStrings.StringTable.GetString(109064));
			script.AppendLine(ResourceStrings.StringTable.GetString(34074));
			return script;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			// Returns an empty builder, so callers append nothing for this part.
			return script;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName() { return ""; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType() { return ResourceStrings.StringTable.GetString(21958); }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetServerCer() { return ""; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer2(string data, string certificate, string signature) { return ""; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignDataOnServer(string data, short flag) { return ""; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetRandomData(int dataLen) { return ""; }

		#endregion
	}

}
