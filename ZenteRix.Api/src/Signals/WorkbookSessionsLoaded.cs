using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when the sessions of an opened workbook are loaded.
    /// </summary>
    public sealed class WorkbookSessionsLoaded : SignalBase
    {
    }
}
