namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Event state for a session collection: one added, one removed, or all cleared.
    /// </summary>
    public enum SessionCollectionChangedState
    {
        Added,
        Removed,
        Cleared
    }
}
