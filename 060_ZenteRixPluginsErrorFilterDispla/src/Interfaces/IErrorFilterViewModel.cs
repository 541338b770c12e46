namespace ZenteRix.Plugins.ErrorFilterDisplay.Interfaces
{
    /// <summary>
    /// One filter editor: the filters of the display (or the global ones) named by FilterId.
    /// </summary>
    internal interface IErrorFilterViewModel
    {
        bool ActiveDisplayIsAvailable { get; set; }

        string FilterId { get; set; }

        string OtherDisplayFilterId { get; set; }

        string OtherDisplayName { get; set; }
    }
}
