using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Stored form of an implementation written as source code.
    /// </summary>
    public abstract class CodedFunctionImplementationDefinitionDto : FunctionImplementationDefinitionDto
    {
        protected CodedFunctionImplementationDefinitionDto(Guid implementationId)
            : base(implementationId)
        {
        }

        public string FunctionCode { get; set; }
    }
}
