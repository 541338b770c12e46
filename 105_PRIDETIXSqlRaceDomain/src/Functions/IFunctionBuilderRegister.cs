/*
 * Read side of builder registration: it looks up a builder by Guid and lists the registered
 * implementation definition DTO types.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionBuilderRegister
    {
        IReadOnlyList<Type> GetFunctionImplementationDefinitionDtoTypes();

        bool TryGetFunctionBuilder(Guid functionBuilderId, out IFunctionBuilder functionBuilder);
    }
}
