/*
 * Routes incoming live-feed messages to SQL Race live sessions and manages those sessions across a
 * recording. SetDecodePath and SetCallbackInterface store the connection string and callback that
 * OnRecordStart later uses to create a session, which is queued in a static list with an empty
 * key. HandleMsg splits each message into a payload and a session key, and sends server messages
 * to the queued session with that key. If none has the key yet, the message claims the first
 * session whose remote key is still empty. Sessions are marked closed by OnRecordStop or on a
 * RecordingComplete event, and are then dropped from the list.
 */
namespace PRIDETIX.SqlRace.LiveDataFeedDecoder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIDETIX.SqlRace.ATLAS.Communication;
    using PRIDETIX.SqlRace.Common;
    using PRIDETIX.SqlRace.DataFeed;
    using PRIDETIX.SqlRace.DataFeed.Enumerators;
    using PRIDETIX_OCS_GENERIC_DATA_INTERFACE;
    using PRIDETIX_OCS_GENERIC_DECODE_INTERFACE;
    using global::System.Windows.Forms;

    public class Decoder : IDecodeInterface
    {
        #region Private Data

        /// <summary>
        /// Taken from LiveSessionManager.GetInstance, then used to create sessions in OnRecordStart
        /// and to look them up by key for client-side messages.
        /// </summary>
        private readonly LiveSessionManager liveSessionManager;

        private IDataCallbackInterface dataCallBack;
        /// <summary>
        /// Client-side target session, resolved once from the first non-server message and then
        /// reused; OnRecordStart and SetCallbackInterface reset it to null.
        /// </summary>
        private LiveSession dataServerSqlRaceSession;
        /// <summary>
        /// Static, so every Decoder instance in the process shares one list. The first constructor
        /// call creates it.
        /// </summary>
        private static List<SessionHandler> activeSessions;
        private string connectionString;

        #endregion

        #region Constructors & Destructors

        public Decoder()
        {
            Log.Write(LoggerEventType.Info, "Initalizing the SQL Race LDF decoder");
            this.liveSessionManager = LiveSessionManager.GetInstance();
            if (activeSessions == null)
            {
                activeSessions = new List<SessionHandler>();
            }
        }

        #endregion

        #region IDecodeInterface Interface

        public void HandleMsg(bool fromServer, byte[] data)
        {
            try
            {
                // The data is composed of the length of the message first, followed by the sesion key as a guid, and then additional data.  
                int length = BitConverter.ToInt32(data, 0);
                // Rejects a negative length or one longer than the bytes after the prefix. For
                // example, a 44-byte array allows a length of at most 40.
                if (length < 0 || length > data.Length - 4)
                {
                    throw new ArgumentOutOfRangeException("data", "Message length exceeds the received data.");
                }

                // The payload copied here still contains the key bytes, so ProcessData receives
                // them along with the rest.
                byte[] buffer = new byte[length];
                Buffer.BlockCopy(data, 4, buffer, 0, length);
                byte[] keyBuffer = new byte[16];
                Buffer.BlockCopy(data, 8, keyBuffer, 0, 16);
                var guid = new Guid(keyBuffer);

                if (fromServer)
                {
                    //active sessions
                    var session = activeSessions.Find(s => s.Key == guid);
                    if (session != null)
                    {
                        session.LiveSession.ProcessData(buffer);
                        return;
                    }

                    // Try to find the give session inside the collection of file sessions.
                    var fileSession = activeSessions.Where(s => s.LiveSession.RemoteKey == Guid.Empty).FirstOrDefault();

                    if (fileSession != null)
                    {
                        // From here on, later messages carrying this key match the Find above
                        // directly.
                        fileSession.SetKey(guid);
                        //Add handlers when session feeder receives data from server and datafeed doesn't have any handler(LocalSessionEvent, LiveSessionControlEvent, RemoteSessionEvent,
                        //RemoteSessionException) attached for the created session
                        fileSession.LiveSession.LocalSessionEvent += OnSessionEvent;
                        fileSession.LiveSession.LiveSessionControlEvent += OnLiveSessionEvent;
                        fileSession.LiveSession.RemoteSessionEvent += OnRemoteSessionEvent;
                        fileSession.LiveSession.RemoteSessionExceptionEvent += OnRemoteExceptionEvent;
                        fileSession.LiveSession.ProcessData(buffer);
                    }
                }
                else
                {
                    // Only the first message resolves the session by key. Later messages go to the
                    // cached session whatever key they carry, until it is reset.
                    if (this.dataServerSqlRaceSession == null)
                    {
                        this.dataServerSqlRaceSession = this.liveSessionManager.GetLiveSession(guid);
                    }

                    if (this.dataServerSqlRaceSession != null)
                    {
                        this.dataServerSqlRaceSession.ProcessData(buffer);
                    }
                }
            }
            catch (Exception exception)
            {
                // The caller gets a new ApplicationException with no inner exception, so the
                // original details exist only in this log entry.
                Log.Write(LoggerEventType.Error, "Exception in HandleMsg as " + exception);
                throw new ApplicationException("Error in HandleMsg");
            }
        }

        public void HandleVLM(IntPtr sessionHandle, byte[] data)
        {
        }

        public void OnRecordStart(IntPtr sessionHandle, ushort recordingFlag)
        {
            Log.Write(LoggerEventType.Info, "Inside OnRecordStart for SQL Race LDF decoder");
            try
            {
                // Clears the client-side session so the next non-server message looks its session
                // up again.
                this.dataServerSqlRaceSession = null;
                // Sessions cannot be created in DataServer because of the lack of DB access.
                if (!Application.ProductName.Contains("DataServer"))
                {
                    if (this.dataServerSqlRaceSession == null)
                    {
                        // Creating a session here when called from FTP and Feb Logger.
                        var liveSession = this.liveSessionManager.CreateLiveSession(connectionString, new AtlasCommunication(dataCallBack, 15));

                        //Whenever first record is received from CnD a new session is created with empty as its key, key is set as per the incoming messages are decryped. 

                        activeSessions.Add(new SessionHandler(sessionHandle.ToString(), liveSession, Guid.Empty, false));
                        // Handlers closed by OnRecordStop are removed only here or on
                        // RecordingComplete. A stopped session therefore stays in the list until
                        // the next recording starts.
                        activeSessions.RemoveAll(s => s.IsSessionClosed);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Write(LoggerEventType.Error, "Exception in OnRecordStart as " + exception);
                throw new ApplicationException("Error in OnRecordStart");
            }
        }

        public void OnRecordStop(IntPtr sessionHandle, ushort recoridngFlag)
        {
            SessionHandler session;
            try
            {
                Log.Write(LoggerEventType.Info, "Inside OnRecordStop for SQL Race LDF decoder");                
                // Sessions are not handled in DataServer because of the lack of DB access.
                if (activeSessions != null && !Application.ProductName.Contains("DataServer"))
                {
                    // Matches by the handle's string form, the same form stored in OnRecordStart.
                    // The handler is marked closed but left in the list.
                    session = activeSessions.Find(s => s.Handle == sessionHandle.ToString());
                    if (session != null)
                    {
                        session.LiveSession.StopRecording();
                        session.CloseSession();
                    }                    
                }
            }
            catch (Exception exception)
            {
                Log.Write(LoggerEventType.Error, "Exception in OnRecordStop as " + exception);
                throw new ApplicationException("Error in OnRecordStop");
            }

            // Runs only when no exception was thrown, because the catch block rethrows.
            GC.Collect();
        }

        public void SetDecodePath(IntPtr sessionHandle, string path)
        {
            try
            {
                this.connectionString = path;
                Log.Write(LoggerEventType.Info, "SetDecodePath: connection string set");
            }
            catch (Exception exception)
            {
                Log.Write(LoggerEventType.Error, "Exception in SetDecodePath as " + exception);
                throw new ApplicationException("Error in SetDecodePath");
            }
        }

        public void SetCallbackInterface(IDataCallbackInterface callBack)
        {
            // Clearing the cached session makes the following null check always true, so the
            // callback is always stored.
            this.dataServerSqlRaceSession = null;
            if (this.dataServerSqlRaceSession == null)
            {
                this.dataCallBack = callBack;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Attached in HandleMsg only so that a session has every handler. It does nothing.
        /// </summary>
        private static void OnRemoteExceptionEvent(object sender, ExceptionEventArgs e)
        {
        }

        private static void OnRemoteSessionEvent(object sender, SessionEventArgs e)
        {
        }

        private void OnLiveSessionEvent(object sender, LiveSessionEventArgs liveSessionEventArgs)
        {
            SessionHandler session;
            try
            {
                if (liveSessionEventArgs.Type == LiveSessionControlEventType.RecordingComplete)
                {
                    // Matches on the key that HandleMsg assigned, so a session that never received
                    // a server message cannot be found here.
                    session = activeSessions.Find(s => s.Key == liveSessionEventArgs.Key);
                    if (session != null)
                    {
                        // Closes the session and stops its controller, then removes the handler
                        // and detaches the four handlers attached in HandleMsg.
                        session.LiveSession.Close();
                        session.LiveSession.StopController();                        
                        session.CloseSession();
                        activeSessions.Remove(session);

                        session.LiveSession.LocalSessionEvent -= OnSessionEvent;
                        session.LiveSession.LiveSessionControlEvent -= OnLiveSessionEvent;
                        session.LiveSession.RemoteSessionEvent -= OnRemoteSessionEvent;
                        session.LiveSession.RemoteSessionExceptionEvent -= OnRemoteExceptionEvent;
                    }

                    Log.Write(LoggerEventType.Info, "Recording complete for SQL Race LDF decoder");
                }
            }
            catch (Exception exception)
            {
                Log.Write(LoggerEventType.Error, "Exception in OnLiveSessionEvent as " + exception);
                throw new ApplicationException("Error in OnLiveSessionEvent");
            }
        }

        private static void OnSessionEvent(object sender, SessionEventArgs sessionEvent)
        {
        }

        #endregion
    }
}
