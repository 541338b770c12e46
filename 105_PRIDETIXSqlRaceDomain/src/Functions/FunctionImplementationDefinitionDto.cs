using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Stored form of a function implementation; ImplementationId names the builder that reads it.
    /// </summary>
    public abstract class FunctionImplementationDefinitionDto
    {
        protected FunctionImplementationDefinitionDto(Guid implementationId)
        {
            ImplementationId = implementationId;
        }

        public Guid ImplementationId { get; set; }
    }
}
