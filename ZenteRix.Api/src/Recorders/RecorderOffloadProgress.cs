using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A recorder's offload of logged data went on: the part done (percent) and what it is doing.
    /// </summary>
    public sealed class RecorderOffloadProgress : SignalBase
    {
        public RecorderOffloadProgress(IRecorder recorder, int percentage, string message)
        {
            Recorder = recorder;
            Percentage = percentage;
            Message = message;
        }

        public IRecorder Recorder { get; }

        public int Percentage { get; }

        public string Message { get; }
    }
}
