/*
 * Adds a certificate-signing toolkit to a page. OnPreRender puts one header script defining the
 * client EpCaObj class, RenderContents writes the ActiveX object tags that script calls, and
 * CreateChildControls adds the hidden fields the script fills. The CA-specific script and tags
 * come from a CAInstance built when CAType is set, so CAType must be assigned before prerender, or
 * the instance getter throws. SignProperty reads the posted hidden fields back by child index and
 * can check the posted signature on the server. View state is kept as a two-slot array of the
 * control's own state and SignInfo's state.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorvoBex
{
    /// <summary>
    /// 数字签名类
    /// </summary>
    [DefaultProperty("Text"), ToolboxData("<{0}:EpCa runat=server></{0}:EpCa>")]
    public class EpCa : System.Web.UI.WebControls.WebControl, INamingContainer
    {

        /// <summary>
        /// Filled only by the CAType setter or the instance setter. It is not restored from view
        /// state, so it exists only if one of them ran during the current request.
        /// </summary>
        private CAInstance _instance;
        private SignProperty _SignInfo = null;
        private bool _UseWhite = false;
        private bool _UseBlue = false;
        private bool _UseCustomLayOut = false;
        private bool _InstallCheck = false;

        /// <summary>
        /// 签名相关属性
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Category("Data")]
        public SignProperty SignInfo
        {
            get
            {
                // EnsureChildControls runs CreateChildControls, which reads SignInfo again to call
                // GenControl. ASP.NET ignores the nested EnsureChildControls while child creation
                // is in progress, so this does not recurse, and the hidden fields exist before the
                // getter returns.
                this.EnsureChildControls();
                if (_SignInfo == null)
                {
                    _SignInfo = new SignProperty(this);
                    // A SignProperty created after tracking began must start tracking too, or
                    // values later put in its StateBag would not be marked for saving.
                    if (IsTrackingViewState)
                    {
                        ((IStateManager)_SignInfo).TrackViewState();
                    }
                }
                return _SignInfo;
            }
        }

        /// <summary>
        /// 恢复ViewState
        /// </summary>
        /// <param name="savedState"></param>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                // Same layout as SaveViewState: slot 0 holds the control's own state, slot 1 holds
                // SignInfo's state. An empty slot is skipped.
                object[] myState = (object[])savedState;
                if (myState[0] != null) base.LoadViewState(myState[0]);
                if (myState[1] != null) ((IStateManager)SignInfo).LoadViewState(myState[1]);
            }
        }

        /// <summary>
        /// 保存ViewState
        /// </summary>
        /// <returns></returns>
        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            // The SignInfo getter always creates the object, so this saves a real SignProperty
            // state and, through the getter, also makes sure child controls exist.
            object SignInfoState = SignInfo != null ? ((IStateManager)SignInfo).SaveViewState() : null;
            object[] allStates = new object[2];
            allStates[0] = baseState;
            {
                allStates[1] = SignInfoState;
                return allStates;
            }
        }
        /// <summary>
        /// 跟踪ViewState
        /// </summary>
        protected override void TrackViewState()
        {
            base.TrackViewState();
            if (SignInfo != null) ((IStateManager)SignInfo).TrackViewState();
        }

        /// <summary>
        /// 不再直接使用该属性
        /// </summary>
        public CAInstance instance
        {
            get
            {
                // Reading before CAType (or this setter) has run throws. OnPreRender and
                // RenderContents both go through this getter.
                if (_instance == null)
                {
                    throw (new Exception("不正确的引用！"));
                }
                else
                {
                    return _instance;
                }
            }
            set { _instance = value; }
        }

        /// <summary>
        /// CA认证中心类型 1湖南CA 2湖北CA 3河北CA
        /// </summary>
        [Category("Data")]
        [Browsable(true)]
        public int CAType
        {
            get
            {
                if (this.ViewState["DotNetCAType"] == null)
                {
                    // Throws when CAType was never set on this request or a restored view state.
                    // SignProperty.IsVaildate reaches this through the parent control.
                    throw (new Exception("DotNetCABase"));
                }
                return Convert.ToInt32(this.ViewState["DotNetCAType"]);
            }
            set
            {
                this.instance = new CAInstance(value);
                // Stores the type the new CAInstance kept, which equals value, so it survives
                // postbacks in ViewState.
                this.ViewState["DotNetCAType"] = this.instance.CAType;
            }
        }

        /// <summary>
        /// 是否使用WHIT锁
        /// </summary>
        [Category("Data")]
        [Browsable(true)]
        public bool UseWhite
        {
            // Write-only. OnPreRender reads the field to add ReadWhitKey, and RenderContents reads
            // it to add the matching object tag.
            set { _UseWhite = value; }
        }

        /// <summary>
        /// 是否使用BULE锁
        /// </summary>
        [Category("Data")]
        [Browsable(true)]
        public bool UseBlue
        {
            // Write-only. RenderContents reads the field and puts the ReadBlueKey script block
            // inside the rendered div.
            set { _UseBlue = value; }
        }

        /// <summary>
        /// 是否自定义排版
        /// </summary>
        [Category("Data")]
        [Browsable(true)]
        public bool UseCustomLayOut
        {
            // Copied onto the CA object in OnPreRender so EpClientJS picks its branch.
            // CreateChildControls also checks it to skip the generated hidden fields.
            get { return _UseCustomLayOut; }
            set { _UseCustomLayOut = value; }
        }

        /// <summary>
        /// 是否检查控件已经安装
        /// </summary>
        [Browsable(true),Category("Data")]
        public bool InstallCheck
        {
            // When true, OnPreRender adds an IsInstall method to the client class that tries to
            // create each ProgID the CA object lists.
            get { return _InstallCheck; }
            set { _InstallCheck = value; }
        }

        /// <summary>
        /// 生成读锁的JS
        /// </summary>
        /// <returns></returns>      
        private string GenWhitKeyJS()
        {
            StringBuilder returnValue = new StringBuilder();
            // Looks up the object by the ID EliteIVGetSerialNumber, so it only works when
            // GenWhitKeyObj's tag is also rendered; both follow UseWhite.
            returnValue.Append("function ReadWhitKey() { return document.all('EliteIVGetSerialNumber').SERIAL_NUMBER();}");
            return returnValue.ToString();
        }

        /// <summary>
        /// 生成读锁的Obj
        /// </summary>
        /// <returns></returns>
        private string GenWhitKeyObj()
        {
            StringBuilder returnValue = new StringBuilder();
            returnValue.Append("<object classid='clsid:4391DCDD-5FB4-462F-9308-70A195937DAE' height='0' width='0' id='EliteIVGetSerialNumber' ></object>");
            return returnValue.ToString();
        }
   
        /// <summary>
        /// 取得读蓝锁的代码
        /// </summary>
        /// <returns></returns>
        private string GenBlueKeyJs()
        {
            StringBuilder returnValue = new StringBuilder();
            // ReadBlueKey alerts and returns '' when FindPort reports an error or any call throws.
            // Otherwise it returns the two IDs as uppercase hex joined with no separator: 255 and
            // 16 give 'FF10'. hex turns a negative 32-bit value into its unsigned form: -1 becomes
            // 0xFFFFFFFF - 1 + 1 = 4294967295, shown as 'FFFFFFFF'.
            returnValue.Append(@"<script type='text/javascript'>
            function ReadBlueKey(){
                try {
                    var aObject = new ActiveXObject('Syunew3A.s_simnew3');
                    var DevicePath = aObject.FindPort(0);
                    if (aObject.LastError != '') {
                        alvorio.dialog.alert('未发现加密锁(或加密锁驱动未安装)，请插入加密锁或重新安装驱动!');
                        return '';
                    }
                    var a = aObject.GetID_1(DevicePath);
                    var b = aObject.GetID_2(DevicePath);
                    return hex(a) + hex(b);
                } catch (ex) {
                    alvorio.dialog.alert('读取加密锁报错：' + ex.message + '（可能是未安装加密锁驱动）');
                    return '';
                }
            }
            //模拟vbscript中的hex算法
            function hex(number) {
                if (number < 0) {
                    number = 0xFFFFFFFF + number + 1;
                }
                return number.toString(16).toUpperCase();
            }
            </script>");

            return returnValue.ToString();
        }

        /// <summary>
        ///  页面要显示控件时执行,生成客户端JS代码
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Has to happen before EpClientJS is read below, because the CA object builds
            // different script for custom layout and for the default hidden-field layout.
            if (this.instance.DotNetCABase != null) this.instance.DotNetCABase.UseCustomLayOut = this._UseCustomLayOut;

            string CaJsName = "EpCa";
            // The script goes into the head once per page under ID EpCa, so the page needs a
            // server-side head. A second EpCa control on the same page returns here and shares the
            // first control's script, including the client ID substituted for [PID].
            if (this.Page.Header.FindControl(CaJsName) != null)
            {
                return;//控件已经存在不处理。
            }
            StringBuilder JsSc = new StringBuilder("<script type='text/javascript' defer='defer'> ");
            //按ID取得页面元素
            JsSc.AppendLine("var $$ = function (id) { return (typeof (id) == 'object') ? id : document.getElementById(id); }");
            //定义错误提示
            JsSc.AppendLine("var ErrorMsg = \"CA类型不在支持范围内\"; ");
            JsSc.AppendLine("var SignSn = \"\"; ");
            JsSc.AppendLine("var EncSn = \"\"; ");
            // A non-empty string, so ThrowEx alerts and throws by default. Passing NeedBreak false
            // to the EpCaObj constructor makes later ThrowEx calls do nothing, and the failing
            // method then returns undefined.
            JsSc.AppendLine("var _Break = \"true\"; ");
            //抛出异常
            JsSc.AppendLine("function NoThisCa() {alert(ErrorMsg);throw (new Error(-1, ErrorMsg));}");
            JsSc.AppendLine("function ThrowEx(Msg) {if(_Break){alert(Msg);throw (new Error(-1, Msg));}else{}}");

            //生成构造函数
            JsSc.AppendLine("function EpCaObj(NeedInitializtion,NeedBreak) {if(NeedBreak != undefined){_Break=NeedBreak;} if (NeedInitializtion) {if (!this.InitClientCert()) {ThrowEx(\"CA证书读取异常,请先插好CA锁!\");}}}");
            //CA类型
            JsSc.Append("EpCaObj.prototype.CAType = '"); JsSc.Append(this.instance.CAType); JsSc.AppendLine("';");

            //取得MAC地址
            JsSc.AppendLine("EpCaObj.prototype.MacAddress = function (type) {return $$('iWebOA').GetMac(type);}");
            //取得IP
            JsSc.AppendLine("EpCaObj.prototype.IP = function () {return $$('iWebOA').GetIP();}");
            //取得机器名
            JsSc.AppendLine("EpCaObj.prototype.HostName = function () {return $$('iWebOA').GetPcName();}");
            //取得硬盘序列ID
            JsSc.AppendLine("EpCaObj.prototype.HardID = function () {return $$('iWebOA').GetHardDeskID();}");

            // IsInstall first creates one fixed ActiveX object, which throws if it is missing. It
            // then tries each ProgID from GetProgID and returns false at the first failure. An
            // empty list returns true, and the trailing empty item from the 'A;B;' format is
            // skipped.
            if (this.InstallCheck)
                JsSc.AppendLine("EpCaObj.prototype.IsInstall = function () {new ActiveXObject('OCXTOCHEN.OcxToChenCtrl.1');var ProgIDs='" + this.instance.GetProgID() + "';if(ProgIDs=='')return true;else{var p=ProgIDs.split(';');for(var i=0;i<p.length;i++){if(p[i]!=''){try{new ActiveXObject(p[i])}catch(e){return false}}}return true}}");
            string set = this.instance.EpClientJS();
            // [PID] becomes the client ID plus '_', the prefix the hidden fields get as children
            // of this naming container under the default client-ID scheme. With ClientID 'EpCa1'
            // the script writes to the element 'EpCa1_SN'.
            set = set.Replace("[PID]", this.ClientID+"_");
            JsSc.Append(set);
            if (this._UseWhite) JsSc.Append(GenWhitKeyJS());
            JsSc.Append(" </script> ");

            // A non-empty resource name adds a script tag for that embedded resource, resolved
            // against this control's type. YCCAImp returns "", so nothing is added for it.
            if (this.instance.EpClientAxdName() != "")
            {
                JsSc.AppendFormat("<script src=\"{0}\" type=\"text/javascript\"></script>", this.Page.ClientScript.GetWebResourceUrl(this.GetType(), this.instance.EpClientAxdName()));
            }

            Literal js = new Literal();
            js.ID = CaJsName;
            // The CA object's extra script is placed ahead of the shared script block inside the
            // same Literal.
            js.Text = this.instance.DotNetCABase.EpClientJS4JS() + JsSc.ToString();
            this.Page.Header.Controls.Add(js);          
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            // ApplicationPath '/' trims to '', giving '/ActiveX/iweboa.cab'; '/app' gives
            // '/app/ActiveX/iweboa.cab'. The iWebOA object is what the client MacAddress, IP,
            // HostName and HardID methods call.
            string waidUrl = HttpContext.Current.Request.ApplicationPath?.TrimEnd('/') + "/ActiveX/iweboa.cab";
            StringBuilder HtmlObj = new StringBuilder("<object classid='clsid:219D9F1F-DE00-4C5C-82E9-E8CBAA79CB6D' width='0' height='0' id='iWebOA' codebase='" + waidUrl + "'></object>");

            // These tags carry the IDs that the CA script looks up with $$, so its methods only
            // work on pages where this control renders.
            HtmlObj.Append(instance.EpClientObj());
            string Contain = HtmlObj + (this._UseWhite ? this.GenWhitKeyObj() : "") + (this._UseBlue ? this.GenBlueKeyJs() : "");
            output.Write("<div>" + Contain + "</div>");
            // The base call renders the child controls, so the hidden fields come after the div.
            base.RenderContents(output);
        }

        /// <summary>
        /// 创建子控件
        /// </summary>
        protected override void CreateChildControls()
        {
            // With custom layout no hidden fields are created, and SignProperty's index-based
            // getters only work when these fields were added.
            if (!this._UseCustomLayOut)
            {
                this.SignInfo.GenControl();
            }
            base.CreateChildControls();
        }
    }

    /// <summary>
    /// 属性定义
    /// </summary>
    [TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class SignProperty : IStateManager
    {
        /// <summary>
        /// Set when tracking starts and never cleared.
        /// </summary>
        private bool marked;
        /// <summary>
        /// The owning control. Its child list holds the hidden fields that the getters below read.
        /// </summary>
        private EpCa _Pobj = null;
        /// <summary>
        /// CheckUnit and CheckVaildate live in plain fields, not in the StateBag, so they are not
        /// saved in view state.
        /// </summary>
        private bool _CheckUnit = false;
        private bool _CheckVaildate = false;
        public SignProperty(EpCa obj)
        {
            _Pobj = obj;
        }

        StateBag statebag = new StateBag();

        /// <summary>
        /// 是否要求单位信息
        /// </summary>
        [System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public bool CheckUnit
        {
            get { return _CheckUnit; }
            set { _CheckUnit = value; }
        }

        /// <summary>
        /// 是否要求要求验签
        /// </summary>
        [System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public bool CheckVaildate
        {
            get { return _CheckVaildate; }
            set { _CheckVaildate = value; }
        }

        /// <summary>
        /// 原始数据
        /// </summary>
        [System.ComponentModel.NotifyParentPropertyAttribute(true)]
        public string OrgData
        {
            get
            {
                // Indexes 0 to 9 follow the order GenControl adds fields: OrgData, CN, SN,
                // DeviceNum, PublicKey, EPublicKey, YXQ, CK, DS, QZ. Adding controls before them
                // or reordering GenControl shifts every getter. A child at the index that is not a
                // HiddenField yields "".
                HiddenField hdOrgDate = _Pobj.Controls[0] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string CN
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[1] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        public string SN
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[2] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 设备唯一标识符
        /// </summary>
        public string DeviceNum
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[3] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 签名证书公钥
        /// </summary>
        public string PublicKey
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[4] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// KEY交换公钥
        /// </summary>
        public string EPublicKey
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[5] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        public string YXQ
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[6] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 使用者密钥标识符
        /// </summary>
        public string CK
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[7] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 签名信息
        /// </summary>
        public string DS
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[8] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }

        /// <summary>
        /// 单位签章
        /// </summary>
        public string QZ
        {
            get
            {
                HiddenField hdOrgDate = _Pobj.Controls[9] as HiddenField;
                if (hdOrgDate != null)
                    return hdOrgDate.Value;
                else
                    return "";
            }
        }
        /// <summary>
        /// 生成控件
        /// </summary>
        public void GenControl()
        {     
            // The add order is the contract with the getters above. The IDs are also the names the
            // client script writes to after [PID] is replaced, so renaming one breaks that link.
            HiddenField HFOrgData = new HiddenField();
            HFOrgData.ID = "OrgData";
            this._Pobj.Controls.Add(HFOrgData);
            #region "证书相关"

            HiddenField HFCN= new HiddenField();
            HFCN.ID = "CN";
            this._Pobj.Controls.Add(HFCN);
       
            HiddenField HFSN = new HiddenField();
            HFSN.ID = "SN";
            this._Pobj.Controls.Add(HFSN);

            HiddenField HFDevicenum= new HiddenField();
            HFDevicenum.ID = "DeviceNum";
            this._Pobj.Controls.Add(HFDevicenum);

            HiddenField HFPublicKey = new HiddenField();
            HFPublicKey.ID = "PublicKey";
            this._Pobj.Controls.Add(HFPublicKey);

            HiddenField HFEPublicKey = new HiddenField();
            HFEPublicKey.ID = "EPublicKey";
            this._Pobj.Controls.Add(HFEPublicKey);

            HiddenField HFYXQ = new HiddenField();
            HFYXQ.ID = "YXQ";
            this._Pobj.Controls.Add(HFYXQ);

            HiddenField HFCK= new HiddenField();
            HFCK.ID = "CK";
            this._Pobj.Controls.Add(HFCK);
            #endregion
           
            HiddenField HFDS= new HiddenField();
            HFDS.ID = "DS";
            this._Pobj.Controls.Add(HFDS);

            HiddenField HFQZ = new HiddenField();
            HFQZ.ID = "QZ";
            this._Pobj.Controls.Add(HFQZ);
        }


        /// <summary>
        /// 判断证书是否是当前单位的
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentDanWei()
        {
            // With no DanWeiName in session the answer is false. Otherwise the session value must
            // equal the posted CN exactly.
            object Dw = System.Web.HttpContext.Current.Session["DanWeiName"];
            if (Dw == null)
                return false;
            else
                return Dw.ToString() == this.CN;
        }

        /// <summary>
        ///检查签名与证书是否有效
        /// </summary>
        /// <returns></returns>
        public bool IsVaildate()
        {
            string OrgData = this.OrgData;
            string PublicKey = this.PublicKey;
            string DS = this.DS;

            // Any of the three posted values being empty fails here without calling the CA object.
            if (OrgData == "" || PublicKey == "" || DS == "")
                return false;
            else
            {
                // Reads CAType from the parent's view state, which throws if it was never set, and
                // builds a new CAInstance for that type.
                int cType = this._Pobj.CAType;
                CAInstance cmd = new CAInstance(cType);
                string IsVail = cmd.EpDataVerify(OrgData, PublicKey, DS);
                // Only the string "0" counts as valid. The "" returned when no CA object exists
                // fails.
                return IsVail == "0";
            }
        }

        /// <summary>
        /// 恢复ViewState
        /// </summary>
        /// <param name="savedState"></param>
        protected internal virtual void LoadViewState(object savedState)
        {
            // Null state, as on a first request, leaves the bag untouched.
            if (savedState != null) ((IStateManager)ViewState).LoadViewState((object)savedState);
        }

        void IStateManager.LoadViewState(object state)
        {
            LoadViewState(state);
        }

        /// <summary>
        /// 保存ViewState
        /// </summary>
        /// <returns></returns>
        protected internal virtual object SaveViewState()
        {
            return ((IStateManager)ViewState).SaveViewState();
        }

        object IStateManager.SaveViewState()
        {
            return (this.SaveViewState());
        }

        void IStateManager.TrackViewState()
        {
            this.TrackViewState();
        }


        /// <summary>
        /// 跟踪ViewState
        /// </summary>
        protected internal virtual void TrackViewState()
        {
            // The StateBag must be tracking before values are set in it, or those values are not
            // marked dirty and not saved.
            marked = true;
            ((IStateManager)ViewState).TrackViewState();
        }

        /// <summary>
        /// 是否跟踪ViewState的变化
        /// </summary>
        protected internal bool IsTrackingViewState
        {
            get
            {
                return marked;
            }
        }

        bool IStateManager.IsTrackingViewState
        {
            get
            {
                return (this.IsTrackingViewState);
            }
        }
        protected internal StateBag ViewState
        {
            get
            {
                return (statebag);
            }
        }

    }
}
