using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when the workbook first has unsaved changes.
    /// </summary>
    public sealed class WorkbookDirty : SignalBase
    {
    }
}
