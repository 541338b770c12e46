namespace ZenteRix.Plugins.MarkersEditor.Interfaces
{
    /// <summary>
    /// The lap markers list of the markers editor.
    /// </summary>
    public interface ILapMarkersViewModel : IMarkersViewModel
    {
    }
}
