using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The composite session container holds the current selection of sessions against which plugins, f1 views,
    /// telemetry and log pages can be generated. The view models take the container against which to perform
    /// graphical analysis such as lap summaries and log graphs. Additionally, the container can be passed to an
    /// instance of AdaptablePluginManager to produce plug graphs against a selection of data which can include 
    /// multiple test sessions.
    /// </summary>
    public class CompositeSessionContainer : ICompositeSessionContainer
    {
        /// <summary>
        /// The default telemetry threshold in seconds, over which compare mode or offset modes can be disregarded
        /// based off the advanced multi compare settings.
        /// </summary>
        public const int DefaultAutoFitLapThreshold = 5;

        /// <summary>
        /// Guards swaps of the session list reference; readers get a whole list, never one being
        /// built, because writers build a new list and then swap it in.
        /// </summary>
        private readonly object compositeSessionsLock = new object();
        /// <summary>
        /// Treated as immutable once published. Every change copies into a new list and replaces
        /// this reference, so a list a caller is iterating never changes under it.
        /// </summary>
        private IReadOnlyList<ICompositeSession> internalCompositeSessions;

        /// <summary>
        /// Used to hold the whether a session has been disposed.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Created with an empty composite session collection
        /// </summary>
        public CompositeSessionContainer()
        {
            // A fresh key and an empty identifier, so a default-built container has no sessions
            // and no primary until one is added.
            Init(CompositeSessionContainerKey.NewKey(), string.Empty, new List<ICompositeSession>());
        }

        /// <summary>
        /// Created with an empty composite session collection
        /// </summary>
        /// <param name="key">The container key</param>
        /// <param name="identifier">The container identifier</param>
        public CompositeSessionContainer(CompositeSessionContainerKey key, string  identifier)
        {
            Init(key, identifier, new List<ICompositeSession>());
        }

        /// <summary>
        /// Creates a container with a given list of composite sessions to begin with
        /// </summary>
        /// <param name="key">The container key</param>
        /// <param name="identifier">The container identifier</param>
        public CompositeSessionContainer(CompositeSessionContainerKey key, string identifier, List<ICompositeSession> compositeSessions)
        {
            Init(key, identifier, compositeSessions);
        }

        private void Init(CompositeSessionContainerKey key, string identifier, List<ICompositeSession> compositeSessions)
        {
            Key = key;
            Identifier = identifier;

            // Non-empty input goes through Add, which rejects duplicate keys. The passed list
            // itself is never stored, so later changes to it by the caller do not reach the
            // container.
            if (compositeSessions.Count > 0)
            {
                Add(compositeSessions);
            }
            else
            {
                CompositeSessions = new List<ICompositeSession>();
            }
        }

        /// <summary>
        /// Dispose will be called when the container is finished with e.g. FastBAv2 closed
        /// </summary>
        ~CompositeSessionContainer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Add a composite session to the container
        /// </summary>
        /// <param name="compositeSession">The composite session to add</param>
        /// <exception cref="CompositeSessionException">If the composite session already exists in the container</exception>
        public void Add(ICompositeSession compositeSession)
        {
            AddCompositeSessionToContainer(compositeSession);
        }

        private void AddCompositeSessionToContainer(ICompositeSession compositeSession)
        {
            if (CompositeSessions == null)
            {
                CompositeSessions  = new List<ICompositeSession>();
            }

            // Keys must be unique within the container. A duplicate throws, and the list is left
            // as it was.
            if (Contains(compositeSession.Key))
            {
                throw new CompositeSessionException(compositeSession.Key, 
                    $"Session [{compositeSession.Key}:{compositeSession.Identifier}] Already Exists");
            }

            // Copy-on-write: the new session is appended to a copy. The first session added
            // becomes the primary, because the primary is always index 0.
            CompositeSessions = new List<ICompositeSession>(CompositeSessions) { compositeSession };
        }

        /// <summary>
        /// Add a collection of sessions to the session collection
        /// </summary>
        /// <param name="compositeSessions">The list of composite sessions to add</param>
        /// <exception cref="CompositeSessionException">If one if the composite sessions already exists in the container</exception>
        public void Add(List<ICompositeSession> compositeSessions)
        {
            // Sessions are added one at a time. If one is a duplicate, the exception stops the
            // loop and the sessions before it stay added.
            for (int i = 0; i < compositeSessions.Count; i++)
            {
                Add(compositeSessions[i]);
            }
        }

        /// <summary>
        /// Read only collection of composite session details available to consumers of the classes
        /// </summary>
        public IReadOnlyList<ICompositeSession> CompositeSessions
        {
            get
            {
                lock (compositeSessionsLock)
                {
                    return internalCompositeSessions;
                }
            }

            // The setter does not lock. Callers that replace the list from more than one thread
            // take compositeSessionsLock themselves, as Remove and PromoteToPrimary do.
            private set
            {
                internalCompositeSessions = value;
            }
        }

        public string XAxisParameter { get; private set; }

        /// <summary>
        /// The parameter exists here to define the channels to start examining data for the xaxis from each session which
        /// allows the container to detect which is the x axis and define lap boundaries etc.
        /// </summary>
        /// <param name="identifier">The identifier of the xaxis parameter</param>
        public void SetXAxisParameter(string identifier)
        {
            XAxisParameter = identifier;
            
            // Recalculate lap split values now xAxis has changed
            foreach (var compSession in CompositeSessions)
            {
                // Each session recalculates its lap splits from the new x axis parameter. A
                // session added later is not given this value here.
                compSession.SetXAxisParameter(identifier);
            }
        }

        /// <summary>
        /// Remove all sessions which exist for all keys provided.
        /// </summary>
        /// <param name="keys">List of keys from which to remove all data from the container data layer</param>
        public void Remove(List<CompositeSessionKey> keys)
        {
            for(int i = 0; i < keys.Count; i++)
            {
                Remove(keys[i]);
            }
        }

        /// <summary>
        /// Remove all data from the container which has the matching composite session key
        /// </summary>
        /// <param name="key">The key of the composite session to be removed</param>
        public void Remove(CompositeSessionKey key)
        {
            ICompositeSession session = FindByKey(key);

            if (session != null)
            {
                // Works on a copy and swaps it in, so readers holding the old list are unaffected.
                // Removing index 0 makes the next session the primary.
                List<ICompositeSession> sessions = CompositeSessions.ToList();
                bool wasPrimary = sessions.Count > 0 && sessions[0] == session;

                sessions.Remove(session);

                lock (compositeSessionsLock)
                {
                    CompositeSessions = sessions;
                }

                if (wasPrimary && sessions.Count > 0)
                {
                    ResetOffsets(sessions[0]);
                    for (int i = 0; i < sessions.Count; i++)
                    {
                        SetDefaultSessionStartTimeOffset(sessions[i].Key);
                    }
                }
            }
        }

        /// <summary>
        /// The container key identifier.
        /// </summary>
        public CompositeSessionContainerKey Key { get; set; }

        /// <summary>
        /// The friendly name for the container.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The primary composite session.
        /// </summary>
        public ICompositeSession PrimaryCompositeSession
        {
            get
            {
                // With no sessions there is no primary and this returns null. Several setters
                // dereference the primary without checking, so they fail on an empty container.
                if(CompositeSessions.Count != 0)
                {
                    return FindPrimarySession();
                }
                return null;
            }
        }

        /// <summary>
        /// Promotes a composite session to be the new primary composite session.
        /// </summary>
        /// <param name="key">The key of the composite session to be promoted.</param>
        /// <returns>The newly promoted composite session.</returns>
        public ICompositeSession PromoteToPrimary(CompositeSessionKey key)
        {
            ICompositeSession requestedSession = FindByKey(key);
            if (requestedSession == null)
            {
                return null;
            }

            List<ICompositeSession> compositeSessions = CompositeSessions.ToList();

            // Moving the session to index 0 is what makes it the primary. The other sessions keep
            // their relative order after it.
            compositeSessions.Remove(requestedSession);
            compositeSessions.Insert(0, requestedSession);

            // The primary is always enabled, and SetEnabled refuses to change it afterwards.
            requestedSession.SetEnabled(true);
            lock (compositeSessionsLock)
            {
                CompositeSessions = compositeSessions;
            }

            // The new primary is the time reference, so both its double and long default offsets
            // go to zero.
            ResetOffsets(requestedSession);

            // set all composite sessions to be relative offset of the primary
            for (int i = 0; i < CompositeSessions.Count; i++)
            {
                // Runs after the swap, so every other session is re-offset against the new
                // primary's start time. The primary itself is skipped inside the call.
                SetDefaultSessionStartTimeOffset(CompositeSessions[i].Key);
            }

            return requestedSession;
        }

        private static void ResetOffsets(ICompositeSession sessionToReset)
        {
            // Both overloads are called so that the seconds form and the long form are zeroed
            // together.
            sessionToReset.DefaultSessionOffset.Set(0.0);
            sessionToReset.DefaultSessionOffset.Set(0L);
        }

        private ICompositeSession FindByKey(CompositeSessionKey key)
        {
            var numberOfLoadedSessions = CompositeSessions.Count;

            for (var i = 0; i < numberOfLoadedSessions; i++)
            {
                ICompositeSession compositeSession = CompositeSessions[i];
                // Linear search by key. Uniqueness is enforced on Add, so the first match is the
                // only match.
                if (compositeSession.Key == key)
                {
                    return compositeSession;
                }
            }
            return null;
        }

        private bool Contains(CompositeSessionKey key)
        {
            var numberOfLoadedSessions = CompositeSessions.Count;

            for (var i = 0; i < numberOfLoadedSessions; i++)
            {
                ICompositeSession compositeSession = CompositeSessions[i];
                if (compositeSession.Key == key)
                {
                    return true;
                }
            }
            return false;
        }

        private ICompositeSession FindPrimarySession()
        {
            if(CompositeSessions.Count < 1)
            {
                return null;
            }

            return CompositeSessions[0];
        }

        /// <summary>
        /// Dispose the given composite session container
        /// </summary>
        /// <param name="disposing">Whether dispose is being called by dispose or the garbage collector</param>
        private void Dispose(bool disposing)
        {
            // The Disposed flag makes repeated calls, and a finalizer after an explicit Dispose,
            // do nothing.
            if (!Disposed)
            {
                Disposed = true;

                // Sessions are disposed only on an explicit Dispose. From the finalizer, other
                // managed objects may already be finalized.
                if (disposing)
                {
                    var numberOfLoadedSessions = CompositeSessions.Count;

                    for (var i = 0; i < numberOfLoadedSessions; i++)
                    {
                        CompositeSessions[i].SafeDispose();
                    }

                    // Clear the collection of already disposed sessions
                    CompositeSessions = new List<ICompositeSession>();
                }
            }
        }

        /// <summary>
        /// Disposes the container and the composite sessions it holds
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Managed cleanup has already happened, so the finalizer does not need to run.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates a paremeter data access memeber for an item which has requested one
        /// </summary>
        /// <param name="identifier">The identifier of the pda</param>
        /// <returns>Composite PDA for iteration between sessions</returns>
        public ICompositeContainerParameterDataAccess CreateParameterDataAccess(string identifier)
        {
            try
            {
                // The primary is passed separately from a snapshot copy of all sessions. On an
                // empty container the primary is null.
                return new CompositeContainerParameterDataAccess(FindPrimarySession(), CompositeSessions.ToList(),
                    identifier, new CompositePdaExecutionService());
            }
            catch (System.Exception e)
            {
                // Construction failures are logged and turned into a null result, so callers must
                // check for null.
                Log.Info("Unable to create the PDA. Error: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Creates a paremeter data access memeber for an item which has requested one
        /// </summary>
        /// <param name="parameterIdentifiers">Dictionary of CompositeSessionKey and parameter identifiers</param>
        /// <param name="parameterIdentifiersList">Global parameter list</param>
        /// <returns>Composite PDA for iteration between sessions</returns>
        public ICompositeContainerParameterDataAccess CreateParameterDataAccess(IDictionary<CompositeSessionKey, string> parameterIdentifiers, string parameterIdentifiersList)
        {
            try
            {
                return new CompositeContainerParameterDataAccess(FindPrimarySession(), CompositeSessions.ToList(),
                    parameterIdentifiers, parameterIdentifiersList, new CompositePdaExecutionService());
            }
            catch (System.Exception e)
            {
                Log.Info("Unable to create the PDA. Error: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// For large numbers of sessions it can be useful to configure all sessions to either auto fit or to not to
        /// by default enable them to match x axes.
        /// </summary>
        /// <param name="autoFit">Whether to auto fit all sessions in the container</param>
        public void SetAutoFitLaps(bool autoFit)
        {
            var numberOfLoadedSessions = CompositeSessions.Count;

            for (var i = 0; i < numberOfLoadedSessions; i++)
            {
                // Applies per key. The primary is skipped by the per-key overload.
                SetAutoFitLaps(CompositeSessions[i].Key, autoFit);
            }
        }

        /// <summary>
        /// Set a session either enabled or disabled. Enabling will clear offsets.
        /// </summary>
        /// <param name="key">The session key to configure</param>
        /// <param name="enabled">Whether to enable the session</param>
        public void SetEnabled(CompositeSessionKey key, bool enabled)
        {
            ICompositeSession primarySession = FindPrimarySession();

            // If trying to toggle the enabled setting on the primary session just exit
            if (key == primarySession.Key)
            {
                return;
            }

            // If key does not match primary session, find matching session and go ahead
            // and update its enabled value.
            ICompositeSession session = FindByKey(key);

            // An unknown key is ignored silently.
            session?.SetEnabled(enabled);
        }

        /// <summary>
        /// Set a session to automatically fit the laps by default across all other sessions
        /// </summary>
        /// <param name="key">The session key to configure</param>
        /// <param name="autoFit">Whether to auto fit the laps.</param>
        public void SetAutoFitLaps(CompositeSessionKey key, bool autoFit)
        {
            ICompositeSession primarySession = FindPrimarySession();

            // If trying to auto fit the primary just exit.
            if (key == primarySession.Key)
            {
                return;
            }

            // If key does not match primary session, find matching session and go ahead
            // and update its auto fit value.
            ICompositeSession session = FindByKey(key);

            session?.SetAutoFit(autoFit);
        }

        /// <summary>
        /// Set the automatic fit limit across all comparison sessions
        /// </summary>
        /// <param name="autoFitLimit">The number of laps which constitutes as a lap worth auto fitting.</param>
        public void SetAutoFitLimit(double autoFitLimit)
        {
            var numberOfLoadedSessions = CompositeSessions.Count;
            for (var i = 0; i < numberOfLoadedSessions; i++)
            {
                SetAutoFitLimit(CompositeSessions[i].Key, autoFitLimit);
            }
        }

        /// <summary>
        /// Set a session to automatically fit the laps by default and defines the threshold for telemetry at which it
        /// will revert to the lap count or offsets
        /// </summary>
        /// <param name="key">The key of the session containing telemetry</param>
        /// <param name="autoFitLimit">The threshold in seconds below which telemetry will be viable for auto compare. Above this threshold lap measure is used.</param>
        public void SetAutoFitLimit(CompositeSessionKey key, double autoFitLimit)
        {
            ICompositeSession primarySession = FindPrimarySession();

            // If trying to auto fit the primary just exit.
            if (key == primarySession.Key)
            {
                return;
            }

            // If key does not match primary session, find matching session and go ahead
            // and update its auto fit value.
            ICompositeSession session = FindByKey(key);

            session?.SetAutoFitLimit(autoFitLimit);
        }

        /// <summary>
        /// Set a relative offset value of a session apart from the primary session.
        /// </summary>
        /// <param name="key">The session key to configure</param>
        /// <param name="offset">The value in seconds to offset the given session by</param>
        public void SetOffsetValue(CompositeSessionKey key, long offset)
        {
            ICompositeSession primarySession = FindPrimarySession();

            // If trying to set an offset on the primary session just exit
            if (key == primarySession.Key)
            {
                return;
            }

            // If key does not match primary session, find matching session and go ahead
            // and update its offset value.
            ICompositeSession session = FindByKey(key);

            session?.SetOffsetValue(offset);
        }

        internal void SetDefaultSessionStartTimeOffset(CompositeSessionKey sessionKey)
        {
            var primarySession = FindPrimarySession();

            // If trying to ignore the primary session just exit
            if (primarySession == null || primarySession.Key == sessionKey)
            {
                return;
            }

            // If key does not match primary session, find matching session and go ahead
            // and update its offset value.
            ICompositeSession session = FindByKey(sessionKey);
            if (session != null)
            {
                // The offset is derived from the primary's start time, so it has to be recomputed
                // whenever the primary changes.
                session.SetDefaultSessionStartTimeOffset(primarySession.StartTime);
            }
        }

        /// <summary>
        /// Set a relative offset value of a session apart from the primary session.
        /// </summary>
        /// <param name="key">The session key to configure</param>
        /// <param name="offset">The value in seconds to offset the given session by</param>
        public void SetOffsetValue(CompositeSessionKey key, double offset)
        {
            ICompositeSession primarySession = FindPrimarySession();

            // If trying to set an offset on the primary session just exit
            if (key == primarySession.Key)
            {
                return;
            }

            // If key does not match primary session, find matching session and go ahead
            // and update its offset value.
            ICompositeSession session = FindByKey(key);

            session?.SetOffsetValue(offset);
        }

        /// <summary>
        /// Set all the sessions to be a relative value offset of the primary session.
        /// </summary>
        /// <param name="offset">The offset to set all the sessions to in seconds</param>
        public void SetOffsetValue(long offset)
        {
            var numberOfLoadedSessions = CompositeSessions.Count;
            for (var i = 0; i < numberOfLoadedSessions; i++)
            {
                SetOffsetValue(CompositeSessions[i].Key, offset);
            }
        }

        /// <summary>
        /// Set all the sessions to be a relative value offset of the primary session.
        /// </summary>
        /// <param name="offset">The offset to set all the sessions to in seconds</param>
        public void SetOffsetValue(double offset)
        {
            var numberOfLoadedSessions = CompositeSessions.Count;
            for (var i = 0; i < numberOfLoadedSessions; i++)
            {
                SetOffsetValue(CompositeSessions[i].Key, offset);
            }
        }

        /// <summary>
        /// Sets the comparison mode for a given session or all sessions if the SessionKey is left blank. Typically naming a session but 
        /// filling in the lap is used to compare against a time.
        /// </summary>
        /// <param name="sessionKey">The session whose mode has changed or are empty if they all have changed</param>
        /// <param name="compareMode">The mode to be applied</param>
        /// <param name="lapSessionKey">The key for the session where the comparison lap comes from</param>
        /// <param name="lapId">The lapId of the comparison lap</param>
        public void SetSessionCompareMode(CompositeSessionKey sessionKey, SessionCompareMode compareMode, SessionKey lapSessionKey = default, int? lapId = null)
        {
            ICompositeSession session = FindByKey(sessionKey);

            if (session == null)
            {
                return;
            }

            // if the session is somehow wiped don't do anything
            if (session.PrimarySession == null)
            {
                return;
            }

            // The previous mode, and any comparison lap, are replaced before the new mode is
            // resolved.
            session.CompareSessionMode = new CompareSessionMode
            {
                CompareMode = compareMode
            };

            // If no fastest lap exists, this falls back to repeating the first lap of the
            // session's own primary, looked up under that primary's key.
            if (compareMode == SessionCompareMode.FastestLap)
            {
                ILap comparisonLap = session.GetFastestLap();
                if (comparisonLap == null)
                {
                    compareMode = SessionCompareMode.SingleLapRepeat;
                    session.CompareSessionMode.CompareMode = compareMode;
                    lapSessionKey = session.PrimarySession.Key;
                    lapId = session.PrimarySession.LapCollection.FirstOrDefault()?.LapId;
                }
                else
                {
                    // The comparison lap comes from whichever session holds the fastest lap, not
                    // necessarily this one.
                    session.CompareSessionMode.SetComparisonLap(comparisonLap, session.GetSessionContainingFastestLap());
                    return;
                }
            }

            // Without a lapId, or with a key not in Laps, the mode is set but no comparison lap is
            // assigned.
            if (compareMode == SessionCompareMode.SingleLapRepeat && lapId.HasValue && session.Laps.ContainsKey(lapSessionKey))
            {
                ILapCollection laps = session.Laps[lapSessionKey];
                Lap comparisonLap = null;

                for (int i = 0, count = laps.Count; i < count; i++)
                {
                    if (laps[i].LapId == lapId)
                    {
                        comparisonLap = laps[i];
                        break;
                    }
                }

                // If no lap has that id, comparisonLap is null and null is passed on.
                session.CompareSessionMode.SetComparisonLap(comparisonLap, lapSessionKey);
            }
        }
    }
}
