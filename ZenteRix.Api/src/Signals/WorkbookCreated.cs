using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when a new workbook is created.
    /// </summary>
    public sealed class WorkbookCreated : SignalBase
    {
    }
}
