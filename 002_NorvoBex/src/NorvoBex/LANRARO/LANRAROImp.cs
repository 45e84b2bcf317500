/*
 * Adapts a certificate COM control, created by class ID, to the CommonCA contract by calling its
 * methods through late-bound Type.InvokeMember on the shared signx field. CAInit must run first to
 * create that object; apart from CAInit, only DataVerifyOnServer creates it on its own. Most
 * certificate getters follow one pattern: set the dialog mode, set a select mode, call selectcert,
 * then read one info index from GetCurrentUsedCertInfo. Signing, verifying, sealing and opening
 * envelopes follow the same pattern and treat a control result whose text is "0" as success. The
 * class also emits the page markup and JavaScript that drive the same control in a browser, and
 * returns fixed or empty values for the server-side members.
 */
using System;
using System.Text;
using System.Web;
using NorvoBex.Logger;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
namespace NorvoBex.LANRARO
{
    class LANRAROImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so every caller gets this same array instance and any
        /// change made to it is seen by later calls.
        /// </summary>
        private String[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "SIGNX.SignXCtrl.1" };//签章ID

        public override String[] GetProgID() { return ProgIDS; }

        /// <summary>
        /// Late-bound COM object shared by every member. It is null until CAInit or
        /// DataVerifyOnServer creates it, and null again after CAClose; while it is null,
        /// signx.GetType() throws NullReferenceException.
        /// </summary>
        public object signx = null;//信安快印

        public override int CAInit(int CAType)
        {
            try{
                // If the class is not registered, CreateInstance throws and the catch maps that to
                // 0. The same class ID is used for the 'signx' object tag in EpClientObj, so the
                // server and the page drive the same kind of control.
                Type test = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                signx = Activator.CreateInstance(test);
                return 1;
            }catch{
                return 0;
            }
        }
        /// <summary>
        /// close
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped; nothing is called on the control. Every member except
            // DataVerifyOnServer needs CAInit again afterwards.
            signx = null;
        }

        /// <summary>
        /// 信安快印 ，初始化证书选择对话框模式
        /// </summary>
        public void InitDialogMode()
        {
                //加载证书选择对话框
                try
                {

                    // Any exception here, including the NullReferenceException from a null signx
                    // before CAInit, shows a message box and is swallowed. Callers then carry on
                    // to their next InvokeMember regardless.
                    Type InitDialog = signx.GetType();

                    // Argument 1 is passed on every path in this class that sets the dialog mode:
                    // here, inline in SignData and GetEncryptSK, and in the emitted JavaScript.
                    InitDialog.InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod
                                            , null, signx, new object[] { 1 });


                }
                catch (Exception )
                {
                    MessageBox.Show("初始化证书选择模式失败！");
                }
            

        }

        /// <summary>
        /// Ignores all three arguments and reports success; it neither checks nor creates signx.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            //如果已经通过CAInit初始化了控件，此方法无需进一步处理
            return 1;
        }
        public override String GetCertSN()
        {

            // There is no try here, so a failure from any control call propagates to the caller,
            // unlike in GetCertUnitName.
            InitDialogMode();
            Type SelectCertMode = signx.GetType();
            // Select mode 0 is used for GetCertSN, GetCertUnitName and GetCertConext; mode 1 is
            // used for GetCertValidDate and GetCertEncrypt.
            SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 });

            //选择证书
            Type SelectCert = signx.GetType();
            // The return value of selectcert is not checked here, unlike in SignData, so the info
            // read next comes from whatever certificate the control treats as current.
            SelectCert.InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

            //获取序列号
            Type GetSN = signx.GetType();

            // InvokeMember returns object, and ToString turns it into text. A null result from the
            // control would throw NullReferenceException at this call.
            return (GetSN.InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 4 })).ToString();
        }
        public override String GetCertUnitName()
        {

            // Any failure in this block, including a null signx, is caught and yields an empty
            // string. InitDialogMode may already have shown its own message box by then.
            try
            {
                InitDialogMode();

                Type SelectCertMode = signx.GetType();
                SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 });

                //选择证书
                Type SelectCert = signx.GetType();
                SelectCert.InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

                //获取使用者名称
                Type GetSN = signx.GetType();

                return (GetSN.InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 8 })).ToString();

            }
            catch (Exception )
            {

                return "";
            }
        }
        //获取证书有效期
        public override String GetCertValidDate()
        {
            InitDialogMode();

            Type SelectCertMode = signx.GetType();
            // Uses select mode 1, the same mode GetCertEncrypt uses, and reads index 6 afterwards.
            SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 1 });

            //选择证书
            Type SelectCert = signx.GetType();
            SelectCert.InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

            //获取有效期
            Type GetSN = signx.GetType();

            return (GetSN.InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 6 })).ToString();

        }


        //获取证书DN
        public override String GetCertDN(String WhichDN)
        {
            // Returns the same fixed string whatever WhichDN holds and never touches signx. The
            // emitted JavaScript Bfjg function returns identical text.
            return "CN = CEGN_OCA O = SIC S = BeiJing C = CN";
        }
        


        //证书内容
        public override String GetCertConext()
        {

            InitDialogMode();

            Type SelectCertMode = signx.GetType();
            // Same sequence as GetCertSN except for the info index 9. GetCertEncrypt reads index 9
            // after select mode 1, so the two methods differ only in select mode.
            SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 });

            //选择证书
            Type SelectCert = signx.GetType();
            SelectCert.InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

            //获取证书内容
            Type GetSN = signx.GetType();

            return (GetSN.InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 9 })).ToString();
           
        }

        //签名
        public override String SignData(String strData, Int16 nDigest)
        {
            //加载证书选择对话框
            Type InitDialog = signx.GetType();

            // Repeats the call InitDialogMode makes but without its try/catch, so a failure here
            // reaches the caller instead of a message box.
            InitDialog.InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod
                                    , null, signx, new object[] { 1 });

            Type SelectCertMode = signx.GetType();
            SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod
                                    , null, signx, new object[] { 0 });


            // The result is compared as text, so a numeric 0 from the control still matches "0".
            // Any other value shows the failure box and returns an empty string.
            if ("0" == signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString())
            {

                // The second argument is passed as the string "1". The emitted JavaScript passes
                // the same literal to sign and SealEnvelope.
                if ("0" == (signx.GetType()).InvokeMember("sign", System.Reflection.BindingFlags.InvokeMethod
                    , null, signx, new object[] { strData, "1" }).ToString())
                {

                    // GetSignResult is read only after sign returned "0". This relies on the
                    // control holding the result of its most recent sign call.
                    return ((signx.GetType()).InvokeMember("GetSignResult", System.Reflection.BindingFlags.InvokeMethod, null, signx, null)).ToString();
                }
                else
                {
                    // Both failure branches return an empty string, so callers cannot tell a
                    // failed selection from a failed signing by the return value.
                    MessageBox.Show("签名失败！");
                    return "";

                }
            }
            else
            {
                MessageBox.Show("签名失败！");
                return "";
            }
        }

        //验签
        public override String DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest
                                   , String strAddress, Int16 intPort, Int16 intSerVerify)
        {

            String strVerresult;

            // Arguments are reordered relative to this method's parameters: the signature StrDs
            // goes second and the certificate strCer third. This matches the emitted JavaScript
            // VerifyData call.
            strVerresult = (signx.GetType().InvokeMember("VerifySign", System.Reflection.BindingFlags.InvokeMethod
                , null, signx, new object[] { strOrgData, StrDs, strCer, "1", "0" })).ToString();



            // The control's "0" becomes "1", and any other result, for example "-1" or non-numeric
            // text, becomes "0".
            if (strVerresult == "0")
                return "1";
            else
                return "0";
        }


        //验证签名，服务器端的验证方法,C#使用
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            String return_verify;
            // Creates the control on demand so that verification works without a prior CAInit.
            // Once created, it stays in signx for later calls. A failed creation throws here
            // rather than producing a result code.
            if (signx == null)
            {
                Type test = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                signx = Activator.CreateInstance(test);
            }
            // Uses the same argument order and trailing "1", "0" as DataVerify.
            return_verify = (signx.GetType().InvokeMember("VerifySign", System.Reflection.BindingFlags.InvokeMethod
                , null, signx, new object[] { OrgDate, Ds, Cer, "1", "0" })).ToString();

            // Passes the control's "0" through unchanged as "0" and turns every other result into
            // "1".
            if (return_verify == "0") return "0";
            else
                return "1";
        }



        //获取加密证书
        public override String GetCertEncrypt()
        {
            InitDialogMode();

            Type SelectCertMode = signx.GetType();
            SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 1 });

            //选择证书
            Type SelectCert = signx.GetType();
            SelectCert.InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

            //获取加密证书内容
            Type GetSN = signx.GetType();

            // Index 9 matches GetCertConext and the certificate read in GetEncryptSK's device
            // branch.
            return (GetSN.InvokeMember("GetCurrentUsedCertInfo",System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 9 })).ToString();

        }

        //数字信封加密,返回加密后的密文
        //strCertPath 证书路径
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // strCertPath is first tried as a file path. When no such file exists, including an
            // empty or null path for which File.Exists returns false, the certificate comes from
            // the device through the selection dialog instead.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tCEGN_OCA使用软证书加密");

                // The parameter is reused: from here on it holds the file text, not the path. For
                // example, "-----BEGIN CERTIFICATE----- MIIB... -----END CERTIFICATE-----" spread
                // over lines ends up as just "MIIB...".
                strCertPath = File.ReadAllText(strCertPath);
                strCertPath = strCertPath.Replace("-----BEGIN CERTIFICATE-----", "");
                strCertPath = strCertPath.Replace("-----END CERTIFICATE-----", "");
                // Removing \r and \n separately means files with either CRLF or LF line endings
                // both yield one unbroken base64 string.
                strCertPath = strCertPath.Replace("\r", "");
                strCertPath = strCertPath.Replace("\n", "");
                // The stripped base64 text is passed as the certificate argument. Only a "0"
                // result leads to reading GetSealEnvelopeData.
                if ("0" == (signx.GetType()).InvokeMember("SealEnvelope", System.Reflection.BindingFlags.InvokeMethod
                                                        , null, signx, new object[] { strData, strCertPath , "1" }).ToString())
                {

                    return ((signx.GetType()).InvokeMember("GetSealEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, null)).ToString();
                }
                else
                {
                    MessageBox.Show("加密失败！");
                    return "";

                }
            }
            else
            {
                ShowLog("\tCEGN_OCA使用CA锁加密");

                // Inlines the dialog-mode and select-mode calls with mode 1, the same sequence
                // GetCertEncrypt uses, but without InitDialogMode's catch.
                Type InitDialog = signx.GetType();

                InitDialog.InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod
                                        , null, signx, new object[] { 1 });

                Type SelectCertMode = signx.GetType();
                SelectCertMode.InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod
                                        , null, signx, new object[] { 1 });

                //选择证书
                Type SelectCert = signx.GetType();
                SelectCert.InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);

                //获取加密证书内容
                Type GetSN = signx.GetType();

                String strUserCer = (GetSN.InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 9 })).ToString();
                // An empty certificate string skips SealEnvelope and falls through to the failure
                // box below. A null result would already have thrown at ToString.
                if ("" != strUserCer)
                {
                    if ("0" == (signx.GetType()).InvokeMember("SealEnvelope", System.Reflection.BindingFlags.InvokeMethod
                                        , null, signx, new object[] { strData, strUserCer, "1" }).ToString())
                    {
                        String result = ((signx.GetType()).InvokeMember("GetSealEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, null)).ToString();

                        return result;
                    }
                    else
                    {
                        MessageBox.Show("加密失败！");
                        return "";

                    }

                }
                MessageBox.Show("加密失败！");
                return "";
            }
        }

        //解密
        public override String GetDecryptSK(String strData)
        {
            //解密
            Type OpenEnvelope = signx.GetType();
            // The result is kept as text. Only "0" leads to reading the plaintext; any other code
            // is dropped in favour of an empty string, whereas the JavaScript Decrypt reports the
            // code.
            String StrJieMi = (OpenEnvelope.InvokeMember("OpenEnvelope", System.Reflection.BindingFlags.InvokeMethod
                                        , null, signx, new object[] { strData })).ToString();


            if ("0" == StrJieMi)
            {
                //解析出明文
                Type GetEnvelopeData = signx.GetType();

                // Argument 0 is the same value the JavaScript Decrypt passes to GetEnvelopeData.
                return (GetEnvelopeData.InvokeMember("GetEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new Object[] { 0 })).ToString();

            }
            else return "";


        }


        #region JS

        /// <summary>
        /// Builds one JavaScript line per EpCaObj prototype function. Both branches define the same
        /// set of functions. They differ mainly in that the second branch also stores each value it
        /// reads into a page element whose id starts with '[PID]'.
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            StringBuilder sb = new StringBuilder();

            // When UseCustomLayOut is true, the functions only return values and never write page
            // fields.
            if (UseCustomLayOut)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                // The JavaScript mirrors the C# members: InitDialogMode, then SetSelectCertMode
                // and selectcert, then GetCurrentUsedCertInfo. It uses the same index and
                // select-mode pairs as the server side: 4 and 0, 8 and 0, 9 and 0, 9 and 1, 6 and
                // 1.
                sb.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(8); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                // DeviceNum and QianZhangInfo read from the 'DJAx' object tag emitted by
                // EpClientObj, not from 'signx'.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {return '';}");//COM组件不支持该功能
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'')}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Uses the same "0" success checks as the C# SignData. On failure it alerts and
                // falls off the end of the function, so the caller receives undefined.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns a JavaScript boolean from a loose comparison with 0, whereas the C#
                // DataVerify returns the string "1" or "0".
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile signs the hash that 'iWebOA' computes for the file, not the file
                // content. VerifyFile recomputes that hash before calling VerifySign, so both
                // sides depend on HashFile giving the same value for the same file.
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';$$('signx').SetSelectCertDialogMode(1);if(0==$$('signx').selectcert()){hashvalue=$$('iWebOA').HashFile(FilePath);if(0==$$('signx').sign(hashvalue,'1')){return $$('signx').GetSignResult()}else{alert('签名失败!')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('signx').VerifySign(hashvalue,SignInfo,SingCerInfo,'1','0')==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Decrypt throws its own Error carrying the control's return code. In JScript the
                // second constructor argument becomes ex.description, which the catch puts into
                // the message.
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
              

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(30, pwd, '');}");
            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {return true;}");
                sb.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                // Each getter in this branch writes its result into an element named '[PID]' plus
                // a suffix before returning it. The '[PID]' text is emitted literally by this
                // method.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(8); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}");//COM组件不支持该功能
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert(); var rtn = $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Records the input in '[PID]OrgData' first, then writes '[PID]DS' after both
                // checks. That field receives an empty string when selection or signing fails, and
                // it is left untouched only when an exception is thrown.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0); var rtn = '';if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){ rtn = document.getElementById('signx').GetSignResult(); }else{alert('签名失败！')}}else{alert('签名失败！')} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue='';$$('signx').SetSelectCertDialogMode(1);if(0==$$('signx').selectcert()){hashvalue=$$('iWebOA').HashFile(FilePath);if(0==$$('signx').sign(hashvalue,'1')){return $$('signx').GetSignResult()}else{alert('签名失败!')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath);return $$('signx').VerifySign(hashvalue,SignInfo,SingCerInfo,'1','0')==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(30, pwd, '');}");
            }
            return sb;

        }
        #endregion

        #region 嵌入客户端式
        /// <summary>
        /// Emits three hidden zero-size object tags. The ids 'signx' and 'DJAx' are the names the
        /// emitted JavaScript looks up, and the 'signx' class ID matches the one CAInit creates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            sb.AppendLine("<object classid='CLSID:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' id='signx' viewastext width='0' height='0'></object>");//signx/signsvs_2_4_5.ocx	
            sb.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
        
            return sb;
        }
        //信安快印硬证书  客户端嵌入的AXD名字，注意，此处返回空串不影响正常使用
        public override String EpClientAxdName()
        {
            return "";
        }

        //信安快印硬证书  客户端嵌入的JJS代码，注意，此处返回空串不影响正常使用
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        #endregion
        /// <summary>
        /// 证书类型检测
        /// </summary>
        /// <returns>返回证书类型，1：电子钥匙，2：USB-KEY</returns>
        public override String ZhengShuType()
        {
            // Returns a constant without consulting signx or any device.
            return "2";
        }

        //服务器端签名
        public override String SignDataOnServer(String strData, Int16 nDigest)
        {
            // Returns an empty string for any input without using signx, and, unlike the client
            // SignData, shows no message box.
            return "";
        }


        public override String DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Returns an empty string for any input, whereas DataVerifyOnServer returns "0" or
            // "1".
            return "";
        }

        public override String GetServerCer()
        {
            return "";
        }
        public override String GetRandomData(int length)
        {
            return "";
        }
    }
}
