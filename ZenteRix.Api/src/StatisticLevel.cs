using System.ComponentModel.DataAnnotations;

namespace ZenteRix.Api
{
    /// <summary>
    /// The range statistics are taken over: the whole session or the lap.
    /// </summary>
    public enum StatisticLevel
    {
        [Display(Order = 3)]
        Session,

        [Display(Order = 1)]
        Lap,

        /// <summary>
        /// Each lap of the session a display works on.
        /// </summary>
        WorkSession,

        /// <summary>
        /// The levels the waveform display's legend and statistics choose between: none, the displayed range, the
        /// reference cursor's range and its kinds, a selection, the parameter set, the primary or every session of the
        /// set, a combination of those three, and levels not (yet) calculated. The levels with a Display order are the
        /// rows of the statistics grid, the first (Point: every level) its summary row.
        /// </summary>
        None,

        [Display(Order = 2)]
        Display,
        Reference,

        [Display(Order = 5)]
        ReferenceCursor,

        [Display(Order = 4)]
        Selection,

        [Display(Order = 0)]
        Point,
        Zoom,
        Visible,
        ParameterSet,
        PrimarySession,
        AllSessions,
        Combined,
        NotCalculated,

        /// <summary>
        /// The displayed range, under the name the legend's parameter rows use (D columns).
        /// </summary>
        Delta = Display,

        /// <summary>
        /// The session, under the name the legend's parameter rows use (S columns).
        /// </summary>
        Sample = Session,

        /// <summary>
        /// The lap, under the name the legend's parameter rows use (L columns).
        /// </summary>
        Left = Lap,

        /// <summary>
        /// The displayed range as the reference cursor's choice names it.
        /// </summary>
        DisplayMode = Display,

        /// <summary>
        /// The session as the reference cursor's choice names it.
        /// </summary>
        SessionOVP = Session,

        /// <summary>
        /// The period the warning indicators take their extremes over: the zoomed (displayed) range.
        /// </summary>
        Cycle = Zoom
    }
}
