/*
 * COM-visible time base with an id, a start time, an end time and a cursor position. Each position
 * is a long hidden from COM, with a double Vba member exposed to COM.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "AA85B145-D962-4D55-BB26-383A69D05520" )]
    public interface ITimeBase
    {
        /// <summary>
        /// Hidden from COM; COM clients read CursorPointVba instead.
        /// </summary>
        [ComVisible( false )]
        long CursorPoint
        {
            get;
            set;
        }

        double CursorPointVba
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing here keeps CursorPoint between StartTime and EndTime.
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

        ObjectId Id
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
    }
}
