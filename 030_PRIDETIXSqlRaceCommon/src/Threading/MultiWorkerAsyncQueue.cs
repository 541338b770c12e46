/*
 * Declares an action-queue contract plus two status enums: the outcome of an action, including not
 * run, timeout and failure, and a task's lifecycle from not started to finished.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal enum ActionResult
    {
        NotRun,
        TimedOut,
        Succeeded,
        Failed
    }
    internal interface IMultiWorkerAsyncQueue
    {
        void EnqueueItem(Action action);
    }

    internal enum TaskState
    {
        NotStarted,
        Started,
        Finished
    }
}
