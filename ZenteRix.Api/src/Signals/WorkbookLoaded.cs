using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    public sealed class WorkbookLoaded : SignalBase<Workbook>
    {
        /// <summary>
        /// The payload is the loaded workbook itself.
        /// </summary>
        public WorkbookLoaded(Workbook workbook)
            : base(workbook)
        {
        }
    }
}
