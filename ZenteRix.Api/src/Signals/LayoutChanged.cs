using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when the docking layout of the workbook changes.
    /// </summary>
    public sealed class LayoutChanged : SignalBase
    {
    }
}
