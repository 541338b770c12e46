/*
 * Declares a session-specific, disposable service that starts running a supplied action.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    internal interface IBackgroundFlusher : ISessionSpecific, IDisposable
    {
        void StartService(Action action);
    }
}
