namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// A menu entry that opens a display of a registered type.
    /// </summary>
    public sealed class DisplayCommandRegistration
    {
        public DisplayCommandRegistration(string name, string description, string iconUri)
        {
            Name = name;
            Description = description;
            IconUri = iconUri;
        }

        public string Name { get; }

        public string Description { get; }

        public string IconUri { get; }
    }
}
