namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// The properties page of a parameter of the scatterplot.
    /// </summary>
    public interface IScatterplotParameterPropertiesViewModel
    {
    }
}
