namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// The view model of a display on a page.
    /// </summary>
    public interface IDisplayViewModel : IScopedActiveViewModel
    {
    }
}
