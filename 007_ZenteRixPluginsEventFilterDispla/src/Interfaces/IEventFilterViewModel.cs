namespace ZenteRix.Plugins.EventFilterDisplay.Interfaces
{
    /// <summary>
    /// One filter editor: the filters of the display (or the global ones) named by FilterId.
    /// </summary>
    internal interface IEventFilterViewModel
    {
        bool ActiveDisplayIsAvailable { get; set; }

        string FilterId { get; set; }

        string OtherDisplayFilterId { get; set; }

        string OtherDisplayName { get; set; }
    }
}
