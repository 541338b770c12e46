using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Sent after a workbook has been saved.
    /// </summary>
    public sealed class WorkbookSaved : SignalBase<Workbook>
    {
        public WorkbookSaved(Workbook workbook)
            : base(workbook)
        {
        }
    }
}
