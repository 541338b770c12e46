namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Byte-array form of an error definition, in the layout of BinaryErrorDefinitionSerializer:
    /// the Bit byte, then the current identifier, name, group, logged identifier and text.
    /// </summary>
    internal class ErrorDefinitionSerializer : ISerializer<ErrorDefinition>
    {
        private readonly BinaryErrorDefinitionSerializer serializer = new BinaryErrorDefinitionSerializer();

        public ErrorDefinition Deserialize(byte[] data)
        {
            return serializer.Deserialize(data);
        }

        public byte[] Serialize(ErrorDefinition item)
        {
            return serializer.Serialize(item);
        }
    }
}
