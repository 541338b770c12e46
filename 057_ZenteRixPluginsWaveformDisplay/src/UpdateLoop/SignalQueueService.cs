/*
 * Queues update-loop signals and drains them once per Update call against a caller-supplied
 * context. Update runs the optional pre-update hook, then drains the queue in windows of up to 16
 * signals, then the optional post-update hook. Each signal first executes against the context
 * itself, and it is forwarded to the onProcessSignal callback only when its Execute returns false.
 * Any hook, callback or logger left null by the chosen constructor is skipped through
 * null-conditional calls.
 */
using System;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces;

using RENVINIXSignalQueue = ZenteRix.Api.Core.Signals.SignalQueue;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop
{
    /// <inheritdoc cref="ISignalQueueService{TContext}"/>
    internal sealed class SignalQueueService<TContext> : ISignalQueueService<TContext>
    {
        /// <summary>
        /// Size of each Dequeue window; draining continues as long as a window comes back
        /// completely full.
        /// </summary>
        private const int NewSignalsCount = 16;
        private readonly ILogger logger;
        private readonly Action<TContext, IUpdateLoopSignal<TContext>> onProcessSignal;
        private readonly Action<TContext, TimeSpan> onPostUpdate;
        private readonly Action<TContext, TimeSpan> onPreUpdate;
        /// <summary>
        /// Reused buffer that each Dequeue fills; only the first windowSize slots are read, so
        /// entries left over from earlier windows are never processed twice.
        /// </summary>
        private readonly ISignal[] newSignals = new ISignal[NewSignalsCount];

        private readonly RENVINIXSignalQueue signalQueue = new RENVINIXSignalQueue();

        public SignalQueueService(ILogger logger)
        {
            this.logger = logger;
        }
        public SignalQueueService(Action<TContext, ISignal> onProcessSignal, ILogger logger)
        {
            this.onProcessSignal = onProcessSignal;
            this.logger = logger;
        }

        /// <summary>
        /// Signals run themselves; only the post-update hook is called after each batch.
        /// </summary>
        public SignalQueueService(Action<TContext, TimeSpan> postUpdateAction)
        {
            this.onPostUpdate = postUpdateAction;
        }

        public SignalQueueService(
            Action<TContext, IUpdateLoopSignal<TContext>> onProcessSignal,
            Action<TContext, TimeSpan> onPreUpdate,
            Action<TContext, TimeSpan> onPostUpdate,
            ILogger logger = null)
        {
            this.onProcessSignal = onProcessSignal;
            this.onPreUpdate = onPreUpdate;
            this.onPostUpdate = onPostUpdate;
            this.logger = logger;
        }

        public void Enqueue<TSignal>()
            where TSignal : IUpdateLoopSignal<TContext>, new()
        {
            TSignal signal = new TSignal();
            this.LogSignalAdded(signal);
            this.signalQueue.Enqueue(signal);
        }

        public void Enqueue(IUpdateLoopSignal<TContext> signal)
        {
            this.LogSignalAdded(signal);
            this.signalQueue.Enqueue(signal);
        }

        public void Update(TContext context, TimeSpan elapsedTime)
        {
            // Hooks and draining run in this fixed order on the calling thread, so the pre hook
            // sees the context before any queued signal applies and the post hook sees it after
            // all of them.
            this.onPreUpdate?.Invoke(context, elapsedTime);
            this.ProcessSignalQueue(context);
            this.onPostUpdate?.Invoke(context, elapsedTime);
        }

        private void LogSignalAdded(IUpdateLoopSignal<TContext> signal)
        {
            this.logger?.Trace($"{signal.GetType().Name} added to queue");
        }

        private void ProcessSignal(TContext context, IUpdateLoopSignal<TContext> signal)
        {
            this.logger?.Trace($"Executing {signal.GetType().Name}");

            // Allow the signal to process itself first before passing it on to any controllers
            if (!signal.Execute(context))
            {
                // UpdateLoopSignalBase.Execute returns false by default, so a signal type that
                // doesn't override it always reaches this callback.
                this.onProcessSignal?.Invoke(context, signal);
            }
        }

        private void ProcessSignalQueue(TContext context)
        {
            int windowSize;
            do
            {
                // Example: with 35 queued signals the windows hold 16, 16 and 3, and the loop
                // stops after the 3; with exactly 16 queued, a second Dequeue returns 0 and ends
                // the loop.
                windowSize = this.signalQueue.Dequeue(this.newSignals, NewSignalsCount);
                for (int i = 0; i < windowSize; ++i)
                {
                    // Dequeued items that are not update-loop signals for this TContext are
                    // skipped without logging.
                    if (this.newSignals[i] is IUpdateLoopSignal<TContext> signal)
                    {
                        this.ProcessSignal(context, signal);
                    }
                }
            }
            while (windowSize == NewSignalsCount);
        }
    }
}
