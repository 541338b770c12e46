/*
 * A function builder that also carries a name and a Guid identity.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface ICustomFunctionBuilder : IFunctionBuilder
    {
        string Name { get; }
        Guid UniqueId { get; }
    }
}
