/*
 * Buffers timeline point and range changes and publishes them only when Update is called. SetPoint
 * and SetRange write into the private next view under a lock and set pending flags. Update, under
 * the same lock, replaces CurrentTimelineView with a clone of next and raises PointChanged and
 * RangeChanged for whichever parts were set since the last Update. Several sets between updates
 * collapse into one event per kind that carries the latest values.
 */
using System;
using ZenteRix.Plugins.Scatterplot.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Timeline
{
	public class CachingSessionTimelineViewController : ISessionTimelineViewController
	{
		public event EventHandler<PointChangedEventArgs> PointChanged;
		public event EventHandler<RangeChangedEventArgs> RangeChanged;

		public ITimelineView CurrentTimelineView { get; private set; }

		private readonly TimelineView next;
		private readonly object cloneLock = new object();

		private bool updatePending;
		private bool pointUpdatePending;
		private bool rangeUpdatePending;

		public CachingSessionTimelineViewController()
		{
			CurrentTimelineView = new TimelineView();
			next = new TimelineView();
		}

		public void SetPoint(long point)
		{
			lock (cloneLock)
			{
				next.Point = point;
				updatePending = true;
				pointUpdatePending = true;
			}
		}

		public void SetRange(long start, long end)
		{
			// Compared with the published view rather than the pending one, and read outside the
			// lock; current range 0 to 100 and new range 50 to 150 both have length 100, so the
			// flag is false.
			var lengthChanged = CurrentTimelineView.RangeLength != end - start;

			lock (cloneLock)
			{
				next.RangeStart = start;
				next.RangeEnd = end;
				next.RangeLengthChanged = lengthChanged;
				updatePending = true;
				rangeUpdatePending = true;
			}
		}

		public void Update()
		{
			lock (cloneLock)
			{
				if (updatePending)
				{
					// A clone is published so later writes to next cannot alter a view that
					// readers already hold.
					CurrentTimelineView = (ITimelineView)next.Clone();
					updatePending = false;
				}

				if (pointUpdatePending)
				{
					// Events are raised inside the lock after CurrentTimelineView has been
					// replaced, so handlers see the new view.
					RaiseEvent(PointChanged, new PointChangedEventArgs(next.Point));
					pointUpdatePending = false;
				}

				if (rangeUpdatePending)
				{
					RaiseEvent(RangeChanged, new RangeChangedEventArgs(next.RangeStart, next.RangeEnd, next.RangeLengthChanged));
					rangeUpdatePending = false;
				}
			}
		}

		private void RaiseEvent<T>(EventHandler<T> @event, T args) where T : EventArgs
		{
			@event?.Invoke(this, args);
		}
	}

	public class PointChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The controller's long point reaches this constructor converted to double.
		/// </summary>
		public PointChangedEventArgs(double point)
		{
			Point = point;
		}

		public double Point { get; }
	}

	public class RangeChangedEventArgs : EventArgs
	{
		public RangeChangedEventArgs(double rangeStart, double rangeEnd, bool rangeLengthChanged)
		{
			RangeStart = rangeStart;
			RangeEnd = rangeEnd;
			RangeLengthChanged = rangeLengthChanged;
		}

		public double RangeEnd { get; }

		public double RangeLength => RangeEnd - RangeStart;

		public bool RangeLengthChanged { get; }

		public double RangeStart { get; }
	}
}
