namespace ZenteRix.Api.Data.Panning
{
    /// <summary>
    /// Whether the time base of a set is moving on its own (live data, playback) or held.
    /// </summary>
    public enum PanningState
    {
        NotPanning,
        Panning,
        Paused,
        Live,
        FastForwarding,

        /// <summary>
        /// Nothing panned yet.
        /// </summary>
        Initial,

        /// <summary>
        /// The panner is held where it is.
        /// </summary>
        Locked,

        /// <summary>
        /// The panner slides the range along.
        /// </summary>
        Sliding,

        /// <summary>
        /// The panner is busy with a move.
        /// </summary>
        Busy,

        /// <summary>
        /// The range shown is zoomed in.
        /// </summary>
        Zoomed,

        /// <summary>
        /// The range shown is zoomed out.
        /// </summary>
        ZoomedOut,

        /// <summary>
        /// The panner shows a fixed interval.
        /// </summary>
        Interval,

        /// <summary>
        /// The panner follows a recording rule.
        /// </summary>
        RuleRecording,

        /// <summary>
        /// The panner is stopped.
        /// </summary>
        Stopped,

        /// <summary>
        /// The panner plays backwards in time.
        /// </summary>
        Playing_Backwards,

        /// <summary>
        /// The range shown does not line up with the laps of the sessions.
        /// </summary>
        NotLapAligned,

        // Other names the plug-ins use for the states the panner takes.
        Playing = Panning,
        Playing_Forwards = Panning,
        Rewinding = Playing_Backwards,
        AutoPanning = Panning,
        Scanning = Panning,
        Moving = Panning,
        Scrolling = Panning,
        Playback = Panning,
        TailMode = Panning,
        AtCurrentTimeLive = Panning,
        Forward = Panning,
        ForwardPlayback = Panning,
        Backward = Playing_Backwards,
        RewindPlayback = Playing_Backwards,
        Idle = NotPanning,
        NoPlayback = NotPanning,
        Inspect = Paused,
        ExplicitSelectionMade = Paused,
        ZoomFinished = Zoomed
    }
}
