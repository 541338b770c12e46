/*
 * COM-visible model of a composite session: its identity, time bounds, version numbers, state and
 * comparison settings. Each time bound comes as a long hidden from COM and a double exposed to
 * COM. The interface only declares storage and ties none of its values to each other.
 */
using System;
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "A0BD36C1-045D-4921-9321-98B593B9DE87" )]
    public interface ICompositeSession
    {
        CompareMode CompareMode
        {
            get;
            set;
        }

        /// <summary>
        /// ComVisible(false) keeps this long out of the COM type library, so COM clients see only
        /// EndTimeVba, a double.
        /// </summary>
        [ComVisible( false )]
        long EndTime
        {
            get;
            set;
        }

        double EndTimeVba
        {
            get;
            set;
        }

        SessionId Id
        {
            get;
            set;
        }

        /// <summary>
        /// Settable flag for whether this is the primary session; nothing here stops several
        /// composite sessions from claiming it at once.
        /// </summary>
        bool IsPrimarySession
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Path
        {
            get;
            set;
        }

        int SessionBuildNumber
        {
            get;
            set;
        }

        int SessionMajorVersion
        {
            get;
            set;
        }

        int SessionMinorVersion
        {
            get;
            set;
        }

        /// <summary>
        /// An int count that is kept apart from any collection and can be set freely.
        /// </summary>
        int SessionsCount
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from COM like EndTime; COM clients use the double StartTimeVba instead.
        /// </summary>
        [ComVisible( false )]
        long StartTime
        {
            get;
            set;
        }

        double StartTimeVba
        {
            get;
            set;
        }

        SessionState State
        {
            get;
            set;
        }

        /// <summary>
        /// DateTime marshals to COM as an OLE Automation DATE.
        /// </summary>
        DateTime TimeOfRecording
        {
            get;
            set;
        }

        string Version
        {
            get;
            set;
        }
    }
}
