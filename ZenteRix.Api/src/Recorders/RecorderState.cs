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
        ReadyToAutoRecord = 10,

        /// <summary>
        /// Armed and waiting for its source; not recording.
        /// </summary>
        Waiting = 11,

        /// <summary>
        /// Recording while its source is not connected.
        /// </summary>
        RecordingDisconnected = 12,

        /// <summary>
        /// Connected to its unit and ready; not recording.
        /// </summary>
        LCTActive = 13,

        /// <summary>
        /// Connected to its unit and waiting for it to start logging; not recording.
        /// </summary>
        LCTIdle = 14
    }
}
