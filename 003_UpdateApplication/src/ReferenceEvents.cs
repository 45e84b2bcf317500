// The delegates and EventArgs classes that wsdl.exe emits beside the ZXGXInterface proxy (Reference.cs).
using System;

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void PushPackageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void SetIsQiYingCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void DeletePackageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void SavePackage_SingleCompletedEventHandler(object sender, SavePackage_SingleCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void EndSaveCompletedEventHandler(object sender, EndSaveCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void CheckMD5CompletedEventHandler(object sender, CheckMD5CompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void CheckNetWorkCompletedEventHandler(object sender, CheckNetWorkCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void GetPackageDetailCompletedEventHandler(object sender, GetPackageDetailCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void GetPackageListCompletedEventHandler(object sender, GetPackageListCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public delegate void DownLoadPackageCompletedEventHandler(object sender, DownLoadPackageCompletedEventArgs e);

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class SavePackage_SingleCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal SavePackage_SingleCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public bool Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((bool)(this.results[0]));
        }
    }
}

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class EndSaveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal EndSaveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public bool Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((bool)(this.results[0]));
        }
    }
}

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class CheckMD5CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal CheckMD5CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public bool Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((bool)(this.results[0]));
        }
    }
}

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class CheckNetWorkCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal CheckNetWorkCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class GetPackageDetailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal GetPackageDetailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class GetPackageListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal GetPackageListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
public class DownLoadPackageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    internal DownLoadPackageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public byte[] Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((byte[])(this.results[0]));
        }
    }
}
