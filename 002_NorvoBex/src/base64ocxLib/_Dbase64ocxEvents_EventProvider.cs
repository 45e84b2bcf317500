/*
 * Manages COM event connections through a connection point container. The constructor keeps the
 * container, Init looks up the connection point and starts an empty sink list, and the finalizer
 * unadvises each stored sink by its cookie and then releases the point.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace base64ocxLib
{
	internal sealed partial class @_Dbase64ocxEvents_EventProvider : _Dbase64ocxEvents_Event, IDisposable
	{
		private ArrayList m_aEventSinkHelpers;

		private IConnectionPoint m_ConnectionPoint;

		private IConnectionPointContainer m_ConnectionPointContainer;

		public @_Dbase64ocxEvents_EventProvider(object obj1)
		{
			this.m_ConnectionPointContainer = (IConnectionPointContainer)obj1;
		}

		~@_Dbase64ocxEvents_EventProvider()
		{
			bool flag = false;
			try
			{
				// The ref flag lets finally call Exit only when the lock was actually taken; any
				// exception during cleanup is swallowed by the empty catch.
				Monitor.Enter(this, ref flag);
				// A null connection point means Init never ran; this check also covers the sink
				// list, which only Init creates.
				if (this.m_ConnectionPoint != null)
				{
					int count = this.m_aEventSinkHelpers.Count;
					int num = 0;
					if (0 < count)
					{
						do
						{
							@_Dbase64ocxEvents_SinkHelper obj = (@_Dbase64ocxEvents_SinkHelper)this.m_aEventSinkHelpers[num];
							this.m_ConnectionPoint.Unadvise(obj.m_dwCookie);
							num++;
						}
						while (num < count);
					}
					Marshal.ReleaseComObject(this.m_ConnectionPoint);
				}
			}
			catch (Exception exception)
			{
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(this);
				}
			}
		}

		private void Init()
		{
			IConnectionPoint connectionPoint = null;
			// The interface id passed to FindConnectionPoint is built from a fixed 16-byte table.
			Guid gUID2Interface = new Guid(new byte[] { 13, 9, 143, 221, 254, 248, 0, 65, 170, 132, 130, 221, 178, 76, 178, 139 });
			this.m_ConnectionPointContainer.FindConnectionPoint(ref gUID2Interface, out connectionPoint);
			this.m_ConnectionPoint = connectionPoint;
			this.m_aEventSinkHelpers = new ArrayList();
		}
	}
}
