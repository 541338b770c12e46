namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid
{
    /// <summary>
    /// A properties view model that gives the order of its property grid's categories.
    /// </summary>
    public interface IConfigurationSortComparer
    {
        ISortComparer SortComparer { get; }
    }
}
