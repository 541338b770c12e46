using System;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// The FDL code of a function.
    /// </summary>
    public sealed class FdlFunctionImplementationDefinition : IFdlFunctionImplementationDefinition
    {
        /// <summary>
        /// FunctionCode is set later. Null code builds as an empty expression.
        /// </summary>
        public FdlFunctionImplementationDefinition(Guid implementationId)
        {
            ImplementationId = implementationId;
        }

        public Guid ImplementationId { get; }

        public string FunctionCode { get; set; }
    }
}
