using System;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// The .NET object of a function.
    /// </summary>
    public sealed class DotNetFunctionImplementationDefinition : IDotNetFunctionImplementationDefinition
    {
        /// <summary>
        /// Function is set later. Building reports an error while it is null.
        /// </summary>
        public DotNetFunctionImplementationDefinition(Guid implementationId)
        {
            ImplementationId = implementationId;
        }

        public Guid ImplementationId { get; }

        public IDotNetFunction Function { get; set; }
    }
}
