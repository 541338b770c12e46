namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// What a recorder is doing.
    /// </summary>
    public enum RecorderState
    {
        Idle = 0,
        Monitor = 1,
        AutoRecordIdle = 2,
        ManualRecording = 3,
        AutoRecording = 4,
        Starting = 5,
        Stopped = 6,
        NotInitialised = 7,
        Recording = 8,
        RecordStopInProgress = 9,

        /// <summary>
        /// Auto record is armed and waits for a session; not recording.
        /// </summary>
        ReadyToAutoRecord = 10
    }
}
