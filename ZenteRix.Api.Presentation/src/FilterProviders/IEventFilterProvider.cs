namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The event filters of the displays.
    /// </summary>
    public interface IEventFilterProvider : IGroupedFiltersProvider
    {
    }
}
