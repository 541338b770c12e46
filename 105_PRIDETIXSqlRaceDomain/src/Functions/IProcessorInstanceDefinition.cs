/*
 * Names a processor by its unique Guid together with the list of input parameter identifiers it
 * uses.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IProcessorInstanceDefinition
    {
        List<string> InputParameterIdentifiers { get; }
        Guid ProcessorUniqueIdentifier { get; }
    }
}
