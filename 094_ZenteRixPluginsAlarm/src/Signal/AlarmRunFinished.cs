#region

using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// The data wrapper for <see cref="AlarmRunFinished" />.
	/// </summary>
	internal sealed class AlarmRunFinishedData
	{
		/// <summary>
		/// A signal for announcing an alarm run has finished.
		/// </summary>
		/// <param name="timeNs">The time in nanoseconds.</param>
		/// <param name="alarmSession">The <see cref="IAlarmSession" />.</param>
		public AlarmRunFinishedData(long timeNs, IAlarmSession alarmSession)
		{
			// SessionEpoch is never assigned in this constructor, so it always stays null.
			TimeNs = timeNs;
			AlarmSession = alarmSession;
		}

		/// <summary>
		/// The alarm session created with the request.
		/// </summary>
		public IAlarmSession AlarmSession { get; }

		/// <summary>
		/// The wall clock date of the session epoch, wall clock time corresponding to timestamp 0, if everything was playing back at
		/// real-time.
		/// </summary>
		public DateTime? SessionEpoch { get; }

		/// <summary>
		/// The time in nanoseconds.
		/// </summary>
		public long TimeNs { get; }
	}

	/// <summary>
	/// A signal for announcing an alarm run has finished.
	/// </summary>
	internal sealed class AlarmRunFinished : SignalBase<AlarmRunFinishedData>
	{
		public AlarmRunFinished(AlarmRunFinishedData data)
			: base(data) { }
	}
}
