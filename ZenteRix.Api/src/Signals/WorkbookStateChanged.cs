using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when the state of the workbook changes.
    /// </summary>
    public sealed class WorkbookStateChanged : SignalBase<WorkbookState>
    {
        public WorkbookStateChanged(WorkbookState workbookState)
            : base(workbookState)
        {
        }
    }
}
