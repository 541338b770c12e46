/*
 * Serves lookups from a current index while a background thread swaps in freshly read
 * replacements. A subclass calls SetReadPending to request a reload. The thread then gets a new
 * index from the factory and publishes it only if ReadIndex returns true, so lookups use the old
 * index until the swap.
 */
using SELNEVO.Indexing.Interfaces;
using SELNEVO.Indexing.Util.Interfaces;
using System;
using System.Threading;

namespace SELNEVO.Indexing.Util
{
    public abstract class IndexHandler : IDisposable
    {
        /// <summary>
        /// Volatile so that the reader thread's swap is seen by Lookup callers on other threads.
        /// </summary>
        private volatile IIndex index;
        private volatile bool disposing;

        private readonly IIndexFactory indexFactory;
        private readonly Thread readerThread;
        private readonly AutoResetEvent threadChangeEvent;

        public IndexHandler(IIndexFactory indexFactory)
        {
            this.indexFactory = indexFactory;

            index = indexFactory.CreateIndex();
            threadChangeEvent = new AutoResetEvent(false);

            readerThread = new Thread(ReaderThread);
            readerThread.IsBackground = true;
            readerThread.Start();
        }

        public string[] Lookup(string id)
        {
            return index.Lookup(id);
        }

        private void ReaderThread()
        {
            // No read happens until the first SetReadPending; until then, lookups use the index
            // created in the constructor.
            threadChangeEvent.WaitOne();

            while (!disposing)
            {
                IIndex newIndex = indexFactory.CreateIndex();

                if (ReadIndex(newIndex))
                {
                    index = newIndex;
                }

                // Wait until next check is triggered
                threadChangeEvent.WaitOne();
            }
        }

        /// <summary>
        /// Attempts to read new index
        /// </summary>
        /// <param name="newIndex">If successful, contains new index</param>
        /// <returns>true if index was read successfully, false otherwise</returns>
        protected abstract bool ReadIndex(IIndex newIndex);

        protected void SetReadPending()
        {
            threadChangeEvent.Set();
        }

        public virtual void Dispose()
        {
            // The flag is set before signalling so that the woken thread leaves the loop instead
            // of reading again.
            disposing = true;
            threadChangeEvent.Set();
            readerThread.Join();
            threadChangeEvent.Dispose();
        }
    }
}
