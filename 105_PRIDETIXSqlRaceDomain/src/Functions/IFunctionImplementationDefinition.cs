/*
 * Base for implementation definitions: an implementation Guid plus conversion to and from
 * FunctionImplementationDefinitionDto.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionImplementationDefinition
    {
        Guid ImplementationId { get; }

        void FromDto(FunctionImplementationDefinitionDto dto);
        FunctionImplementationDefinitionDto ToDto();
    }
}
