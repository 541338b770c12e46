#region

using ZenteRix.Api.Core.Signals;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal which represents that the alarm plugin has started and finished initialising.
	/// </summary>
	internal sealed class AlarmPluginInitialised : SignalBase { }
}
