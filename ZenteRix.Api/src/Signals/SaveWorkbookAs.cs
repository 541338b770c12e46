using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to save the workbook under a new file name.
    /// </summary>
    public sealed class SaveWorkbookAs : SignalBase
    {
    }
}
