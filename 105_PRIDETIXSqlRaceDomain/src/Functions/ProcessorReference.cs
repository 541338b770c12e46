namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// What a function editor shows for an FDL processor: its name, help text and argument count.
    /// </summary>
    public sealed class ProcessorReference
    {
        public ProcessorReference(string identifier, string definition, int argumentCount)
        {
            Identifier = identifier;
            Definition = definition;
            ArgumentCount = argumentCount;
        }

        public string Identifier { get; }

        public string Definition { get; }

        public int ArgumentCount { get; }
    }
}
