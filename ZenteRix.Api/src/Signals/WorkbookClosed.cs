using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Carries no data, only the fact that the workbook closed.
    /// </summary>
    public sealed class WorkbookClosed : SignalBase
    {
    }
}
