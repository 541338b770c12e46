using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder finished its initialisation.
    /// </summary>
    public sealed class RecorderInitialised : SignalBase
    {
        public RecorderInitialised(IRecorder recorder)
        {
            Recorder = recorder;
        }

        public IRecorder Recorder { get; }
    }
}
