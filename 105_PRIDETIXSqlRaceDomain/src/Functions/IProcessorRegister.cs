/*
 * Finds a processor registration by processor name, returning a bool with the result in an out
 * parameter, and lists all registered processors.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IProcessorRegister
    {
        bool TryGetProcessorRegistrationFor(string processorName, out IProcessorRegistration processorRegistration);

        IReadOnlyCollection<IProcessorRegistration> AllRegisteredProcessors { get; }
    }
}
