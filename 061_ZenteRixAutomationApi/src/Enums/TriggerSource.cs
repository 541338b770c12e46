using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Represents the possibilities for a lap trigger source.
    /// </summary>
    [ComVisible( true )]
    [Guid( "7A8423EC-8E4A-4F22-B708-13FC28706BDD" )]
    public enum TriggerSource : short
    {
        /// <summary>
        /// Backed by short so the value stays 16-bit across COM; Unknown is the last value, 5.
        /// </summary>
        PitStraight = 0,
        PitLane     = 1,
        Default     = 2,
        Start       = 3,
        End         = 4,
        Unknown     = 5
    }
}
