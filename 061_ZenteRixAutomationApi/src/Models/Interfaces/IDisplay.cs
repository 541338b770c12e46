/*
 * COM-visible description of a display: its identity, the set it belongs to, its name and type,
 * and its live, paused, overlay and lock flags, all read-write.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "FDA1566E-6AD4-476F-94F9-B570E57C59DA" )]
    public interface IDisplay
    {
        ObjectId Id
        {
            get;
            set;
        }

        bool IsLive
        {
            get;
            set;
        }

        bool IsLockedToCurrentAssociation
        {
            get;
            set;
        }

        bool IsOverlayMode
        {
            get;
            set;
        }

        bool IsPaused
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Identifies the set the display belongs to, as an ObjectId.
        /// </summary>
        ObjectId SetId
        {
            get;
            set;
        }

        /// <summary>
        /// Type is a free-form string, not an enum, so any value can be stored.
        /// </summary>
        string Type
        {
            get;
            set;
        }
    }
}
