/*
 * Wraps a COM security component, created from a fixed CLSID and called only through late-bound
 * InvokeMember calls, to read certificate details, sign, verify, envelope-encrypt and decrypt data
 * for the CommonCA contract. CAInit has to run before most members, because they use oSeccom
 * without creating it; only DataVerifyOnServer creates it on demand. GetCertID parses the
 * container id and caches it in CertID, and the PIN typed into frmPassWord is cached in strPin.
 * CertInit clears both, and a failed login clears strPin. EpClientObj and EpClientJS emit HTML
 * object tags and JavaScript that repeat the same component calls in the browser.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;
using System.IO;
using System.Reflection;
using System.Text;

namespace NorvoBex.BJCA
{
    /// <summary>
    /// Implements CommonCA by overriding its members; the members in the WebBJCA region return
    /// empty strings.
    /// </summary>
    class BJCAImp:CommonCA
    {
        #region 全局变量

        /// <summary>
        /// PIN cached after the first dialog entry. While it is empty, SignData and GetDecryptSK
        /// show frmPassWord. Cleared by CertInit and by any failed UserLogin.
        /// </summary>
        string strPin = "";
        /// <summary>
        /// Container id parsed by GetCertID. The readers call GetCertID only while this is empty,
        /// so after one successful parse the device list is not read again until CertInit clears it
        /// (SignData still re-reads it on every call).
        /// </summary>
        string CertID = "";
        /// <summary>
        /// Late-bound instance of the COM component. It is null until CAInit or DataVerifyOnServer
        /// creates it, and null again after CAClose. Its type has no compile-time members, so every
        /// call goes through Type.InvokeMember.
        /// </summary>
        object oSeccom;
        /// <summary>
        /// ProgIDs reported through GetProgID. This class creates its own component by CLSID, not
        /// from these strings.
        /// </summary>
        string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "BJCASecCOM.BJCASecCOMV2.1" };
        #endregion

        #region 基本事件
        /// <summary>
        /// 获取获取所有的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field's array itself, so a caller that changes an element changes what
            // later calls see.
            return ProgIDS;
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <param name="CAType">锁类型</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in DataVerifyOnServer and in the oSeccom object tag
                // emitted by EpClientObj, so server and page create the same COM class.
                Type iTypeoSeccom = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                // Creation throws when the class is not registered; the catch below reports that
                // and returns 0.
                oSeccom = Activator.CreateInstance(iTypeoSeccom);
                return 1;
            }
            catch (Exception e)
            {
                // The user sees the message; callers only see the 0.
                MessageBox.Show(e.Message);
                return 0;
            }
        }       

        /// <summary>
        /// 关闭CA控件
        /// </summary>
        public override void CAClose()
        {
            // After this, every member except DataVerifyOnServer reaches a null oSeccom until
            // CAInit runs again. The try-wrapped members turn that into "", and the others throw.
            oSeccom = null;
        }

        /// <summary>
        /// 初始化证书 CertType依据CA锁类型初始化证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // CertType and both certificate arguments are ignored. The only effect is clearing
                // the cached PIN and container id, so the next operation re-reads the device and
                // prompts for the PIN again.
                strPin = "";
                CertID = "";
                return 1;
            }
            catch 
            {
                return 0;
            }

        }


        #endregion

        #region 基本信息

        public string GetCertID()
        {
            
        ShowLog("准备获取：GetCertID");
        try
        {

            // GetUserList returns one text listing the device containers. Only the first entry,
            // the part before the first "&&&", is used.
            String strContainerName1 = oSeccom.GetType().InvokeMember("GetUserList", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { }).ToString();
            ShowLog("strContainerName1：" + strContainerName1);
            // If the list has no "&&&", IndexOf returns -1 and Substring(0, -1) throws. The catch
            // then returns "" and CertID keeps its old value; a null oSeccom ends the same way.
            int i = strContainerName1.IndexOf("&&&");
            String strOption = strContainerName1.Substring(0, i);
            // Keeps everything after the first "||" in that entry. For "user||ABC123", the "||"
            // index is 4, the length is 12, and Substring(6, 6) yields "ABC123". Without "||", the
            // index -1 makes it drop only the first character.
            CertID = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);
            // Storing the id in the shared field lets the other readers skip this parse on later
            // calls.
            return CertID;
        }
        catch (Exception e)
        {
            ShowLog("出错了：" + e.Message);
            return "";
        }
        
        } 
        /// <summary>
        /// 获取CA锁中的证书的序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                
                // Fills CertID on first use. If GetCertID fails, CertID stays "" and
                // ExportUserCert receives an empty id.
                if (CertID == "") GetCertID();

                object strCert = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { CertID });
                // An empty export counts as no certificate: the user sees a message and the caller
                // gets "".
                if (strCert.ToString() == "")
                {
                    MessageBox.Show("获取证书信息错误！");
                    return "";
                }
                object rtn = oSeccom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert, 2 });//获取证书中的序列号
                return rtn.ToString();

            }
            catch (Exception e)
            {
                // Any COM or null-reference failure, including an uninitialized oSeccom, becomes
                // "" without a message.
                return "";
            }
        }

        /// <summary>
        /// 获取企业信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {

               if (CertID == "") GetCertID();
                
               // Concatenating with "" turns a null COM result into an empty string instead of
               // throwing on ToString.
               return oSeccom.GetType().InvokeMember("GetUserInfo", BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, 1 })+"";
            }
            catch (Exception e)
            {
                return "";
            }
            
        }

        /// <summary>
        /// 获取证书有效
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Unlike GetCertSN, there is no try block and no empty-export check, so COM errors and
            // a null oSeccom reach the caller.
            if (CertID == "") GetCertID();
            object strCert = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { CertID });
            object rtn = oSeccom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert, 12 });//获取证书有效期

            return rtn.ToString();
        }


        /// <summary>
        /// 获取认证机构的主题
        /// </summary>
        /// <returns></returns>
        /// <param name="WhichDN"></param>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is ignored; the generated script's Bfjg function returns the same fixed
            // text.
            return "CN = BJCA,OU = BJCA,O = BJCA,C = CN";
        }
        /// <summary>
        /// 获取证书内像
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // Returns the exported signing certificate text as the component gives it. Exceptions
            // reach the caller, since there is no try block.
            if (CertID == "") GetCertID();
            object strCert = oSeccom.GetType().InvokeMember("ExportUserCert", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { CertID });
            return strCert.ToString();
        } 
        #endregion

        #region 签名and验证

        /// <summary>
        /// 获取签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            string Ret = "";
            try
            {

                // The dialog appears only when no PIN is cached. strPin takes whatever passText
                // holds after the dialog closes, and that value goes to UserLogin.
                if (strPin == "")
                {
                    frmPassWord frmPwd = new frmPassWord();
                    frmPwd.ShowDialog();
                    strPin = frmPwd.passText;
                }
                // GetCertID runs here on every call, re-reading the device list and refreshing
                // CertID before login, whatever id is already cached.
                object rtn = oSeccom.GetType().InvokeMember("UserLogin", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { GetCertID(), strPin });		// 登录证书
                // Convert.ToInt32 needs a numeric answer. Any value other than 1 clears the PIN,
                // so the next call shows the dialog again.
                if (Convert.ToInt32(rtn) != 1)
                {
                    MessageBox.Show("登录失败！");
                    strPin = "";
                    return "";
                }
                if (CertID == "")
                    GetCertID();
                // Signs with the container that just logged in. nDigest is not used by this
                // method.
                Ret = oSeccom.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strData }).ToString();	// 对数据进行P7签名
                return Ret;
            }
            catch (Exception Excpetion)
            {
                // Ret is assigned only when the component call and ToString both succeed, so every
                // exception path returns "" after the message box.
                MessageBox.Show(Excpetion.Message);
                return Ret;
            }
        }

        /// <summary>
        /// 验证数据
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                
                // The component takes certificate, original data and signature, an order different
                // from this method's parameters. nDigest, strAddress, intPort and intSerVerify are
                // not used.
                string rtn = oSeccom.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { strCer, strOrgData, StrDs }) + "";

                // Only the exact text "1" counts as valid; every other answer, a null result and
                // any exception give "0".
                if (rtn == "1") return "1";
                else return "0";
            }
            catch {
                return "0";
            }
        }



        /// <summary>
        /// 数据验证（服务器端）
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
                // Creating the component on demand lets this method run without CAInit. The
                // instance stays in oSeccom for later calls.
                if (oSeccom == null)
                {
                    Type iTypeoSeccom = Type.GetTypeFromCLSID(new Guid("FCAA4851-9E71-4BFE-8E55-212B5373F040"));
                    oSeccom = Activator.CreateInstance(iTypeoSeccom);
                }

                object rtn = oSeccom.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { Cer, OrgDate, Ds });
                // The mapping is the reverse of DataVerify: a component answer of "1" returns "0",
                // and anything else, including null, returns "1". Exceptions are not caught here.
                if (rtn != null && Convert.ToString(rtn) == "1") return "0";
                else return "1";
        }

        #endregion

        #region 加密和解密

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Exports the exchange certificate of the cached container. With no try block,
            // failures reach the caller.
            if (CertID == "")
                GetCertID();

            return oSeccom.GetType().InvokeMember("ExportExChangeUserCert", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { CertID }).ToString();

        }

        /// <summary>
        /// 加密文件（证书是指供应商的证书）
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            object dataBeforeBase64,strEncData;
            // An existing file at strCertPath selects file-certificate encryption. Any other path,
            // including null or empty, falls back to the device's own exchange certificate.
            // Neither branch catches exceptions.
            if (File.Exists(strCertPath))
            {
                //使用证书信息加密
                ShowLog("\tBJCA使用软证书加密");
                // Strips the PEM header and footer, then the CR and LF characters below, leaving
                // the Base64 body on one line. For "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAbc=\r\n-----END CERTIFICATE-----" the text passed
                // on is "MIIBAbc=".
                string BJCACertPath = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                BJCACertPath=BJCACertPath.Replace("\r","");
                BJCACertPath = BJCACertPath.Replace("\n", "");
                strEncData = oSeccom.GetType().InvokeMember("EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { BJCACertPath, strData });
                return strEncData.ToString();
            }
            else
            {
                //使用CA锁加密
                ShowLog("\tBJCA使用CA锁加密");

                // Logs the cached id before the refresh below, so on a first call the log can show
                // an empty value.
                ShowLog("投标人加密CertID：" + CertID);

                if (CertID == "")
                    GetCertID();

                // The device's own exchange certificate becomes the envelope recipient for the
                // data.
                dataBeforeBase64 = oSeccom.GetType().InvokeMember("ExportExChangeUserCert", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { CertID });

                strEncData = oSeccom.GetType().InvokeMember("EncodeP7EnvelopedData", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { dataBeforeBase64, strData });
                return strEncData.ToString();
            }

        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {            
            string Ret = "";
            try
            {
                // PIN caching works as in SignData: the dialog shows only while strPin is empty.
                if (strPin == "")
                {
                    frmPassWord frmPwd = new frmPassWord();
                    frmPwd.ShowDialog();
                    strPin = frmPwd.passText;
                }

                if (CertID == "") GetCertID();
                ShowLog("证书标示certID：" + CertID);
                // An id still empty after GetCertID means no container was read. The user is told
                // to check the device, and "" is returned before any login is tried.
                if (CertID == "")
                {
                    MessageBox.Show("未检测到证书，请检查证书是否插好！");
                    return "";
                }


                object rtn = oSeccom.GetType().InvokeMember("UserLogin", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strPin });		// 登录证书
                // A login answer other than 1 is shown in the message, and strPin is cleared so
                // the next call asks again.
                if (Convert.ToInt32(rtn) != 1)
                {
                    MessageBox.Show("密码错误！"+rtn.ToString());
                    strPin = "";
                    return "";
                }
                ShowLog("证书标示certID：" + CertID);
                // Decrypts with the container that just logged in, returning the component's text
                // unchanged.
                Ret = oSeccom.GetType().InvokeMember("DecodeP7EnvelopedData", BindingFlags.InvokeMethod, null, oSeccom, new Object[] { CertID, strData }).ToString();
                return Ret;
            }
            catch (Exception Excpetion)
            {
                // As in SignData, Ret is never set on an exception path, so this returns "".
                MessageBox.Show(Excpetion.Message);
                return Ret;
            }
        }


        #endregion
                
        #region 控件加载时JS初始化
        /// <summary>
        /// Builds JavaScript that defines a global GetCertID and methods on EpCaObj.prototype. The
        /// methods reach the elements oSeccom, Ax and iWebOA through $$ and report errors through
        /// ThrowEx. EpCaObj must exist when the script runs, and $$ and ThrowEx when its functions
        /// are called.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder stbJavascript = new StringBuilder();
            // URL of the PIN page that the script opens with showModalDialog.
            // DateTime.Now.Millisecond, a value from 0 to 999, makes the id parameter vary between
            // requests, and the title and prompt travel as query parameters. The URL is spliced
            // between single quotes in the script.
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            // UseCustomLayOut selects the variant whose functions only return values. The other
            // variant also writes each result into an element whose id starts with the literal
            // text "[PID]".
            if (UseCustomLayOut)
            {
                // Page-level variables shared by the generated functions; CheckPin sets strPin
                // when the PIN is accepted.
                stbJavascript.AppendLine("var CertID = '';var EnCertID = '';var strPin='';");
                // Same parse as the C# GetCertID, but JavaScript's substring takes an end index,
                // so strOption.length keeps the rest after "||" and gives the same result. The
                // value is also assigned to strContainerName, which is not declared.
                stbJavascript.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");//获取签名和加密证书类型
                stbJavascript.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");//获取签名和加密证书类型
                stbJavascript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}return $$('oSeccom').GetCertInfo(strCert,2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//获取证书序列号
                stbJavascript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('oSeccom').GetUserInfo(GetCertID(), 1)}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//获得公司签名
                stbJavascript.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('oSeccom').ExportUserCert(GetCertID());}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");//获取用户公共Key
                stbJavascript.AppendLine("EpCaObj.prototype.EncCert = function(){try{return $$('oSeccom').ExportExChangeUserCert(GetCertID());}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");//获取用户公共Key
                stbJavascript.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//获取锁号
                stbJavascript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");//主题密钥标识符
                stbJavascript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//签章信息
                stbJavascript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('oSeccom').ExportUserCert(GetCertID()); return $$('oSeccom').GetCertInfo(strCert, 12);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//数字证书有效期
                stbJavascript.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The PIN page opens only while both CertID and strPin are empty. A failed
                // UserLogin alerts, clears strPin and returns ''.
                stbJavascript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{var url='" + url + "';if(CertID=='' && strPin =='' ){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')} var ret=$$('oSeccom').UserLogin(GetCertID(),strPin);if(ret!=1){alert('用户登录失败！');strPin='';return''}else{ CertID=strPin;return $$('oSeccom').SignData(GetCertID(),OrgData)}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                
                stbJavascript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Signs the hash that iWebOA.HashFile computes for the file, not the file content,
                // with the same PIN handling as SignData.
                stbJavascript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashValue = $$('iWebOA').HashFile(FilePath);var url='" + url + "';if(CertID=='' && strPin ==''){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')} var ret=$$('oSeccom').UserLogin(GetCertID(),strPin);if(ret!=1){alert('用户登录失败！');strPin='';return''}else{ rtID=strPin;return $$('oSeccom').SignData(GetCertID(),hashValue)}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Hashes the file the same way as SignFile, so a SignFile signature is checked
                // against the same hash.
                stbJavascript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{var hashValue = $$('iWebOA').HashFile(FilePath);return $$('oSeccom').VerifySignedData(SingCerInfo, hashValue, SignInfo) == '1';}catch(ex){ThrowEx('文件验签出现异常!');}}");
                // Envelopes to the device's own exchange certificate, like the device branch of
                // GetEncryptSK.
                stbJavascript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').ExportExChangeUserCert(GetCertID());return $$('oSeccom').EncodeP7EnvelopedData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Throws Error objects for a missing container and for a rejected PIN; the catch
                // passes ex.description to ThrowEx. An empty decryption result only alerts, and
                // the function returns undefined.
                stbJavascript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var url='" + url + "';if( CertID=='' && strPin =='' ){ strPin =window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var certID=GetCertID();if(certID==''){throw(new Error(-1,'未检测到证书，请检查证书是否插好！'));}else{var ret=$$('oSeccom').UserLogin(certID,strPin);if(ret!=1){strPin='';throw(new Error(-1,'密码错误！'));}else{ var rtn = $$('oSeccom').DecodeP7EnvelopedData(GetCertID(),JiaMiData); if(rtn=='') alert('解密失败！！'); else return rtn;}}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                stbJavascript.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}");
                // A "1" answer from iWebOA.CheckUserPin caches pwd in strPin, so the dialogs in
                // SignData, SignFile and Decrypt are skipped while CertID is empty.
                stbJavascript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var rtn = $$('iWebOA').CheckUserPin(11, pwd, ''); if(rtn == '1') strPin = pwd; return rtn; }");

            }
            else
            {
                // Non-custom variant. It has the same functions, and most of them also store their
                // result in a "[PID]"-prefixed element.
                stbJavascript.AppendLine("var CertID = '';var EnCertID = ''; var strPin='';");
                stbJavascript.AppendLine("function GetCertID() {try{var strContainerName1=$$('oSeccom').GetUserList();var i=strContainerName1.indexOf('&&&');var strOption=strContainerName1.substring(0,i);return strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");//获取签名和加密证书类型
                stbJavascript.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");//获取签名和加密证书类型
                // Stores the serial number in [PID]SN before returning it. The readers below do
                // the same with their own suffixes: CN, PublicKey, EPublicKey, DeviceNum, CK, QZ
                // and YXQ.
                stbJavascript.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('oSeccom').ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}var rtn=$$('oSeccom').GetCertInfo(strCert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//获取证书序列号
                stbJavascript.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn= $$('oSeccom').GetUserInfo(GetCertID(), 1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//获得公司签名
                stbJavascript.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn= $$('oSeccom').ExportUserCert(GetCertID());$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");//获取用户公共Key
                stbJavascript.AppendLine("EpCaObj.prototype.EncCert = function(){try{var rtn= $$('oSeccom').ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");//获取用户公共Key
                stbJavascript.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//获取锁号
                stbJavascript.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {$$('[PID]CK').value='';return '';}");//主题密钥标识符
                stbJavascript.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//签章信息
                stbJavascript.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('oSeccom').ExportUserCert(GetCertID()); var rtn= $$('oSeccom').GetCertInfo(strCert, 12);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//数字证书有效期
                stbJavascript.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Copies the input into [PID]OrgData and the signature into [PID]DS; a failed
                // login empties [PID]DS and returns ''.
                stbJavascript.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var url='" + url + "';var strPin='';if(CertID=='' && strPin =='' ){strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')} var ret=$$('oSeccom').UserLogin(GetCertID(),strPin);if(ret!=1){alert('用户登录失败！');$$('[PID]DS').value='';return''}else{CertID=strPin;var rtn= $$('oSeccom').SignData(GetCertID(),OrgData);$$('[PID]DS').value=rtn; return rtn;}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                
                stbJavascript.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('oSeccom').VerifySignedData(SingCerInfo, OrgData, SinInfo) == '1';}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Both nested catch blocks report the same message through ThrowEx. The iWebOA
                // hash is what gets signed, and no [PID] element is written.
                stbJavascript.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashValue = $$('iWebOA').HashFile(FilePath);try{var url='" + url + "';var strPin='';if(CertID=='' && strPin =='' ){strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes')} var ret=$$('oSeccom').UserLogin(GetCertID(),strPin);if(ret!=1){alert('用户登录失败！');return''}else{rtID=strPin;return $$('oSeccom').SignData(GetCertID(),hashValue)}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                stbJavascript.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath);try{return $$('oSeccom').VerifySignedData(SingCerInfo, hashValue, SignInfo) == '1';}catch(ex){ThrowEx('文件验签出现异常!');}}catch(ex){ThrowEx('文件验签出现异常!');}}");
                stbJavascript.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var certContent = $$('oSeccom').ExportExChangeUserCert(GetCertID());return $$('oSeccom').EncodeP7EnvelopedData(certContent,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Identical to the custom-layout Decrypt; it writes no [PID] element.
                stbJavascript.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var url='" + url + "';if( CertID=='' && strPin =='' ){ strPin =window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var certID=GetCertID();if(certID==''){throw(new Error(-1,'未检测到证书，请检查证书是否插好！'));}else{var ret=$$('oSeccom').UserLogin(certID,strPin);if(ret!=1){strPin='';throw(new Error(-1,'密码错误！'));}else{ var rtn = $$('oSeccom').DecodeP7EnvelopedData(GetCertID(),JiaMiData); if(rtn=='') alert('解密失败！！'); else return rtn;}}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                stbJavascript.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';}");
                stbJavascript.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { var rtn = $$('iWebOA').CheckUserPin(11, pwd, ''); if(rtn == '1') strPin = pwd; return rtn; }");

            }

            // Returns the builder itself, so a caller can append more script before rendering.
            return stbJavascript;
        }
        #endregion

        #region  事件

        /// <summary>
        /// 控件Object初始化
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder stbObject=new StringBuilder();
            // Two hidden, zero-size object tags. Their ids, Ax and oSeccom, are the names the
            // generated script looks up through $$, and the second CLSID is the one CAInit creates
            // on the server.
            stbObject.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            stbObject.AppendLine("<object classid='clsid:FCAA4851-9E71-4BFE-8E55-212B5373F040' height='0' width='0' id='oSeccom'></object>");
            return stbObject;
        }

        /// <summary>
        /// 获取控件Axd的id
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No Axd control id applies to this class, so the answer is empty.
            return "";
        }


        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>"2"</returns>
        public override string ZhengShuType()
        {
            // The certificate type is the fixed text "2" for every instance.
            return "2";
        }


        /// <summary>
        /// JS客户端公共方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder stbJascript = new StringBuilder();
            // Returns an empty builder, so no shared client script is added.
            return stbJascript;
        }

        #endregion
        #region WebBJCA

        /// <summary>
        /// 获取服务器上的证书
        /// </summary>
        /// <returns></returns>
        public override string GetServerCer()
        {
            // Every member in this region returns "" without calling oSeccom or reading its
            // parameters.
            return "";
        }

        /// <summary>
        /// 数据验证（服务器端）
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Unlike DataVerifyOnServer, no verification happens here; the answer is always "".
            return "";
        }

        /// <summary>
        /// 数据签名（服务器端）
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override string GetRandomData(int length)
        {
            // length is ignored and no random data is produced.
            return "";
        }
        #endregion


    }
}
