namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// The dialog that edits one best fit line's parameter set.
    /// </summary>
    public interface IBestFitLineParameterSetDialog
    {
    }
}
