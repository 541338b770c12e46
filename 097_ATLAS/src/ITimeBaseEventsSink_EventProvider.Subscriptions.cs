/*
 * Connects .NET add and remove handlers for four time-base events to a COM connection point. Each
 * add takes the instance lock and finds the connection point through the constructor's container
 * on first use. It then advises a new sink helper that holds the one delegate and records the
 * helper with its cookie. Each remove unadvises the first helper whose delegate for that event
 * equals the argument. When that helper was the only one left, it releases the connection point
 * and drops the list, so a later add starts again through Init.
 */
namespace ATLAS
{
	internal sealed partial class ITimeBaseEventsSink_EventProvider : ITimeBaseEventsSink_Event, System.IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Holds one sink helper per subscription, whatever the event kind. It is null before the
		/// first add and again after the last remove.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null means the connection point was not yet found or was released. The add methods test
		/// it to decide whether Init must run.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint retval = null;

			// Interface id of the events sink, passed by ref as FindConnectionPoint requires.
			System.Guid __uuid = new System.Guid (new byte[] {207, 12, 37, 60, 201, 108, 210, 17, 148, 87, 0, 0, 75, 72, 70, 126});
			// If this throws, neither field is set, so the next add calls Init again.
			m_ConnectionPointContainer.FindConnectionPoint(ref __uuid, out retval);

			m_ConnectionPoint = retval;

			// Create the list of sink helpers.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		#region ITimeBaseEventsSink_Event Member

		public void add_OnNewTimeBase (ITimeBaseEventsSink_OnNewTimeBaseEventHandler value)
		{
			// Locking the instance keeps adds, removes and the lazy Init from interleaving on the
			// shared fields. The finally releases the lock even when Advise throws.
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();

				// Create a new sink.
				ITimeBaseEventsSink_SinkHelper NewSink = new ITimeBaseEventsSink_SinkHelper ();
				int cookie = 0;
				// If Advise throws, NewSink never reaches the list, so nothing needs undoing.
				m_ConnectionPoint.Advise(NewSink, out cookie);
				// The cookie is kept so that remove can unadvise this exact sink.
				NewSink.m_dwCookie = cookie;
				NewSink.m_OnNewTimeBaseDelegate = value;

				// Add the new sink to the list of sinks.
				m_aEventSinkHelpers.Add(NewSink);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		public void remove_OnNewTimeBase (ITimeBaseEventsSink_OnNewTimeBaseEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					// Count is read before any removal. The break right after RemoveAt stops the
					// loop from indexing past the shortened list.
					int Count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < Count; i++)
					{
						ITimeBaseEventsSink_SinkHelper SinkHelper = (ITimeBaseEventsSink_SinkHelper)m_aEventSinkHelpers[i];
						// Only the first equal delegate is removed, so a handler added twice needs
						// two removes. Helpers for other event kinds have this field null and are
						// skipped.
						if (SinkHelper.m_OnNewTimeBaseDelegate != null && SinkHelper.m_OnNewTimeBaseDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							// If this was the last sink then release the connection point and null everything out.
							if (Count == 1)
							{
								// Count includes helpers of all four kinds, so the connection
								// point is released only after the last subscription overall. For
								// example, with one scroll and one cursor handler, removing the
								// scroll handler sees Count 2 and keeps the connection.
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								// A null list makes later removes do nothing until an add runs
								// Init again.
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		#endregion

		#region ITimeBaseEventsSink_Event Member
		/// <summary>
		/// Same steps as add_OnNewTimeBase, but the delegate goes into the helper's cursor field.
		/// </summary>
		public void add_OnNewCursor (ITimeBaseEventsSink_OnNewCursorEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();

				// Create a new sink.
				ITimeBaseEventsSink_SinkHelper NewSink = new ITimeBaseEventsSink_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise(NewSink, out cookie);
				NewSink.m_dwCookie = cookie;
				NewSink.m_OnNewCursorDelegate = value;

				// Add the new sink to the list of sinks.
				m_aEventSinkHelpers.Add(NewSink);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same search and release as remove_OnNewTimeBase, matching on the cursor field instead.
		/// </summary>
		public void remove_OnNewCursor (ITimeBaseEventsSink_OnNewCursorEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int Count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < Count; i++)
					{
						ITimeBaseEventsSink_SinkHelper SinkHelper = (ITimeBaseEventsSink_SinkHelper)m_aEventSinkHelpers[i];
						if (SinkHelper.m_OnNewCursorDelegate != null && SinkHelper.m_OnNewCursorDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							// If this was the last sink then release the connection point and null everything out.
							if (Count == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		#endregion

		#region ITimeBaseEventsSink_Event Member
		/// <summary>
		/// Same steps as add_OnNewTimeBase, but the delegate goes into the helper's scroll field.
		/// </summary>
		public void add_OnScroll (ITimeBaseEventsSink_OnScrollEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();

				// Create a new sink.
				ITimeBaseEventsSink_SinkHelper NewSink = new ITimeBaseEventsSink_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise(NewSink, out cookie);
				NewSink.m_dwCookie = cookie;
				NewSink.m_OnScrollDelegate = value;

				// Add the new sink to the list of sinks.
				m_aEventSinkHelpers.Add(NewSink);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Matches on the scroll field. The shared Count still decides whether the connection point
		/// is released.
		/// </summary>
		public void remove_OnScroll (ITimeBaseEventsSink_OnScrollEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int Count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < Count; i++)
					{
						ITimeBaseEventsSink_SinkHelper SinkHelper = (ITimeBaseEventsSink_SinkHelper)m_aEventSinkHelpers[i];
						if (SinkHelper.m_OnScrollDelegate != null && SinkHelper.m_OnScrollDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							// If this was the last sink then release the connection point and null everything out.
							if (Count == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		#endregion

		#region ITimeBaseEventsSink_Event Member
		/// <summary>
		/// Same steps as add_OnNewTimeBase, but the delegate goes into the helper's coverage-cursor
		/// field.
		/// </summary>
		public void add_OnNewCoverageCursor (ITimeBaseEventsSink_OnNewCoverageCursorEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();

				// Create a new sink.
				ITimeBaseEventsSink_SinkHelper NewSink = new ITimeBaseEventsSink_SinkHelper ();
				int cookie = 0;
				m_ConnectionPoint.Advise(NewSink, out cookie);
				NewSink.m_dwCookie = cookie;
				NewSink.m_OnNewCoverageCursorDelegate = value;

				// Add the new sink to the list of sinks.
				m_aEventSinkHelpers.Add(NewSink);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Matches on the coverage-cursor field. With no subscriptions the list is null and this
		/// returns at once.
		/// </summary>
		public void remove_OnNewCoverageCursor (ITimeBaseEventsSink_OnNewCoverageCursorEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int Count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < Count; i++)
					{
						ITimeBaseEventsSink_SinkHelper SinkHelper = (ITimeBaseEventsSink_SinkHelper)m_aEventSinkHelpers[i];
						if (SinkHelper.m_OnNewCoverageCursorDelegate != null && SinkHelper.m_OnNewCoverageCursorDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							// If this was the last sink then release the connection point and null everything out.
							if (Count == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		#endregion

		#region "Constructor / Destructor"

		public ITimeBaseEventsSink_EventProvider(object ConnectionPointContainer)
		{
			// The cast throws if the argument does not expose the container interface. A null
			// argument is stored as null.
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)ConnectionPointContainer;
		}

		public void Dispose()
		{
			Cleanup();
			// Runs after Cleanup and tells the runtime not to finalize this instance.
			System.GC.SuppressFinalize(this);
		}

		#endregion

	}

}
