namespace ZenteRix.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// The parameter property editing shared by the parameter properties view models.
    /// </summary>
    public interface IParameterPropertyService
    {
    }
}
