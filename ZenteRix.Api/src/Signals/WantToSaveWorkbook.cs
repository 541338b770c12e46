using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the user whether to save the workbook.
    /// </summary>
    public sealed class WantToSaveWorkbook : SignalBase
    {
    }
}
