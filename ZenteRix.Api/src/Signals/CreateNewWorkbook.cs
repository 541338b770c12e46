using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to replace the current workbook with a new one.
    /// </summary>
    public sealed class CreateNewWorkbook : SignalBase<CreateNewWorkbookDetails>
    {
        public CreateNewWorkbook(CreateNewWorkbookDetails details)
            : base(details)
        {
        }
    }
}
