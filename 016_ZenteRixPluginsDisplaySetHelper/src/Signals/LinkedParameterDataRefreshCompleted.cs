using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Reports that the data refresh with this task id has completed.
    /// </summary>
    public sealed class LinkedParameterDataRefreshCompleted : ISignal
    {
        public LinkedParameterDataRefreshCompleted(Guid taskId)
        {
            TaskId = taskId;
        }

        public Guid SignalId => SignalIds.LinkedParameterDataRefreshCompletedId;

        public Guid TaskId { get; }
    }
}
