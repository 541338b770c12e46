namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// The dialog that lists and edits the best fit lines.
    /// </summary>
    public interface IBestFitLinesEditorDialog
    {
    }
}
