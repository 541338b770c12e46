/*
 * Binds one native time-base object, identified by a fixed id, to a remote time-base service.
 * GetOrCreateAutomationService lazily creates a TimeBaseServiceClient for that id and attaches the
 * cursor-change and time-base-change handlers. Every operation routes through this accessor.
 * ResetClient detaches those handlers and discards the client on Dispose or on a channel abort, so
 * the next call reconnects with the same id.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services;
using System;

namespace ZenteRix.Automation.Interop64
{
    partial class ManagedTimeBase : IDisposable
    {
        private TimeBaseServiceClient m_TimeBaseServiceClient;
        private unsafe CTimeBase* m_pTimeBase;
        /// <summary>
        /// Fixed at construction and sent with every service call and every client rebuild.
        /// </summary>
        private ObjectId m_TimeBaseId;

        public unsafe ManagedTimeBase(CTimeBase* pTimeBase, ObjectId timeBaseId)
        {
            m_pTimeBase = pTimeBase;
            m_TimeBaseId = timeBaseId;

           // Creates the client immediately so both change handlers are attached from the start.
           GetOrCreateAutomationService();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path resets the client; a call with false does nothing.
            if (disposing)
            {
                ResetClient();
            }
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
                return GetOrCreateAutomationService();
            }
        }

        public void OnChannelAborted()
        {
            // Discards the client so the next operation builds a new one for the same time-base
            // id.
            ResetClient(); 
        }

        public unsafe void GetTimeBase(NativeBlock8AE *timeBase)
        {
            Module1.SetTimeBase(timeBase,
                GetOrCreateAutomationService().GetTimeBase(m_TimeBaseId));
            GC.KeepAlive(this);
        }
        public void SetCursor(double time)
        {
            // The double is truncated toward zero to a long, so 12.9 is sent as 12.
            GetOrCreateAutomationService().SetCursor(m_TimeBaseId, (long)time);
            GC.KeepAlive(this);
        }
        public void SetTimeBase(double startTime, double endTime)
        {
            GetOrCreateAutomationService().SetTimeBase(m_TimeBaseId, (long)startTime, (long)endTime);
            GC.KeepAlive(this);
        }
        public void SetTimeBaseByLap(int lap)
        {
            // The lap number is narrowed to a 16-bit short, as are both bounds in
            // SetTimeBaseByLaps.
            GetOrCreateAutomationService().SetTimeBaseByLap(m_TimeBaseId, (short)lap);
            GC.KeepAlive(this);
        }
        public void SetTimeBaseByLaps(int lapStart, int lapEnd)
        {
            GetOrCreateAutomationService().SetTimeBaseByLaps(m_TimeBaseId, (short)lapStart, (short)lapEnd);
            GC.KeepAlive(this);
        }
        public void SetTimeBaseFastestLap()
        {
            GetOrCreateAutomationService().SetTimeBaseFastestLap(m_TimeBaseId);
            GC.KeepAlive(this);
        }
        #region Private Methods

        private ITimeBaseService GetOrCreateAutomationService()
        {
            if (m_TimeBaseServiceClient == null)
            {
                m_TimeBaseServiceClient = new TimeBaseServiceClient(m_TimeBaseId);
                m_TimeBaseServiceClient.OnCursorPointChanged += HandleCursorPointChanged;
                m_TimeBaseServiceClient.OnTimeBaseChanged += HandleTimeBaseChanged;
            }
            var result = m_TimeBaseServiceClient.AutomationService;
            GC.KeepAlive(this);

            return result;
        }
        private void ResetClient()
        {
            if (m_TimeBaseServiceClient != null)
            {
                // Handlers are removed before Dispose, and the field is then cleared so that
                // GetOrCreateAutomationService builds a replacement client.
                m_TimeBaseServiceClient.OnCursorPointChanged -= HandleCursorPointChanged;
                m_TimeBaseServiceClient.OnTimeBaseChanged -= HandleTimeBaseChanged;
                m_TimeBaseServiceClient?.Dispose();
                m_TimeBaseServiceClient = null;
            }
        }
        #endregion
    }
}
