namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// A menu entry or toolbar button that opens a display of a registered type.
    /// </summary>
    public sealed class DisplayCommandRegistration
    {
        public DisplayCommandRegistration(string name, string description, string iconUri, bool isHidden)
        {
            Name = name;
            Description = description;
            IconUri = iconUri;
            IsHidden = isHidden;
        }

        public string Name { get; }

        public string Description { get; }

        public string IconUri { get; }

        /// <summary>
        /// A hidden toolbar button is offered but not shown until the user adds it.
        /// </summary>
        public bool IsHidden { get; }
    }
}
