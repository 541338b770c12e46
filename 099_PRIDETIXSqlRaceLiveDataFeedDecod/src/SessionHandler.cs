/*
 * Holds the per-recording state that Decoder keeps in its static list: the recorder handle's
 * string form, its live session, a key and a closed flag. The key starts as Guid.Empty until the
 * first matching server message sets it.
 */
namespace PRIDETIX.SqlRace.LiveDataFeedDecoder
{
    using System;
    using PRIDETIX.SqlRace.DataFeed;

    class SessionHandler
    {
        public SessionHandler(string handle, LiveSession liveSession, Guid key, bool isSessionClosed)
        {
            this.Handle = handle;
            this.LiveSession = liveSession;
            this.Key = key;
            this.IsSessionClosed = isSessionClosed;
        }

        #region Properties

        public string Handle { get; private set; }

        public LiveSession LiveSession { get; private set; }

        public Guid Key { get; private set; }

        public bool IsSessionClosed { get; private set; }
        #endregion

        #region public method

        public void CloseSession()
        {
            // The flag only ever goes from false to true. Decoder removes flagged handlers on the
            // next OnRecordStart.
            this.IsSessionClosed = true;
        }

        public void SetKey(Guid key)
        {
            // Called once, when HandleMsg gives a queued session its key. After that, server
            // messages are routed by Key.
            this.Key = key;
        }
        #endregion
    }
}
