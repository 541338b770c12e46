#region

using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// The data wrapper for <see cref="AlarmRunStarted" />.
	/// </summary>
	internal sealed class AlarmRunStartedData
	{
		/// <summary>
		/// A signal for announcing an alarm run has started.
		/// </summary>
		/// <param name="timeNs">The time in nanoseconds.</param>
		/// <param name="sessionEpoch">The time corresponding to time 0.</param>
		/// <param name="alarmDisplayName">The alarm display name.</param>
		/// <param name="setDisplayName">The set display name.</param>
		/// <param name="sessionDisplayName">The session display name.</param>
		/// <param name="method">The run method.</param>
		public AlarmRunStartedData(long timeNs, DateTime? sessionEpoch, string alarmDisplayName, string setDisplayName, string sessionDisplayName, AlarmRunMethod method)
		{
			// SessionEpoch may be null. TimeNs counts nanoseconds from that epoch, that is, from
			// time 0.
			SessionEpoch = sessionEpoch;
			TimeNs = timeNs;
			AlarmDisplayName = alarmDisplayName;
			SetDisplayName = setDisplayName;
			SessionDisplayName = sessionDisplayName;
			Method = method;
		}

		/// <summary>
		/// The alarm display name.
		/// </summary>
		public string AlarmDisplayName { get; }

		/// <summary>
		/// The run method.
		/// </summary>
		public AlarmRunMethod Method { get; }

		/// <summary>
		/// The session display name.
		/// </summary>
		public string SessionDisplayName { get; }

		/// <summary>
		/// The time corresponding to time 0.
		/// </summary>
		public DateTime? SessionEpoch { get; }

		/// <summary>
		/// The set display name.
		/// </summary>
		public string SetDisplayName { get; }

		/// <summary>
		/// The time in nanoseconds.
		/// </summary>
		public long TimeNs { get; }
	}

	/// <summary>
	/// A signal for announcing an alarm run has started.
	/// </summary>
	internal sealed class AlarmRunStarted : SignalBase<AlarmRunStartedData>
	{
		public AlarmRunStarted(AlarmRunStartedData data)
			: base(data) { }
	}
}
