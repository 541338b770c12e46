using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder was added (with the controller of its type, when known).
    /// </summary>
    public sealed class RecorderAdded : SignalBase
    {
        public RecorderAdded(IRecorderTypeController recorderTypeController, IRecorder recorder)
        {
            RecorderTypeController = recorderTypeController;
            Recorder = recorder;
        }

        public IRecorderTypeController RecorderTypeController { get; }

        public IRecorder Recorder { get; }
    }
}
