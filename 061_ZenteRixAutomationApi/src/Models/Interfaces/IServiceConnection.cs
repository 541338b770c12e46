/*
 * COM-visible record of a service connection: an ObjectId, a display name and a ConnectionState,
 * all read-write.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "334AB7B6-AA5B-4A1B-87FD-37E2C58679A6" )]
    public interface IServiceConnection
    {
        ObjectId Id
        {
            get;
            set;
        }

        /// <summary>
        /// FriendlyName is display text only, apart from Id.
        /// </summary>
        string FriendlyName
        {
            get;
            set;
        }

        ConnectionState State
        {
            get;
            set;
        }
    }
}
