// Stands in for the signature verification server client svsapi.Svsapi, used by NorvoBex's
// SDLCCA to check a PKCS#7 signature on the server side.
using VendorControls;

namespace svsapi
{
    public class Svsapi
    {
        private static readonly Svsapi instance = new Svsapi();

        public static Svsapi GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 1 when the PKCS#7 signature (holding its data) is valid, 0 otherwise.
        /// </summary>
        public int P7Verify(byte[] signedData)
        {
            return TestKey.CheckSigned(signedData, null) != null ? 1 : 0;
        }
    }
}
