namespace ZenteRix.Api.Data.Sessions
{
    public enum SessionCompareMode
    {
        None,
        TimeBased,
        LieUpLaps,
        CompareLaps,

        /// <summary>
        /// The timeline's modes: each session shows the lap under the current point (Global), its fastest lap
        /// (FastestLap), the current lap (CurrentLap) or a range the user set (Custom).
        /// </summary>
        Global,
        FastestLap,
        CurrentLap,
        Custom,

        /// <summary>
        /// A session compared on its own laps (Single); comparison switched off (Disabled), event to event, fast lap.
        /// </summary>
        Single,
        Disabled,
        EventToEvent,
        FastLap,

        /// <summary>
        /// A secondary session compared on its own (the waveform display's name for <see cref="Single"/>).
        /// </summary>
        Secondary = Single
    }
}
