using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Dashboard.Viewer.Signals;

/// <summary>
/// Signal type carrying a single bool payload, which is handed directly to SignalBase&lt;bool&gt;.
/// </summary>
internal sealed class SetThrottleDataRate(bool data) : SignalBase<bool>(data)
{
}
