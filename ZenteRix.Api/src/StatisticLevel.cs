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
        /// reference cursor's range, the parameter set, the primary or every session of the
        /// set, a combination of those three, and levels not (yet) calculated. The levels with a Display order are the
        /// rows of the statistics grid (All, Lap, Display, Session, Reference cursor), the first (Point: every level) its
        /// summary row.
        /// </summary>
        None,

        [Display(Order = 2)]
        Display,

        [Display(Order = 4)]
        ReferenceCursor,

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
        Cycle = Zoom,

        /// <summary>
        /// The reference cursor's range, under the name the legend's parameter rows use (R columns).
        /// </summary>
        Reference = ReferenceCursor,

        /// <summary>
        /// The reference cursor's range, under the name the waveform uses while the cursor is on.
        /// </summary>
        Selection = ReferenceCursor
    }
}
