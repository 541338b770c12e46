#region

using System.Collections.Generic;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal for announcing new alarm group have been loaded.
	/// </summary>
	internal sealed class AlarmGroupLoadRequest : SignalBase<IEnumerable<AlarmGroup>>
	{
		/// <summary>
		/// Source records where the groups came from. The groups themselves are passed through as
		/// the signal's data.
		/// </summary>
		public AlarmGroupLoadRequest(AlarmSourceType source, IEnumerable<AlarmGroup> data)
			: base(data)
		{
			Source = source;
		}

		public AlarmSourceType Source { get; }
	}
}
