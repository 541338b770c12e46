namespace ZenteRix.Api.Data.Sessions
{
    public enum SessionState
    {
        RecordingLive = 0,

        /// <summary>
        /// A live session shown while its data server is not connected (061's LiveNotInServer).
        /// </summary>
        LiveViewNoConnection = 1,
        Historical = 2,

        /// <summary>
        /// States of the program's own (outside 061's numbers).
        /// </summary>
        Undefined = -1,
        Loading = 100,
        Loaded = 101,
        Open = 102,

        /// <summary>
        /// A live session whose recording is paused.
        /// </summary>
        Paused = 103,

        /// <summary>
        /// A session whose loading was given up.
        /// </summary>
        Abandoned = 104,

        /// <summary>
        /// A session being opened.
        /// </summary>
        Opening = 105,

        /// <summary>
        /// A session whose recording has started.
        /// </summary>
        Started = 106,

        /// <summary>
        /// A session not yet confirmed complete: a live one, whose data still grow (the same state as <see cref="RecordingLive"/>).
        /// </summary>
        Prelim = RecordingLive,

        /// <summary>
        /// A session whose data can be read.
        /// </summary>
        Available = 108,

        /// <summary>
        /// A session with no data.
        /// </summary>
        Empty = 109,

        /// <summary>
        /// A session whose data are in step with their source.
        /// </summary>
        Synced = 110,

        /// <summary>
        /// A session removed from its store.
        /// </summary>
        Deleted = 112,

        /// <summary>
        /// A session that cannot be read.
        /// </summary>
        Invalid = 113,

        /// <summary>
        /// The session is in use (being written).
        /// </summary>
        Active = 114,

        /// <summary>
        /// The session is left out (not loadable).
        /// </summary>
        Ignored = 115,

        /// <summary>
        /// The session could not be read.
        /// </summary>
        Faulty = 116,

        /// <summary>
        /// The session is being exported.
        /// </summary>
        Exporting = 117,

        /// <summary>
        /// A session whose data shown are out of date and are to be read again.
        /// </summary>
        Invalidated = 111,

        /// <summary>
        /// The same state as <see cref="RecordingLive"/>, under the name some callers use.
        /// </summary>
        Live = RecordingLive,

        /// <summary>
        /// The same state as <see cref="RecordingLive"/>, under the name some callers use.
        /// </summary>
        Recording = RecordingLive,

        // The names the waveform display uses: a live session is executing and read while it is open;
        // a historical one is analysed or previewed.
        Executing = RecordingLive,
        OpenRead = RecordingLive,
        AnalyzingData = Historical,
        Preview = Historical
    }
}
