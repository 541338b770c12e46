/*
 * COM-visible summary of a set: identity, names, a number and two counts.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "DF8D28D8-3D97-4BCD-B39A-00078F5D804D" )]
    public interface ISet
    {
        /// <summary>
        /// DisplayName is kept apart from Name, and both can be set.
        /// </summary>
        string DisplayName
        {
            get;
            set;
        }

        ObjectId Id
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        int Number
        {
            get;
            set;
        }

        /// <summary>
        /// Parameters and Sessions are plain int counts, not collections, so they hold no members.
        /// </summary>
        int Parameters
        {
            get;
            set;
        }

        int Sessions
        {
            get;
            set;
        }
    }
}
