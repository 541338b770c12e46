/*
 * COM-visible event inside a session, with ids, text, priority, status and a time exposed both as
 * a long and as a double.
 */
using System;
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "66B9AD6A-C007-4EE4-9F2A-2EEB291E1E69" )]
    public interface ISessionEvent
    {
        int DefinitionId
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        string GroupName
        {
            get;
            set;
        }

        /// <summary>
        /// Id is a string, apart from the int DefinitionId.
        /// </summary>
        string Id
        {
            get;
            set;
        }

        /// <summary>
        /// EventPriority is a flags enum that starts at High = 1 and has None = 0x10, so an unset 0
        /// matches no named priority.
        /// </summary>
        EventPriority Priority
        {
            get;
            set;
        }

        string Status
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from COM; COM clients read TimeVba instead.
        /// </summary>
        [ComVisible( false )]
        long Time
        {
            get;
            set;
        }

        double TimeVba
        {
            get;
            set;
        }
    }
}
