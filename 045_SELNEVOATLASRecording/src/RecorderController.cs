using System;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Members carry explicit numbers, so reordering them keeps their values unchanged.
    /// </summary>
    public enum RecorderState
    {
        /// <summary>
        /// Idle is zero, so it is also the default of an unassigned RecorderState.
        /// </summary>
        Idle = 0,
        Monitor = 1,
        AutoRecordIdle = 2,
        /// <summary>
        /// Device state while actively recording.
        /// </summary>
        ManualRecording = 3,
        /// <summary>
        /// Device state while automatically recording.
        /// </summary>
        AutoRecording = 4,
        /// <summary>
        /// The recorder has finished: its feed has ended or it cannot record.
        /// </summary>
        Stopped = 5,
    }

    /// <summary>
    /// Handler used for device disconnecting, connecting, sync event, received data, and errors.
    /// </summary>
    public delegate void RecorderFeedbackHandler(string message);

    /// <summary>
    /// Handler for response to asking for the record indicator.
    /// </summary>
    public delegate void NewRecordStatusHandler(RecorderState newState);

    /// <summary>
    /// Handler for when the recorder needs to update its list of sessions.
    /// </summary>
    public delegate void SessionListChangedHandler();

    /// <summary>
    /// OffloadProgressHandlers are called during offload to notify the program of current offload progress.
    /// </summary>
    public delegate void OffloadProgressHandler(int progressPercent, string progressMessage);

    /// <summary>
    /// Handler for loading pgv file on to device.
    /// </summary>
    public delegate void PGVLoadedHandler(string pgvDescription);

    /// <summary>
    /// Handler for asking if loggging should be interrupted
    /// </summary>
    public delegate void UnitLoggingQuestionHandler(string message);

    /// <summary>
    /// The default value of this enum is DoNotInterruptResponse, not the waiting value, so an
    /// unassigned field reads as a real answer. Set the waiting value explicitly before asking.
    /// </summary>
    public enum UnitLoggingResponse
    {
        /// <summary>
        /// A negative value marks that no answer has been given yet, keeping it apart from the two
        /// real answers.
        /// </summary>
        WaitForUnitLoggingResponse = -1,
        DoNotInterruptResponse = 0,
        InterruptResponse = 1,
        /// <summary>
        /// The name the recorder plug-in gives the interrupt answer.
        /// </summary>
        UNITLOGGING_RESPONSE = InterruptResponse,
        /// <summary>
        /// Interrupt without asking, now and at every later question.
        /// </summary>
        UNITLOGGING_ALWAYS = 2
    }

    /// <summary>
    /// Handler to alert DCM and ATLAS UI(s) that this PUL application is missing
    /// </summary>
    public delegate void MissingPULHandler(UInt32 appID, string checksum);
}
