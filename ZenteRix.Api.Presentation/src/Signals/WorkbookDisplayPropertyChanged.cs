using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    public sealed class WorkbookDisplayPropertyChanged : SignalBase<WorkbookDisplayPropertyDetails>
    {
        public WorkbookDisplayPropertyChanged(WorkbookDisplayPropertyDetails details)
            : base(details)
        {
        }
    }
}
