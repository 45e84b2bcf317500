using System.Diagnostics;

namespace NorvoBex
{
    /// <summary>
    /// Common base of the CA implementations: CABase plus the log the Imps write to.
    /// </summary>
    public abstract class CommonCA : CABase
    {
        protected void ShowLog(string msg)
        {
            Trace.WriteLine(msg);
        }
    }
}

namespace ClientCA
{
    /// <summary>
    /// CommonCA under its older namespace (SYVITEC derives from it).
    /// </summary>
    internal abstract class CommonCA : NorvoBex.CommonCA
    {
    }
}
