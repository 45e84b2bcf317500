using System.Text;

namespace NorvoBex
{
    /// <summary>
    /// Base of every CA implementation. CAInstance and EpCa call these members; an Imp overrides
    /// what its CA supports, the rest keeps these empty defaults.
    /// </summary>
    public abstract class CABase
    {
        /// <summary>
        /// Set by EpCa before the page script is built; the Imps then leave the layout to the page.
        /// </summary>
        public bool UseCustomLayOut { get; set; }

        public virtual int CAInit(int CAType) { return 0; }
        public virtual void CAClose() { }
        public virtual int CertInit(int CertType, string szSignCert, string szEncCert) { return 0; }
        public virtual string GetCertSN() { return ""; }
        public virtual string GetCertUnitName() { return ""; }
        public virtual string GetCertValidDate() { return ""; }
        public virtual string GetCertDN(string WhichDN) { return ""; }
        public virtual string GetCertConext() { return ""; }
        public virtual string GetCertEncrypt() { return ""; }
        public virtual string SignData(string strData, short nDigest) { return ""; }
        public virtual string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify) { return ""; }
        public virtual string GetEncryptSK(string strData, string strCertPath) { return ""; }
        public virtual string GetDecryptSK(string strData) { return ""; }
        public virtual StringBuilder EpClientJS() { return new StringBuilder(); }
        public virtual StringBuilder EpClientJS4JS() { return new StringBuilder(); }
        public virtual StringBuilder EpClientObj() { return new StringBuilder(); }
        public virtual string EpClientAxdName() { return ""; }
        public virtual string[] GetProgID() { return new string[0]; }
        public virtual string ZhengShuType() { return ""; }
        public virtual string GetServerCer() { return ""; }
        public virtual string DataVerifyOnServer(string OrgDate, string Cer, string Ds) { return ""; }
        public virtual string DataVerifyOnServer2(string OrgDate, string Cer, string Ds) { return ""; }
        public virtual string SignDataOnServer(string strData, short nDigest) { return ""; }
        public virtual string GetRandomData(int length) { return ""; }
        public virtual bool IsPersionalKey() { return false; }
        public virtual string HashFile(string strFileName) { return ""; }
        public virtual string SignFile(string strFileName, short nDigest) { return ""; }
    }
}
