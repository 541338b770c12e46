namespace ZenteRix.Api.Initialisation
{
    /// <summary>
    /// The outcome of initialisation. Success is the default value because it is the first member
    /// (zero).
    /// </summary>
    public enum InitialisationStatus
    {
        Success,
        Failure
    }
}
