using System;
using System.Timers;
using Timer = System.Timers.Timer;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Events;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    /// <summary>
    /// Flushes the event cache on a timer through a dedicated WorkProcessor. Flush and Close also
    /// flush on the calling thread.
    /// </summary>
    internal class FlushingController: IFlushingController, ISessionSpecific
    {
        private readonly SessionContext sessionContext;
        private Timer timer; //we need to flush cached entities after specific interval
        private WorkProcessor workProcessor;
        private Action flushingAction; //what needs to be flushed
        private IEventFlushing eventCache;

        public FlushingController(SessionContext sessionContext)
        {
            this.sessionContext = sessionContext;
        }

        /// <summary>
        /// Runs on a thread-pool thread. A tick that arrives while the previous flush is still busy
        /// is skipped, not queued, so flushes never overlap on the processor.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            if (!workProcessor.IsBusy)
            {
                //pass on work to the specific thread so it will not collide with calling thread
                workProcessor.StartWork(flushingAction);
            }
        }
        
        /// <summary>
        /// Must be called before any timer tick. Calling it again replaces the cache, processor and
        /// timer without stopping the old timer.
        /// </summary>
        public void RegisterEventCache(IEventFlushing eventCache)
        {
            this.eventCache = eventCache;
            flushingAction = eventCache.AutoFlush;
            workProcessor = new WorkProcessor("EventAutoFlush");
            //automatic flushing
            timer = new Timer(11000d); 
            timer.Elapsed += OnTimedEvent;
            timer.Enabled = true;
        }

        public void Flush()
        {
            FlushEvents();
        }

        /// <summary>
        /// A read-only session discards its cached events without writing them. Otherwise data is
        /// flushed before updates, and then the cache is cleared. The timer is disposed first.
        /// </summary>
        public void Close()
        {
            if (eventCache != null)
            {
                timer.Dispose();
                if (!sessionContext.IsReadonly)
                {
                    eventCache.FlushData();
                    eventCache.FlushUpdates();
                }
                eventCache.Clear();
            }
        }

        /// <summary>
        /// Only data is flushed here; pending updates are written by Close.
        /// </summary>
        private void FlushEvents()
        {
            if (eventCache != null)
            {
                eventCache.FlushData();
            }
        }
    }
}
