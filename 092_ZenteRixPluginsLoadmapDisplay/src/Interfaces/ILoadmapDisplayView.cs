namespace ZenteRix.Plugins.LoadmapDisplay.Interfaces
{
    /// <summary>
    /// The loadmap display's view.
    /// </summary>
    public interface ILoadmapDisplayView
    {
    }
}
