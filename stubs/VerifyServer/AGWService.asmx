<%-- Stand-in for the CA's signature-verification gateway AGWService (the SOAP service at the
     appSetting CAVerifyURL that FSCAImp and NORTEDORImp call in DataVerifyOnServer); the real one
     can't be had. Only WS_P7Verify, the one operation called: it decodes the PKCS#7 signedData,
     checks the signature and answers result 0 with the signed content, non-zero otherwise. --%>
<%@ WebService Language="C#" Class="AGWService" %>
<%@ Assembly Name="System.Security" %>
using System;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services;

public class P7VerifyReq
{
    public string appID;
    public string operID;
    public string sigCert;
    public string signedData;
}

public class P7VerifyResp
{
    public int result;
    public string orgData;
}

[WebService(Namespace = "http://tempuri.org/")]
public class AGWService : WebService
{
    [WebMethod]
    public P7VerifyResp WS_P7Verify(P7VerifyReq req)
    {
        P7VerifyResp resp = new P7VerifyResp();
        try
        {
            SignedCms cms = new SignedCms();
            cms.Decode(Convert.FromBase64String(req.signedData));
            X509Certificate2Collection extra = new X509Certificate2Collection();
            if (!string.IsNullOrEmpty(req.sigCert))
            {
                extra.Add(new X509Certificate2(Convert.FromBase64String(req.sigCert)));
            }
            cms.CheckSignature(extra, true);
            // The signed content goes back as text, as the CA's client gets it after decoding.
            resp.result = 0;
            resp.orgData = Encoding.UTF8.GetString(cms.ContentInfo.Content);
        }
        catch (Exception)
        {
            resp.result = 1;
        }
        return resp;
    }
}
