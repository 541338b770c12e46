namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The parameter browser's view of a selected parameter, as a display type presents it by default.
    /// </summary>
    public interface IDefaultSelectedParameterPresenterView
    {
    }
}
