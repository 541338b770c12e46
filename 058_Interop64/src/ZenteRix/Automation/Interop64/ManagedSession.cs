/*
 * Serves native callers with session data taken from a session service created once in the
 * constructor. Each getter asks the service for a session's laps, parameters, events, details or
 * time base and copies the result into a native block or list through the matching Module1 setter.
 * The only value returned directly is the parameter count. Dispose and OnChannelAborted release
 * nothing, so the same service is reused until the object is gone.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services;
using System;

namespace ZenteRix.Automation.Interop64
{
    unsafe class ManagedSession : IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and returned unchanged by Channel.
        /// </summary>
        private ISessionService m_SessionService;

        public ManagedSession()
        {
            m_SessionService = SessionServiceClient.CreateAutomationService();
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }

        public IAutomationService Channel
        {
            get 
            {
                return m_SessionService;
            }
        }

        /// <summary>
        /// Does nothing, so the same service stays in use after an abort.
        /// </summary>
        public void OnChannelAborted()
        {
        }

        public unsafe void GetCompositSessionState(SessionId sessionId, NativeBlock8S* compositeSession)
        {
            // The composite session is fetched by session id, then written into the caller's
            // native block.
            Module1.SetCompositeSession(compositeSession,
                m_SessionService.GetCompositeSession(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetFastestLap(SessionId sessionId, NativeBlock8U* lap)
        {
            Module1.SetLap(lap,
                m_SessionService.GetSessionFastestLap(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetLaps(SessionId sessionId, LapArrayHandle* laps)
        {
            Module1.SetLapArray(laps,
                m_SessionService.GetSessionLaps(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetLapByNumber(SessionId sessionId, int nlap, NativeBlock8U *lap)
        {
            // nlap is narrowed to a 16-bit short before the service lookup by lap number.
            Module1.SetLap(lap,
                m_SessionService.GetSessionLapByNumber(sessionId, (short)nlap));
            GC.KeepAlive(this);
        }
        public unsafe void GetParameter(SessionId sessionId, int index, NativeBlock8X* parameter)
        {
            // index is passed through unchanged, so its range is whatever the service accepts.
            Module1.SetParameter(parameter,
                m_SessionService.GetSessionParameterByIndex(sessionId, index));
            GC.KeepAlive(this);
        }
        public int GetParameterCount(SessionId sessionId)
        {
            // The count is returned as-is rather than written to native memory.
            int result = m_SessionService.GetSessionParameterCount(sessionId);
            GC.KeepAlive(this);
            return result;
        }
        public unsafe void GetParameters(SessionId sessionId, NativeParameterList* parameters) 
        {
            Module1.SetParameterArray(parameters,
                m_SessionService.GetSessionParameters(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetSessions(SessionId sessionId, NativeSessionList* sessions)
        {
            // The sessions returned for the given session id are copied into the native session
            // list.
            Module1.SetSessionArray(sessions,
                m_SessionService.GetSessions(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetTimeBase(SessionId sessionId, NativeBlock8AE* timebase)
        {
            Module1.SetTimeBase(timebase,
                m_SessionService.GetSessionTimeBase(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetSessionEvents(SessionId sessionId, NativeSessionEvents *sessionevents)
        {
            Module1.SetSessionEventArray(sessionevents,
                m_SessionService.GetSessionEvents(sessionId));
            GC.KeepAlive(this);
        }
        public unsafe void GetSessionEventById(SessionId sessionId, int id, NativeBlock8AB* sessionevent)
        {
            Module1.SetSessionEvent(sessionevent,
                m_SessionService.GetSessionEvent(sessionId, id));
            GC.KeepAlive(this);
        }
        public unsafe void GetSessionDetails(SessionId sessionId, HandleSlot *sessiondetails)
        {
            Module1.SetSessionDetailArray(sessiondetails,
                m_SessionService.GetSessionDetails(sessionId));
            GC.KeepAlive(this);
        }
    }
}
