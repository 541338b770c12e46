using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The run statistics of one updateable of the update loop, with control of its runs.
    /// </summary>
    public interface IUpdateableStats
    {
        string Name { get; }

        Guid InstanceId { get; }

        UpdateableState State { get; }

        double MeanExecutionTime { get; }

        double MovingMeanExecutionTime { get; }

        double MaxExecutionTime { get; }

        double MovingMaxExecutionTime { get; }

        int MeanPendingWorkCount { get; }

        int MovingMeanPendingWorkCount { get; }

        int MaxPendingWorkCount { get; }

        int MovingMaxPendingWorkCount { get; }

        int Overruns { get; }

        long PendingWorkCount { get; }

        void Reset();

        void Pause();

        void Resume();

        void Step();
    }
}
