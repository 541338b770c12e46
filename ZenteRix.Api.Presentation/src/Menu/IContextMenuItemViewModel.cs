namespace ZenteRix.Api.Presentation.Menu
{
    /// <summary>
    /// An item of a context menu.
    /// </summary>
    public interface IContextMenuItemViewModel : IMenuItemViewModel
    {
    }
}
