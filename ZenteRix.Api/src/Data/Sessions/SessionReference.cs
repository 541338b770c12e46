namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The sessions of a set as the user copies them to the clipboard and loads them into another set.
    /// </summary>
    public sealed class SessionReference
    {
        public SessionReference(string sessionReferenceText)
        {
            SessionReferenceText = sessionReferenceText;
        }

        public string SessionReferenceText { get; }
    }
}
