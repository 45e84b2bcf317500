/*
 * Declares the COM interop types for an ActiveX control and wires the control's notification to a
 * .NET event. DeCryptAx joins an empty dispatch interface with the event interface, and
 * ComEventInterface names _DDeCryptAxEvents_EventProvider as the class that turns event
 * subscriptions into connection-point calls. The provider wraps the control's
 * IConnectionPointContainer and looks up one connection point in Init. It keeps sink helpers with
 * their advise cookies in a list, and on Dispose it unadvises each cookie and releases the
 * connection point while holding a lock on itself. The sink helper answers every WndNotifyEvent
 * call with 0.
 */
namespace DECRYPTAXLib {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;
    using System.Windows.Forms;
    
    
    [TypeLibType(((short)(4416)))]
    [Guid("E5C44C76-610A-4C1F-9083-6CE933E3DC1D")]
    [ComImport()]
    public interface DDeCryptAx {
    }
    
    /// <summary>
    /// Combining both interfaces lets managed callers subscribe to WndNotifyEvent directly on the
    /// control object.
    /// </summary>
    [ComEventInterface(typeof(_DDeCryptAxEvents), typeof(_DDeCryptAxEvents_EventProvider))]
    [TypeLibType(((short)(2)))]
    [Guid("53B2DC91-C0F6-4609-805B-8D6F11176333")]
    [ComImport()]
    public interface DeCryptAx : DDeCryptAx, _DDeCryptAxEvents_Event {
    }
    
    [TypeLibType(((short)(4112)))]
    [Guid("4054B091-4646-4812-B0C2-BD90AE0035B2")]
    [InterfaceType(((short)(1)))]
    public interface _DDeCryptAxEvents {
        
        /// <summary>
        /// Dispatch member 1; the event interface and the delegate below take the same three
        /// parameters, so a notification keeps message, wParam and lParam as they are.
        /// </summary>
        [DispId(1)]
        short WndNotifyEvent(short message, [In] int wParam, [In] int lParam);
    }
    
    [TypeLibType(((short)(16)))]
    [Guid("FDAEDCFB-B037-8046-9059-040492709BAA")]
    public interface _DDeCryptAxEvents_Event {
        
        [DispId(1)]
        event _DDeCryptAxEvents_WndNotifyEventEventHandler WndNotifyEvent;
    }
    
    [Guid("9AC7EBD3-9EFD-430F-B3C4-833220256018")]
    public delegate short _DDeCryptAxEvents_WndNotifyEventEventHandler(
                    short message, 
                    [In] int wParam, 
                    [In] int lParam);
    
    sealed internal class _DDeCryptAxEvents_SinkHelper : _DDeCryptAxEvents {
        /// <summary>
        /// Advise cookie for this sink; Finalize1 passes it to Unadvise to detach the sink from the
        /// connection point.
        /// </summary>
        public int m_dwCookie;
        public short WndNotifyEvent(short message, int wParam, int lParam) {
            return 0;
        }
    }
    
    sealed internal class _DDeCryptAxEvents_EventProvider : _DDeCryptAxEvents_Event, IDisposable {
        
        /// <summary>
        /// Created in Init and meant to hold every advised sink helper, so Finalize1 can unadvise
        /// each one.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        public event _DDeCryptAxEvents_WndNotifyEventEventHandler WndNotifyEvent;
        
        /// <summary>
        /// The argument must implement IConnectionPointContainer, or this cast throws
        /// InvalidCastException.
        /// </summary>
        public _DDeCryptAxEvents_EventProvider(object obj1) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(obj1));
        }
        
        public void Dispose() {
            this.Finalize1();
            GC.SuppressFinalize(this);
        }
        
        public void Finalize1() {
            // The lock on the provider keeps teardown from overlapping other code that locks the
            // same instance, and the finally releases it even when Unadvise throws. The empty
            // catch keeps any teardown failure from reaching the caller.
            Monitor.Enter(this);
            try {
                // If Init never ran, the connection point is null and nothing is touched, so the
                // sink list, which is also null then, is never read.
                if ((this.m_ConnectionPoint != null)) {
                    int size1 = this.m_aEventSinkHelpers.Count;
                    int index1 = 0;
                    for (
                    ; (index1 < size1); 
                    index1 = (index1 + 1)) {
                        _DDeCryptAxEvents_SinkHelper tempSinkHelper = ((_DDeCryptAxEvents_SinkHelper)(this.m_aEventSinkHelpers[index1]));
                        this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                    }
                    // Releases the wrapper reference that FindConnectionPoint handed out.
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch {
            }
            finally {
                Monitor.Exit(this);
            }
        }
        
        private void Init() {
            IConnectionPoint tempConnectionPoint = null;
            // The outgoing interface ID is built from a raw 16-byte table and is the ID the
            // container is asked for below.
            Guid tempGuid = new Guid(new byte[] {
                        253, 
                        174, 
                        220, 
                        251, 
                        176, 
                        55, 
                        128, 
                        70, 
                        144, 
                        89, 
                        4, 
                        4, 
                        146, 
                        112, 
                        219, 
                        170});
            // A failing HRESULT from the lookup is thrown as an exception, which leaves
            // m_ConnectionPoint and the sink list unset.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tempGuid, out tempConnectionPoint);
            this.m_ConnectionPoint = tempConnectionPoint;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
    }
}
