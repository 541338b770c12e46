namespace ZenteRix.Api
{
    /// <summary>
    /// The display to add to the active page: its display type and, when it is not empty, its title.
    /// </summary>
    public sealed class AddDisplayArgs
    {
        public AddDisplayArgs(string displayTypeName, string displayTitle)
        {
            DisplayTypeName = displayTypeName;
            DisplayTitle = displayTitle;
        }

        public string DisplayTypeName { get; }

        public string DisplayTitle { get; }
    }
}
