namespace ZenteRix.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// The view model of the parameter properties container: it holds a display's own parameter properties view
    /// model as its content.
    /// </summary>
    public interface ISelectedParameterPropertiesContainerViewModel<out T>
    {
        T Content { get; }
    }
}
