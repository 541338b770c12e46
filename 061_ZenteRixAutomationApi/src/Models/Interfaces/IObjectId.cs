/*
 * COM-visible wrapper around a Guid identifier.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "D88EC8D6-C1C9-4483-8252-11B576733AAC" )]
    public interface IObjectId
    {
        /// <summary>
        /// ComVisible(false) hides the only member, so COM clients see no properties on this
        /// interface.
        /// </summary>
        [ComVisible( false )]
        Guid Id
        {
            get;
            set;
        }
    }
}
