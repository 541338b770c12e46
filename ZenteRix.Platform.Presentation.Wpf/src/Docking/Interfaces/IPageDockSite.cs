namespace ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces
{
    /// <summary>
    /// The dock site of a page, which holds the page's displays.
    /// </summary>
    public interface IPageDockSite : IAtlasDockSite
    {
    }
}
