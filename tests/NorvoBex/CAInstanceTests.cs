using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Windows.Forms;
using NorvoBex;
using Xunit;

public class CAInstanceTests
{
    // Records what server-side verification is handed.
    class RecordingCA : CABase
    {
        public string[] Args;

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            Args = new[] { OrgDate, Cer, Ds };
            return "verdict";
        }
    }

    // A page holding one EpCa, rendered without a web server.
    class EpCaPage : Page
    {
        public EpCa Ca = new EpCa();

        protected override void OnInit(EventArgs e)
        {
            Controls.Add(new HtmlHead());
            Controls.Add(Ca);
            base.OnInit(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // EpCa reads the request through HttpContext.Current while rendering.
            HttpContext.Current = Context;
            base.Render(writer);
        }
    }

    [Theory]
    [InlineData(CACategory.IXVIVEL, ";SignerX.FormSigner.1;", "2", "clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' height='0' width='0' id='MainX'", "$$('MainX')")]
    [InlineData(CACategory.HBXNCA, "HWPOSTIL.HWPostilCtrl.1;CSVS_C_SDK.1;", "2", "clsid:8DD0214E-C884-4847-90E7-2F49DB3F0A2B' height='0' width='0' id='ClientSDK'", "$$('ClientSDK')")]
    [InlineData(CACategory.HEBCA, "iWebPDF.PDFReader;HebcaP11X.CertMgr.1;", "", "", "")]
    [InlineData(CACategory.LSCA, "PDFINTERFACE.pdfInterfaceCtrl.1;Ocx4CQC.CertInfo;", "1", "clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='LSDCA'", "$$('LSDCA')")]
    [InlineData(CACategory.NETCA_JG, ";;", "2", "clsid:4F5C67DF-A70C-452C-B898-2EC74AB22B89' width='0' height='0' id='KG'", "$$('KG')")]
    [InlineData(CACategory.SYVITEC, ";;", "2", "clsid:2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2' width='0' height='0' id='eCert'", "$$('eCert')")]
    public void CAType_GivesThatCAsScriptTagsProgIDsAndType(CACategory type, string progIds, string zhengShuType, string objectTag, string scriptCall)
    {
        CAInstance ca = new CAInstance((int)type);

        Assert.Equal(progIds, ca.GetProgID());
        Assert.Equal(zhengShuType, ca.ZhengShuType());
        Assert.Contains(objectTag, ca.EpClientObj());
        Assert.Contains(scriptCall, ca.EpClientJS());
        Assert.Equal("", ca.EpClientAxdName());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(67)]
    [InlineData(-1)]
    public void UnknownType_GivesEmptyEverywhere(int type)
    {
        CAInstance ca = new CAInstance(type);

        Assert.Null(ca.DotNetCABase);
        Assert.Equal("", ca.GetProgID());
        Assert.Equal("", ca.ZhengShuType());
        Assert.Equal("", ca.EpClientObj());
        Assert.Equal("", ca.EpClientJS());
        Assert.Equal("", ca.EpClientAxdName());
        Assert.Equal("", ca.EpDataVerify("org", "cer", "ds"));
    }

    // CACategory has one member per CA folder; each built CA class is reached through its own
    // member, and a member whose class is not built gives none.
    [Fact]
    public void EveryCAClass_IsReachedThroughItsCAType()
    {
        List<Type> reached = new List<Type>();
        foreach (CACategory type in Enum.GetValues(typeof(CACategory)))
        {
            CABase ca = new CAInstance((int)type).DotNetCABase;
            if (ca != null)
            {
                Assert.Equal("NorvoBex." + type, ca.GetType().Namespace);
                reached.Add(ca.GetType());
            }
        }
        // HBEZCA is HBESCA's base only, not a CA folder.
        IEnumerable<Type> caClasses = typeof(CABase).Assembly.GetTypes().Where(t => !t.IsAbstract
            && typeof(CABase).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("NorvoBex.") && t.Name != "HBEZCAImp");

        Assert.Equal(66, Enum.GetValues(typeof(CACategory)).Length);
        Assert.Equal(caClasses.Select(t => t.FullName).OrderBy(n => n), reached.Select(t => t.FullName).OrderBy(n => n));
    }

    [Fact]
    public void EpFileVerify_Ep_VerifiesTheFilesSha1()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "abc");
        RecordingCA recorder = new RecordingCA();
        CAInstance ca = new CAInstance(0);
        ca.DotNetCABase = recorder;

        Assert.Equal("verdict", ca.EpFileVerify_Ep(file, "cer", "ds"));
        Assert.Equal(new[] { "A9993E364706816ABA3E25717850C26C9CD0D89D", "cer", "ds" }, recorder.Args);
        File.Delete(file);
    }

    // EpDataVerify gives the CA's server verdict ("0" valid): CAs that do not verify on the
    // server accept, CAs whose verifier cannot be created or that are handed a malformed
    // signature answer "1", DALRAVEX verifies as NETCA_JG does, and the SVS-based CAs report the
    // module they miss.
    [Theory]
    [InlineData(CACategory.JLYCCA, "0")]
    [InlineData(CACategory.QUAMERIA, "0")]
    [InlineData(CACategory.DORTENIA, "1")]
    [InlineData(CACategory.NETCA_JG, "1")]
    [InlineData(CACategory.DALRAVEX, "1")]
    [InlineData(CACategory.GDZQCA, "1")]
    [InlineData(CACategory.SDLCCA, "1")]
    [InlineData(CACategory.HBXNCA, "Interop.SVS_S_SDK_COMLib.dll")]
    [InlineData(CACategory.HBESCA, "Interop.SVS_S_SDK_COMLib.dll")]
    public void EpDataVerify_GivesTheCAsServerVerdict(CACategory type, string verdict)
    {
        CAInstance ca = new CAInstance((int)type);

        if (verdict.EndsWith(".dll"))
            Assert.Contains(verdict, Assert.Throws<Exception>(() => ca.EpDataVerify("org", "cer", "ds")).Message);
        else
            Assert.Equal(verdict, ca.EpDataVerify("org", "cer", "ds"));
    }

    // The default layout stores each value read into EpCa's hidden fields; a custom layout
    // leaves the page's fields alone and renders none.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EpCa_HandsUseCustomLayOutToTheCA(bool custom)
    {
        OwnDomain.Run(custom ? (CrossAppDomainDelegate)RenderCustomLayOut : RenderDefaultLayOut);
    }

    static void RenderDefaultLayOut()
    {
        Render(false);
    }

    static void RenderCustomLayOut()
    {
        Render(true);
    }

    static void Render(bool custom)
    {
        StringWriter response = new StringWriter();
        EpCaPage page = new EpCaPage();
        page.Ca.ID = "ca1";
        page.Ca.CAType = (int)CACategory.LSCA;
        page.Ca.UseCustomLayOut = custom;
        try
        {
            page.ProcessRequest(new HttpContext(new HttpRequest("x.aspx", "http://localhost/x.aspx", ""), new HttpResponse(response)));
        }
        finally
        {
            HttpContext.Current = null;
        }
        string html = response.ToString();

        Assert.Contains("EpCaObj.prototype.CAType = '36';", html);
        Assert.Contains("id='LSDCA'", html);
        Assert.Equal(!custom, html.Contains("$$('ca1_SN').value=rtn"));
        Assert.Equal(!custom, html.Contains("GetCertUnitName();$$('ca1_CN').value=rtn"));
        Assert.Equal(!custom, html.Contains("id=\"ca1_SN\""));
    }

    // SYVITEC's server-side copies of its page helpers: the value of one DN part, the
    // signature between the <Signature> tags, and the removal of every CR and LF.
    [Fact]
    public void Syvitec_StringHelpers()
    {
        CABase ca = new CAInstance((int)CACategory.SYVITEC).DotNetCABase;
        Func<string, object[], object> call = (name, args) => ca.GetType().GetMethod(name).Invoke(ca, args);

        Assert.Equal("Unit A", call("getDN", new object[] { "CN=Ann, O=Unit A, C=CN", "O" }));
        Assert.Equal("Ann", call("getDN", new object[] { "CN=Ann, O=Unit A", "CN" }));
        Assert.Equal("", call("getDN", new object[] { "CN=Ann", "OU" }));
        Assert.Equal("c2ln\r\nbmVk", call("qmz", new object[] { "<Msg><Signature>c2ln\r\nbmVk</Signature></Msg>" }));
        Assert.Equal("c2lnbmVk", call("trimRorN", new object[] { "c2ln\r\nbm\rVk\n" }));
    }

    // The PIN dialog keeps what was typed when OK is pressed, and nothing when cancelled.
    [Theory]
    [InlineData(true, "1234")]
    [InlineData(false, "")]
    public void PassWordDialog_KeepsThePinOnOK(bool ok, string pin)
    {
        frmPassWord form = new frmPassWord();
        form.Shown += (sender, e) =>
        {
            form.Controls.OfType<TextBox>().Single().Text = "1234";
            (ok ? form.AcceptButton : form.CancelButton).PerformClick();
        };

        Assert.Equal(ok ? DialogResult.OK : DialogResult.Cancel, form.ShowDialog());
        Assert.Equal(pin, form.passText);
    }
}
