namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model of a window that can be the active one, known to the user by its title.
    /// </summary>
    public interface IActiveViewModel
    {
        string Title { get; set; }
    }
}
