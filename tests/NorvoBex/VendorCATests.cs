using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using NorvoBex;
using Xunit;

namespace Security.Tests.Vendor
{
    /// <summary>
    /// Drives CA classes directly through CABase, bypassing CAInstance's EpDataVerify.
    /// </summary>
    public class VendorCATests
    {
        // The CA jobs of an Imp that drives a key control, on the stand-in's test key.
        [Theory]
        [InlineData(CACategory.SDLYCA)]
        [InlineData(CACategory.SZCA)]
        [InlineData(CACategory.JLCA)]
        public void KeyJobs_SignVerifyEnvelopeOpen(CACategory type)
        {
            // The key controls need an STA thread.
            Sta.Run(() =>
            {
                CABase ca = new CAInstance((int)type).DotNetCABase;
                // CAInit and CertInit answer 1 on success.
                Assert.Equal(1, ca.CAInit((int)type));
                Assert.Equal(1, ca.CertInit(0, "", ""));
                string cert = ca.GetCertConext();
                // GetCertConext gives the certificate as base64 DER, and GetCertSN gives its
                // serial in X509Certificate2's hex form.
                Assert.Equal(new X509Certificate2(Convert.FromBase64String(cert)).SerialNumber, ca.GetCertSN());

                string signature = ca.SignData("原文 data", 0);
                // Here "1" means valid and "0" invalid, the reverse of EpDataVerify.
                Assert.Equal("1", ca.DataVerify("原文 data", cert, signature, 0, "", 0, 0));
                byte[] tampered = Convert.FromBase64String(signature);
                // Flips one bit 20 bytes before the end of the encoded signature; the tampered
                // signature must then fail.
                tampered[tampered.Length - 20] ^= 0x01;
                Assert.Equal("0", ca.DataVerify("原文 data", cert, Convert.ToBase64String(tampered), 0, "", 0, 0));
                Assert.Equal("0", ca.DataVerify("other data", cert, signature, 0, "", 0, 0));

                // The key goes in as base64 with no certificate file, and opening the envelope
                // must give back the same text.
                string sk = ca.GetEncryptSK("MTIzNDU2Nzg5MA==", "");
                Assert.NotEqual("", sk);
                Assert.Equal("MTIzNDU2Nzg5MA==", ca.GetDecryptSK(sk));
            });
        }

        // JLCA envelopes to the key's certificate when no certificate file is given.
        [Fact]
        public void Jlca_EnvelopeWithoutCertFile_Opens()
        {
            Sta.Run(() =>
            {
                CABase ca = new CAInstance((int)CACategory.JLCA).DotNetCABase;
                ca.CAInit((int)CACategory.JLCA);
                string sk = ca.GetEncryptSK("MTIzNDU2Nzg5MA==", "");
                Assert.Equal("MTIzNDU2Nzg5MA==", ca.GetDecryptSK(sk));
            });
        }

        // HBNCA verifies on the server through SvsManager: a signature over Chinese text holds
        // for that text and no other.
        [Fact]
        public void HbncaVerifyOnServer_ChineseText()
        {
            string dir = Path.Combine(StandInServer.RepoRoot, "stubs", "testkey");
            X509Certificate2 key = new X509Certificate2(Path.Combine(dir, "testkey.pfx"), File.ReadAllText(Path.Combine(dir, "password.txt")).Trim());
            // The CMS is detached, so it holds no content; the verifier gets the text itself,
            // UTF-8 encoded.
            SignedCms cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes("合同 原文")), true);
            cms.ComputeSignature(new CmsSigner(key));
            string cert = Convert.ToBase64String(key.RawData), signature = Convert.ToBase64String(cms.Encode());
            CAInstance ca = new CAInstance((int)CACategory.HBNCA);
            // EpDataVerify answers "0" for a valid signature and "1" otherwise.
            Assert.Equal("0", ca.EpDataVerify("合同 原文", cert, signature));
            Assert.Equal("1", ca.EpDataVerify("合同 其他", cert, signature));
        }

        // FSCA verifies on the gateway named by appSettings CAVerifyURL and has no catch: with
        // nothing listening there, the proxy's WebException reaches the caller.
        [Fact]
        public void FscaVerifyOnServer_UnreachableGateway_Throws()
        {
            // Binding port 0 takes a free port. Stopping the listener right away leaves nothing
            // listening there.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key=\"CAVerifyURL\" value=\"http://127.0.0.1:"
                + port + "/AGWService.asmx\" /></appSettings></configuration>");
            // appSettings are read per AppDomain, so a new domain whose config is this file is how
            // the URL reaches the CA code.
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = config;
            AppDomain domain = AppDomain.CreateDomain("FSCA gateway", null, setup);
            try
            {
                domain.DoCallBack(VerifyOnFscaGateway);
                // Only the exception's type name comes back, as a string passed through SetData.
                Assert.Equal(typeof(WebException).FullName, domain.GetData("error"));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        // Runs in the domain whose config names the gateway; leaves the type of what was thrown.
        static void VerifyOnFscaGateway()
        {
            string error = "";
            try
            {
                new CAInstance((int)CACategory.FSCA).DotNetCABase.DataVerifyOnServer("data", "", "c2lnbmF0dXJl");
            }
            catch (Exception ex)
            {
                error = ex.GetType().FullName;
            }
            AppDomain.CurrentDomain.SetData("error", error);
        }
    }
}
