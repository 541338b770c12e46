#region

using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal for announcing to open the alarm group editor. The data wrapper is <see cref="AlarmGroup" />.
	/// </summary>
	internal sealed class OpenGroupPropertiesEditor : SignalBase<AlarmGroup>
	{
		/// <summary>
		/// The group is passed straight through as the signal's data.
		/// </summary>
		public OpenGroupPropertiesEditor(AlarmGroup data)
			: base(data) { }
	}
}
