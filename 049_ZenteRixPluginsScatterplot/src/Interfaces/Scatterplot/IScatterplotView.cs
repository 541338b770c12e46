namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// The scatterplot display's view.
    /// </summary>
    public interface IScatterplotView
    {
    }
}
