namespace PRIDETIX.SqlRace.DataFeed.Enumerators
{
    /// <summary>
    /// The states of a live session that it raises as control events, in the order they come.
    /// </summary>
    public enum LiveSessionControlEventType
    {
        RecordingStarted,
        ConfigFinished,
        RecordingStopped,
        RecordingComplete
    }
}
