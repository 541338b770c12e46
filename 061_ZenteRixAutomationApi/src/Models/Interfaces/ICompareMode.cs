/*
 * COM-visible settings for comparing sessions: a CompareModeType plus lap, session, offset and
 * auto-fit values, all read-write.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "E7FB729C-350A-4F62-B3D1-1A480F5B8766" )]
    public interface ICompareMode
    {
        bool AutoFitLaps
        {
            get;
            set;
        }

        double AutoFitLimit
        {
            get;
            set;
        }

        /// <summary>
        /// A short, so lap numbers above 32767 cannot be stored.
        /// </summary>
        short LapNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Gives the session that LapNumber is taken from.
        /// </summary>
        SessionId LapSession
        {
            get;
            set;
        }

        long Offset
        {
            get;
            set;
        }

        CompareModeType Type
        {
            get;
            set;
        }
    }
}
