/*
 * COM-visible notice of a new lap, pairing the Lap with the SessionId it belongs to.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "FDCA3FD1-7E57-44AD-A804-7290782FEEA7" )]
    public interface INewLap
    {
        Lap Lap
        {
            get;
            set;
        }

        SessionId SessionId
        {
            get;
            set;
        }
    }
}
