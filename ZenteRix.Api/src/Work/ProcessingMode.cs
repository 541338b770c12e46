namespace ZenteRix.Api.Work
{
    /// <summary>
    /// How a processor's queued items are taken: Normal runs each in the order queued; Latest runs only the
    /// latest item queued since the last processing.
    /// </summary>
    public enum ProcessingMode
    {
        Normal,
        Latest
    }
}
