#pragma warning disable 1591

using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System;
using System.Xml.Serialization;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="ZXGXInterfaceSoap", Namespace="http://alvorio.com.cn/")]
public class ZXGXInterface : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private EncrySoapHeader encrySoapHeaderValueField;
    
    private System.Threading.SendOrPostCallback PushPackageOperationCompleted;
    
    private System.Threading.SendOrPostCallback SetIsQiYingOperationCompleted;
    
    private System.Threading.SendOrPostCallback SavePackage_SingleOperationCompleted;
    
    private System.Threading.SendOrPostCallback EndSaveOperationCompleted;
    
    private System.Threading.SendOrPostCallback DeletePackageOperationCompleted;
    
    private System.Threading.SendOrPostCallback CheckMD5OperationCompleted;
    
    private System.Threading.SendOrPostCallback CheckNetWorkOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetPackageDetailOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetPackageListOperationCompleted;
    
    private System.Threading.SendOrPostCallback DownLoadPackageOperationCompleted;
    
    /// <remarks/>
    public ZXGXInterface(string url) {
        this.Url = url;
    }
    
    /// <remarks/>
    public EncrySoapHeader EncrySoapHeaderValue {
        get {
            return this.encrySoapHeaderValueField;
        }
        set {
            this.encrySoapHeaderValueField = value;
        }
    }
    
    /// <remarks/>
    public event PushPackageCompletedEventHandler PushPackageCompleted;
    
    /// <remarks/>
    public event SetIsQiYingCompletedEventHandler SetIsQiYingCompleted;
    
    /// <remarks/>
    public event SavePackage_SingleCompletedEventHandler SavePackage_SingleCompleted;
    
    /// <remarks/>
    public event EndSaveCompletedEventHandler EndSaveCompleted;
    
    /// <remarks/>
    public event DeletePackageCompletedEventHandler DeletePackageCompleted;
    
    /// <remarks/>
    public event CheckMD5CompletedEventHandler CheckMD5Completed;
    
    /// <remarks/>
    public event CheckNetWorkCompletedEventHandler CheckNetWorkCompleted;
    
    /// <remarks/>
    public event GetPackageDetailCompletedEventHandler GetPackageDetailCompleted;
    
    /// <remarks/>
    public event GetPackageListCompletedEventHandler GetPackageListCompleted;
    
    /// <remarks/>
    public event DownLoadPackageCompletedEventHandler DownLoadPackageCompleted;
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/PushPackage", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void PushPackage(string xml) {
        this.Invoke("PushPackage", new object[] {
                    xml});
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginPushPackage(string xml, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("PushPackage", new object[] {
                    xml}, callback, asyncState);
    }
    
    /// <remarks/>
    public void EndPushPackage(System.IAsyncResult asyncResult) {
        this.EndInvoke(asyncResult);
    }
    
    /// <remarks/>
    public void PushPackageAsync(string xml) {
        this.PushPackageAsync(xml, null);
    }
    
    /// <remarks/>
    public void PushPackageAsync(string xml, object userState) {
        if ((this.PushPackageOperationCompleted == null)) {
            this.PushPackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPushPackageOperationCompleted);
        }
        this.InvokeAsync("PushPackage", new object[] {
                    xml}, this.PushPackageOperationCompleted, userState);
    }
    
    private void OnPushPackageOperationCompleted(object arg) {
        if ((this.PushPackageCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.PushPackageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/SetIsQiYing", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SetIsQiYing(string RowGuid, string IsQiYong) {
        this.Invoke("SetIsQiYing", new object[] {
                    RowGuid,
                    IsQiYong});
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginSetIsQiYing(string RowGuid, string IsQiYong, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("SetIsQiYing", new object[] {
                    RowGuid,
                    IsQiYong}, callback, asyncState);
    }
    
    /// <remarks/>
    public void EndSetIsQiYing(System.IAsyncResult asyncResult) {
        this.EndInvoke(asyncResult);
    }
    
    /// <remarks/>
    public void SetIsQiYingAsync(string RowGuid, string IsQiYong) {
        this.SetIsQiYingAsync(RowGuid, IsQiYong, null);
    }
    
    /// <remarks/>
    public void SetIsQiYingAsync(string RowGuid, string IsQiYong, object userState) {
        if ((this.SetIsQiYingOperationCompleted == null)) {
            this.SetIsQiYingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetIsQiYingOperationCompleted);
        }
        this.InvokeAsync("SetIsQiYing", new object[] {
                    RowGuid,
                    IsQiYong}, this.SetIsQiYingOperationCompleted, userState);
    }
    
    private void OnSetIsQiYingOperationCompleted(object arg) {
        if ((this.SetIsQiYingCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.SetIsQiYingCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/SavePackage_Single", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool SavePackage_Single(string RowGuid, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] bytes, string MD5) {
        object[] results = this.Invoke("SavePackage_Single", new object[] {
                    RowGuid,
                    bytes,
                    MD5});
        return ((bool)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginSavePackage_Single(string RowGuid, byte[] bytes, string MD5, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("SavePackage_Single", new object[] {
                    RowGuid,
                    bytes,
                    MD5}, callback, asyncState);
    }
    
    /// <remarks/>
    public bool EndSavePackage_Single(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((bool)(results[0]));
    }
    
    /// <remarks/>
    public void SavePackage_SingleAsync(string RowGuid, byte[] bytes, string MD5) {
        this.SavePackage_SingleAsync(RowGuid, bytes, MD5, null);
    }
    
    /// <remarks/>
    public void SavePackage_SingleAsync(string RowGuid, byte[] bytes, string MD5, object userState) {
        if ((this.SavePackage_SingleOperationCompleted == null)) {
            this.SavePackage_SingleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSavePackage_SingleOperationCompleted);
        }
        this.InvokeAsync("SavePackage_Single", new object[] {
                    RowGuid,
                    bytes,
                    MD5}, this.SavePackage_SingleOperationCompleted, userState);
    }
    
    private void OnSavePackage_SingleOperationCompleted(object arg) {
        if ((this.SavePackage_SingleCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.SavePackage_SingleCompleted(this, new SavePackage_SingleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/EndSave", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool EndSave(string RowGuid, string MD5) {
        object[] results = this.Invoke("EndSave", new object[] {
                    RowGuid,
                    MD5});
        return ((bool)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginEndSave(string RowGuid, string MD5, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("EndSave", new object[] {
                    RowGuid,
                    MD5}, callback, asyncState);
    }
    
    /// <remarks/>
    public bool EndEndSave(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((bool)(results[0]));
    }
    
    /// <remarks/>
    public void EndSaveAsync(string RowGuid, string MD5) {
        this.EndSaveAsync(RowGuid, MD5, null);
    }
    
    /// <remarks/>
    public void EndSaveAsync(string RowGuid, string MD5, object userState) {
        if ((this.EndSaveOperationCompleted == null)) {
            this.EndSaveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEndSaveOperationCompleted);
        }
        this.InvokeAsync("EndSave", new object[] {
                    RowGuid,
                    MD5}, this.EndSaveOperationCompleted, userState);
    }
    
    private void OnEndSaveOperationCompleted(object arg) {
        if ((this.EndSaveCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.EndSaveCompleted(this, new EndSaveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/DeletePackage", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void DeletePackage(string RowGuid) {
        this.Invoke("DeletePackage", new object[] {
                    RowGuid});
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginDeletePackage(string RowGuid, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("DeletePackage", new object[] {
                    RowGuid}, callback, asyncState);
    }
    
    /// <remarks/>
    public void EndDeletePackage(System.IAsyncResult asyncResult) {
        this.EndInvoke(asyncResult);
    }
    
    /// <remarks/>
    public void DeletePackageAsync(string RowGuid) {
        this.DeletePackageAsync(RowGuid, null);
    }
    
    /// <remarks/>
    public void DeletePackageAsync(string RowGuid, object userState) {
        if ((this.DeletePackageOperationCompleted == null)) {
            this.DeletePackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeletePackageOperationCompleted);
        }
        this.InvokeAsync("DeletePackage", new object[] {
                    RowGuid}, this.DeletePackageOperationCompleted, userState);
    }
    
    private void OnDeletePackageOperationCompleted(object arg) {
        if ((this.DeletePackageCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.DeletePackageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/CheckMD5", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool CheckMD5(string RowGuid, string BasicInfoMD5, bool containBase64) {
        object[] results = this.Invoke("CheckMD5", new object[] {
                    RowGuid,
                    BasicInfoMD5,
                    containBase64});
        return ((bool)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginCheckMD5(string RowGuid, string BasicInfoMD5, bool containBase64, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("CheckMD5", new object[] {
                    RowGuid,
                    BasicInfoMD5,
                    containBase64}, callback, asyncState);
    }
    
    /// <remarks/>
    public bool EndCheckMD5(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((bool)(results[0]));
    }
    
    /// <remarks/>
    public void CheckMD5Async(string RowGuid, string BasicInfoMD5, bool containBase64) {
        this.CheckMD5Async(RowGuid, BasicInfoMD5, containBase64, null);
    }
    
    /// <remarks/>
    public void CheckMD5Async(string RowGuid, string BasicInfoMD5, bool containBase64, object userState) {
        if ((this.CheckMD5OperationCompleted == null)) {
            this.CheckMD5OperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckMD5OperationCompleted);
        }
        this.InvokeAsync("CheckMD5", new object[] {
                    RowGuid,
                    BasicInfoMD5,
                    containBase64}, this.CheckMD5OperationCompleted, userState);
    }
    
    private void OnCheckMD5OperationCompleted(object arg) {
        if ((this.CheckMD5Completed != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.CheckMD5Completed(this, new CheckMD5CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/CheckNetWork", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string CheckNetWork() {
        object[] results = this.Invoke("CheckNetWork", new object[0]);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginCheckNetWork(System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("CheckNetWork", new object[0], callback, asyncState);
    }
    
    /// <remarks/>
    public string EndCheckNetWork(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public void CheckNetWorkAsync() {
        this.CheckNetWorkAsync(null);
    }
    
    /// <remarks/>
    public void CheckNetWorkAsync(object userState) {
        if ((this.CheckNetWorkOperationCompleted == null)) {
            this.CheckNetWorkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckNetWorkOperationCompleted);
        }
        this.InvokeAsync("CheckNetWork", new object[0], this.CheckNetWorkOperationCompleted, userState);
    }
    
    private void OnCheckNetWorkOperationCompleted(object arg) {
        if ((this.CheckNetWorkCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.CheckNetWorkCompleted(this, new CheckNetWorkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/GetPackageDetail", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GetPackageDetail(string RowGuid) {
        object[] results = this.Invoke("GetPackageDetail", new object[] {
                    RowGuid});
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginGetPackageDetail(string RowGuid, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetPackageDetail", new object[] {
                    RowGuid}, callback, asyncState);
    }
    
    /// <remarks/>
    public string EndGetPackageDetail(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public void GetPackageDetailAsync(string RowGuid) {
        this.GetPackageDetailAsync(RowGuid, null);
    }
    
    /// <remarks/>
    public void GetPackageDetailAsync(string RowGuid, object userState) {
        if ((this.GetPackageDetailOperationCompleted == null)) {
            this.GetPackageDetailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPackageDetailOperationCompleted);
        }
        this.InvokeAsync("GetPackageDetail", new object[] {
                    RowGuid}, this.GetPackageDetailOperationCompleted, userState);
    }
    
    private void OnGetPackageDetailOperationCompleted(object arg) {
        if ((this.GetPackageDetailCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetPackageDetailCompleted(this, new GetPackageDetailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/GetPackageList", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GetPackageList(string Version, string XiaQu, string Type) {
        object[] results = this.Invoke("GetPackageList", new object[] {
                    Version,
                    XiaQu,
                    Type});
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginGetPackageList(string Version, string XiaQu, string Type, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("GetPackageList", new object[] {
                    Version,
                    XiaQu,
                    Type}, callback, asyncState);
    }
    
    /// <remarks/>
    public string EndGetPackageList(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public void GetPackageListAsync(string Version, string XiaQu, string Type) {
        this.GetPackageListAsync(Version, XiaQu, Type, null);
    }
    
    /// <remarks/>
    public void GetPackageListAsync(string Version, string XiaQu, string Type, object userState) {
        if ((this.GetPackageListOperationCompleted == null)) {
            this.GetPackageListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPackageListOperationCompleted);
        }
        this.InvokeAsync("GetPackageList", new object[] {
                    Version,
                    XiaQu,
                    Type}, this.GetPackageListOperationCompleted, userState);
    }
    
    private void OnGetPackageListOperationCompleted(object arg) {
        if ((this.GetPackageListCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.GetPackageListCompleted(this, new GetPackageListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapHeaderAttribute("EncrySoapHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://alvorio.com.cn/DownLoadPackage", RequestNamespace="http://alvorio.com.cn/", ResponseNamespace="http://alvorio.com.cn/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] DownLoadPackage(int BatchSize, int index, string RowGuid) {
        object[] results = this.Invoke("DownLoadPackage", new object[] {
                    BatchSize,
                    index,
                    RowGuid});
        return ((byte[])(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginDownLoadPackage(int BatchSize, int index, string RowGuid, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("DownLoadPackage", new object[] {
                    BatchSize,
                    index,
                    RowGuid}, callback, asyncState);
    }
    
    /// <remarks/>
    public byte[] EndDownLoadPackage(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((byte[])(results[0]));
    }
    
    /// <remarks/>
    public void DownLoadPackageAsync(int BatchSize, int index, string RowGuid) {
        this.DownLoadPackageAsync(BatchSize, index, RowGuid, null);
    }
    
    /// <remarks/>
    public void DownLoadPackageAsync(int BatchSize, int index, string RowGuid, object userState) {
        if ((this.DownLoadPackageOperationCompleted == null)) {
            this.DownLoadPackageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownLoadPackageOperationCompleted);
        }
        this.InvokeAsync("DownLoadPackage", new object[] {
                    BatchSize,
                    index,
                    RowGuid}, this.DownLoadPackageOperationCompleted, userState);
    }
    
    private void OnDownLoadPackageOperationCompleted(object arg) {
        if ((this.DownLoadPackageCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.DownLoadPackageCompleted(this, new DownLoadPackageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://alvorio.com.cn/")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://alvorio.com.cn/", IsNullable=false)]
public class EncrySoapHeader : System.Web.Services.Protocols.SoapHeader {
    
    private string softNameField;
    
    private string validateCodeField;
    
    private string publicCertField;
    
    private System.Xml.XmlAttribute[] anyAttrField;
    
    /// <remarks/>
    public string SoftName {
        get {
            return this.softNameField;
        }
        set {
            this.softNameField = value;
        }
    }
    
    /// <remarks/>
    public string ValidateCode {
        get {
            return this.validateCodeField;
        }
        set {
            this.validateCodeField = value;
        }
    }
    
    /// <remarks/>
    public string PublicCert {
        get {
            return this.publicCertField;
        }
        set {
            this.publicCertField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAnyAttributeAttribute()]
    public System.Xml.XmlAttribute[] AnyAttr {
        get {
            return this.anyAttrField;
        }
        set {
            this.anyAttrField = value;
        }
    }

    public EncrySoapHeader() {
    }
}

#pragma warning restore 1591
