namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Creates the view model and the view of a registered display type; null when the type is not registered.
    /// </summary>
    public interface IDisplayFactory
    {
        object CreateViewModel(string displayType);

        object CreateDisplay(string displayType);
    }
}
