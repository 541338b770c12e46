#region

using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// Data wrapper for <see cref="AlarmDataProcessRequest" />.
	/// </summary>
	internal sealed class AlarmDataProcessRequestData
	{
		/// <summary>
		/// Data wrapper for a <see cref="AlarmDataProcessRequest" />.
		/// </summary>
		/// <param name="alarmSession">The <see cref="IAlarmSession" />.</param>
		/// <param name="timedSampleDataResult">The <see cref="ITimedSampleDataResult" />.</param>
		public AlarmDataProcessRequestData(IAlarmSession alarmSession, ITimedSampleDataResult timedSampleDataResult)
		{
			// alarmSession must not be null, because RunStartTime is read from it here at
			// construction.
			AlarmSession = alarmSession;
			TimedDataResult = timedSampleDataResult;
			// The run start time is captured once at construction, so later changes to the session
			// are not reflected in this value.
			RunStartTime = alarmSession.RunStartTime();
		}

		/// <summary>
		/// The alarm session.
		/// </summary>
		public IAlarmSession AlarmSession { get; }

		/// <summary>
		/// The associated data results for the re-run.
		/// </summary>
		public readonly ITimedSampleDataResult TimedDataResult;

		/// <summary>
		/// The run start time.
		/// </summary>
		public long RunStartTime { get; }
	}
}
