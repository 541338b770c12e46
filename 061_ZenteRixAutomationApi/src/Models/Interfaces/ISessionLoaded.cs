/*
 * COM-visible notice that a composite session was loaded into a Set.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "E2BBB614-40B4-4C04-82C4-0DFD65BF5B4D" )]
    public interface ISessionLoaded
    {
        CompositeSession Session
        {
            get;
            set;
        }

        Set Set
        {
            get;
            set;
        }
    }
}
