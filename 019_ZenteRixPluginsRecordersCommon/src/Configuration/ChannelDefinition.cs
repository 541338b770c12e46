/*
 * Immutable value holding a channel's identifier, display name, description and data type;
 * CreateDiagnosticChannels turns each one into a channel plus a linked parameter.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public struct ChannelDefinition
    {
        public string Identifier { get; }

        public string Name { get; }

        public string Description { get; }

        public DataType DataType { get; }

        public ChannelDefinition(string identifier, string name, string description, DataType dataType)
        {
            Identifier = identifier;
            Name = name;
            Description = description;
            DataType = dataType;
        }
    }
}
