using System;

[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.3038")]
public class WS_SealTimeStampCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
{
    private object[] results;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal WS_SealTimeStampCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState)
    {
        this.results = results;
    }
    
    public SeStampResp Result
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((SeStampResp)(this.results[0]));
        }
    }
}
