/*
 * Wraps the time-base automation service with a duplex callback and tracks one subscribed
 * time-base id. The id-taking constructor subscribes at once. The subscribe and unsubscribe
 * methods update the tracked id, and disposal unsubscribes it before base cleanup. Service
 * notifications reach a nested Callback that forwards them to abstract Raise hooks for derived
 * classes. Vba methods truncate double arguments to long.
 */
using System.ServiceModel;
using NLog;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services
{
    using Interface;

    public abstract class TimeBaseServiceClientBase : AutomationServiceClientWithCallbackBase<ITimeBaseService, ITimeBaseCallbackService>, ITimeBaseServiceClient
    {
        /// <summary>
        /// Only one id is held, and a later subscription overwrites it, so disposal unsubscribes
        /// only the most recent one.
        /// </summary>
        private ObjectId id;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected TimeBaseServiceClientBase()
        {
        }

        protected TimeBaseServiceClientBase(ObjectId timeBaseId)
        {
            // The id is stored before the service check, so it is kept even when the early return
            // below skips subscribing.
            this.id = timeBaseId;

            if (AutomationService == null)
            {
                Logger.Log(LogLevel.Info, "Time Base Service Client failed to connect to automation service");
                return;
            }

            // Subscribes through the Call wrapper with handlers that log success at Info and
            // failure at Error with the exception message.
            Call(client => client.SubscribeTimeBaseChanged(this.id), () =>
            {
                Logger.Log(LogLevel.Info, "Connected to Time Base Service");
            }
            , ex =>
            {
                Logger.Log(LogLevel.Error, "SubscribeTimeBaseChanged failed: " + ex.Message);
            }
            );
        }

        public TimeBase GetTimeBase(ObjectId timeBaseId)
        {
            // This member, like the other public members here, calls AutomationService directly
            // without Call, so service exceptions propagate to the caller.
            return AutomationService.GetTimeBase(timeBaseId);
        }

        public void SetCursor(ObjectId timeBaseId, long time)
        {
            AutomationService.SetCursor(timeBaseId, time);
        }

        public void SetCursorToDistance(ObjectId timeBaseId, double distance)
        {
            AutomationService.SetCursorToDistance(timeBaseId, distance);
        }

        public void SetCursorToDistanceIntoLap(ObjectId timeBaseId, double distance, short lapNumber)
        {
            AutomationService.SetCursorToDistanceIntoLap(timeBaseId, distance, lapNumber);
        }

        public void SetCursorVba(ObjectId timeBaseId, double time)
        {
            // The double-to-long cast truncates toward zero: 1500.9 becomes 1500 and -2.7 becomes
            // -2.
            SetCursor(timeBaseId, (long)time);
        }

        public void SetTimeBase(ObjectId timeBaseId, long startTime, long endTime)
        {
            AutomationService.SetTimeBase(timeBaseId, startTime, endTime);
        }

        public void SetTimeBaseByLap(ObjectId timeBaseId, short lapNumber)
        {
            AutomationService.SetTimeBaseByLap(timeBaseId, lapNumber);
        }

        public void SetTimeBaseByLaps(ObjectId timeBaseId, short lapNumberStart, short lapNumberEnd)
        {
            AutomationService.SetTimeBaseByLaps(timeBaseId, lapNumberStart, lapNumberEnd);
        }

        public void SetTimeBaseFastestLap(ObjectId timeBaseId)
        {
            AutomationService.SetTimeBaseFastestLap(timeBaseId);
        }

        public void SetTimeBaseVba(ObjectId timeBaseId, double startTime, double endTime)
        {
            // Each bound is truncated separately, so (10.6, 20.4) becomes (10, 20).
            SetTimeBase(timeBaseId, (long)startTime, (long)endTime);
        }

        public void SubscribeTimeBaseChanged(ObjectId timeBaseId)
        {
            AutomationService.SubscribeTimeBaseChanged(timeBaseId);
            // The id is recorded only after the service call returns, so a subscribe that throws
            // leaves the previous id in place.
            this.id = timeBaseId;
        }

        public void UnsubscribeTimeBaseChanged(ObjectId timeBaseId)
        {
            AutomationService.UnsubscribeTimeBaseChanged(timeBaseId);
            // The tracked id becomes ObjectId.Empty even when timeBaseId differs from it, because
            // no comparison is made.
            this.id = ObjectId.Empty;
        }

        protected abstract void RaiseCursorPointChanged(long point);

        protected abstract void RaiseTimeBaseChanged(long startTime, long endTime);

        protected override ITimeBaseCallbackService GetAutomationCallbackService()
        {
            // Builds a Callback bound to this instance, which routes service notifications to the
            // Raise hooks.
            return new Callback(this);
        }

        protected override void OnDisposeManagedResources()
        {
            // Unsubscribes only while an id is tracked, logs failures instead of rethrowing them,
            // and does this before base.OnDisposeManagedResources runs.
            if (!id.IsEmpty)
            {
                Call(client => client.UnsubscribeTimeBaseChanged(this.id), null, ex =>
                {
                    Logger.Log(LogLevel.Error, "UnsubscribeTimeBaseChanged failed: " + ex.Message);
                });
            }

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// With Multiple concurrency and no synchronization context, WCF may deliver notifications
        /// concurrently on pool threads instead of marshalling them to the creating thread, so the
        /// Raise overrides must tolerate that.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private class Callback : ITimeBaseCallbackService
        {
            private readonly TimeBaseServiceClientBase timeBaseServiceClient;

            /* ---------------------------------------------------------------- */

            public Callback(TimeBaseServiceClientBase timeBaseServiceClient)
            {
                this.timeBaseServiceClient = timeBaseServiceClient;
            }

            /* ---------------------------------------------------------------- */

            public void OnCursorPointChanged(long point)
            {
                timeBaseServiceClient.RaiseCursorPointChanged(point);
            }

            /* ---------------------------------------------------------------- */

            public void OnTimeBaseChanged(long startTime, long endTime)
            {
                timeBaseServiceClient.RaiseTimeBaseChanged(startTime, endTime);
            }
        }
    }
}
