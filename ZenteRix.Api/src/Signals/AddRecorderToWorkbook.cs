using ZenteRix.Api.Recorders;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the program to keep the recorder with the workbook.
    /// </summary>
    public sealed class AddRecorderToWorkbook : SignalBase<IRecorder>
    {
        public AddRecorderToWorkbook(IRecorder data)
            : base(data)
        {
        }
    }
}
