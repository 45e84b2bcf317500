using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using NorvoBex;
using EpCaControl = NorvoBex.EpCa;
using Xunit;

namespace Security.Tests.EpCa
{
    /// <summary>
    /// A copy of 002_NorvoBex/example (with NorvoBex.dll and VendorControls.dll in its bin/ and the test
    /// page Options.aspx) served on 18083, and the signature-verify stand-in on 18082.
    /// </summary>
    public sealed class EpCaSite : IDisposable
    {
        /// <summary>
        /// A new folder per fixture, so runs never share or overwrite each other's site.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "epca-site-" + Guid.NewGuid().ToString("N"));
        private readonly StandInServer verify;
        private readonly StandInServer site;

        public EpCaSite()
        {
            string example = Path.Combine(StandInServer.RepoRoot, "002_NorvoBex", "example");
            Directory.CreateDirectory(Path.Combine(Folder, "bin"));
            File.Copy(Path.Combine(example, "Default.aspx"), Path.Combine(Folder, "Default.aspx"));
            File.Copy(Path.Combine(example, "web.config"), Path.Combine(Folder, "web.config"));
            File.Copy(Path.Combine(StandInServer.RepoRoot, "tests", "EpCa", "Options.aspx"), Path.Combine(Folder, "Options.aspx"));
            string dlls = AppDomain.CurrentDomain.BaseDirectory;
            // NorvoBex.dll and VendorControls.dll are taken from the test's output folder, so the
            // site runs the builds under test.
            foreach (string dll in new[] { "NorvoBex.dll", "VendorControls.dll" })
                File.Copy(Path.Combine(dlls, dll), Path.Combine(Folder, "bin", dll));
            verify = new StandInServer("stubs/VerifyServer", 18082, "AGWService.asmx");
            site = new StandInServer(Folder, 18083);
        }

        public string Get(string page)
        {
            using (WebClient web = new WebClient())
            {
                web.Encoding = Encoding.UTF8;
                return web.DownloadString(site.BaseUrl + page);
            }
        }

        /// <summary>Posts the page back as the browser would: its hidden state fields plus the given values.</summary>
        public string PostBack(string page, NameValueCollection values)
        {
            NameValueCollection form = new NameValueCollection();
            // Picks up the hidden state fields whose names begin with "__", such as __VIEWSTATE.
            // Their values are HTML-encoded in the page and are decoded back.
            foreach (Match m in Regex.Matches(Get(page), "name=\"(__\\w+)\"[^>]*value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            // Add appends: a name in both collections would be posted with both of its values.
            form.Add(values);
            using (WebClient web = new WebClient())
                return Encoding.UTF8.GetString(web.UploadValues(site.BaseUrl + page, form));
        }

        public void Dispose()
        {
            // Both servers stop before the folder is deleted, since the site serves its files from
            // it.
            site.Dispose();
            verify.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class EpCaTests : IClassFixture<EpCaSite>
    {
        private static readonly int Fsca = (int)CACategory.FSCA;
        /// <summary>
        /// Names of the control's hidden fields. Each renders with id Ca_&lt;name&gt; and posts as
        /// Ca$&lt;name&gt;.
        /// </summary>
        private static readonly string[] Fields = { "OrgData", "CN", "SN", "DeviceNum", "PublicKey", "EPublicKey", "YXQ", "CK", "DS", "QZ" };
        private readonly EpCaSite site;

        public EpCaTests(EpCaSite site)
        {
            this.site = site;
        }

        [Fact]
        public void PageShowsTheScriptObjectsAndHiddenFieldsOfTheCAType()
        {
            string html = site.Get("Default.aspx?CAType=" + Fsca);
            Assert.Contains("EpCaObj.prototype.CAType = '" + Fsca + "';", html);
            // FSCA's script, its element ids prefixed with the control's client id
            Assert.Contains("GDCA_Pkcs7Sign", html);
            Assert.Contains("$$('Ca_DS').value=rtn", html);
            Assert.Contains("id='iWebOA'", html);
            // the site is at the web root: the control's and the PIN page's paths start with one slash
            Assert.Contains("codebase='/ActiveX/iweboa.cab'", html);
            Assert.Contains("window.showModalDialog('/pages/pwd.htm?id=", html);
            Assert.Contains(new CAInstance(Fsca).EpClientObj(), html);
            foreach (string field in Fields)
                Assert.Contains("<input type=\"hidden\" id=\"Ca_" + field + "\" name=\"Ca$" + field + "\" />", html);
            Assert.DoesNotContain("IsInstall", html);
            Assert.DoesNotContain("ReadWhitKey", html);
            Assert.DoesNotContain("ReadBlueKey", html);
            // BJCA's script closes every block it opens, so it parses
            string bjca = site.Get("Default.aspx?CAType=" + (int)CACategory.BJCA);
            Assert.Equal(bjca.Count(c => c == '{'), bjca.Count(c => c == '}'));
            // the seal server's settings of web.config, in the scripts of the CA types that read them
            Assert.Contains("var ip='127.0.0.1';var port='18084';", site.Get("Default.aspx?CAType=" + (int)CACategory.ZALROVEL));
            Assert.Contains("Ep_InitCloudStamp('http://127.0.0.1:18084/','example','example','example',signsn)", site.Get("Default.aspx?CAType=" + (int)CACategory.ZJSNCA));
        }

        [Fact]
        public void InstallCheckAndLockReadersAddTheirScriptAndObjects()
        {
            string html = site.Get("Options.aspx?CAType=" + Fsca);
            Assert.Contains("EpCaObj.prototype.IsInstall = function () {new ActiveXObject('OCXTOCHEN.OcxToChenCtrl.1');var ProgIDs='" + new CAInstance(Fsca).GetProgID() + "';", html);
            Assert.Contains("function ReadWhitKey()", html);
            Assert.Contains("id='EliteIVGetSerialNumber'", html);
            Assert.Contains("function ReadBlueKey()", html);
        }

        [Fact]
        public void IsVaildateHoldsOnlyForTheSignedOrgData()
        {
            string dir = Path.Combine(StandInServer.RepoRoot, "stubs", "testkey");
            X509Certificate2 key = new X509Certificate2(Path.Combine(dir, "testkey.pfx"), File.ReadAllText(Path.Combine(dir, "password.txt")).Trim());
            SignedCms cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes("合同 2024-001")));
            cms.ComputeSignature(new CmsSigner(key));
            NameValueCollection post = new NameValueCollection();
            post["Ca$OrgData"] = "合同 2024-001";
            post["Ca$PublicKey"] = Convert.ToBase64String(key.RawData);
            post["Ca$DS"] = Convert.ToBase64String(cms.Encode());

            Assert.Contains("IsVaildate: True", site.PostBack("Default.aspx?CAType=" + Fsca, post));
            // With the same signature and different OrgData the result turns False, so the
            // signature is checked against the posted OrgData.
            post["Ca$OrgData"] = "合同 2024-002";
            Assert.Contains("IsVaildate: False", site.PostBack("Default.aspx?CAType=" + Fsca, post));
        }

        [Fact]
        public void IsCurrentDanWeiComparesTheSessionsDanWeiNameWithCN()
        {
            OwnDomain.Run(CompareDanWei);
        }

        static void CompareDanWei()
        {
            // A hand-built context with an in-process session: IsCurrentDanWei reads Session,
            // which has no request here otherwise.
            HttpContext context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                EpCaControl ca = new EpCaControl();
                SignProperty sign = ca.SignInfo;
                ((HiddenField)ca.Controls[1]).Value = "单位A";
                // With no DanWeiName in the session the answer is false, as it is for a different
                // name.
                Assert.False(sign.IsCurrentDanWei());
                context.Session["DanWeiName"] = "单位B";
                Assert.False(sign.IsCurrentDanWei());
                context.Session["DanWeiName"] = "单位A";
                Assert.True(sign.IsCurrentDanWei());
            }
            finally
            {
                // Cleared so that nothing run afterwards in this domain sees the hand-built
                // context.
                HttpContext.Current = null;
            }
        }
    }
}
