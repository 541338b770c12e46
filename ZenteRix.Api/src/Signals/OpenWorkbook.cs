using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to open a workbook file.
    /// </summary>
    public sealed class OpenWorkbook : SignalBase<OpenWorkbookDetails>
    {
        public OpenWorkbook(OpenWorkbookDetails details)
            : base(details)
        {
        }
    }
}
