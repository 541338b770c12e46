namespace ZenteRix.Plugins.Recorders
{
    using EngineRecorderState = SELNEVO.ATLAS.Recording.RecorderState;
    using RecorderState = ZenteRix.Api.Recorders.RecorderState;

    /// <summary>
    /// The recorder state that the recording engine's state shows as: an engine that is idle or monitoring
    /// is connected and ready (LCTActive), one armed for auto record waits for its unit (LCTIdle).
    /// </summary>
    internal static class RecorderStateConversion
    {
        public static RecorderState ToRecorderState(this EngineRecorderState state)
        {
            switch (state)
            {
                case EngineRecorderState.AutoRecordIdle:
                    return RecorderState.LCTIdle;
                case EngineRecorderState.ManualRecording:
                    return RecorderState.ManualRecording;
                case EngineRecorderState.AutoRecording:
                    return RecorderState.AutoRecording;
                case EngineRecorderState.Stopped:
                    return RecorderState.Stopped;
                default:
                    return RecorderState.LCTActive;
            }
        }
    }
}
