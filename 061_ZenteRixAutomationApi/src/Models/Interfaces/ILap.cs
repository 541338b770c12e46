/*
 * COM-visible lap record with an id, a number, a name, a trigger source and timing. Start, end and
 * lap time each come as a long hidden from COM and as a double exposed to COM.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "FCEA1176-04E5-4A2B-B544-E5BF58AF0CF0" )]
    public interface ILap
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

        int LapId
        {
            get;
            set;
        }

        /// <summary>
        /// LapTime is stored on its own, and nothing here computes it from StartTime and EndTime.
        /// </summary>
        [ComVisible( false )]
        long LapTime
        {
            get;
            set;
        }

        double LapTimeVba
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
        /// A short, limited to 32767, unlike the int LapId.
        /// </summary>
        short Number
        {
            get;
            set;
        }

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
        /// TriggerSource is a short-backed enum whose values run from 0 to 5.
        /// </summary>
        TriggerSource TriggerSource
        {
            get;
            set;
        }
    }
}
