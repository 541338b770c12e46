using System.Xml.Serialization;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence
{
    /// <summary>
    /// Root of a version 1 .xfn function file.
    /// </summary>
    public sealed class Xfn1FunctionDto : IXfnFunctionDto
    {
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Namespaces { get; } = new XmlSerializerNamespaces();
    }
}
