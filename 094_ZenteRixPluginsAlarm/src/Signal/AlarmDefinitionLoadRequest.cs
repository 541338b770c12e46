#region

using System.Collections.Generic;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal for announcing new alarm definitions have been loaded.
	/// </summary>
	internal sealed class AlarmDefinitionLoadRequest : SignalBase<IEnumerable<AlarmDefinition>>
	{
		/// <summary>
		/// Source records where the definitions came from. The definitions themselves are passed
		/// through as the signal's data.
		/// </summary>
		public AlarmDefinitionLoadRequest(AlarmSourceType source, IEnumerable<AlarmDefinition> data)
			: base(data)
		{
			Source = source;
		}

		public AlarmSourceType Source { get; }
	}
}
