using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Recorders
{
    public interface IRecordersService
    {
        IEnumerable<IRecorderTypeController> RecorderTypeControllers { get; }

        /// <summary>
        /// Registers a recorder type under its identifier and name.
        /// </summary>
        void Register<TRecorder>(Guid uniqueId, string name) where TRecorder : IRecorder;
    }
}
