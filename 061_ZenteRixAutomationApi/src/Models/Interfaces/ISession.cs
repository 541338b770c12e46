/*
 * COM-visible description of a single session: identity, name, path, version numbers, state,
 * recording time and time bounds. Each time bound comes as a long hidden from COM and a double
 * exposed to COM. It repeats ICompositeSession except for the compare mode, primary flag and
 * session count.
 */
using System;
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "A50533C8-4696-4A54-808A-2BBA5F155075" )]
    public interface ISession
    {
        /// <summary>
        /// Hidden from COM; COM clients read EndTimeVba instead.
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

        /// <summary>
        /// The build and version numbers are stored as ints beside the Version string, and nothing
        /// here keeps them in step.
        /// </summary>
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
        /// Hidden from COM; COM clients read StartTimeVba instead.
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

        /// <summary>
        /// Any SessionState value from 0 to 7 can be stored here.
        /// </summary>
        SessionState State
        {
            get;
            set;
        }

        /// <summary>
        /// Marshals to COM as an OLE Automation DATE.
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
