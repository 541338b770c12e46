/*
 * XML-serialisable form of a C# function definition. It passes the fixed C# id to its base, so the
 * stored data records its implementation.
 */
using System.Xml.Serialization;
using PRIDETIX.SqlRace.Domain.Functions.Persistence;

namespace PRIDETIX.SqlRace.Domain.Functions.CSharp
{
    [XmlRoot(ElementName = "CSharpFunctionImplementationDefinition", Namespace = "http://www.vendor.example/schemas/OcsXfn", IsNullable = false)]
    public sealed class CSharpFunctionImplementationDefinitionDto : CodedFunctionImplementationDefinitionDto
    {
        public CSharpFunctionImplementationDefinitionDto() : base(CSharpFunctionConstants.UniqueId)
        {
        }
    }
}
