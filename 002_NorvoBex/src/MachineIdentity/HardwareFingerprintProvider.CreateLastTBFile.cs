/*
 * Builds a digital envelope for a source file. A random 128-character session key is wrapped as
 * Flag selects through GetEncryptSK, with round-trip checks through GetDecryptSK, and is used
 * through the Windows CryptoAPI to encrypt the file in chunks that are Base64-written to the
 * destination. Header records come before the ciphertext, and signature, certificate, key, hash
 * and MAC fields follow it, all written through AddEncLine or AddEncField on one open stream.
 * After closing the envelope the method checks certificate consistency, then decrypts and verifies
 * its own output, returning that verification's result on success and an error string on every
 * other path; Flag 0 instead hands the whole job to CreateOldTBFile.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;





using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Windows.Forms;
namespace MachineIdentity
{
	abstract partial class HardwareFingerprintProvider : NorvoBex.CABase
	{

		/// <summary>
		/// 对文件加密并将文件做数据完整性摘要
		/// </summary>
		/// <param name="fSrcFile">待加密的文件路径</param>
		/// <param name="fDestFile">加密后输出的文件路径</param>
		/// <param name="CertFile">证书的路径</param>
		/// <param name="SignAlg">签名算法</param>
		/// <returns>结果信息</returns>

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CreateLastTBFile(string fSrcFile, string fDestFile, string CertFile, int Flag, short SignAlg, string PWD2, string TwiceSignPin2, string TwiceSignContainer2, string TwiceSignJTM2, string ClientKey, string UserId, string UserInfo)
		{
			// RandKey is the session key. It is built at the first step, used for key derivation
			// before encryption, and reused for the self-decrypt at the end.
			string RandKey = null;
			string SignValue = null;

			//要发送文件加密报文的文件流
			Stream readfilestream;
			// inFileName receives a digest of the source file's contents and FileSHA1 a digest of
			// RandKey; both are joined into KeyHashInfo near the end.
			string inFileName = null;
			string FileSHA1 = null;
			string EncFileType = null;
			string ExtranetCert = null;
			string PIN1 = null;

			// Every exception in the body is caught at the bottom, logged and turned into the
			// generic failure string, so callers only ever get a string back.
			try
			{
				WriteLogFile("[B04C29F5-B89A-4744-8036-F8184076542D]");
				WriteLogFile("[71F94AF0-8920-4d29-8E1C-FF1E9F4C9CDF]");
				WriteLogFile("pstrSourceFile=" + fSrcFile);

				if (string.IsNullOrEmpty(fSrcFile) || string.IsNullOrEmpty(fDestFile))
				{
					return "参数不能为空";
				}

				WriteLogFile("[7E09F366-C043-40bb-85CB-2458C5F96C84]");

				// Only SignAlg values 0 and 1 are accepted.
				if (SignAlg < 0 || SignAlg > 1)
				{
					return "参数 Flag 无效";
				}

				WriteLogFile("[7ED71FBC-A9BC-4beb-A0A7-D351FC000DB2]");
				// Four GUIDs with hyphens removed give 4 × 32 = 128 hex characters, which exactly
				// fill the 128-byte buffer used for key derivation.
				RandKey = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");



				WriteLogFile("[6D364911-E53C-4c43-89EA-73647D18C4AA]");
				FileSHA1 = NorvoBex.ComFunction.HashStringNew(RandKey);


				WriteLogFile("[6ACBCE57-FF40-487d-8F20-6BEAD64C8EF5]");

				//打开要读取的文件
				readfilestream = new FileStream(fSrcFile, FileMode.Open, FileAccess.Read);

				// The stream is hashed and closed here; the file is reopened separately for
				// encryption.
				inFileName = NorvoBex.ComFunction.HashString(readfilestream);
				readfilestream.Close();


				UpdateProgressBar("获取文件摘要完成", (decimal)5);


				WriteLogFile("[BC4C737A-4536-436f-8FC5-84D2DC7322F5]");
				EncFileType = "";
				Flag = (short)Flag;
				WriteLogFile("Flag=" + Flag.ToString());

				// reid.txt is removed before any key wrapping, so whatever the Flag 2 and 3 check
				// later finds there was written after this point; if it cannot be deleted the call
				// aborts.
				string fName = Application.StartupPath + "\\reid.txt";

				try
				{
					if (File.Exists(fName))
						File.Delete(fName);
				}
				catch (Exception erms)
				{
					WriteLogFile("读取文件失败，文件在其他位置打开或者无法删除");
					return "生成加密信封失败";
				}


				// Flag -1 wraps RandKey once with CertFile; Flag 0 returns the older format's
				// result; Flags 1 to 3 wrap and check round trips. Any other value leaves
				// EncFileType empty and is rejected by the empty check below.
				if (Flag == -1)
				{
					WriteLogFile("[971291B7-A03B-4e54-BBE6-156A26B96CAB]");
					EncFileType = GetEncryptSK(RandKey, CertFile);
				}
				else if (Flag == 0)
				{
					return CreateOldTBFile(fSrcFile, fDestFile, CertFile, SignAlg, PWD2, TwiceSignPin2, TwiceSignContainer2, TwiceSignJTM2, ClientKey, UserInfo, UserId);
				}
				else if (Flag == 1)
				{
					WriteLogFile("[5B2ACF26-928A-464a-AF26-418F9A003BE1]");
					EncFileType = GetEncryptSK(RandKey, "");
					WriteLogFile("[1CC54C48-188C-4260-AFEA-C119C2EB91F7]");
					// Flag 1 unwraps the wrapped key at once and aborts unless it reproduces
					// RandKey exactly.
					string DecryptKey = GetDecryptSK(EncFileType);
					if (DecryptKey != RandKey)
					{
						WriteLogFile("[A4E470E7-F9AA-478c-A262-95409306AA57]");
						return "解密对称密钥与加密对称密钥不完全一样";
					}
				}
				else if (Flag == 2)
				{

					
					WriteLogFile("[6ACBCE54-338D-4906-B457-38CDF614913C]");
					string t1, t2;

					// Flag 2 wraps twice, certificate layer first, then with a null target;
					// unwrapping the outer layer must give back the certificate-layer result t1,
					// not RandKey.
					t1 = EncFileType = GetEncryptSK(RandKey, CertFile);

					EncFileType = GetEncryptSK(EncFileType, null);


					WriteLogFile("[C2010C6F-825B-4e49-AE74-1406428CF820]");
					t2 = GetDecryptSK(EncFileType);

					//卡解出来的定长随机数是否一样
					if (t2 != t1)
					{
						WriteLogFile("[A4E470E7-F9AA-478c-A262-95409306AA57]");
						return "解密对称密钥与加密对称密钥不完全一样 2";
					}

				}
				else if (Flag == 3)
				{	

					WriteLogFile("[CB591ADB-AD7C-4822-B85B-26B960631805]");
					string t1, t2;
	

					// Flag 3 reverses the order: the null-target layer is checked against RandKey
					// first, and the certificate layer is added afterwards.
					t1 = EncFileType = GetEncryptSK(RandKey, null);

					WriteLogFile("[D28C8CB8-03A1-4c4b-8F52-EB0976FAD534]");
					t2 = GetDecryptSK(t1);

					//卡解出来的定长随机数是否一样
					if (t2 != RandKey)
					{
						WriteLogFile("[A4E470E7-F9AA-478c-A262-95409306AA57]");
						return "解密对称密钥与加密对称密钥不完全一样 3";
					}

					EncFileType = GetEncryptSK(EncFileType, CertFile);
				}
				
				if(string.IsNullOrEmpty(EncFileType))
				{
					WriteLogFile(ResourceStrings.StringTable.GetString(1424));
					return "加密对称密钥出错";
				}
				
				UpdateProgressBar("加密对称密钥完成", (decimal)10);


				PIN1 = string.Format(ResourceStrings.StringTable.GetString(1592));
				WriteLogFile(PIN1);


				PIN1 = string.Format(ResourceStrings.StringTable.GetString(1592));
				WriteLogFile(PIN1);


				// An existing destination is deleted first; if that fails the call stops before
				// writing anything.
				if (File.Exists(fDestFile))
				{
					WriteLogFile("[8AC14C48-4A3D-4b5d-9385-D6E0F6B3A6D7]");
					try
					{
						File.Delete(fDestFile);
					}
					catch (Exception e)
					{
						WriteLogFile("[42748B58-0239-41ea-BD68-C5217FEFCE38]");
						WriteLogFile(ResourceStrings.StringTable.GetString(1658) + e.Message + ResourceStrings.StringTable.GetString(1678) + e.StackTrace);
						return "删除文件失败";
					}
				}





				// The _Bak file receives the same Base64 ciphertext as fDestFile but none of the
				// header or trailer fields, and it is closed right after the loop, so the hash
				// recorded from it covers the ciphertext body alone.
				string pstrDestFileBak = fDestFile + "_Bak";
				FileStream fs = File.Open(fDestFile, FileMode.Create, FileAccess.Write);
				FileStream fs2 = File.Open(pstrDestFileBak, FileMode.Create, FileAccess.Write);

				WriteLogFile("[0A90FC77-021F-4a30-9D66-80200D74101E]");


                // Fixed digit-string records are written verbatim as the envelope's opening lines,
                // before the header fields.
                AddEncLine(fs, "35373432333937343432333434313232333034373932333432333034303839303837303031313234303934313233383933323333353330333734363539353734353637383330");
                AddEncLine(fs, "343633343033343036303834393038333430363533343134303139353637343530");


				AddEncField(fs, ResourceStrings.StringTable.GetString(1944), PWD2);
				AddEncField(fs, ResourceStrings.StringTable.GetString(1974), TwiceSignPin2);

				WriteLogFile("[197EAE3C-BF40-41b9-88E2-142E30A0845B]");
				AddEncField(fs, ResourceStrings.StringTable.GetString(2034), GetCertSN());
				PIN1 = string.Format("[87793D79-B037-408b-9D70-25F584FE26EA]");
				WriteLogFile(PIN1);

				AddEncLine(fs, ResourceStrings.StringTable.GetString(2120));



				WriteLogFile("==========开始座加密机链接==========");
				IntPtr hProv = IntPtr.Zero;

				// The nested ifs try successive CryptAcquireContextW flag sets, each only when the
				// one before failed, with a last attempt under a different provider type; success
				// is judged solely by hProv being non-zero.
				if(!CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, 0))
				if (!CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, CryptFlags))
				if (!CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, KeyLengthFlags))
				if(!CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, wP8xIdaad) )
					CryptAcquireContextW(ref hProv, null, null, EncryptionFlags, wP8xIdaad);

				if (hProv == IntPtr.Zero)
				{
					fs.Close();
					fs2.Close();
					return "生成加密信封失败";
				}

				WriteLogFile("==========座加密机链接完成==========");

				IntPtr hHash = IntPtr.Zero;
                IntPtr hKey = IntPtr.Zero;

				// The session key's characters are copied as bytes into the 128-byte buffer, the
				// whole buffer is hashed, and the key is derived from that hash; the hash handle
				// is only needed for derivation and is destroyed straight after.
				CryptCreateHash(hProv, HashAlgorithmId, 0, 0, ref hHash);
				byte[] b = new byte[128];
				for(int i=0;i<RandKey.Length;i++)
				{
					b[i] = (byte)RandKey[i];
				}
				CryptHashData(hHash, b, (uint)b.Length, 0);
				CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0, ref hKey);

				CryptDestroyHash(hHash);

				if (hKey == IntPtr.Zero)
				{
					CryptReleaseContext(hProv, 0);
					fs.Close();
					fs2.Close();
					return "生成加密信封失败";
				}


				// Each read takes at most 768 bytes into a 777-byte buffer, and CommBufLen tells
				// CryptEncrypt that capacity, leaving room for the final call to grow the data.
				// Base64 of 777 bytes is 1036 characters, within the 1200-byte output buffer.
				int CommBufLen = 777;
				byte[] DataBuf = new byte[CommBufLen];
				byte[] DataBase64Buf = new byte[1200];
                int Count = 0;
                int FileDataLen = 0;
				// FileLen decides which chunk is final. An empty source reads 0 bytes at once, so
				// the loop breaks without any CryptEncrypt call and no ciphertext is written.
				long FileLen = new FileInfo(fSrcFile).Length;
				UpdateProgressBar("加密文件开始", (decimal)20);
				FileStream filestream = File.Open(fSrcFile, FileMode.Open, FileAccess.Read, FileShare.Read);

                int i2 = 0;
				do
				{
					Count = filestream.Read(DataBuf, 0, 768);
					if (Count == 0)
						break;
					FileDataLen += Count;
					// Only the chunk that brings FileDataLen up to FileLen is encrypted with final
					// set to true, so finalisation happens once, at the end of the stream.
					if (FileDataLen < FileLen)
						CryptEncrypt(hKey, IntPtr.Zero, false, 0, DataBuf, ref Count, CommBufLen);
					else
						CryptEncrypt(hKey, IntPtr.Zero, true, 0, DataBuf, ref Count, CommBufLen);

					Count = NorvoBex.ComFunction.Base64Enc(DataBuf, DataBase64Buf, Count);
					fs.Write(DataBase64Buf, 0, Count);
					fs2.Write(DataBase64Buf, 0, Count);
					// Progress maps encryption onto 20 to 90 percent: after 500 of 1000 bytes it
					// is 500 × 70 / 1000 + 20 = 55. The bar is updated on the first chunk and then
					// every 50th, that is every 38,400 input bytes.
					decimal progress = ((decimal)FileDataLen) * (decimal)70 / FileLen + 20;
					if (i2 % 50 == 0)
					{
						UpdateProgressBar("加密文件中... 进度" + progress.ToString().Split('.')[0] + ResourceStrings.StringTable.GetString(2272), progress);		//更新进度条
					}
					i2++;
				} while (FileDataLen < FileLen);

				// fs2 is closed here so its content is complete before it is hashed; fs stays open
				// for the trailing fields.
				filestream.Close();
				fs2.Close();

				if (hKey != IntPtr.Zero)
					CryptDestroyKey(hKey);

				if (hProv != IntPtr.Zero)
					CryptReleaseContext(hProv, 0);

				// This marker separates the ciphertext from the trailing fields.
				AddEncLine(fs, "93456230768987867783376892456892540573740234578035420745153564");
				UpdateProgressBar("加密文件完成", (decimal)90);


				PIN1 = string.Format("[87AB963F-B9F0-4664-BFE7-0B7D7E5AA972]");
				WriteLogFile(PIN1);




				UpdateProgressBar("开始对加密文件进行签名", (decimal)92);


				WriteLogFile("[2E9874F3-3C92-4993-A857-072BDAE90453]" + fSrcFile);
				// The signature is computed over the plaintext source file, not the ciphertext,
				// and its hash is stored next to it.
				SignValue = SignFile(fSrcFile, SignAlg);
				
                AddEncField(fs, "934562334789879837598374895734858093485439873450893485345893485345", SignValue);
				AddEncField(fs, "93476097304956093876378649237599084593970948056973479873094384309", NorvoBex.ComFunction.HashString(SignValue));
				ExtranetCert = NorvoBex.ComFunction.GetCertContent(CertFile);
                AddEncField(fs, "47993084230948430943839430948690846080939430949680968630386809", ExtranetCert);

				// s is written as a field and reused twice later: it is compared with reid.txt for
				// Flags 2 and 3, and it is parsed as the second certificate in the subject check.
				string s = GetCertEncrypt();

                AddEncField(fs, "93487584984598730955098489799548509843908549725486589873894380934", s);


				string CertContext = GetCertConext();
                AddEncField(fs, ResourceStrings.StringTable.GetString(2674), CertContext);


                AddEncField(fs, "79348546853485439857043985749374589364", EncFileType);

                AddEncField(fs, ResourceStrings.StringTable.GetString(2736), NorvoBex.ComFunction.HashString(EncFileType));


                AddEncField(fs, "937948237895028952314957341298597430786298479858759872301098", TwiceSignContainer2);

                AddEncField(fs, "9677108230921078294732198420913729832989590379083492059", TwiceSignJTM2);
				
				string CertUnitName = GetCertUnitName();
                AddEncField(fs, "16473643071598739158467503709578239589264358920369051", CertUnitName);

				// SignTime is prefixed to the machine key, the client key and the user info plus
				// user id before each is hashed, tying those hash fields to this timestamp.
				string SignTime = DateTime.Now.ToString(ResourceStrings.StringTable.GetString(2852));
				AddEncField(fs, ResourceStrings.StringTable.GetString(2894), SignTime);

				PIN1 = GetCurrentMachineKey();
				AddEncField(fs, ResourceStrings.StringTable.GetString(2918), PIN1);
				PIN1 = SignTime + PIN1;
				PIN1 = NorvoBex.ComFunction.HashString(PIN1);
				AddEncField(fs, ResourceStrings.StringTable.GetString(2942), PIN1);

				AddEncField(fs, ResourceStrings.StringTable.GetString(2974), ClientKey);
				PIN1 = SignTime + ClientKey;
				PIN1 = NorvoBex.ComFunction.HashString(PIN1);
				AddEncField(fs, ResourceStrings.StringTable.GetString(2992), PIN1);

				// KeyHashInfo joins the digest of RandKey and the digest of the source file with a
				// separator from the string table.
				string KeyHashInfo = FileSHA1 + ResourceStrings.StringTable.GetString(3018) + inFileName;
				AddEncField(fs, ResourceStrings.StringTable.GetString(3028), KeyHashInfo);



				UpdateProgressBar("获取摘要完成", (decimal)94);


				string FileHash = HashFile(pstrDestFileBak);
				File.Delete(pstrDestFileBak);
                AddEncField(fs, "46786897452314679865876987234142534", FileHash);

                AddEncField(fs, "4957589457380294568346289237642986527463750234794599354", "256351059125165985312328757981327213954789125318593068");

				// MacSource chains the ciphertext hash, signature, container, JTM and unit name
				// with fixed separators; changing any of these values or their order changes the
				// MAC field written next.
				string MacSource = FileHash + "04d988f6ec460228beee66f286223de7" + SignValue + "04d988f6ec460228beee66f286223de7" + TwiceSignContainer2 + "04d988f6ec460228beee66f286223de7" + TwiceSignJTM2 + "04d988f6ec460228beee66f286223de7" + CertUnitName + "2hab90b02bndg42esdfwds2es2w";

				ExtranetCert = EncryptStr("MAC_KEY_PLACEHOLDER", MacSource);   //消息认证码密钥
                AddEncField(fs, ResourceStrings.StringTable.GetString(3210), ExtranetCert);

                AddEncField(fs, ResourceStrings.StringTable.GetString(3228), UserInfo);
                AddEncField(fs, ResourceStrings.StringTable.GetString(3248), UserId);
				PIN1 = SignTime + UserInfo + UserId;
				PIN1 = NorvoBex.ComFunction.HashString(PIN1);
				AddEncField(fs, ResourceStrings.StringTable.GetString(3274), PIN1);


				
				// The closing marker is written, then the stream is flushed and closed so the
				// self-decrypt below reads the complete file.
				AddEncLine(fs, "95479234870979314592140495729208457385393294058769085353808496383068");
				fs.Flush();
				fs.Close();

				WriteLogFile("关闭文件成功");


				UpdateProgressBar("设置文件时间戳开始", (decimal)95);
				PIN1 = string.Format("[C591F57B-2EA0-4554-90C3-85EAA4BA233F]");
				WriteLogFile(PIN1);


				// For Flags 2 and 3, reid.txt must match s exactly when present; a missing file is
				// only logged and the call goes on.
				if (Flag == 2 || Flag == 3)
				{
					try
					{
						WriteLogFile("准备读取数字签名的内容" + fName);
						if (File.Exists(fName))
						{
							WriteLogFile("读取数字签名内容成功");
							string value = File.ReadAllText(fName);

							if (s != value)
							{
								WriteLogFile("签名的内容不相同");
								WriteLogFile("从缓冲区中读到的内容是==========" + value);
								WriteLogFile("准备写入的内容是================" + s);
								return "签名原始报文被替换过，停止后续操作";
							}
						}
						else
						{
							WriteLogFile("指定的文件名不存在");
						}
					}
					catch (Exception e)
					{
						WriteLogFile("[12AA3119-5426-4bad-888B-4296BFA76378]");
						WriteLogFile("异常信息:" + e.Message + ResourceStrings.StringTable.GetString(1678) + e.StackTrace);
						return "获取第三方签名文件失败";
					}
				}

				// Except for Flag -1, CertContext and s are each parsed as an X509 certificate
				// from their Encoding.Default bytes and must have identical Subject strings; a
				// parse failure returns an error.
				if (Flag != -1)
				{
					WriteLogFile("[AE3A32E7-B5D1-4e57-8A59-2FCE38CEC058]");

					string certb1 = CertContext;
					string certb2 = s;
					string subject1 = "";
					string subject2 = "";

					try
					{
						WriteLogFile("签发的证书内容为" + certb1);
						byte[] certbyte1 = Encoding.Default.GetBytes(certb1);
						X509Certificate2 x5092 = new X509Certificate2(certbyte1);
						subject1 = x5092.Subject;


						byte[] certbyte2 = Encoding.Default.GetBytes(certb2);
						X509Certificate2 x509 = new X509Certificate2(certbyte2);
						subject2 = x509.Subject;



						if (subject1 != subject2)
						{
							WriteLogFile("[15D8ED36-A516-4a30-8353-B51F62D391CA]");
							return "签名的证书与加密的证书不匹配";
						}
					}
					catch (Exception e)
					{
						WriteLogFile("[CF813CB8-7B3F-43aa-B0ED-427B2DCC6A12]" + "异常信息:" + e.Message + ResourceStrings.StringTable.GetString(1678) + e.StackTrace);
						return "验证证书匹配出错";
					}
				}


				UpdateProgressBar("生成加密信封结束", (decimal)100);
				WriteLogFile("[5B6BA582-293D-45db-94A2-CDE210A97FEF]");
				// As a final self-test, the envelope is decrypted with RandKey into fDestFile +
				// ".jiemi.doc" and checked with FileVerify against CertContext and SignValue. Only
				// the "验证签名合法" result is returned as success, and the temporary file is deleted
				// either way.
				string outFile = fDestFile + ".jiemi.doc";
				if (DecryptFile(fDestFile, outFile, RandKey, (string)null))
				{
					WriteLogFile("[4BAD6E48-FDF7-4de9-903C-D29BF7011BD8]");
					string s1 = FileVerify(outFile, CertContext, SignValue, SignAlg, null, 0, 1);
					if (s1 == "验证签名合法")
					{
						File.Delete(outFile);

						PIN1 = string.Format("[7F2B7992-7694-44b9-B4FE-BBE85F86CA88]");
						WriteLogFile(PIN1);
						return s1;
					}

				}
				File.Delete(outFile);

				WriteLogFile(ResourceStrings.StringTable.GetString(1658));


			}
			catch (Exception e)
			{
				WriteLogFile("[02BD41F9-4026-4f29-8E9E-9CDA1DC745A7]" + "异常堆栈:" + e.StackTrace + ResourceStrings.StringTable.GetString(1678) + e.Message);
			}

			// Reached after a failed self-test or any caught exception.
			return "生成加密信封失败";
		}
	}
}
