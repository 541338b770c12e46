/*
 * COM-visible notice of a new session event, pairing the SessionEvent with the SessionId it was
 * raised in.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "389D2F80-769C-4C3F-B384-126C6D6161E6" )]
    public interface INewSessionEvent
    {
        SessionEvent SessionEvent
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
