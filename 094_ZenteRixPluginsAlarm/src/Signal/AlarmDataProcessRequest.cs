#region

using ZenteRix.Api.Core.Signals;

#endregion

#nullable enable

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// A signal for announcing any processing of trigger data for an alarm session.
	/// </summary>
	internal sealed class AlarmDataProcessRequest : SignalBase<AlarmDataProcessRequestData?>
	{
		/// <summary>
		/// The payload may be null, as the nullable context allows.
		/// </summary>
		public AlarmDataProcessRequest(AlarmDataProcessRequestData? data)
			: base(data) { }
	}
}

#nullable restore
