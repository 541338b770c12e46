/*
 * COM-visible description of a page: its identity, owning set, title, tab colour and lock flag,
 * all read-write.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "345F5A48-6FEC-481A-84F1-A5E4E53025EC" )]
    public interface IPage
    {
        ObjectId Id
        {
            get;
            set;
        }

        /// <summary>
        /// The same lock flag appears on IDisplay and IWorkbook.
        /// </summary>
        bool IsLockedToCurrentAssociation
        {
            get;
            set;
        }

        ObjectId SetId
        {
            get;
            set;
        }

        /// <summary>
        /// TabColor uses the Color type, whose channels are bytes.
        /// </summary>
        Color TabColor
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }
    }
}
