/*
 * Registers a ProcessorRegistration under a Guid unique id.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IProcessorRegistry
    {
        void RegisterProcessor(Guid uniqueId, ProcessorRegistration processorRegistration);
    }
}
