/*
 * Wraps a COM signing component, created from a fixed class ID, behind the CommonCA interface, and
 * also emits matching client-side script and an object tag so the same component can be driven
 * from a page. CAInit must run first to create the component; every later server-side call reaches
 * it by name through InvokeMember on the SDK field. The first certificate-reading or signing call
 * asks the component to select a certificate and caches the returned string in SnCert, and later
 * calls on the same instance reuse it. Signature checks turn the component's "0" reply into "1"
 * and any other reply into "0".
 */
using System;
using System.Web;
using System.Text;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Reflection;
using System.Windows.Forms;

namespace NorvoBex.XSCA
{
    /// <summary>
    /// XSCA的CA实现
    /// </summary>
    internal class XSCAImp : CommonCA
    {
        /// <summary>
        /// Late-bound instance of the COM component, null until CAInit succeeds and again after
        /// CAClose; all certificate methods call members on it by name, so it has no compile-time
        /// type.
        /// </summary>
        private object SDK;

        /// <summary>
        /// Hands back the ProgIDS array itself, so a caller that writes into it changes what later
        /// calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CAType is not read; the method only creates the component and reports 1 on success or 0
        /// on failure.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Looks up the COM class registered for this class ID; the same ID appears in the
                // object tag EpClientObj emits, so server and client address the same component.
                Type objType = Type.GetTypeFromCLSID(new Guid("3619FBE4-481E-47D9-923F-E15250DDC8AD"));
                SDK = Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception ex)
            {
                // Any failure to resolve or create the class is shown in a message box and turned
                // into 0, so callers must check the result instead of expecting an exception.
                MessageBox.Show(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Only the component reference is dropped; any later call that touches SDK needs CAInit to
        /// run again first.
        /// </summary>
        public override void CAClose()
        {
            SDK = null;
        }

        /// <summary>
        /// All three arguments are ignored; success means only that the component's GetSelCertSign
        /// returns a non-empty string, and that string is not stored, so SnCert is unaffected.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            object retObject = SDK.GetType().InvokeMember("GetSelCertSign", BindingFlags.InvokeMethod, null, SDK, new object[] { });
            if (retObject.ToString() != "")
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Follows the select-once pattern shared by the certificate getters: SnCert is filled from
        /// SelectCertificate with arguments 1, "", "" only while it is still empty, so the user is
        /// asked to choose at most once while a choice stays cached.
        /// </summary>
        public override String GetCertSN()
        {
            string sn = "";
            if (SnCert == "")
            {
                SnCert = SDK.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, SDK, new Object[] { 1, "", "" }).ToString();
            }
                // Checked again after the call because the selection can come back empty; then a
                // prompt is shown and an empty string is returned without querying the component.
                if (SnCert == "")
                {
                    MessageBox.Show("请选择证书!");
                }
                else
                {
                    // Property index 7 of the cached certificate, converted to text.
                    sn = SDK.GetType().InvokeMember("GetCertificateProp", BindingFlags.InvokeMethod, null, SDK, new Object[] { SnCert, 7 }).ToString();
                }
            return sn;
        }

        /// <summary>
        /// Reads property 6 of the cached certificate and picks the unit name by which marker it
        /// contains; the order of the tests decides the branch when several markers are present.
        /// </summary>
        public override String GetCertUnitName()
        {
            string unitname = "";
            string DN = "";
            if (SnCert == "")
            {
                SnCert = SDK.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, SDK, new Object[] { 1, "", "" }).ToString();
            }
                if (SnCert == "")
                {
                    MessageBox.Show("请选择证书!");
                }
                else
                {
                    DN = SDK.GetType().InvokeMember("GetCertificateProp", BindingFlags.InvokeMethod, null, SDK, new Object[] { SnCert, 6 }).ToString();
                    // LastIndexOf greater than 0 means the marker occurs after the first
                    // character; a marker at position 0 does not select this branch.
                    if (DN.LastIndexOf("@") > 0)
                    {
                        // Reads property 4 instead and returns the text between its last two '@'
                        // signs: for "a@Unit@x" the last '@' is at 6, cutting leaves "a@Unit",
                        // whose last '@' is at 1, giving "Unit".
                        string temp = SDK.GetType().InvokeMember("GetCertificateProp", BindingFlags.InvokeMethod, null, SDK, new Object[] { SnCert, 4 }).ToString();
                        int pos = temp.LastIndexOf("@");
                        temp = temp.Substring(0, pos);
                        pos = temp.LastIndexOf("@");
                        unitname = temp.Substring(pos + 1);
                    }
                    else if (DN.LastIndexOf("T=") > 0)
                    {
                        // Start skips the two characters of "T=" and the length runs up to the
                        // last ", CN=": for "X, T=Acme, CN=Bob" the start is 5, the cut ends at 9,
                        // and the result is "Acme".
                        int start = DN.LastIndexOf("T=") + 2;
                        unitname = DN.Substring(start, DN.LastIndexOf(", CN=") - start);
                    }
                    else if (DN.LastIndexOf("OID.2.5.4.45=entCert2") > 0)
                    {
                        // Same kind of cut, here between the last "O=" and the last ", L=".
                        int start = DN.LastIndexOf("O=") + 2;
                        unitname = DN.Substring(start, DN.LastIndexOf(", L=") - start);
                    }
                    else
                    {
                        // Takes the text between the last "G=" and the last ", OU=", the same
                        // separator the client script cuts at.
                        int start = DN.LastIndexOf("G=") + 2;
                        unitname = DN.Substring(start, DN.LastIndexOf(", OU=") - start);
                    }
                }
            // Empty when no certificate was chosen.
            return unitname;
        }

        /// <summary>
        /// Property index 2 of the cached certificate, reached through the same select-once flow as
        /// GetCertSN.
        /// </summary>
        public override String GetCertValidDate()
        {
            string Strsn = "";
            if (SnCert == "")
            {
                SnCert = SDK.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, SDK, new Object[] { 1, "", "" }).ToString();
            }
                if (SnCert == "")
                {
                    MessageBox.Show("请选择证书!");
                }
                else
                {
                    Strsn = SDK.GetType().InvokeMember("GetCertificateProp", BindingFlags.InvokeMethod, null, SDK, new Object[] { SnCert, 2 }).ToString();
                }
            return Strsn;
        }

        /// <summary>
        /// WhichDN is not consulted; property index 3 is returned whichever name is asked for.
        /// </summary>
        public override String GetCertDN(string WhichDN)
        {
            string strdn = "";
            if (SnCert == "")
            {
                SnCert = SDK.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, SDK, new Object[] { 1, "", "" }).ToString();
            }
                if (SnCert == "")
                {
                    MessageBox.Show("请选择证书!");
                }
                else
                {
                    strdn = SDK.GetType().InvokeMember("GetCertificateProp", BindingFlags.InvokeMethod, null, SDK, new Object[] { SnCert, 3 }).ToString();
                }
            return strdn;
        }

        /// <summary>
        /// Returns the cached selection string itself rather than a property of it; the prompt
        /// appears only when this call tried a selection and got nothing, and the empty SnCert is
        /// then returned.
        /// </summary>
        public override String GetCertConext()
        {
            if (SnCert == "")
            {
                SnCert = SDK.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, SDK, new Object[] { 1, "", "" }).ToString();
                if (SnCert == "")
                {
                    MessageBox.Show("请选择证书!");
                }
            }
            return SnCert;
        }

        /// <summary>
        /// nDigest is not passed on; P7SignMessage receives the cached certificate, the data and an
        /// empty third argument, and its result comes back as text, or an empty string when no
        /// certificate was chosen.
        /// </summary>
        public override String SignData(string strData, Int16 nDigest)
        {
            string provider = "";
            if (SnCert == "")
            {
                SnCert = SDK.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, SDK, new Object[] { 1, "", "" }).ToString();
            }
                if (SnCert == "")
                {
                    MessageBox.Show("请选择证书!");
                }
                else
                {
                    provider = SDK.GetType().InvokeMember("P7SignMessage", BindingFlags.InvokeMethod, null, SDK, new Object[] { SnCert, strData, "" }).ToString();
                }

            return provider;
        }

        /// <summary>
        /// Only strOrgData and StrDs reach the component; certificate, digest, address, port and
        /// server flag are not used, and no certificate selection happens here.
        /// </summary>
        public override String DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            string provider = SDK.GetType().InvokeMember("P7VerifyMessage", BindingFlags.InvokeMethod, null, SDK, new Object[] { strOrgData, StrDs }).ToString();
            // The component reports a valid signature as "0"; this is inverted into the "1"/"0"
            // convention of this interface, matching the client VerifyData, which compares the
            // same reply with 0.
            if (provider == "0")
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns "0", the same value DataVerify gives when a check does not pass.
        /// </summary>
        public override String DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {

            return "0";
        }

 
        /// <summary>
        /// Builds client-side counterparts of the methods above as prototype members of EpCaObj,
        /// each calling the page element 'SDK' that EpClientObj creates. Both branches of
        /// UseCustomLayOut append the same script text, so the flag does not change the output.
        /// EncCert selects with argument 2 instead of 1 and caches in its own variable, and
        /// SignFile and VerifyFile first hash the file through an 'iWebOA' element before signing
        /// or verifying the hash.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder retMessage = new StringBuilder();
            if (UseCustomLayOut)
            {
                // The script declares its own SnCert and EnCert first, so all functions on one
                // page share one cached selection, separate from the server-side fields;
                // InitClientCert clears both so the next call prompts again.
                retMessage
                #region JS
                .AppendLine("var SnCert='';var EnCert='';")
                .AppendLine("EpCaObj.prototype.InitClientCert = function () { SnCert=''; EnCert='';return true;}")
                .AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').GetCertificateProp(SnCert, 7);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var fname = $$('SDK').GetCertificateProp(SnCert, 6);if(fname.lastIndexOf('@')>0){var temp=$$('SDK').GetCertificateProp(SnCert,4);var stop=temp.lastIndexOf('@');temp=temp.substring(0,stop);stop=temp.lastIndexOf('@');return temp.substring(stop+1,temp.length)}else if(fname.lastIndexOf('T=')>0){return fname.substring(fname.lastIndexOf('T=')+2,fname.lastIndexOf(', CN='))}else if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){return fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{return fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='))}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return SnCert;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.EncCert = function () {try{if(EnCert==''){ EnCert=$$('SDK').SelectCertificate(2, '', '');}if(EnCert==''){ThrowEx('请选择证书!');}return EnCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('SDK').ReadUKSerial();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').GetCertificateProp(SnCert, 2);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').P7SignMessage(SnCert,OrgData,'');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('SDK').P7VerifyMessage(OrgData, SinInfo)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}")
                .AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var OrgData =$$('iWebOA').HashFile(FilePath);if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').P7SignMessage(SnCert,OrgData,'');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}")
                .AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var OrgData =$$('iWebOA').HashFile(FilePath);return $$('SDK').P7VerifyMessage(OrgData, SignInfo)==0;}catch(ex){ThrowEx('文件验签出现异常!');}}")
                .AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return '';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}")
                .AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return '';}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}")
                .AppendLine("EpCaObj.prototype.Bfjg = function () {if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}return $$('SDK').GetCertificateProp(SnCert,3);}")
                #endregion
                ;
            }
            else
            {
                // Same text as the branch above; an edit made to only one branch would make the
                // output depend on UseCustomLayOut.
                retMessage
                #region JS
                    .AppendLine("var SnCert='';var EnCert='';")
                    .AppendLine("EpCaObj.prototype.InitClientCert = function () { SnCert=''; EnCert='';return true;}")
                    .AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').GetCertificateProp(SnCert, 7);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}var fname = $$('SDK').GetCertificateProp(SnCert, 6);if(fname.lastIndexOf('@')>0){var temp=$$('SDK').GetCertificateProp(SnCert,4);var stop=temp.lastIndexOf('@');temp=temp.substring(0,stop);stop=temp.lastIndexOf('@');return temp.substring(stop+1,temp.length)}else if(fname.lastIndexOf('T=')>0){return fname.substring(fname.lastIndexOf('T=')+2,fname.lastIndexOf(', CN='))}else if(fname.lastIndexOf('OID.2.5.4.45=entCert2')>0){return fname.substring(fname.lastIndexOf('O=')+2,fname.lastIndexOf(', L='))}else{return fname=fname.substring(fname.lastIndexOf('G=')+2,fname.lastIndexOf(', OU='))}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return SnCert;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.EncCert = function () {try{if(EnCert==''){ EnCert=$$('SDK').SelectCertificate(2, '', '');}if(EnCert==''){ThrowEx('请选择证书!');}return EnCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('SDK').ReadUKSerial();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return '';}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').GetCertificateProp(SnCert, 2);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').P7SignMessage(SnCert,OrgData,'');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('SDK').P7VerifyMessage(OrgData, SinInfo)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}")
                    .AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{var OrgData =$$('iWebOA').HashFile(FilePath);if(SnCert==''){SnCert=$$('SDK').SelectCertificate(1, '', '');}if(SnCert==''){ThrowEx('请选择证书!');}return $$('SDK').P7SignMessage(SnCert,OrgData,'');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}")
                    .AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var OrgData =$$('iWebOA').HashFile(FilePath);return $$('SDK').P7VerifyMessage(OrgData, SignInfo)==0;}catch(ex){ThrowEx('文件验签出现异常!');}}")
                    .AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return '';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}")
                    .AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return '';}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}")
                    .AppendLine("EpCaObj.prototype.Bfjg = function () {if(SnCert==''){ SnCert=$$('SDK').SelectCertificate(1, '', '');}return $$('SDK').GetCertificateProp(SnCert,3);}")
                #endregion
                ;
            }
            // The caller receives the builder itself and may append more to it.
            return retMessage;
        }

               /// <summary>
               /// Returns a builder holding a single zero-size object tag.
               /// </summary>
               public override StringBuilder EpClientObj()
        {
            StringBuilder retMessage = new StringBuilder();

            // The id 'SDK' is the name the script from EpClientJS looks up with $$, and the class
            // ID is the one CAInit creates on the server, so removing or renaming either breaks
            // every client function.
            retMessage.AppendLine("<object classid='clsid:3619FBE4-481E-47D9-923F-E15250DDC8AD' height='0' width='0' id='SDK'  ></object>");
            return retMessage;
        }

        public override String EpClientAxdName()
        {
            return "";
        }

        public override String ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty builder, so nothing is added for this script target.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder retMessage = new StringBuilder();

            return retMessage;
        }

        public override String GetServerCer()
        {
            return "";
        }

        public override String DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        public override String SignDataOnServer(string strData, Int16 nDigest)
        {
            return "";
        }

        public override String GetRandomData(int length)
        {
            return "";
        }

        /// <summary>
        /// Cached string from SelectCertificate shared by all certificate methods of this instance;
        /// empty means no selection yet, which makes the next getter or SignData call select again.
        /// </summary>
        private string SnCert = "";
        private string EnCert = "";
        /// <summary>
        /// Identifiers returned by GetProgID, fixed when the instance is created.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1", "OCXTOCHEN.OcxToChenCtrl.1" };

        public XSCAImp()
        {
        }
    }
}
