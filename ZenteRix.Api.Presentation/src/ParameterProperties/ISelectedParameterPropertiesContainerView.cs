namespace ZenteRix.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// The tool window view that holds the selected parameters' properties.
    /// </summary>
    public interface ISelectedParameterPropertiesContainerView
    {
    }
}
