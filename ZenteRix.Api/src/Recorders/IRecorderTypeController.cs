using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Recorders
{
    public interface IRecorderTypeController
    {
        IEnumerable<IRecorder> Recorders { get; }

        /// <summary>
        /// The identity of the recorder type.
        /// </summary>
        Guid Id { get; }

        string Name { get; }

        /// <summary>
        /// Adds a recorder of the type.
        /// </summary>
        void Add(IRecorder recorder);
    }
}
