namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerItems
{
    /// <summary>
    /// An entry of a go-to marker list: a marker item or a separator between sessions.
    /// </summary>
    public interface IGotoMarkerItemViewModelBase
    {
    }
}
