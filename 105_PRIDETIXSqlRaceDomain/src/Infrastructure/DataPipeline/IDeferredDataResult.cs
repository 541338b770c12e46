/*
 * Results of a deferred request grouped per parameter id, together with a total count of generated
 * samples.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

public interface IDeferredDataResult
{
    IEnumerable<KeyValuePair<string, List<IDataResult>>> DataResults { get; }

    int TotalSamplesGenerated { get; }

    IReadOnlyList<IDataResult> GetDataResultFor(string parameterId);
}
