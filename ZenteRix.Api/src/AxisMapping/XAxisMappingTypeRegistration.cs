using System;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// A registered x-axis mapping type: its identifier, name and the type resolved for each new mapping.
    /// </summary>
    public sealed class XAxisMappingTypeRegistration
    {
        public XAxisMappingTypeRegistration(Guid identifier, string name, Type mappingType)
        {
            Identifier = identifier;
            Name = name;
            MappingType = mappingType;
        }

        public Guid Identifier { get; }

        public string Name { get; }

        public Type MappingType { get; }
    }
}
