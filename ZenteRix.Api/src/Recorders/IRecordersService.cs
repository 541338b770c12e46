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

        /// <summary>
        /// The level the program keeps the user's recorders at: the recorders lists show those kept there, and a new
        /// recorder is kept there.
        /// </summary>
        PersistenceLevel PersistenceLevel { get; }

        /// <summary>
        /// A new recorder of the registered type (not initialised, not yet held by its type); null when no type is
        /// registered under the identifier.
        /// </summary>
        IRecorder CreateRecorder(Guid recorderTypeId);
    }
}
