using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Host.Signals
{
    /// <summary>
    /// Sent when the list of recent workbooks has changed.
    /// </summary>
    internal sealed class RecentWorkbooksChanged : SignalBase
    {
    }
}
