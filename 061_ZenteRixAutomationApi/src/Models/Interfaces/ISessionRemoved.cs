/*
 * COM-visible notice naming the SessionId of a removed session.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "5BA9081F-76BB-4579-95FE-519C33D3862D" )]
    public interface ISessionRemoved
    {
        SessionId Id
        {
            get;
            set;
        }
    }
}
