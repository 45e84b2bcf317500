/*
 * Builds an XML package from a source file, encrypts the file body with a key derived from a fresh
 * random value, and then checks its own output by decrypting and verifying it. The main method
 * validates its arguments, produces a time-stamp ciphertext of the random value by one of several
 * `timeStampService` routes, and streams the encrypted, Base64-encoded file into the `<签名结果>`
 * element. It then appends certificate, signature, hash and attribute tags and closes the XML.
 * After writing, it compares two certificate subjects, decrypts the package back to a temporary
 * file and runs `FileVerify`. The method returns the string "验证成功" on success and a Chinese error
 * message otherwise, so callers must compare the returned text. The legacy overload only forwards
 * its arguments to `AGB6FJHur` with two extra empty strings.
 */
using System;
using System.Web;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Management;
using System.Text;
using System.Diagnostics;

namespace MachineIdentity
{
    internal abstract partial class HardwareFingerprintProvider : NorvoBex.CABase
    {
        /// <summary>
        /// `NoInlining` stops the JIT from inlining this method, so it keeps its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFileMore(string oriFilePath, string outputFilePath, string pfxFilePath, int timeStampService, short sHashType, string gongsimingcheng, string zhengshuxuliehao, string jigoumingcheng,
            string unionpayxinxi, string bianshenqian, string yaoqiuqian, string yaoqiuhouzhuang, string productzhengshuID)
        {
            try
            {
                base.Trace("开始加密压缩文件方法");
                base.Trace("CreateLastTBFileWithOutBM（原文件,输出文件,pfx证书文件,PathVerify,pfx证书密码,时间戳服务器IP,时间戳服务器端口,（0为SHA256，1为SM3），服务器公司名称，服务器证书序列号，服务器机构名称，服务器银联信息，变更前互认产品扫码二维码，变更后互认产品扫码二维码，变更后互认产品CB码）");

                // Only the two paths are checked here; `pfxFilePath` may be null or empty and is
                // passed on as given.
                if (string.IsNullOrEmpty(oriFilePath) || string.IsNullOrEmpty(outputFilePath))
                {
                    return "原文件或输出文件为空！";
                }
                base.Trace("判断原文件或输出文件是否为空，通过");
                // Only 0 and 1 are accepted. The trace text above pairs 0 with SHA256 and 1 with
                // SM3, and the value is later handed to `SignFile` and `FileVerify`.
                if (sHashType < 0 || sHashType > 1)
                {
                    return "签名摘要算法选择错误，只能为0或1！";
                }
                base.Trace("判断摘要算法，通过");

                // Four GUIDs with their dashes removed give 4 × 32 = 128 hex characters. That is
                // exactly the size of `rngSource` used to derive the encryption key below.
                string guid = System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "");
                base.Trace("获取随机量");

                // `guidHash` is used only at the end, joined with the source file hash in
                // `<源文件原文验签串>`.
                var guidHash = NorvoBex.ComFunction.HashStringNew(guid);
                base.Trace("获取hash");

                // The whole file is read into memory here just for its hash. The file is opened
                // and read again in chunks for encryption.
                byte[] orifilebyte = File.ReadAllBytes(oriFilePath);
                var orifileHex = NorvoBex.ComFunction.HashString(orifilebyte);
                base.Trace("生成源文件hex值");

                string encryptSK = "";
                // The cast wraps values outside the short range, so for example 65537 becomes 1
                // and selects the branch for 1. Values that end up outside -1..3 match no branch,
                // leave `encryptSK` empty and return at the empty check below.
                timeStampService = (short)timeStampService;

                // This file is deleted before any work starts. The comparison near the end
                // therefore only runs if a copy exists again by then.
                string pfxFilePath11 = System.Windows.Forms.Application.StartupPath + "\\加密文件中间证书.pfx";
                try
                {
                    if (File.Exists(pfxFilePath11)) File.Delete(pfxFilePath11);
                }
                catch (Exception)
                {
                    base.Trace("删除加密文件中间证书.pfx失败，请确认该文件是否不存在或未被占用");
                    return "签名出错";
                }
                string Mid;
                if (timeStampService == -1)
                {
                    //不走时间时间戳协议
                    base.Trace("不走时间时间戳协议");
                    // Route -1 encrypts the random value once with the given pfx path, and no
                    // round-trip check is done.
                    encryptSK = this.GetEncryptSK(guid, pfxFilePath);

                }
                else if (timeStampService == 0)
                {
                    //走自建时间戳
                    return CreateLastTBFile(oriFilePath, outputFilePath, pfxFilePath, sHashType, gongsimingcheng, zhengshuxuliehao, jigoumingcheng,
                        unionpayxinxi, bianshenqian, yaoqiuhouzhuang, yaoqiuqian);
                }
                else if (timeStampService == 1)
                {
                    base.Trace("使用默认方式加密随机数");
                    // Route 1 encrypts with an empty key path, then decrypts the result to confirm
                    // it gives back the original 128-character value.
                    encryptSK = this.GetEncryptSK(guid, "");
                    base.Trace("获取guid加密密文");

                    var decryptSK = this.GetDecryptSK(encryptSK);
                    if (decryptSK != guid)
                    {
                        base.Trace("验证加密密文为随机数是否解密成功，失败");
                        return "签名失败：验证加密密文为随机数解密后的数据，与原数据不一致";
                    }

                }
                else if (timeStampService == 2)
                {
                    base.Trace("走用户时间戳");

                    base.Trace("根据用户提供的细则生成时间戳密文： " + pfxFilePath);
                    // Route 2 encrypts twice, first with the pfx path and then with a null path.
                    // One decryption must therefore yield the intermediate ciphertext `Mid`, not
                    // the original value.
                    encryptSK = Mid = this.GetEncryptSK(guid, pfxFilePath);
                    base.Trace("生成后的密文为：" + encryptSK);
                    encryptSK = this.GetEncryptSK(encryptSK, null);
                    base.Trace("用时间戳原文加密后的密文为：" + encryptSK);


                    base.Trace("根据密文生成时间戳明文： ");
                    var decryptSK = this.GetDecryptSK(encryptSK);
                    base.Trace("解密后的明文为：" + decryptSK);
                    if (decryptSK != Mid)
                    {
                        base.Trace("验证加密密文为随机数是否解密成功，失败");
                        return "密文解密比对不通过  ";
                    }
                }
                else if (timeStampService == 3)
                {
                    base.Trace("走用户时间戳");

                    // Route 3 reverses route 2's order. It encrypts with a null path, checks that
                    // decryption gives the random value back, and only then encrypts again with
                    // the pfx path.
                    encryptSK = Mid = this.GetEncryptSK(guid, null);
                    base.Trace("根据用户提供的中间密文解密对比");
                    var decryptSK = this.GetDecryptSK(Mid);
                    if (decryptSK != guid)
                    {
                        base.Trace("密文解密比对不通过    ");
                        return "密文解密比对不通过  ";
                    }
                    base.Trace("根据用户提供的细则生成时间戳密文： " + pfxFilePath);
                    encryptSK = this.GetEncryptSK(encryptSK, pfxFilePath);
                }
                // This also catches any `timeStampService` value that no branch handled.
                if (string.IsNullOrEmpty(encryptSK))
                {
                    base.Trace("获取时间戳服务器返回密文，失败");
                    return "获取时间戳服务器返回密文失败.";
                }

                string strPass = String.Format("标明时间（%s）返回证书密文：", new object[0]);
                base.Trace(strPass);

                strPass = String.Format("标明时间（%s）返回证书密文：", new object[0]);
                base.Trace(strPass);
                if (System.IO.File.Exists(outputFilePath))
                {
                    base.Trace("文件存在，可能被占用，删除...");
                    try
                    {
                        File.Delete(outputFilePath);
                    }
                    catch (Exception err)
                    {
                        base.Trace("err: 删除文件失败，请确认该文件不存在或未被占用 ");
                        base.Trace("验证失败" + err.Message);
                        return "生成压缩文件失败，请确认输出文件是否不存在或未被占用";
                    }
                }
                // The temporary file receives the same Base64 ciphertext as `<签名结果>`. Its hash
                // becomes `<压缩后的文件签名MD5>`, and the file is deleted straight after hashing.
                string outputFilePathTemp = outputFilePath + "temp.xml";
                System.IO.FileStream Fs2 = System.IO.File.Open(outputFilePath, FileMode.Create, FileAccess.Write);
                System.IO.FileStream Fs = System.IO.File.Open(outputFilePathTemp, FileMode.Create, FileAccess.Write);


                base.Trace("打开文件成功，生成压缩文件，把压缩所需东西一次写入");

                //加上xml表头
                WriteString(Fs2, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
                WriteString(Fs2, "<root>");
                // The tags are written in a fixed order, and that order is the layout of the
                // package.
                WriteTag(Fs2, "<公司名称>", gongsimingcheng);
                WriteTag(Fs2, "<所属组织机构名称>", zhengshuxuliehao);
                WriteTag(Fs2, "<证书序列号>", this.GetCertSN());
                strPass = String.Format("2、写入签名结果：%s", new object[0]);
                base.Trace(strPass);

                WriteString(Fs2, "<签名结果>");

                // `hProv` must stay zero until a call succeeds, because the zero check below is
                // the only failure test for the chain.
                IntPtr hProv = IntPtr.Zero;
                base.Trace("开始获取CryptAcquireContext句柄");
                // Each CryptAcquireContextW call is tried with the next flag set only when the
                // previous one fails. If the last call also fails, hProv stays zero and the method
                // stops before any payload is written.
                if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, 0) == false)
                {
                    if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, CryptFlags) == false)
                    {
                        if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, KeyLengthFlags) == false)
                        {
                            if (CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, wP8xIdaad) == false)
                            {
                                CryptAcquireContextW(ref hProv, null, null, EncryptionFlags, wP8xIdaad);
                            }
                        }
                    }
                }
                if (hProv == IntPtr.Zero)
                {
                    Fs.Close();
                    Fs2.Close();
                    base.Trace("获取CryptAcquireContext句柄失败");
                    return "签名出错";
                }

                base.Trace("获取CryptAcquireContext句柄成功");
                IntPtr hKey = IntPtr.Zero;
                IntPtr hHash = IntPtr.Zero;
                // Each step runs only if all the previous ones succeeded. The hash is destroyed
                // right after key derivation whether or not it succeeded.
                bool keyOk = CryptCreateHash(hProv, HashAlgorithmId, 0, 0, ref hHash);
                var rngSource = new byte[128];
                // A 128-character value fills all 128 bytes. The same `guid` is later given to
                // `DecryptFile`, which lets the key be rebuilt for the self-check.
                for (int i = 0; i < guid.Length; i++)
                {
                    rngSource[i] = (byte)guid[i];
                }
                keyOk = keyOk && CryptHashData(hHash, rngSource, (uint)rngSource.Length, 0);
                keyOk = keyOk && CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0, ref hKey);
                CryptDestroyHash(hHash);
                if (!keyOk)
                {
                    if (hKey != IntPtr.Zero) CryptDestroyKey(hKey);
                    CryptReleaseContext(hProv, 0);
                    Fs.Close();
                    Fs2.Close();
                    base.Trace("生成加密密钥失败");
                    return "签名出错";
                }

                // Each read takes 768 bytes. The 9 spare bytes up to 777 give the final
                // `CryptEncrypt` call room to enlarge `count` with padding.
                int BLOCK_SIZE = 777;
                byte[] buff = new byte[BLOCK_SIZE];
                // If `Base64Enc` emits standard Base64, a full 777-byte block becomes 1036
                // characters, which fits in 1200.
                byte[] buff2 = new byte[1200];
                int count = 0;
                int total = 0;
                // The length is taken before reading, and the running `total` is compared to it to
                // decide which chunk is final.
                long _totalBytes = new System.IO.FileInfo(oriFilePath).Length;
                FileStream Fs1 = File.Open(oriFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // For a 2000-byte file the reads return 768, 768 and 464 bytes, and only the third
                // reaches 2000 and is encrypted with final set. An empty file breaks out at once,
                // so `<签名结果>` stays empty.
                do
                {
                    count = Fs1.Read(buff, 0, 768);
                    if (count == 0) //读到尾
                    {
                        break;
                    }
                    total += count;
                    bool encOk;
                    if (total < _totalBytes)
                        encOk = CryptEncrypt(hKey, IntPtr.Zero, false, 0, buff, ref count, BLOCK_SIZE);
                    else
                        encOk = CryptEncrypt(hKey, IntPtr.Zero, true, 0, buff, ref count, BLOCK_SIZE); // 文件读完
                    if (!encOk)
                    {
                        Fs1.Close();
                        Fs.Close();
                        Fs2.Close();
                        CryptDestroyKey(hKey);
                        CryptReleaseContext(hProv, 0);
                        base.Trace("加密文件数据失败");
                        return "签名出错";
                    }
                    // `count` is replaced by the length of the encoded text, so both streams get
                    // exactly the Base64 output.
                    count = NorvoBex.ComFunction.Base64Enc(buff, buff2, count);
                    Fs2.Write(buff2, 0, count);
                    Fs.Write(buff2, 0, count);
                } while (total < _totalBytes);

                Fs1.Close();
                // The temporary stream must be closed before `HashFile` reads it further down.
                Fs.Close();

                if (hKey != IntPtr.Zero) CryptDestroyKey(hKey);
                if (hProv != IntPtr.Zero) CryptReleaseContext(hProv, 0);
                WriteString(Fs2, "</签名结果>");
                strPass = String.Format("3、写入签名信息", new object[0]);
                base.Trace(strPass);

                // The signature covers the original file, not the encrypted body, and its hash is
                // stored beside it.
                string signResult = SignFile(oriFilePath, sHashType);
                WriteTag(Fs2, "<文件签名值>", signResult);
                WriteTag(Fs2, "<文件签名值Hex值>", NorvoBex.ComFunction.HashString(signResult));
                string certContent = NorvoBex.ComFunction.GetCertContent(pfxFilePath);
                WriteTag(Fs2, "<CA签名证书>", certContent);

                string certEncrypt = GetCertEncrypt();
                WriteTag(Fs2, "<CA制度签名>", certEncrypt);

                string certContext = GetCertConext();
                WriteTag(Fs2, "<CA签名证书明文>", certContext);
                WriteTag(Fs2, "<时间戳随机数密文>", encryptSK);
                WriteTag(Fs2, "<时间戳随机数Hex值>", NorvoBex.ComFunction.HashString(encryptSK));
                WriteTag(Fs2, "<时间戳函数名>", jigoumingcheng);
                WriteTag(Fs2, "<时间戳IP名>", unionpayxinxi);
                string certUnitName = this.GetCertUnitName();
                WriteTag(Fs2, "<时间戳端口名>", certUnitName);
                WriteTag(Fs2, "<签名算法名称>", productzhengshuID);
                // This single timestamp is mixed into the `<出源信息1>`, `<出源信息3>` and `<出源信息4>`
                // hashes. A verifier has to reproduce each one from `<打包时间>` plus the stored
                // fields.
                string packTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                WriteTag(Fs2, "<打包时间>", packTime);
                // The machine key is fetched twice. The hashed value comes from this first call,
                // while the tag gets the second.
                strPass = this.GetCurrentMachineKey();
                WriteTag(Fs2, "<本机标识码>", this.GetCurrentMachineKey());
                strPass = packTime + strPass;
                strPass = NorvoBex.ComFunction.HashString(strPass);
                WriteTag(Fs2, "<出源信息1>", strPass);
                WriteTag(Fs2, "<出源信息2>", bianshenqian);
                strPass = packTime + bianshenqian;
                strPass = NorvoBex.ComFunction.HashString(strPass);
                WriteTag(Fs2, "<出源信息3>", strPass);

                string strContent = guidHash + "#,#" + orifileHex;
                WriteTag(Fs2, "<源文件原文验签串>", strContent);
               
                string strTBMD5 = HashFile(outputFilePathTemp);
                System.IO.File.Delete(outputFilePathTemp);

                WriteTag(Fs2, "<压缩后的文件签名MD5>", strTBMD5);
                WriteTag(Fs2, "<文件内容>", "缝合怪");

                // The fields are joined with "、" and end with a fixed marker before encryption, so
                // the decrypted text can be split on that separator.
                string temp = strTBMD5 + "、"
                    + signResult + "、"
                    + jigoumingcheng + "、"
                    + unionpayxinxi + "、"
                    + certUnitName
                    + "、属性信息结束";
                string temp1 = EncryptStr("YOUR_ATTRIBUTE_ENCRYPTION_KEY", temp);
                WriteTag(Fs2, "<属性信息>", temp1);
                WriteTag(Fs2, "<变更前互认产品扫码二维码>", yaoqiuhouzhuang);
                WriteTag(Fs2, "<变更后互认产品扫码二维码>", yaoqiuqian);

                strPass = packTime + yaoqiuhouzhuang + yaoqiuqian;
                strPass = NorvoBex.ComFunction.HashString(strPass);
                WriteTag(Fs2, "<出源信息4>", strPass);
               
                WriteString(Fs2, "</root>");
                Fs2.Flush();
                // The package is complete at this point, and every later failure return leaves it
                // on disk.
                Fs2.Close();
                base.Trace("生成压缩文件成功");

                strPass = String.Format("生成压缩文件成功（%s）：###最后保存加密信2", new object[0]);
                base.Trace(strPass);
                try
                {
                    base.Trace("本机标识文件 " + pfxFilePath11);
                    if (File.Exists(pfxFilePath11))
                    {
                        base.Trace("本机标识文件已经存在，直接读取");
                        string tempx = File.ReadAllText(pfxFilePath11);
                        // A stored value that differs from the current certificate ciphertext
                        // stops the method with a dedicated message.
                        if (certEncrypt != tempx) //如果读取本机标识文件与这次的返回证书密文不一致，则认为修改了本机标识
                        {
                            base.Trace("标识文件与这次的返回证书密文不一致，则认为修改了本机标识文件");
                            return "标识文件与这次的返回证书密文不一致，则认为修改了本机标识文件";
                        }
                    }
                    else
                    {
                        base.Trace("不存在本机标识文件");
                    }
                }
                catch (Exception err)
                {
                    base.Trace("判断本机标识文件异常");
                    base.Trace("err: 判断本机标识文件失败，请重试  " + err.Message + "StackTrace: " + err.StackTrace);
                    return "判断本机标识文件失败，可能被占用，请重试";
                }

                base.Trace("解压验证");
                // Both values are loaded as X509 certificates from their default-encoded bytes,
                // and their subjects must match. A parse failure returns "解析证书失败".
                string stmUnZip = certContext;
                string stmUnZip1 = certEncrypt;
                string time1 = "";
                string time2 = "";
                string strRet = "";
                try
                {
                    base.Trace("读取加密文件的证书 " + stmUnZip);
                    byte[] btSign2 = System.Text.Encoding.Default.GetBytes(stmUnZip);

                    //证书  
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert2 =
                            new System.Security.Cryptography.X509Certificates.X509Certificate2(btSign2);
                    time1 = cert2.Subject;

                    byte[] btSign3 = System.Text.Encoding.Default.GetBytes(stmUnZip1);

                    //证书  
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert3 =
                            new System.Security.Cryptography.X509Certificates.X509Certificate2(btSign3);
                    time2 = cert3.Subject;

                    if (time1 != time2)
                    {
                        base.Trace("公司名称 或证书序列号 与票据字段不符");
                        return "公司名称 或证书序列号 与票据字段不符";
                    }
                }
                catch (Exception err)
                {
                    base.Trace("err: 解析证书失败  " + err.Message + "StackTrace: " + err.StackTrace);
                    return "解析证书失败";
                }
                base.Trace("读取文件");

                //读取xml
                string outputFilePathTemp1 = outputFilePath + "temp.xml";
                if (this.DecryptFile(outputFilePath, outputFilePathTemp1, guid, null) == true)
                {
                    base.Trace("解密文件成功，开始验证签名");
                    // Only the exact text "验证成功" counts as success. Any other result falls
                    // through, deletes the temporary file and ends in the shared error return.
                    strRet = FileVerify(outputFilePathTemp1, stmUnZip, signResult, sHashType, null, 0, 1);
                    if (strRet == "验证成功")
                    {
                        System.IO.File.Delete(outputFilePathTemp1);
                        // The trace shows only asterisks of the same length, 128, instead of the
                        // random value.
                        string Strtemp1 = "原随机数：" + new string('*', guid.Length);
                        base.Trace(Strtemp1);
                        strPass = String.Format("文件验证通过，大小：%d字节", new object[0]);
                        base.Trace(strPass);
                        return "验证成功";
                    }

                }
                System.IO.File.Delete(outputFilePathTemp1);

                base.Trace("验证失败");
            }

            catch (Exception err)
            {
                // Any exception, including from file reads or the native calls, is logged here and
                // ends in the shared "签名出错" return.
                base.Trace("err: 签名失败 " + err.StackTrace + err.ToString());
            }
            return "签名出错";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CreateLastTBFileLegacy(string oriFilePath, string outputFilePath, string pfxFilePath, string pfxPassword, string timeStampIp, string timeStampPort, string gongsimingcheng, string zhengshuxuliehao,
            int hashType, string jigoumingcheng, string unionpayxinxi, string bianshenqian, string yaoqiuqian, string productzhengshuID)
        {
            // The two trailing empty strings fill `AGB6FJHur`'s extra parameters, and its integer
            // result is returned unchanged.
            return AGB6FJHur(oriFilePath, outputFilePath, pfxFilePath, pfxPassword, timeStampIp, timeStampPort, gongsimingcheng, zhengshuxuliehao,
            hashType, jigoumingcheng, unionpayxinxi, bianshenqian, yaoqiuqian, productzhengshuID, "", "");
        }
    }
}
