/*
 * COM-visible compound key built from three ObjectIds: composite session, session and set.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "E17953E1-EE37-4AF6-B30C-65A48B1A775B" )]
    public interface ISessionId
    {
        ObjectId CompositeSession
        {
            get;
            set;
        }

        /// <summary>
        /// The only read-only member; how it is worked out from the three ids is not declared here.
        /// </summary>
        bool IsEmpty
        {
            get;
        }

        ObjectId Session
        {
            get;
            set;
        }

        ObjectId Set
        {
            get;
            set;
        }
    }
}
