namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The tool window view that holds the active display's properties.
    /// </summary>
    public interface IDisplayPropertiesView
    {
    }
}
