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
        Playing,
        FastForwarding,
        Rewinding
    }
}
