// Stands in for the HEBCA signature verification server client SvsManager, used by NorvoBex's
// HBNCA (which names it with no namespace) to check a signature on the server side.
using System.Security.Cryptography.Pkcs;
using VendorControls;

public static class SvsManager
{
    /// <summary>
    /// 0 when signature (base64 detached PKCS#7) is valid for orgData and was made with cert
    /// (base64), -1 otherwise.
    /// </summary>
    public static int VerifyCertSign(byte[] orgData, string cert, string signature)
    {
        SignedCms cms;
        try
        {
            cms = TestKey.CheckSigned(System.Convert.FromBase64String(signature), orgData);
        }
        catch (System.FormatException)
        {
            return -1;
        }
        return cms != null && TestKey.SignedBy(cms, cert) ? 0 : -1;
    }
}
