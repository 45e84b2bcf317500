using NorvoBex;

namespace DetectionTool.Bizlogic
{
    /// <summary>
    /// CA接口:创建NorvoBex的CA对象并保留,后面的检测都交给同一个CA
    /// </summary>
    public static class EPointCA
    {
        /// <summary>
        /// Shared by every wrapper below; each CAInit call replaces the CA from the call before.
        /// </summary>
        private static CABase ca = null;

        /// <summary>
        /// Creates the CA of the given type and initialises it; 1 means success. Must run first.
        /// </summary>
        public static int CAInit(int caType)
        {
            // When no CA object comes back, nothing is initialised and 0 is returned.
            ca = new CAInstance(caType).DotNetCABase;
            if (ca == null)
            {
                return 0;
            }
            return ca.CAInit(caType);
        }

        public static int EpCertInit(int certType, string szSignCert, string szEncCert)
        {
            // Until CAInit has produced a CA, each wrapper returns a fixed failure value: 0, "",
            // or "0" for verify.
            return ca == null ? 0 : ca.CertInit(certType, szSignCert, szEncCert);
        }

        public static string GetEncryptSK(string strData, string strCertPath)
        {
            return ca == null ? "" : ca.GetEncryptSK(strData, strCertPath);
        }

        public static string GetDecryptSK(string strData)
        {
            return ca == null ? "" : ca.GetDecryptSK(strData);
        }

        public static string EpSignData(string strData, short nDigest)
        {
            return ca == null ? "" : ca.SignData(strData, nDigest);
        }

        public static string EpDataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            return ca == null ? "0" : ca.DataVerify(strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
        }

        public static string GetCertConext()
        {
            return ca == null ? "" : ca.GetCertConext();
        }

        public static string GetCertValidDate()
        {
            return ca == null ? "" : ca.GetCertValidDate();
        }
    }
}
