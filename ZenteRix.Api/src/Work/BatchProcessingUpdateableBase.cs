using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Collects the items pushed to it and hands them over, in the order pushed, as one batch each period (on the thread
    /// pool; a period with nothing pushed hands over nothing, and a batch still being processed delays the next).
    /// </summary>
    public abstract class BatchProcessingUpdateableBase<T> : DisposableBase
    {
        private readonly ConcurrentQueue<T> pending = new ConcurrentQueue<T>();
        private readonly ILogger logger;
        private readonly Timer timer;
        private int running;

        protected BatchProcessingUpdateableBase(IComponentResolver componentResolver, TimeSpan period, string name = null)
        {
            Name = name ?? GetType().Name;
            logger = componentResolver.Resolve<ILogger>(new NamedParameter("className", Name));
            timer = new Timer(_ => ProcessBatch(), null, period, period);
        }

        public string Name { get; }

        protected void Push(T item)
        {
            pending.Enqueue(item);
        }

        protected abstract void OnProcess(IReadOnlyList<T> batch);

        protected override void OnDisposeManagedResources()
        {
            timer.Dispose();
        }

        private void ProcessBatch()
        {
            if (IsDisposed || pending.IsEmpty || Interlocked.Exchange(ref running, 1) == 1)
            {
                return;
            }

            try
            {
                var batch = new List<T>();
                while (pending.TryDequeue(out var item))
                {
                    batch.Add(item);
                }

                OnProcess(batch);
            }
            catch (Exception ex)
            {
                logger.Error($"{Name}: batch processing failed", ex);
            }
            finally
            {
                Volatile.Write(ref running, 0);
            }
        }
    }
}
