namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Whether the sessions of a composite session are laid over one another or joined end to end.
    /// </summary>
    public enum CompositeSessionMode
    {
        Overlaid,
        Joined
    }
}
