using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api
{
    /// <summary>
    /// Asks for a new page in the workbook.
    /// </summary>
    public sealed class CreatePage : SignalBase
    {
    }
}
