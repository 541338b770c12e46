/*
 * Runs an action through StartWork, exposes IsBusy, lets callers Join and raises WorkCompleted.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IWorkProcessor
    {
        event EventHandler<AsyncEventArgs> WorkCompleted;

        bool IsBusy { get; }

        void StartWork(Action action);
        void Join();
    }
}
