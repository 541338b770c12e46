/*
 * Wraps an already loaded .NET function instance under the .NET implementation id. It cannot be
 * converted to or from a DTO, because both conversions throw NotSupportedException.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNet
{
    [Serializable]
    public sealed class DotNetFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        public IDotNetFunction Function { get; set; }

        public Guid ImplementationId => DotNetFunctionConstants.UniqueId;

        public void FromDto(FunctionImplementationDefinitionDto dto)
        {
            throw new NotSupportedException();
        }

        public FunctionImplementationDefinitionDto ToDto()
        {
            throw new NotSupportedException();
        }
    }
}
