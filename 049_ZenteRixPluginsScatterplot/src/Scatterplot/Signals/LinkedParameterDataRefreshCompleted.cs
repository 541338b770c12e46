/*
 * An ISignal identified by LinkedParameterDataRefreshCompletedId that carries a task Guid supplied
 * at construction.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    public sealed class LinkedParameterDataRefreshCompleted : ISignal
    {
        /// <summary>
        /// Read-only backing field behind TaskId; Guid is a value type, so the stored copy cannot
        /// be altered after creation.
        /// </summary>
        private readonly Guid taskId;

        public LinkedParameterDataRefreshCompleted(Guid taskId)
        {
            this.taskId = taskId;
        }

        #region ISignal Members

        public System.Guid SignalId
        {
            get
            {
                return SignalIds.LinkedParameterDataRefreshCompletedId;
            }
        }

        #endregion

        public Guid TaskId
        {
            get
            {
                return taskId;
            }
        }
    }
}
