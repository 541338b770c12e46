using System.Collections.Generic;
using System.Threading;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IBatchSampleDataResult"/>: the data read for a display set's parameters, one result a parameter in the
    /// same order; Lock/Unlock guard a reader.
    /// </summary>
    public sealed class BatchSampleDataResult : IBatchSampleDataResult
    {
        private readonly SemaphoreSlim readLock = new SemaphoreSlim(1, 1);

        public BatchSampleDataResult(IList<IParameterController> parameters, IReadOnlyList<IDataResultBase> results)
        {
            Parameters = parameters;
            Results = results;
        }

        public IList<IParameterController> Parameters { get; }

        public IReadOnlyList<IDataResultBase> Results { get; }

        public void Lock()
        {
            readLock.Wait();
        }

        public void Unlock()
        {
            readLock.Release();
        }
    }
}
