/*
 * Creates named threads and records each one in a sorted list keyed by its managed thread id.
 * After the provider is disposed, creation returns null. Dispose swaps in an empty list, so the
 * recorded threads are dropped from tracking but not stopped or joined.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal class ThreadProvider : IDisposable
    {
        private const int DONT_USE_InternalThread_OFFSET_X86 = 348;
        private const int DONT_USE_InternalThread_OFFSET_X64 = 548;

        private bool disposed;
        private SortedList<int, Thread> threads;

        public ThreadProvider()
        {
            Threads = new SortedList<int, Thread>();            
        }

        public SortedList<int, Thread> Threads
        {
            get
            {
                return threads;
            }
            private set
            {
                threads = value;
            }
        }

        ~ThreadProvider()
        {
            Dispose(false);
        }

        public Thread CreateThread(string name, ThreadStart start)
        {
            if (disposed)
            {
                return null;
            }

            var thread = new Thread(start) {Name = name};

            // The id is assigned when the Thread object is built, so the entry exists before the
            // caller starts the thread; an equal id replaces the earlier entry.
            threads[thread.ManagedThreadId] = thread;

            return thread;
        }

        public void GetThreadCpuUsage()
        {
        }

        private static int GetNativeThreadId(Thread thread)
        {
            var f = typeof(Thread).GetField(
                "DONT_USE_InternalThread",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);

            if (f == null)
            {
                return -1;
            }

            // Reads a 32-bit value from the pointer held in that private field, at a fixed offset
            // chosen by pointer size; the -1 above means the field was not found.
            return Marshal.ReadInt32((IntPtr)f.GetValue(thread),
                                     IntPtr.Size == 8 ? DONT_USE_InternalThread_OFFSET_X64 : DONT_USE_InternalThread_OFFSET_X86);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // When called from the finalizer, nothing is done and disposed stays false.
            if (!disposing)
            {
                return;
            }

            threads = new SortedList<int, Thread>();

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
