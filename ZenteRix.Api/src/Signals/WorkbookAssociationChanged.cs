using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Sent when the workbook is associated with the set of the given number.
    /// </summary>
    public sealed class WorkbookAssociationChanged : SignalBase<int>
    {
        public WorkbookAssociationChanged(int setNumber)
            : base(setNumber)
        {
        }
    }
}
