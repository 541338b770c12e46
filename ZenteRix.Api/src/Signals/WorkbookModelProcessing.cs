using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent while the workbook model is being processed.
    /// </summary>
    public sealed class WorkbookModelProcessing : SignalBase
    {
    }
}
