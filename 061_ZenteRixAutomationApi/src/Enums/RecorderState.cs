using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Indicates the current state of a recorder when recording.  Used for
    /// internal state management, and may not perfectly map onto user UI.
    /// </summary>
    [ComVisible( true )]
    [Guid( "0CC0AD1D-C135-40DA-AD5C-7FBB151AC61C" )]
    public enum RecorderState
    {
        /// <summary>Recorder is disabled, and will not record anything.</summary>
        Idle                    = 0,
        /// <summary>
        /// Recorder is enabled, but just listening in.
        /// </summary>
        Monitor                 = 1,
        /// <summary>
        /// Recorder is configured to automatically record, but is not recording yet.
        /// </summary>
        AutoRecordIdle          = 2,
        /// <summary>Recorder is manually recording.</summary>
        ManualRecording         = 3,
        /// <summary>Recorder is automatically recording.</summary>
        AutoRecording           = 4
    }
}
