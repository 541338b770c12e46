/*
 * Holds C# function source and copies it to and from its XML DTO, always reporting the C#
 * implementation id.
 */
using System;
using PRIDETIX.SqlRace.Domain.Functions.Persistence;

namespace PRIDETIX.SqlRace.Domain.Functions.CSharp
{
    [Serializable]
    internal class CSharpFunctionImplementationDefinition : ICSharpFunctionImplementationDefinition
    {
        public string FunctionCode { get; set; }

        public Guid ImplementationId => CSharpFunctionConstants.UniqueId;

        public void FromDto(FunctionImplementationDefinitionDto dto)
        {
            // This cast throws InvalidCastException when it is given a DTO of another
            // implementation kind.
            var csharpDefinition = (CSharpFunctionImplementationDefinitionDto)dto;

            this.FunctionCode = csharpDefinition.FunctionCode;
        }

        public FunctionImplementationDefinitionDto ToDto()
        {
            return new CSharpFunctionImplementationDefinitionDto
            {
                FunctionCode = this.FunctionCode
            };
        }
    }
}
