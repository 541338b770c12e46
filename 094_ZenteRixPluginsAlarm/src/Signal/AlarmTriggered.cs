#region

using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// Data wrapper for an <see cref="AlarmTriggered" /> signal.
	/// </summary>
	/// <param name="timeNs">The time in nanoseconds.</param>
	/// <param name="sessionEpoch">The time corresponding to time 0.</param>
	/// <param name="value">The value from the trigger parameter.</param>
	/// <param name="data">The data formatted from the trigger parameter.</param>
	/// <param name="alarmRunMethod">The <see cref="AlarmRunMethod" /> used to generate this data.</param>
	/// <param name="alarmDefinition">The alarm's definition.</param>
	/// <param name="compositeSessionContainerIdentifier">The composite session container's ID.</param>
	/// <param name="compositeSessionIdentifier">The composite session ID.</param>
	internal sealed class AlarmTriggeredData : IAlarmTriggeredData
	{
		/// <summary>
		/// Data is kept as the IEnumerable passed in, without being copied, so a lazy sequence is
		/// enumerated again on each read.
		/// </summary>
		public AlarmTriggeredData(long timeNs, DateTime? sessionEpoch, double value, IEnumerable<string> data, AlarmRunMethod alarmRunMethod,
			AlarmDefinition alarmDefinition, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
			CompositeSessionIdentifier compositeSessionIdentifier)
		{
			SessionEpoch = sessionEpoch;
			AlarmRunMethod = alarmRunMethod;
			Data = data;
			TimeNs = timeNs;
			AlarmDefinition = alarmDefinition;
			CompositeSessionIdentifier = compositeSessionIdentifier;
			Value = value;
			CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
		}

		/// <summary>
		/// The time corresponding to time 0.
		/// </summary>
		public DateTime? SessionEpoch { get; }

		/// <summary>
		/// The alarm's definition.
		/// </summary>
		public AlarmDefinition AlarmDefinition { get; }

		/// <summary>
		/// The <see cref="AlarmRunMethod" /> used to generate this data.
		/// </summary>
		public AlarmRunMethod AlarmRunMethod { get; }

		/// <summary>
		/// The composite session container's ID.
		/// </summary>
		public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

		/// <summary>
		/// The composite session ID.
		/// </summary>
		public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

		/// <summary>
		/// The data formatted from the trigger parameter.
		/// </summary>
		public IEnumerable<string> Data { get; }

		/// <summary>
		/// The time in nanoseconds.
		/// </summary>
		public long TimeNs { get; }

		/// <summary>
		/// The value from the trigger parameter.
		/// </summary>
		public double Value { get; }
	}

	/// <summary>
	/// A signal for announcing an alarm trigger <see cref="WorkItem" />. Event data includes the run time in nanoseconds, the time corresponding
	/// to time 0, the trigger parameter's value, the formatted triggered parameter's display data, an alarm interface, composite session
	/// container's ID, and the composite session ID.
	/// </summary>
	internal sealed class AlarmTriggered : SignalBase<AlarmTriggeredData>
	{
		public AlarmTriggered(AlarmTriggeredData data)
			: base(data) { }
	}
}
