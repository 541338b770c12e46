#region

using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal for announcing to open the alarm summary window for a trigger data result.
	/// </summary>
	internal sealed class OpenSummaryView : SignalBase<IAlarmTriggeredData>
	{
		/// <summary>
		/// Any IAlarmTriggeredData can be carried, not only AlarmTriggeredData.
		/// </summary>
		public OpenSummaryView(IAlarmTriggeredData data)
			: base(data) { }
	}
}
