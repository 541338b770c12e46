using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Properties;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// A provider of FDL Processor references generated from a FDL Processor Register
    /// </summary>
    internal class FdlProcessorReferenceProvider : IProcessorReferenceProvider
    {
        /// <summary>
        /// Filled on the first call to GetProcessorReferences and reused after that.
        /// </summary>
        private readonly List<ProcessorReference> processorReferences;
        private readonly IProcessorRegister processorRegister;

        /// <summary>
        /// The constructor for this class that takes in an instance of a FDL Processor Register
        /// </summary>
        public FdlProcessorReferenceProvider(IProcessorRegister processorRegister)
        {
            this.processorRegister = processorRegister;
            processorReferences = new List<ProcessorReference>();
        }

        /// <summary>
        /// A list of processor references available on the Fdl Processor Register
        /// </summary>
        public IReadOnlyList<ProcessorReference> GetProcessorReferences()
        {
            // The list is only built while it is empty. An empty register means the list is
            // rebuilt on every call, and processors registered after the first build never appear.
            // Nothing here locks, so concurrent first calls could add duplicates.
            if (!processorReferences.Any())
            {
                // If there are not already any FDL processor references stored, create them

                foreach (var processor in processorRegister.AllRegisteredProcessors)
                {
                    processorReferences.Add(Create(processor));
                }
            }

            return processorReferences;
        }

        /// <summary>
        /// Create an FDL Processor reference
        /// </summary>
        private static ProcessorReference Create(IProcessorRegistration processorRegistration)
        {
            // The help text is looked up in the resources using the processor identifier as the
            // key.
            var definitionText = FdlProcessorDescriptionResources.ResourceManager.GetString(processorRegistration.Identifier);

            // A missing resource gives an empty description rather than null.
            return new ProcessorReference(processorRegistration.Identifier, definitionText ?? "", processorRegistration.ArgumentCount);
        }
    }
}
