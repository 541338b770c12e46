namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// A display type's presenter of the selected parameters, made for the active display: its view, bound to its view model.
    /// </summary>
    public sealed class SelectedParameterPresenterInstance
    {
        public SelectedParameterPresenterInstance(ISelectedParameterPresenterView view, ISelectedParameterPresenterViewModel viewModel)
        {
            View = view;
            ViewModel = viewModel;
            View.DataContext = viewModel;
        }

        public ISelectedParameterPresenterView View { get; }

        public ISelectedParameterPresenterViewModel ViewModel { get; }
    }
}
