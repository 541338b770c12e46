using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// The processors that function code can call, found by their identifier (the name FDL code
    /// calls them by). The unique id is the key under which the entry point asks the execution
    /// context for its processor instance; two identifiers may share one (LinearRegressionR2 uses
    /// LinearRegressionOffset's).
    /// </summary>
    internal sealed class ProcessorRegister : IProcessorRegister, IProcessorRegistry
    {
        private readonly Dictionary<string, IProcessorRegistration> registrations = new Dictionary<string, IProcessorRegistration>(StringComparer.Ordinal);

        public IReadOnlyCollection<IProcessorRegistration> AllRegisteredProcessors => registrations.Values;

        /// <summary>
        /// A registration under an identifier already held replaces the earlier one.
        /// </summary>
        public void RegisterProcessor(Guid uniqueId, ProcessorRegistration processorRegistration)
        {
            registrations[processorRegistration.Identifier] = processorRegistration;
        }

        public bool TryGetProcessorRegistrationFor(string processorName, out IProcessorRegistration processorRegistration)
        {
            return registrations.TryGetValue(processorName, out processorRegistration);
        }
    }
}
