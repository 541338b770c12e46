using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// The answer to the data request of a display set: one result for each of its parameters, in the order of
    /// <see cref="Parameters"/>. Each holder takes a lock on it, and it stays valid until the last lock is released.
    /// </summary>
    public interface IBatchSampleDataResult
    {
        IList<IParameterController> Parameters { get; }

        IReadOnlyList<IDataResultBase> Results { get; }

        void Lock();

        void Unlock();
    }
}
