namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// The tool window (by identity) and its new title.
    /// </summary>
    public sealed class SetToolWindowTitleDetails
    {
        public SetToolWindowTitleDetails(string identity, string title)
        {
            Identity = identity;
            Title = title;
        }

        public string Identity { get; }

        public string Title { get; }
    }
}
