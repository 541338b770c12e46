namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// A view that the view factory creates: its data context is the view model registered with it.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }
    }
}
