namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The view of a display.
    /// </summary>
    public interface IDisplay
    {
        string Title { get; set; }
    }
}
