namespace ZenteRix.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// The properties of selected parameters, as shown in the property grid.
    /// </summary>
    public interface ISelectedParameterPropertiesViewModel
    {
    }
}
