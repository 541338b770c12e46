using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Refreshes the calculated parameters of the active display or of the whole workbook.
    /// </summary>
    public sealed class RefreshCalculatedParametersOnDisplay : SignalBase<RefreshCalculatedParametersMode>
    {
        public RefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersMode mode)
            : base(mode)
        {
        }
    }
}
