namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model that the view factory puts behind a view.
    /// </summary>
    public interface IViewModel
    {
    }
}
