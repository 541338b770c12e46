namespace ZenteRix.Api.Data
{
    /// <summary>
    /// The range statistics are taken over: the whole session or the lap.
    /// </summary>
    public enum StatisticLevel
    {
        Session,
        Lap,

        /// <summary>
        /// Each lap of the session a display works on.
        /// </summary>
        WorkSession,

        /// <summary>
        /// The levels the waveform display's legend and statistics choose between: none, the displayed range, the
        /// reference cursor's range and its kinds, a selection, the parameter set, the primary or every session of the
        /// set, a combination of those three, and levels not (yet) calculated.
        /// </summary>
        None,
        Display,
        Reference,
        ReferenceCursor,
        Delta,
        Selection,
        Sample,
        Point,
        Left,
        Cycle,
        Zoom,
        Visible,
        DisplayMode,
        SessionOVP,
        ParameterSet,
        PrimarySession,
        AllSessions,
        Combined,
        NotCalculated
    }
}
