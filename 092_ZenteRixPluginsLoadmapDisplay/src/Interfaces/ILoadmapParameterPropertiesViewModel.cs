namespace ZenteRix.Plugins.LoadmapDisplay.Interfaces
{
    /// <summary>
    /// The properties page of a parameter of the loadmap display.
    /// </summary>
    public interface ILoadmapParameterPropertiesViewModel
    {
    }
}
