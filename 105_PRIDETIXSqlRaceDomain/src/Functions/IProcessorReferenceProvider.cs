/*
 * Supplies a read-only list of processor references.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IProcessorReferenceProvider
    {
        IReadOnlyList<ProcessorReference> GetProcessorReferences();
    }
}
