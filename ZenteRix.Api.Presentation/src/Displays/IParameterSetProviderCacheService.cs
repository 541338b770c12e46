namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Keeps the parameter set providers of displays for reuse (handed to the display view models).
    /// </summary>
    public interface IParameterSetProviderCacheService
    {
    }
}
