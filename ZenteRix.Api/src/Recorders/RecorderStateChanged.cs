using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder's state changed.
    /// </summary>
    public sealed class RecorderStateChanged : SignalBase
    {
        /// <summary>
        /// Carries both the previous and the new state, so a handler can act on the transition
        /// itself.
        /// </summary>
        public RecorderStateChanged(IRecorder recorder, RecorderState previousRecorderState, RecorderState recorderState)
        {
            Recorder = recorder;
            PreviousRecorderState = previousRecorderState;
            RecorderState = recorderState;
        }

        public IRecorder Recorder { get; }

        public RecorderState PreviousRecorderState { get; }

        public RecorderState RecorderState { get; }
    }
}
