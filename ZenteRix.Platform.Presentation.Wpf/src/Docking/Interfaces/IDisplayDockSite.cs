namespace ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces
{
    /// <summary>
    /// The dock site of a display that holds nested displays.
    /// </summary>
    public interface IDisplayDockSite : IAtlasDockSite
    {
    }
}
