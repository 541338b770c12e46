/*
 * Write side of builder registration: it registers builders by name and Guid, checks whether a
 * Guid is already registered, and associates a DTO type with a builder id.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionBuilderRegistry
    {
        bool IsFunctionBuilderRegistered(Guid uniqueId);

        void RegisterFunctionBuilder(string name, Guid uniqueId, IFunctionBuilder functionBuilder);

        /// <summary>
        /// The type argument must derive from FunctionImplementationDefinitionDto.
        /// </summary>
        void RegisterFunctionImplementationDefinitionDtoType<TFunctionImplementationDefinitionDto>(Guid functionBuilderId)
            where TFunctionImplementationDefinitionDto : FunctionImplementationDefinitionDto;
    }
}
