namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// The view model of <see cref="IDefaultSelectedParameterPresenterView"/>.
    /// </summary>
    public interface IDefaultSelectedParameterPresenterViewModel
    {
    }
}
