/*
 * Collects presentation requests from IGraphicsPresentable objects and lets each one present no
 * more often than its own throttler allows. Present(presentable) registers or re-flags a
 * presentable and sets the pending event. A subclass calls the protected Present() from its own
 * timing source; it gathers ready presentables under padLock, calls them outside the lock, and
 * repeats until a pass presents nothing. Cancel drops a presentable along with its flag, and
 * UpdateIntervalsChanged pushes new intervals into the existing throttler.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Work;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Platform;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenteRix.Graphics.Renderer
{
    internal abstract class GraphicsPresenterBase : DisposableBase, IGraphicsPresenter
    {
        private readonly object padLock = new object();
        /// <summary>
        /// Guarded by padLock; a presentable stays registered after presenting, with its Present
        /// flag cleared, until Cancel or disposal.
        /// </summary>
        private readonly Dictionary<IGraphicsPresentable, PresentableDetails> presentableDetails = new Dictionary<IGraphicsPresentable, PresentableDetails>();
        private readonly List<IGraphicsPresentable> presentablesToPresent = new List<IGraphicsPresentable>();
        /// <summary>
        /// One clock shared by all throttlers, started when the presenter is created.
        /// </summary>
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        private Event presentPending;

        protected GraphicsPresenterBase(ILogger logger)
        {
            Logger = logger;
        }

        protected bool IsPending
        {
            get { return presentPending.IsSet(); }
        }

        protected ILogger Logger { get; }

        public void Cancel(IGraphicsPresentable presentable)
        {
            lock (padLock)
            {
                presentableDetails.Remove(presentable);
            }
        }

        public void Present(IGraphicsPresentable presentable)
        {
            lock (padLock)
            {
                PresentableDetails presentableDetail;
                // A new entry starts with Present already true, so the first request needs no
                // extra flagging; intervals are read from the presentable only here and in
                // UpdateIntervalsChanged.
                if (!presentableDetails.TryGetValue(presentable, out presentableDetail))
                {
                    presentableDetail = new PresentableDetails(stopwatch, presentable.UpdateInterval, presentable.MaximumUpdateInterval);

                    presentableDetails.Add(presentable, presentableDetail);
                }
                else
                {
                    presentableDetail.Present = true;
                }

                presentPending.Set();
            }
        }

        public void UpdateIntervalsChanged(IGraphicsPresentable presentable)
        {
            lock (padLock)
            {
                PresentableDetails presentableDetail;
                if (presentableDetails.TryGetValue(presentable, out presentableDetail))
                {
                    presentableDetail.Throttler.UpdateInterval = presentable.UpdateInterval;
                    presentableDetail.Throttler.MaximumUpdateInterval = presentable.MaximumUpdateInterval;
                }
            }
        }

        protected override void OnDisposeManagedResources()
        {
            lock (padLock)
            {
                presentableDetails.Clear();
            }
        }

        protected virtual void OnPostPresent()
        {
        }

        protected virtual void OnPrePresent()
        {
        }

        protected void Present()
        {
            OnPrePresent();

            // Repeats so that requests made while presentables were running are handled in the
            // same call; it stops after a pass that takes none, e.g. when all flags are clear or
            // every flagged one is throttled.
            do
            {
                lock (padLock)
                {
                    // Counts flagged presentables that the throttler holds back; the pending event
                    // is reset only when this ends at 0.
                    int n = 0;

                    presentablesToPresent.Clear();
                    foreach (KeyValuePair<IGraphicsPresentable, PresentableDetails> data in presentableDetails)
                    {
                        if (!data.Value.Present)
                        {
                            continue;
                        }

                        n++;

                        if (!data.Value.Throttler.CanUpdate)
                        {
                            continue;
                        }

                        presentablesToPresent.Add(data.Key);
                        data.Value.Present = false;
                        n--;
                    }

                    // Example: two presentables are flagged and one is allowed; the allowed one is
                    // taken and n ends at 1, so IsPending stays true for the held-back one.
                    if (n == 0)
                    {
                        presentPending.Reset();
                    }
                }

                // Called outside the lock so other threads can add requests meanwhile; a
                // presentable that throws is logged and the rest still present.
                for (int i = 0; i < presentablesToPresent.Count; i++)
                {
                    try
                    {
                        presentablesToPresent[i].Present();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("Present failed", exception);
                    }
                }
            } while (presentablesToPresent.Count > 0);

            OnPostPresent();
        }

        private sealed class PresentableDetails
        {
            public PresentableDetails(Stopwatch stopwatch, TimeSpan updateInterval, TimeSpan maximumUpdateInterval)
            {
                Throttler = new WallClockThrottler(stopwatch, updateInterval, maximumUpdateInterval, true);
            }

            public bool Present { get; set; } = true;

            public WallClockThrottler Throttler { get; }
        }
    }
}
