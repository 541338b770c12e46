using ZenteRix.Api.Recorders;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the program to remove the recorder.
    /// </summary>
    public sealed class RemoveRecorder : SignalBase<IRecorder>
    {
        public RemoveRecorder(IRecorder data)
            : base(data)
        {
        }
    }
}
