namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The view of a display type's presenter of the parameters selected in the parameter browser.
    /// </summary>
    public interface ISelectedParameterPresenterView
    {
        object DataContext { get; set; }
    }
}
