/*
 * Wraps a COM object's connection-point container so that event sinks can be attached and later
 * detached. The constructor only stores the container. Init looks up one connection point by a
 * fixed interface ID, stores it and creates an empty list of sink helpers, each of which carries
 * the cookie returned when it was advised. Finalize, which Dispose also calls, unadvises every
 * listed cookie and then releases the connection point. It holds a lock on the provider while it
 * does so.
 */
namespace HncaCtrlLib {
    using System;
    
    
    /// <summary>
    /// Provides access to Event's defined in the COM Object through Connection Points.
    /// </summary>
    internal sealed class _DHncaCtrlEvents_EventProvider : _DHncaCtrlEvents_Event, System.IDisposable {
        /// <summary>
        /// Holds _DHncaCtrlEvents_SinkHelper objects; Finalize reads each one's m_dwCookie to
        /// unadvise it, so only advised helpers belong here.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Stays null until Init runs, and while it is null Finalize skips all teardown.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        public _DHncaCtrlEvents_EventProvider(object obj1) {
            // The cast throws InvalidCastException if obj1 does not implement
            // IConnectionPointContainer, so construction fails rather than storing an unusable
            // container.
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj1));
        }
        
        public void Dispose() {
            // Dispose reuses the finalization path and then suppresses the finalizer so the
            // teardown does not run a second time.
            Finalize();
            System.GC.SuppressFinalize(this);
        }
        
        public void Finalize() {
            // Use a try/finally to enforce thread safety at object finalization.
            // This is needed for eliminating the race with AddOnsink/RemoveOnSink
            System.Threading.Monitor.Enter(this);
            try {
                try {
                    if ((m_ConnectionPoint != null)) {
                        // The count is read once, and the guard below matters because a do-while
                        // runs its body at least once; with zero helpers the loop would otherwise
                        // index an empty list.
                        int adviseCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((0 < adviseCount)) {
                            do {
                                _DHncaCtrlEvents_SinkHelper sinkHelper = ((_DHncaCtrlEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                                // Each helper's cookie must be unadvised before the connection
                                // point is released below.
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                index = (index + 1);
                            }
                            while ((index < adviseCount));
                        }
                        // Runs only after every listed cookie has been unadvised.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (System.Exception ) {
                    // This will happen if the client has not called Setup or has not
                    // called any of the AddOnEvent methods.
                }
            }
            finally {
                // Runs even when the teardown throws, so the lock taken above is always released.
                System.Threading.Monitor.Exit(this);
            }
        }
        
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cPoint = null;
            // Sixteen bytes, which is the exact length Guid(byte[]) requires.
            byte[] riid = new byte[] {
                    (byte)255,
                    (byte)173,
                    (byte)12,
                    (byte)191,
                    (byte)211,
                    (byte)142,
                    (byte)56,
                    (byte)78,
                    (byte)173,
                    (byte)106,
                    (byte)135,
                    (byte)208,
                    (byte)35,
                    (byte)17,
                    (byte)168,
                    (byte)37};
            System.Guid tmp_Guid = new System.Guid(riid);
            // Failure here surfaces as an exception, because the interop declaration does not
            // preserve the HRESULT.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp_Guid, out cPoint);
            m_ConnectionPoint = cPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
    }
}
