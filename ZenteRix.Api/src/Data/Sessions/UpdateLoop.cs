using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Work;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// <see cref="IUpdateLoop"/>: a background thread that runs every registered updateable once a
    /// <see cref="Period"/>, in registration order, handing each the time since its previous run. A run that
    /// throws is logged and the loop goes on. The thread starts with the first registration.
    /// </summary>
    public sealed class UpdateLoop : DisposableBase, IUpdateLoop, IUpdateLoopStats
    {
        /// <summary>
        /// 1000 / 60 ms is about 16.67 ms, so there are sixty passes a second; the same value is
        /// the overrun threshold passed to every Record.
        /// </summary>
        public static readonly TimeSpan Period = TimeSpan.FromMilliseconds(1000.0 / 60);

        private readonly ILogger logger;
        private readonly object sync = new object();
        private readonly List<Registration> registrations = new List<Registration>();
        private readonly UpdateableStats overallStats;
        private Thread thread;

        public UpdateLoop(ILogger logger)
        {
            this.logger = logger;
            // The overall pending count is summed over a copy of the registrations taken when it
            // is read.
            overallStats = new UpdateableStats("UpdateLoop", () => registrations.ToArray().Sum(r => r.Stats.PendingWorkCount));
        }

        public IUpdateLoopStats Stats => this;

        public IUpdateableStats OverallStats => overallStats;

        public IReadOnlyList<IUpdateableStats> UpdateablesStats
        {
            get
            {
                lock (sync)
                {
                    return registrations.Select(r => (IUpdateableStats)r.Stats).ToList();
                }
            }
        }

        /// <summary>
        /// A second registration of the same updateable is ignored and keeps the first name. Only
        /// the first registration starts the thread, and it is never started again.
        /// </summary>
        public void Register(IUpdateable updateable, string name)
        {
            lock (sync)
            {
                if (registrations.Any(r => r.Updateable == updateable))
                {
                    return;
                }

                // Only work-queue updateables report pending work; every other updateable reports
                // zero.
                var pending = updateable is WorkQueueUpdateableBase queued ? (Func<long>)(() => queued.PendingWorkCount) : () => 0;
                registrations.Add(new Registration(updateable, new UpdateableStats(name, pending)));
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "UpdateLoop" };
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Marks the stats Detached so holders of them can see it is gone; an unknown updateable is
        /// ignored. A pass that already copied the list may still run it once.
        /// </summary>
        public void Unregister(IUpdateable updateable)
        {
            lock (sync)
            {
                var registration = registrations.FirstOrDefault(r => r.Updateable == updateable);
                if (registration != null)
                {
                    registration.Stats.State = UpdateableState.Detached;
                    registrations.Remove(registration);
                }
            }
        }

        /// <summary>
        /// Empties the list; the thread leaves its loop at the next check once IsDisposed is true.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            lock (sync)
            {
                registrations.Clear();
            }
        }

        private void Run()
        {
            var clock = Stopwatch.StartNew();
            while (!IsDisposed)
            {
                var passStart = clock.Elapsed;
                Registration[] current;
                // Copying under the lock lets updateables run without holding it, so they can
                // register or unregister during a pass.
                lock (sync)
                {
                    current = registrations.ToArray();
                }

                // Pausing the overall stats skips whole passes while the loop keeps its timing.
                if (overallStats.TakeRun())
                {
                    foreach (var registration in current)
                    {
                        RunOne(registration, clock);
                    }

                    overallStats.Record(clock.Elapsed - passStart, Period);
                }

                // Sleeps only for what is left of the period. A 20 ms pass against 16.67 ms starts
                // the next pass at once, with no catch-up.
                var wait = Period - (clock.Elapsed - passStart);
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        private void RunOne(Registration registration, Stopwatch clock)
        {
            if (!registration.Stats.TakeRun())
            {
                return;
            }

            var start = clock.Elapsed;
            // The first run is handed one Period. Later runs get the real time since the previous
            // start, which includes any passes skipped while paused.
            var elapsed = registration.LastRun.HasValue ? start - registration.LastRun.Value : Period;
            registration.LastRun = start;
            try
            {
                registration.Updateable.Update(elapsed);
            }
            catch (Exception ex)
            {
                // Logging and swallowing the exception keeps one failing updateable from stopping
                // the others or the thread.
                logger.Error($"{registration.Stats.Name}: update failed", ex);
            }

            // Time is recorded after a failed run too, so failed runs count toward overruns.
            registration.Stats.Record(clock.Elapsed - start, Period);
        }

        private sealed class Registration
        {
            public Registration(IUpdateable updateable, UpdateableStats stats)
            {
                Updateable = updateable;
                Stats = stats;
            }

            public IUpdateable Updateable { get; }

            public UpdateableStats Stats { get; }

            public TimeSpan? LastRun { get; set; }
        }
    }
}
