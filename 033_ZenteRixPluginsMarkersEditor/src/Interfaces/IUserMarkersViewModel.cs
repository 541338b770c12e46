namespace ZenteRix.Plugins.MarkersEditor.Interfaces
{
    /// <summary>
    /// The user markers list of the markers editor.
    /// </summary>
    public interface IUserMarkersViewModel : IMarkersViewModel
    {
    }
}
