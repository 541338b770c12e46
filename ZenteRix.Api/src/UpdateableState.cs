namespace ZenteRix.Api
{
    /// <summary>
    /// Whether an updateable is attached to the update loop.
    /// </summary>
    public enum UpdateableState
    {
        Attached,
        Attaching,
        Detached,
        Detaching
    }
}
