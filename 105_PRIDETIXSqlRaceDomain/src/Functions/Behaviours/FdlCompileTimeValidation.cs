/*
 * Checks function arguments at compile time by handing them to a processor that can validate
 * itself. Each call creates a new processor from the stored id and runs its validation over the
 * arguments. A non-empty error message from the processor becomes an ArgumentException.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Processors;

namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
    internal class FdlCompileTimeValidation : IFdlCompileProcessorBehaviour
    {
        private readonly IProcessorFactory processorFactory;
        private readonly Guid processorUniqueId;

        public FdlCompileTimeValidation(IProcessorFactory processorFactory, Guid processorUniqueId)
        {
            this.processorFactory = processorFactory;
            this.processorUniqueId = processorUniqueId;
        }

        public void Execute(IEnumerable<string> arguments)
        {
            // The as cast yields null both when the factory returns null and when the processor
            // cannot validate itself, so both cases end in InvalidOperationException.
            var processor = this.processorFactory.Create(this.processorUniqueId) as ISelfValidateProcessor;

            if (processor == null)
            {
                throw new InvalidOperationException($"Unable to create an instance of processor with id {this.processorUniqueId}");
            }

            processor.Validate(arguments);

            if (!string.IsNullOrEmpty(processor.ErrorMessage))
            {
                throw new ArgumentException(processor.ErrorMessage);
            }
        }
    }
}
