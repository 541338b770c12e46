namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Whether a processor's items may run at the same time: Exclusive runs one at a time, Parallel lets them
    /// overlap.
    /// </summary>
    public enum ConcurrencyMode
    {
        Exclusive,
        Parallel
    }
}
