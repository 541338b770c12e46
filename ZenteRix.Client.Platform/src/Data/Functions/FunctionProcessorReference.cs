using PRIDETIX.SqlRace.Domain.Functions;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// <see cref="IProcessorReference"/> over a processor reference of SQL Race's processor register.
    /// </summary>
    public sealed class FunctionProcessorReference : IProcessorReference
    {
        private readonly ProcessorReference processorReference;

        /// <summary>
        /// Reads through to the SQL Race reference on each access.
        /// </summary>
        public FunctionProcessorReference(ProcessorReference processorReference)
        {
            this.processorReference = processorReference;
        }

        public string Name => processorReference.Identifier;

        public string Description => processorReference.Definition;

        public int ArgumentCount => processorReference.ArgumentCount;
    }
}
