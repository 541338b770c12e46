using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to save the workbook.
    /// </summary>
    public sealed class SaveWorkbook : SignalBase<SaveWorkbookPayload>
    {
        public SaveWorkbook(SaveWorkbookPayload payload)
            : base(payload)
        {
        }
    }
}
