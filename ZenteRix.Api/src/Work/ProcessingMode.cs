namespace ZenteRix.Api.Work
{
    /// <summary>
    /// How a processor's queued items are taken: Normal runs them in the order they were queued.
    /// </summary>
    public enum ProcessingMode
    {
        Normal
    }
}
