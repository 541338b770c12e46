namespace ZenteRix.Plugins.SessionBrowser.Infrastructure
{
    /// <summary>
    /// A data source tree node that takes part in drag and drop: its supported drag-drop type.
    /// </summary>
    public interface IDroppableDataSource
    {
    }
}
