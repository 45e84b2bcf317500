/*
 * Connects to a COM object's connection point for a dispatch event interface that has no members.
 * A sink helper holds the advise cookie, and the provider wraps the source object as an
 * IConnectionPointContainer. When the provider is finalized, it unadvises each stored cookie and
 * then releases the connection point, all while holding a lock on itself.
 */
using System;
using System.Runtime.InteropServices;

namespace FJCA_FUN_GTLib
{
    #region Event interface _DFJCA_FUN_GTEvents declaration
    /// <summary>
    /// COM dispatch interface with this GUID, hidden in the type library and declaring no members,
    /// so the sink helper that implements it needs no handler methods.
    /// </summary>
    [ComImport(), Guid("39ABC33E-A0C9-4D5A-8054-371279CA4CFE"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _DFJCA_FUN_GTEvents
    {
    }
    #endregion
    #region Event interface sink helper declaration

    [ComVisible(false)]
    interface _DFJCA_FUN_GTEvents_Event
    {
    }

    //**************************************************************
    // IConnectionPointContainer sink helper.  
    //**************************************************************
    [ComVisible(false)]
    internal class _DFJCA_FUN_GTEvents_SinkHelper : _DFJCA_FUN_GTEvents
    {
        /// <summary>
        /// Advise cookie that identifies this sink on the connection point; it starts at 0, and the
        /// finalizer passes it to Unadvise.
        /// </summary>
        public int m_dwCookie;
        public _DFJCA_FUN_GTEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }
    //**************************************************************
    // ConnectionPoint Container.
    //**************************************************************
    [ComVisible(false)]
    internal sealed class _DFJCA_FUN_GTEvents_EventProvider : _DFJCA_FUN_GTEvents_Event, IDisposable
    {
        private System.Collections.ArrayList m_aEventSinkHelpers;
        #region Member variables

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;


        #endregion

        /// <summary>
        /// The cast makes a source object that lacks IConnectionPointContainer fail here with
        /// InvalidCastException; the connection point itself is looked up only in Init.
        /// </summary>
        public _DFJCA_FUN_GTEvents_EventProvider(object obj1)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj1;
        }
        ~_DFJCA_FUN_GTEvents_EventProvider()
        {
            // The lock is released in finally even when Unadvise or ReleaseComObject throws, and
            // the empty catch keeps such exceptions out of the finalizer thread.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Init sets the connection point and the sink list together, so a non-null point
                // means the list exists; every cookie is unadvised before the point's COM
                // reference is released.
                if (m_ConnectionPoint != null)
                {
                    int nCount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < nCount; i++)
                    {
                        _DFJCA_FUN_GTEvents_SinkHelper pSink = (_DFJCA_FUN_GTEvents_SinkHelper)m_aEventSinkHelpers[i];
                        m_ConnectionPoint.Unadvise(pSink.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint aPoint = null;
            byte[] bb = { 62, 195, 171, 57, 201, 160, 90, 77, 128, 84, 55, 18, 121, 202, 76, 254 };
            System.Guid tmp = new System.Guid(bb);
            // Asks the container for the connection point of the interface whose ID is built from
            // these 16 bytes, then starts an empty sink list.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out aPoint);

            m_ConnectionPoint = aPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        public void Dispose()
        {
        }
    }
    #endregion
}
