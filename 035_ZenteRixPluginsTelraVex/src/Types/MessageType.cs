/*
 * Kinds of message numbered 0 to 14 without gaps, each tagged with a lowercase Description text.
 */
namespace ZenteRix.Plugins.TelraVex.Types
{
    using System.ComponentModel;

    internal enum MessageType
    {
        /// <summary>
        /// Unknown is 0, the value a default-initialised MessageType holds.
        /// </summary>
        [Description("unknown")]
        Unknown = 0,
        [Description("heartbeat")]
        Heartbeat = 1,
        [Description("telemetric")]
        Telemetric = 2,
        [Description("pitroad")]
        Pitroad = 3,
        [Description("location")]
        Location = 4,
        [Description("timing")]
        Timing = 5,
        [Description("tracktemp")]
        Tracktemp = 6,
        [Description("metric")]
        Metric = 7,
        [Description("main")]
        Main = 8,
        [Description("backup")]
        Backup = 9,
        [Description("pitstatus")]
        Pitstatus = 10,
        [Description("linecrossing")]
        Linecrossing = 11,
        [Description("flag")]
        Flag = 12,
        [Description("run")]
        Run = 13,
        [Description("result")]
        Result = 14
    }
}
