/*
 * Wraps the CA object that AlvoRioCA.GetCAInstance returns for a CA type number and forwards each
 * request to it. When no object was returned, every call gives an empty string instead. File
 * verification reads the file, reduces it to a hash string through Hash, and then verifies that
 * string exactly as ordinary data.
 */
using System.IO;
namespace NorvoBex
{
    /// <summary>
    /// 根据参数来判断用何种CA，通过反射创建实例，然后返回调用
    /// </summary>
    public class CAInstance
    {
        /// <summary>
        /// Null when AlvoRioCA.GetCAInstance returned no object. Each method below checks for that
        /// and returns "" rather than calling it.
        /// </summary>
        public CABase DotNetCABase;
        public int CAType = 0;

        public CAInstance(int CAType)
        {
            this.CAType = CAType;
            this.DotNetCABase = AlvoRioCA.GetCAInstance(CAType);
        }

        /// <summary>
        /// 文件验签
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public string EpFileVerify_Ep(string FilePath, string Cer, string Ds)
        {
            // The stream is only read to produce the hash. It is closed before the verification
            // call, so the file is not held open while the CA object works.
            FileStream FT = new FileStream(FilePath, FileMode.Open, FileAccess.Read);

            string OrgData = new Hash().ComputeHashString(FT);
            FT.Close();
            // The hash string, not the file bytes, is what EpDataVerify receives as the original
            // data.
            return this.EpDataVerify(OrgData, Cer, Ds);
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public string EpDataVerify(string OrgDate, string Cer, string Ds)
        {
            // "" here means there is no CA object. SignProperty.IsVaildate accepts only "0", so
            // this empty result counts as a failure there.
            return DotNetCABase == null ? "" : DotNetCABase.DataVerifyOnServer(OrgDate, Cer, Ds);
        }

        /// <summary>
        /// 数字证书类型
        /// </summary>
        /// <returns>1湖南CA 2湖北CA 3河北CA </returns>
        public string ZhengShuType()
        {
            return DotNetCABase == null ? "" : DotNetCABase.ZhengShuType();
        }

        /// <summary>
        /// 客户端的JS代码
        /// </summary>
        /// <returns></returns>
        public string EpClientJS()
        {
            return DotNetCABase == null ? "" : DotNetCABase.EpClientJS().ToString();
        }

        /// <summary>
        /// 客户端axd的名称
        /// </summary>
        /// <returns></returns>
        public string EpClientAxdName()
        {
            return DotNetCABase == null ? "" : DotNetCABase.EpClientAxdName();
        }

        /// <summary>
        /// 客户端的页面OBJECTS代码
        /// </summary>
        /// <returns></returns>
        public string EpClientObj()
        {
            return DotNetCABase == null ? "" : DotNetCABase.EpClientObj().ToString();
        }

        /// <summary>
        /// 检查客户端组件安装的JS代码
        /// </summary>
        /// <returns></returns>
        public string GetProgID()
        {
            // Each ProgID is followed by a semicolon, including the last: {"A","B"} gives "A;B;"
            // and an empty array gives "". The IsInstall script in EpCa splits on ';' and skips
            // the empty trailing item.
            if (this.DotNetCABase == null)
                return "";
            else
            {
                string rtn = "";
                string[] p = this.DotNetCABase.GetProgID();
                foreach (string s in p)
                {
                    rtn += s + ";";
                }
                return rtn;
            }
        }
    }
}
