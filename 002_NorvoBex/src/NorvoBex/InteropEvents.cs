// The parts the COM event providers in AXSECURITYLib, HncaCtrlLib, JITDSIGNLib/SELTATRO and
// base64ocxLib name but lack. No provider declares events, so the event interfaces are empty.
namespace AXSECURITYLib
{
    internal interface _DAXSecurityEvents_Event
    {
    }

    internal sealed class _DAXSecurityEvents_SinkHelper
    {
        public int m_dwCookie;
    }
}

namespace HncaCtrlLib
{
    internal interface _DHncaCtrlEvents_Event
    {
    }

    internal sealed class _DHncaCtrlEvents_SinkHelper
    {
        public int m_dwCookie;
    }
}

namespace JITDSIGNLib.SELTATRO
{
    internal interface _DJITDSignEvents_Event
    {
    }

    internal sealed class _DJITDSignEvents_SinkHelper
    {
        public int m_dwCookie;
    }
}

namespace base64ocxLib
{
    internal interface _Dbase64ocxEvents_Event
    {
    }

    internal sealed class _Dbase64ocxEvents_SinkHelper
    {
        public int m_dwCookie;
    }

    internal sealed partial class _Dbase64ocxEvents_EventProvider
    {
        public void Dispose()
        {
        }
    }
}
