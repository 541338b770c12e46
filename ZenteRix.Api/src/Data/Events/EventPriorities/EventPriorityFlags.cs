namespace ZenteRix.Api.Data.Events.EventPriorities
{
    /// <summary>
    /// The strongest event priority found in one box (pixel column) of a display; Nothing marks a box
    /// with no event, None a box whose events carry no priority.
    /// </summary>
    public enum EventPriorityFlags : byte
    {
        Nothing = 0,
        High,
        Medium,
        Low,
        Debug,
        None
    }
}
