/*
 * A smaller name set numbered 0 to 5. A shared name can carry a different number than in
 * MessageType: Flag is 4 here and 12 there.
 */
namespace ZenteRix.Plugins.TelraVex.Types
{
    using System.ComponentModel;
    internal enum NameType
    {
        [Description("unknown")]
        Unknown = 0,
        [Description("heartbeat")]
        Heartbeat = 1,
        [Description("linecrossing")]
        LineCrossing = 2,
        [Description("tracktemp")]
        TrackTemp = 3,
        [Description("flag")]
        Flag = 4,
        [Description("result")]
        Result = 5
    }
}
