#region

using ZenteRix.Api.Core.Signals;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal for announcing to open the alarm editor.
	/// </summary>
	internal sealed class OpenAlarmEditor : SignalBase { }
}
