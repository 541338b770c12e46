/*
 * Values 0 to 5 name which of messages, timing, row data and processing get logged, each with
 * display text in its Description attribute; 3 adds row data, 4 adds processing, and 5 adds both.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    public enum RecorderMessageLogLevel
    {
        [Description("Not Logging")]
        NotLogging = 0,
        [Description("Log Messages")]
        LogMessages = 1,
        [Description("Log Messages, Timing")]
        LogMessagesAndTiming = 2,
        [Description("Log Messages, Timing, Row Data")]
        LogMessagesAndTimingAndRowData = 3,
        [Description("Log Messages, Timing, Processing")]
        LogMessagesAndTimingAndProcessing = 4,
        [Description("Log Messages, Timing, Row Data, Processing")]
        LogMessagesAndTimingAndRowDataAndProcessing = 5
    }
}
