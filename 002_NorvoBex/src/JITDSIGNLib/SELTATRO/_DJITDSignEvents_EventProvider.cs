/*
 * Manages the COM connection point through which the _DJITDSignEvents events arrive. The
 * constructor keeps the caller's object as an IConnectionPointContainer. Init looks up the
 * connection point by a fixed interface ID and creates the sink-helper list. Finalize then
 * unadvises each helper's cookie and releases the connection point while holding the lock on this
 * instance. Dispose runs that same teardown and suppresses the finalizer.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

namespace JITDSIGNLib.SELTATRO
{
	internal sealed class _DJITDSignEvents_EventProvider : _DJITDSignEvents_Event, IDisposable
	{
		
		/// <summary>
		/// Each entry is read as a _DJITDSignEvents_SinkHelper whose m_dwCookie Finalize passes to
		/// Unadvise; the list is created only in Init.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// The cast throws InvalidCastException at construction if obj1 does not implement
		/// IConnectionPointContainer.
		/// </summary>
		public _DJITDSignEvents_EventProvider(Object obj1)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj1;
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}

		#endregion	

		public void Finalize()
		{
			Monitor.Enter(this);
			try 
			{
				if (m_ConnectionPoint != null)
				{
					int cookie;
					// With a count of 0 the guard below skips the loop; a do-while alone would
					// read index 0 of an empty list and throw.
					int count = m_aEventSinkHelpers.Count;
					// Unadvise all sinks
					int i = 0;
					if (0 < count)
					{
						do
						{
							_DJITDSignEvents_SinkHelper helper = (_DJITDSignEvents_SinkHelper)m_aEventSinkHelpers[i];
							cookie = helper.m_dwCookie;
							m_ConnectionPoint.Unadvise(cookie);
							i++;
						}while (i < count);
					}

					// Runs after every cookie is unadvised, so the connection point is released
					// only once all sinks are detached.
					Marshal.ReleaseComObject(m_ConnectionPoint);
				}
			}
			catch (Exception)
			{
			}
			finally 
			{
				Monitor.Exit(this);
			}
		} 

		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp_ConnectionPoint = null;
			System.Guid tmp_Guid = new System.Guid(new byte[] { 214, 238, 229, 180, 59, 134, 218, 64, 171, 29, 141, 230, 208, 13, 131, 75 });

			// The connection point found for the ID is stored next, and Finalize tests it against
			// null before doing any teardown.
			m_ConnectionPointContainer.FindConnectionPoint(ref tmp_Guid, out tmp_ConnectionPoint);

			m_ConnectionPoint = tmp_ConnectionPoint;
			m_aEventSinkHelpers = new ArrayList();
		}
	}
}
