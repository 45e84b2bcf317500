using System;

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.3038")]
public class WS_GetSeriviceInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal WS_GetSeriviceInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public WS_GetSeriviceInfoResponse Result
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((WS_GetSeriviceInfoResponse)(this.results[0]));
        }
    }
}
