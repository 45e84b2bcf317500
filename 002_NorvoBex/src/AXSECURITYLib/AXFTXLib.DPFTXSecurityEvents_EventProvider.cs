/*
 * Exposes events from a COM object through its connection point. The constructor keeps the object
 * as an IConnectionPointContainer. Init looks up the connection point for a fixed interface id and
 * starts an empty sink-helper list. The finalizer unadvises each helper's cookie and releases the
 * connection point, and it skips all of that while m_ConnectionPoint is null, so nothing is
 * unadvised unless Init has run.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace AXSECURITYLib
{
    [ClassInterface(ClassInterfaceType.None),
    TypeLibType(TypeLibTypeFlags.FCanCreate)]
    sealed class _DAXSecurityEvents_EventProvider : _DAXSecurityEvents_Event, IDisposable
    {
        /// <summary>
        /// Holds _DAXSecurityEvents_SinkHelper entries; the finalizer casts each entry to that type
        /// and passes its m_dwCookie to Unadvise.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// The cast throws InvalidCastException when obj1 does not implement
        /// IConnectionPointContainer.
        /// </summary>
        public _DAXSecurityEvents_EventProvider(Object obj1)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)obj1;
            return;
        }

        private void Init()
        {
            IConnectionPoint tmpConnectionPoint;
            Guid tmpIID = new Guid(new Byte[] { 0xeb, 0x66, 0x44, 0x89, 0x47, 0xa4, 0x6d, 0x46, 0x88, 0xd2, 0x93, 0x42, 0xae, 0x40, 0xba, 0xce });
            m_ConnectionPointContainer.FindConnectionPoint( ref tmpIID, out tmpConnectionPoint);
            m_ConnectionPoint = tmpConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
            return;
        }


        ~_DAXSecurityEvents_EventProvider()
        {
            // Takes the instance's own monitor, so this teardown cannot overlap other code that
            // locks the same instance.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (null != m_ConnectionPoint)
                {
                    // iterate over all sinks and unadvise them
                    int count = m_aEventSinkHelpers.Count;

                    for (int index = 0; index < count; index++)
                    {
                        _DAXSecurityEvents_SinkHelper tmpSinkHelper = (_DAXSecurityEvents_SinkHelper)m_aEventSinkHelpers[index];
                        // If an Unadvise throws, the empty catch ends the loop: later sinks stay
                        // advised, ReleaseComObject is skipped, and finally still releases the
                        // lock.
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                    }

                    // release the connection point
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }

            return;
        }


        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
